/*
 * Moves a bridge platform along local X with a DOTween animation. UnBlock slides it to 0 and Block
 * slides it to -6, each over timeToAnimation seconds. The matching engine object is shown while
 * the platform moves, and UnBlockComplete or BlockComplete is raised when the slide finishes.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class MoveBrige : MonoBehaviour, IBrige
{
    public event Action BlockComplete;
    public event Action UnBlockComplete;

    [SerializeField] private GameObject movePlatform;
    [SerializeField] private GameObject engineIn;
    [SerializeField] private GameObject engineOut;

    private float timeToAnimation = 2;

    public void UnBlock()
    {
        engineIn.SetActive(true);
        movePlatform.transform.DOLocalMoveX(0, timeToAnimation).OnComplete(()=> 
        {
            engineIn.SetActive(false);

            if (UnBlockComplete != null)
            {
                UnBlockComplete();
            }
        });
    }

    public void Block()
    {
        engineOut.SetActive(true);
        movePlatform.transform.DOLocalMoveX(-6, timeToAnimation).OnComplete(() =>
        {
            engineOut.SetActive(false);

            if (BlockComplete != null)
            {
                BlockComplete();
            }
        });
    }
}
