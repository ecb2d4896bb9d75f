/*
 * Hides or reveals a bridge by animating the _Stealth float of its own copy of StealthMaterial and
 * moving two doors. Block raises the doors, switches the renderers to the stealth copy, fades to
 * minIdle and raises BlockComplete, then starts an endless idle tween between the two idle values.
 * UnBlock stops that tween, fades to 0.6, swaps in NormalMaterial and lowers the doors before
 * raising UnBlockComplete.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class StealthBrige : MonoBehaviour, IBrige
{
    [SerializeField] private Material StealthMaterial;
    [SerializeField] private Material NormalMaterial;
    [SerializeField] private MeshRenderer[] myMeshesRenderers;
    [SerializeField] private GameObject door1;
    [SerializeField] private GameObject door2;

    private float timeToIdle = 5f;
    private float timeToShow = 2f;
    private float minIdle = 0.82f;
    private float maxIdle = 0.72f;

    private Coroutine idle;

    private Tweener StealthChange;

    private Material matStealth;

    public void UnBlock()
    {
        // Killing the idle tween also stops its completion handler from starting the next idle
        // step.
        this.StopChange();

        matStealth.DOFloat(0.6f, "_Stealth", timeToShow).OnComplete(() =>
        {
            foreach (var renderer in myMeshesRenderers)
            {
                renderer.sharedMaterial = NormalMaterial;
            }
            door1.transform.DOLocalMoveY(-3.25f, 1f);
            door2.transform.DOLocalMoveY(-3.25f, 1f).OnComplete(() =>
            {
                if (UnBlockComplete != null)
                {
                    UnBlockComplete();
                }
            });
        });
    }

    public void Block()
    {
        door1.transform.DOLocalMoveY(-0.5f, 1f);
        door2.transform.DOLocalMoveY(-0.5f, 1f).OnComplete(() =>
        {
            foreach (var renderer in myMeshesRenderers)
            {
                renderer.sharedMaterial = matStealth;
            }

            matStealth.DOFloat(minIdle, "_Stealth", timeToShow).OnComplete(() =>
            {
                if (BlockComplete != null)
                {
                    BlockComplete();
                }

                this.ChangeStealthIdleValue(maxIdle);
            });
        });
    }

    private void Awake()
    {
        // A per-instance copy, so animating _Stealth here does not change the shared asset or
        // other bridges that use it.
        matStealth = Instantiate(this.StealthMaterial);
        matStealth.EnableKeyword("_Stealth");
    }

    private void Start()
    {
        // The bridge starts in its stealth look.
        foreach (var renderer in myMeshesRenderers)
        {
            renderer.sharedMaterial = matStealth;
        }
    }

    void StopChange()
    {
        if (StealthChange != null)
        {
            StealthChange.Kill();
            StealthChange = null;
        }
    }

    /// <summary>
    /// Each step tweens to value over timeToIdle seconds and then calls itself with the other
    /// bound. The float swings 0.72, 0.82, 0.72 and so on until StopChange kills the current step.
    /// </summary>
    private void ChangeStealthIdleValue(float value)
    {
        StealthChange = matStealth.DOFloat(value, "_Stealth", timeToIdle).OnComplete(() =>
        {
            this.ChangeStealthIdleValue(value == maxIdle ? minIdle : maxIdle);
        });
    }

    public event Action BlockComplete;
    public event Action UnBlockComplete;
}
