/*
 * Fades the tutorial's three frame widgets and two result widgets in and out on request. Each
 * public Show or Hide method starts one 0.75-second alpha tween toward 1 or 0 through the shared
 * helper.
 */
using UnityEngine;
using DG.Tweening;

public class BattleComboTutorial : MonoBehaviour
{
    [SerializeField]
    private UIWidget frame1;
    [SerializeField]
    private UIWidget frame2;
    [SerializeField]
    private UIWidget frame3;
    [SerializeField]
    private UIWidget result1;
    [SerializeField]
    private UIWidget result2;

    private const float timeToChangeAlpha = 0.75f;

    public void ShowFrame1()
    {
        ChangeWidgetAlpha(frame1, 1f);
    }
    public void ShowFrame2()
    {
        ChangeWidgetAlpha(frame2, 1f);
    }
    public void ShowFrame3()
    {
        ChangeWidgetAlpha(frame3, 1f);
    }
    public void ShowResult1()
    {
        ChangeWidgetAlpha(result1, 1f);
    }
    public void ShowResult2()
    {
        ChangeWidgetAlpha(result2, 1f);
    }

    public void HideFrame1()
    {
        ChangeWidgetAlpha(frame1, 0f);
    }
    public void HideFrame2()
    {
        ChangeWidgetAlpha(frame2, 0f);
    }
    public void HideFrame3()
    {
        ChangeWidgetAlpha(frame3, 0f);
    }
    public void HideResult1()
    {
        ChangeWidgetAlpha(result1, 0f);
    }
    public void HideResult2()
    {
        ChangeWidgetAlpha(result2, 0f);
    }

    private void ChangeWidgetAlpha(UIWidget widg, float alpha)
    {
        // Each call tweens from the widget's current alpha, not from 0 or 1. SetUpdate(true) runs
        // the tween on unscaled time, so it still plays while Time.timeScale is zero.
        DOTween.To(() => widg.alpha, x => widg.alpha = x, alpha, timeToChangeAlpha).SetUpdate(true);
    }
}
