/*
 * Runs one orbital strike on an ITarget. Init resets the scales and line width and starts three
 * tweens, while Update keeps this object on the target's attack point with a line drawn 50 units
 * straight up from the target. The line-width tween lasts 60% of timeToNavigate; then ShowStrike
 * hides the markers and drops the missile from 50 units up over the remaining 40%. On landing, the
 * hit sound plays, hitAction receives the target and StopNavigate kills running tweens and hides
 * every visual. Calling Init kills any tweens still running, so a new strike replaces the old one.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class OrbitalPlatformAimController : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer arrows;
    [SerializeField]
    private SpriteRenderer circle;
    [SerializeField]
    private LineRenderer line;
    [SerializeField]
    private TrailRenderer missle;


    private bool isNavigateNow;
    private bool firstUpdateMove;
    private ITarget targetForNavigate;
    private Action<ITarget> hitAction;
    private float timeToNavigate;
    private float lineWidth;

    /// <summary>
    /// Slot 0 scales the arrows, slot 1 scales the circle and is later reused for the missile drop,
    /// and slot 2 grows the line width.
    /// </summary>
    private Tweener[] tweeners = new Tweener[3];


    public void SetColor(ElementType element)
    {
        line.startColor = MyAssetStaticManager.GetEmmisionTowerColor(element);
        line.endColor = line.startColor;
        arrows.color = line.startColor;
        circle.color = line.startColor;
        missle.endColor = line.startColor;
        missle.startColor = line.startColor;
    }

    public void Init(ITarget target, float timeToNavigate, Action<ITarget> hitAction)
    {
        foreach (Tweener tw in tweeners)
            if (tw != null)
                if (tw.active && !tw.IsComplete())
                    tw.Kill();

        this.targetForNavigate = target;
        this.hitAction = hitAction;
        this.timeToNavigate = timeToNavigate;
        line.startWidth = 0f;
        line.endWidth = 0f;
        lineWidth = 100f;
        arrows.transform.localScale = new Vector3 (2f, 2f, 2f);
        circle.transform.localScale = arrows.transform.localScale;
        firstUpdateMove = true;
        isNavigateNow = true;
        tweeners[0] = arrows.transform.DOScale(0.3f, timeToNavigate).SetEase(Ease.Linear);
        tweeners[1] = circle.transform.DOScale(1f, timeToNavigate).SetEase(Ease.Linear);
        // For example, with timeToNavigate 2 the line grows for 1.2 seconds and the missile then
        // falls for 0.8, so the hit comes 2 seconds after Init.
        tweeners[2] = DOTween.To(x => lineWidth = x, 0f, 0.5f, timeToNavigate * 0.6f).SetEase(Ease.Linear).OnComplete(() =>
        {
            ShowStrike();
        });
    }

    private void Update()
    {
        if (isNavigateNow)
        {
            line.SetPosition(0, targetForNavigate.GlobalPosition);
            line.SetPosition(1, new Vector3(targetForNavigate.GlobalPosition.x, targetForNavigate.GlobalPosition.y + 50, targetForNavigate.GlobalPosition.z));
            line.startWidth = lineWidth;
            line.endWidth = lineWidth;
            transform.position = targetForNavigate.AttackPoint.position;

            // The visuals are switched on in the first Update rather than in Init, after the line
            // and this object have been placed on the target.
            if (firstUpdateMove)
            {
                arrows.gameObject.SetActive(true);
                circle.gameObject.SetActive(true);
                line.gameObject.SetActive(true);
                firstUpdateMove = false;
            }
        }
    }

    private void ShowStrike()
    {
        arrows.gameObject.SetActive(false);
        circle.gameObject.SetActive(false);
        missle.gameObject.SetActive(true);
        missle.transform.localPosition = new Vector3(0, 50, 0);
        Messenger<string, float>.Broadcast("Play_sound", "orbital02", 0.2f, MessengerMode.DONT_REQUIRE_LISTENER);
        tweeners[1] = missle.transform.DOLocalMoveY(0, timeToNavigate * 0.4f).SetEase(Ease.Linear).OnComplete(() =>
        {
            Messenger<string, float>.Broadcast("Play_sound", "orbital_hit", 0.3f, MessengerMode.DONT_REQUIRE_LISTENER);
            hitAction?.Invoke(targetForNavigate);
            StopNavigate();
        });
    }

    public void StopNavigate()
    {
        isNavigateNow = false;
        // A slot is cleared only when a still-running tween is killed; finished tweens keep their
        // reference.
        for (int i = 0; i < tweeners.Length; i++)
        {
            if (tweeners[i] != null)
                if (tweeners[i].active && !tweeners[i].IsComplete())
                {
                    tweeners[i].Kill();
                    tweeners[i] = null;
                }         
        }

        if (arrows != null) arrows.gameObject.SetActive(false);
        if (circle != null) circle.gameObject.SetActive(false);
        if (line != null) line.gameObject.SetActive(false);
        if (missle != null) missle.gameObject.SetActive(false);
    }
}
