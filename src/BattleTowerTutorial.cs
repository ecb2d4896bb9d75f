/*
 * Provides two flash effects for the tower tutorial. Each one fades a widget in and then straight
 * back out, on unscaled time.
 */
using DG.Tweening;
using UnityEngine;

public class BattleTowerTutorial : MonoBehaviour
{
#pragma warning disable 0649

    [SerializeField]
    private UIWidget bullet;
    [SerializeField]
    private UIWidget warning;

#pragma warning restore 0649


    public void ShowWarning()
    {
        DOTween.To(() => warning.alpha, x => warning.alpha = x, 1f, 0.25f).OnComplete(() =>
        {
            DOTween.To(() => warning.alpha, x => warning.alpha = x, 0f, 0.25f).SetUpdate(true);
        }).SetUpdate(true);
    }

    public void ShowBullet()
    {
        // Each half lasts 0.083 seconds, so a bullet flash takes about a sixth of a second,
        // against half a second for the warning.
        DOTween.To(() => bullet.alpha, x => bullet.alpha = x, 1f, 0.083f).OnComplete(() =>
        {
            DOTween.To(() => bullet.alpha, x => bullet.alpha = x, 0f, 0.083f).SetUpdate(true);
        }).SetUpdate(true);
    }
}
