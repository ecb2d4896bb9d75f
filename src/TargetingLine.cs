/*
 * Vertical line of length Height drawn upward from a target. Follow anchors it, Update keeps both
 * ends on the moving target, and a tween widens it from 0 to 0.5 over the given time. When that
 * tween ends, Disable hides the line and drops the target.
 */
using UnityEngine;
using DG.Tweening;

public class TargetingLine : MonoBehaviour
{
    [SerializeField]
    private LineRenderer line;

    public float Height;

    private Transform targetToFollow;
    private Tweener tweener;


    internal void Follow(Transform target, float time)
    {
        targetToFollow = target;
        line.SetPosition(0, targetToFollow.position);
        line.SetPosition(1, targetToFollow.position + Vector3.up * Height);
        SetDefaultValues();

        tweener = DOTween.To(SetWidth, 0f, 0.5f, time).SetEase(Ease.Linear).OnComplete(Disable);
    }

    private void Update()
    {
        if (targetToFollow != null)
        {
            line.SetPosition(0, targetToFollow.position);
            line.SetPosition(1, targetToFollow.position + Vector3.up * Height);
        }
    }

    private void SetDefaultValues()
    {
        line.startWidth = 0f;
        line.endWidth = 0f;
        line.gameObject.SetActive(true);
    }

    private void SetWidth(float width)
    {
        line.startWidth = width;
        line.endWidth = width;
    }

    public void Disable()
    {
        // Disable is also the tween's OnComplete, so the tween may already be complete here; only
        // an unfinished one is killed.
        if (tweener != null)
            if (!tweener.IsComplete())
                tweener.Kill();
        line.gameObject.SetActive (false);
        targetToFollow = null;
    }
}
