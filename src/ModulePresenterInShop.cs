/*
 * Shows one module in the shop with its icon, quantity badge and level badge. While the module is
 * selected, a radar sweep loops over it. Init sets the icon and badges. SetSelected swaps the
 * frame and starts or stops the RadarCorotine loop, which restarts itself and keeps radarCorotine
 * pointing at the newest run. A click raises ModSelected with a module key, the level text and
 * this presenter.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ModulePresenterInShop : MonoBehaviour
{
    [SerializeField] private UISprite myModeSprite;
    [SerializeField] private UILabel quantityLabel;
    [SerializeField] private UISprite frameSprite;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private UISprite radarSprite;
    [SerializeField] private GameObject crackSprite;

    public event Action<string, string, ModulePresenterInShop> ModSelected;

    private const float timeToRadar = 0.5f;
    private Coroutine radarCorotine;

    public void Init(string modName, bool enable, int quantity, string level)
    {
        ModImageFiller.SliceAndFill(myModeSprite, crackSprite, modName);
        quantityLabel.text = "x" + quantity;
        // The badge is hidden for quantities 0 and 1, so "x1" never appears; a quantity of 3 shows
        // "x3".
        quantityLabel.gameObject.SetActive(quantity != 0 && quantity != 1);
        levelLabel.text = level;
        // The level text is still written when it is "0", but the label is hidden.
        levelLabel.gameObject.SetActive(level != "0");
        gameObject.SetActive(enable);
    }

    public void SetSelected(bool select)
    {
        frameSprite.spriteName = select ? "mod_border_active" : "mod_border";
        if (select)
            radarCorotine = StartCoroutine(RadarCorotine());
        else
        {
            StopCoroutine(radarCorotine);
            radarSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each pass puts the sweep back at y 71 with height 84. It moves the sweep down to -71 - width
    /// over timeToRadar, grows and then shrinks the fill, and pulses the height 84 → 160 → 84 over
    /// 0.25 + 0.25 seconds.
    /// </summary>
    private IEnumerator RadarCorotine()
    {
        radarSprite.fillAmount = 0;
        radarSprite.invert = true;
        radarSprite.gameObject.SetActive(true);
        radarSprite.transform.localPosition = new Vector3(0, 71, 0);
        radarSprite.height = 84;
        radarSprite.transform.DOLocalMoveY(-71 - radarSprite.width, timeToRadar).OnComplete(()=>radarSprite.gameObject.SetActive(false)).SetEase(Ease.Linear);
        DOTween.To(() => radarSprite.fillAmount, x => radarSprite.fillAmount = x, 1,
            radarSprite.width * timeToRadar / (71 + 71 + radarSprite.width)).OnComplete(()=>radarSprite.invert = false).SetEase(Ease.Linear);
        DOTween.To(() => radarSprite.height, x => radarSprite.height = x, 160, 0.25f)
            .SetEase(Ease.Linear).OnComplete(
                () =>
                {
                    DOTween.To(() => radarSprite.height, x => radarSprite.height = x, 84, 0.25f)
                        .SetEase(Ease.Linear);
                });
        // With a width of 20, this wait is 71 / 162 ≈ 0.44 s, and the fill-in and fill-out tweens
        // each last 20 * 0.5 / 162 ≈ 0.06 s.
        yield return new WaitForSeconds(71.0f / (71 + 71 + radarSprite.width));
        DOTween.To(() => radarSprite.fillAmount, x => radarSprite.fillAmount = x, 0,
            radarSprite.width * timeToRadar / (71 + 71 + radarSprite.width)).SetEase(Ease.Linear);
        yield return new WaitForSeconds(timeToRadar);
        // The handle of the new run replaces the old one, so SetSelected(false) stops the pass
        // that is currently active.
        radarCorotine = StartCoroutine(RadarCorotine());
    }

    private void OnClick()
    {
        // The key is the icon's sprite name with "Unstable" added when the crack overlay is
        // visible.
        ModSelected?.Invoke(myModeSprite.spriteName + (crackSprite.activeSelf ? "Unstable" : string.Empty), levelLabel.text,
            this);
    }
}
