/*
 * Runs the open and close tweens for a panel framed by two border transforms. On open the borders
 * grow from zero height at the center and then slide apart while the backdrop fades in, and the
 * content fades in last. On close these steps run in reverse, and the panel objects are
 * deactivated at the end. Each step is chained through OnComplete on the right border's tween. The
 * exit collider stays off until the open sequence ends.
 */
using System;
using UnityEngine;
using DG.Tweening;

public static class StaticWindowShower
{
    private const float timeToShowBlackBg = 0.5f;
    private const float timeToScaleBorders = 0.2f;
    private const float timeToBordersMove = 0.7f;
    private const float timeShowContainer = 0.5f;

    /// <summary>
    /// Equals the border scale time plus the border move time, 0.2 + 0.7 = 0.9 seconds, which is
    /// when the open sequence starts the content fade.
    /// </summary>
    public static float GetTimeBeforMainContentShowen
    {
        get { return 0.9f; }
    }

    public static void ShowOpenAnimation(this IPanelControl panelControl, GameObject panelGo, Transform leftBorder,
        Transform rightBorder, int absFinishBorderPosition, UITexture blackBg,
        GameObject panelBg, UIWidget container, Collider exitCollider, Action<float> afterAnimationAction = null)
    {
        // The collider stays disabled until the content fade completes, so the panel can't be
        // closed in the middle of the animation.
        exitCollider.enabled = false;
        leftBorder.localScale = new Vector3(1, 0, 1);
        rightBorder.localScale = new Vector3(1, 0, 1);
        leftBorder.localPosition = Vector3.zero;
        rightBorder.localPosition = Vector3.zero;
        blackBg.alpha = 0;
        container.alpha = 0;
        blackBg.gameObject.SetActive(true);
        leftBorder.gameObject.SetActive(true);
        rightBorder.gameObject.SetActive(true);
        panelBg.SetActive(true);
        panelGo.SetActive(true);

        // SetUpdate(true) makes each tween ignore Time.timeScale, so the animation still plays
        // while the game is paused.
        DOTween.To(() => blackBg.alpha, x => blackBg.alpha = x, 0.8f, timeToShowBlackBg).SetUpdate(true);
        leftBorder.DOScale(1, timeToScaleBorders).SetUpdate(true);
        // Only the right border's tween drives the next step; the left border runs the same
        // duration, so both finish together.
        rightBorder.DOScale(1, timeToScaleBorders).SetUpdate(true)
            .OnComplete(() =>
            {
                leftBorder.DOLocalMoveX(-absFinishBorderPosition, timeToBordersMove).SetUpdate(true);
                rightBorder.DOLocalMoveX(absFinishBorderPosition, timeToBordersMove).SetUpdate(true)
                    .OnComplete(() =>
                    {
                        DOTween.To(() => container.alpha, x => container.alpha = x, 1,
                                timeShowContainer).SetUpdate(true)
                            .OnComplete(() => { exitCollider.enabled = true;})
                            .SetEase(Ease.Linear);
                        if (afterAnimationAction != null)
                        {
                            // Called when the content fade starts, with that fade's length (0.5s).
                            afterAnimationAction(timeShowContainer);
                        }
                    });
            });
    }

    public static void ShowCloseAnimation(this IPanelControl panelControl, GameObject panelGo, bool withAnimation,
        Transform leftBorder,
        Transform rightBorder, UITexture blackBg,
        GameObject panelBg, UIWidget container, Collider exitCollider, Action<float> afterAnimationAction = null)
    {
        if (withAnimation)
        {
            exitCollider.enabled = false;
            if (afterAnimationAction != null)
            {
                // Called at once, before any tween, with the content fade-out time 0.5 / 3 ≈
                // 0.167s.
                afterAnimationAction(timeToShowBlackBg / 3);
            }

            // The sequence is: content fades out over about 0.167s, borders slide back to the
            // center over 0.35s, then borders collapse and the backdrop fades over 0.2s, about
            // 0.72s in all.
            DOTween.To(() => container.alpha, x => container.alpha = x, 0,
                    timeToShowBlackBg / 3).SetUpdate(true)
                .OnComplete(() =>
                {
                    leftBorder.DOLocalMoveX(0, 0.35f).SetUpdate(true);
                    rightBorder.DOLocalMoveX(0, 0.35f).SetUpdate(true)
                        .OnComplete(() =>
                        {
                            leftBorder.DOScaleY(0, timeToScaleBorders).SetUpdate(true);
                            rightBorder.DOScaleY(0, timeToScaleBorders).SetUpdate(true);
                            DOTween.To(() => blackBg.alpha, x => blackBg.alpha = x, 0, timeToScaleBorders)
                                .SetUpdate(true)
                                .OnComplete(() =>
                                {
                                    // The panel objects are deactivated only after the backdrop
                                    // reaches zero; the exit collider is left disabled until the
                                    // next open completes.
                                    panelGo.SetActive(false);
                                    panelBg.SetActive(false);
                                });
                        });
                });
        }
        else
        {
            // Without animation nothing is faded or reset; the objects are simply switched off.
            panelBg.SetActive(false);
            panelGo.SetActive(false);
        }
    }
}
