/*
 * Shows the energy total on a label and floats a short +N or -N label for each change. Awake
 * builds a fixed pool of hidden copies of labelPref. UpdateEnergy cycles through that pool
 * round-robin and reuses the oldest slot when all are in use.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class EnergyGeneratorView : MonoBehaviour
{
    [SerializeField]
    private int countSpawnLabelsMax = 5;
    [SerializeField] private UILabel label;
    [SerializeField] private UILabel labelPref;
    private int lastActivIndex = 0;

    private Vector3 startPosition = Vector3.zero;

    public List<UILabel> animateLabels = new List<UILabel>();
    private List<Tweener> tweeners = new List<Tweener>();

    void Awake()
    {
        DG.Tweening.DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
        animateLabels.Clear();
        // Each floating label restarts from the prefab's world position.
        startPosition = labelPref.transform.position;

        for (int i = 0; i < countSpawnLabelsMax; i++)
        {
            var lbl = NGUITools.AddChild(gameObject, labelPref.gameObject).GetComponent<UILabel>();
            lbl.gameObject.SetActive(false);
            animateLabels.Add(lbl);
            tweeners.Add(null);
        }
    }

    public void UpdateEnergy(float energy, float delta = 0)
    {
        if (label != null)
        {
            label.text = ((int)energy).ToString();
        }

        if (delta != 0)
        {
            // A slot still animating from an earlier change is stopped before reuse. With five
            // slots, the sixth change takes slot 0.
            if (tweeners[lastActivIndex] != null && !tweeners[lastActivIndex].IsComplete())
            {
                tweeners[lastActivIndex].Kill();
            }

            animateLabels[lastActivIndex].depth = label.depth;
            animateLabels[lastActivIndex].color = delta > 0 ? Color.green : Color.red;
            animateLabels[lastActivIndex].transform.position = startPosition;
            // The delta is truncated to int before display, so a delta of -0.5 shows as -0.
            animateLabels[lastActivIndex].text = (delta > 0 ? "+" : "-") + Mathf.Abs((int)delta);
            animateLabels[lastActivIndex].gameObject.SetActive(true);

            tweeners[lastActivIndex] = animateLabels[lastActivIndex].transform.DOLocalMoveY(-20, 1);
            // The index is copied so the completion callback hides this slot, not the later value
            // of lastActivIndex.
            var index = lastActivIndex;

            tweeners[lastActivIndex].OnComplete(() => { MyCallback(index); });

            lastActivIndex++;
            if (lastActivIndex >= countSpawnLabelsMax)
            {
                lastActivIndex = 0;
            }
        }
    }


    /// <summary>
    /// Hides the label of the given slot; the returned value is always null.
    /// </summary>
    public DG.Tweening.TweenCallback MyCallback(int index)
    {
        animateLabels[index].gameObject.SetActive(false);
        return null;
    }
}
