/*
 * Flashes one UI widget, fading it to full opacity over 0.4 seconds and then back to transparent
 * over another 0.4, on unscaled time so it still plays while the game is paused.
 */
using DG.Tweening;
using UnityEngine;

public class BattleSoulTutorial : MonoBehaviour
{
#pragma warning disable 0649

    [SerializeField]
    private UIWidget soulNeededAlphaChange;

#pragma warning restore 0649

    public void SoulTutorialAnimateAlpha()
    {
        DOTween.To(() => soulNeededAlphaChange.alpha, x => soulNeededAlphaChange.alpha = x, 1f, 0.4f).OnComplete(() =>
        {
            DOTween.To(() => soulNeededAlphaChange.alpha, x => soulNeededAlphaChange.alpha = x, 0f, 0.4f).SetUpdate(true);
        }).SetUpdate(true);
    }
}
