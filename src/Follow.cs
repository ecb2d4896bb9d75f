/*
 * Makes this object chase a target by sliding toward the target's latest position over two seconds
 * each time the target moves.
 */
using UnityEngine;
using DG.Tweening;

public class Follow : MonoBehaviour
{
    public Transform target;

    private Vector3 targetLastPos;
    private Tweener tween;
    private void Start()
    {
        // Auto-kill is turned off so the finished tween survives for Update to restart it.
        tween = transform.DOMove(target.position, 2f).SetAutoKill(false);
        targetLastPos = target.position;
    }

    void Update()
    {
        if (targetLastPos == target.position) return;

        tween.ChangeEndValue(target.position, true).Restart();
        targetLastPos = target.position;
    }
}
