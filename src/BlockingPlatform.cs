/*
 * Animates the platform to one of two local heights with DOTween. When the tween ends, it switches
 * every drop area between available and obstacle, then raises BlockComplete or UnBlockComplete.
 * Unblocking also deactivates the game object before raising its event. Moves are instant until a
 * tween finishes; after that each move takes timeToAnimation seconds.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockingPlatform : MonoBehaviour, IBrige
{
    [SerializeField]
    private DropArea[] dropAreas;
    [SerializeField]
    private GameObject movePlatform;    

    private float timeToAnimation = 1f;

    private bool isFirstTime = true;

    public event Action BlockComplete;

    public event Action UnBlockComplete;

    public void Block()
    {
        transform.DOLocalMoveY(-0.1f, isFirstTime ? 0: timeToAnimation).OnComplete(() =>
          {
              StartCoroutine(BlockCorotine(true));
          });
    }

    public void UnBlock()
    {
        transform.DOLocalMoveY(-2.3f, isFirstTime ? 0 : timeToAnimation).OnComplete(() =>
        {
            StartCoroutine(BlockCorotine(false));
        });
    }

    private IEnumerator BlockCorotine(bool block)
    {
        // This flag is cleared only when a tween finishes, so any move started before then is also
        // instant.
        isFirstTime = false;
        if (dropAreas != null && dropAreas.Length > 0)
            foreach (DropArea da in dropAreas)
            {
                da.Availiable = !block;
                da.SetObstacle(block);
            }

        if (block)
        {
            BlockComplete?.Invoke();
        }
        else
        {
            gameObject.SetActive(false);
            UnBlockComplete?.Invoke();
        }

        yield return null; 
    }
}
