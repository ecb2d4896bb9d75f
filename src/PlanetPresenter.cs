/*
 * Acts as a map button for one planet. It shows the star count out of 30 and a progress ring, and
 * locks itself when stars is -1. Locking disables the collider, fades in the locker and tweens the
 * listed widgets to grey. stats and myPlanetSprite are public because PlanetPanel.SetPlanet reads
 * them.
 */
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class PlanetPresenter : MonoBehaviour
{
    [SerializeField] private Collider myCollider;
    [SerializeField] private UILabel progress;
    [SerializeField] private List<UIWidget> changeColorItem;
    [SerializeField] private UISprite locker;
    [SerializeField] private UISprite spriteProgress;
    [SerializeField] private GameObject comingSoon;
    public UITexture myPlanetSprite;
    public PlanetSciptableObject stats;

    private float lockAnimationTime = 0.5f;

    public void Init(int stars, int missionsComplete)
    {
        progress.gameObject.SetActive(true);
        comingSoon.gameObject.SetActive(false);
        // A negative count shows as zero, so a locked planet reads "0/30".
        progress.text = (stars >= 0 ? stars : 0) + "/30";
        // Each completed mission takes 0.025 off a 0.25 base, so 4 missions give 0.15.
        spriteProgress.fillAmount = 0.25f - missionsComplete * 0.025f;
        SetLock(stars == -1);
    }

    private void SetLock(bool toLock)
    {
        myCollider.enabled = !toLock;
        // Unlocking tweens the same values back to alpha 0 and white over the same time.
        DOTween.To(() => locker.alpha, x => locker.alpha = x, toLock ? 1 : 0, lockAnimationTime);
        foreach (UIWidget uiw in changeColorItem)
            DOTween.To(() => uiw.color, x => uiw.color = x, toLock ? Color.gray : Color.white, lockAnimationTime);
    }

    public void SetActive(bool activate)
    {
        gameObject.SetActive(activate);
    }
}
