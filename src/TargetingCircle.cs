/*
 * Marker that sticks to a transform. Follow snaps to the target, resets both sprites to scale 2
 * and starts endless yoyo scale tweens, with the arrows heading toward 0.3 and the circle toward
 * 1, each leg taking the given time. Update keeps it on the target until Disable kills the tweens,
 * hides the sprites and drops the target.
 */
using UnityEngine;
using DG.Tweening;

public class TargetingCircle : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer arrows;
    [SerializeField]
    private SpriteRenderer circle;

    private Transform targetToFollow;
    private Tweener[] tweeners = new Tweener[2];
    
    internal void Follow(Transform target, float time)
    {
        targetToFollow = target;
        transform.position = targetToFollow.position;
        SetDefaultValues();

        tweeners[0] = arrows.transform.DOScale(0.3f, time).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        tweeners[1] = circle.transform.DOScale(1f, time).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    private void Update()
    {
        // With no target, Update leaves the position unchanged, so the marker stays where it last
        // was.
        if (targetToFollow != null)
        {
            transform.position = targetToFollow.position;
        }
    }

    private void SetDefaultValues()
    {
        arrows.transform.localScale = Vector3.one * 2f;
        circle.transform.localScale = Vector3.one * 2f;
        arrows.gameObject.SetActive(true);
        circle.gameObject.SetActive(true);
    }

    public void Disable()
    {
        foreach (Tweener tw in tweeners)
            if (tw != null)
                tw.Kill();
        arrows.gameObject.SetActive(false);
        circle.gameObject.SetActive(false);
        targetToFollow = null;
    }    
}
