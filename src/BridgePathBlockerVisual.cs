/*
 * Door visual for a bridge. Block shows the full door and slides the door to local Y -0.5, while
 * UnBlock slides it to -3.5. Each raises its matching event when its tween of timeToAnimate
 * seconds ends.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class BridgePathBlockerVisual : MonoBehaviour, IBrige
{
    [SerializeField]
    private GameObject DoorFull;
    [SerializeField]
    private GameObject door;

    [SerializeField]
    private float timeToAnimate = 0.5f;

    public event Action BlockComplete;

    public event Action UnBlockComplete;

    public void Block()
    {
        DoorFull.SetActive(true);
        door.transform.DOLocalMoveY(-0.5f, timeToAnimate).OnComplete(() => { BlockComplete?.Invoke(); });
    }

    public void UnBlock()
    {
        door.transform.DOLocalMoveY(-3.5f, timeToAnimate).OnComplete(() => { UnBlockComplete.Invoke(); });
    }
}
