/*
 * Moves a room's door with a DOTween local-Y tween: open lowers it to -3.25 and closed raises it
 * to -0.5, each over 0.5 s.
 */
using DG.Tweening;
using UnityEngine;

public class TerranRoomView : MonoBehaviour
{
    [SerializeField]
    private GameObject door;

    public const float timeToAnimate = 0.5f;

    public void ReadyToSpawn()
    {

    }

    public void UseDoor(bool open = true)
    {
        if (open)
        {
            door.transform.DOLocalMoveY(-3.25f, timeToAnimate);
        }
        else
        {
            door.transform.DOLocalMoveY(-0.5f, timeToAnimate);
        }
    }

    public void StopSpawn()
    {

    }
}
