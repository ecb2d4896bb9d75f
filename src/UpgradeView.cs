/*
 * Renders one tower upgrade card. Init looks up the Upgrade for an UpgradeData, tints the
 * background by rarity and stacks only the nonzero damage, attack speed and range rows. Animate
 * reveals the card with a particle burst, a scale-and-fade-in and an overlay pulse, then
 * optionally calls back. Activate fades the selection highlight separately.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class UpgradeView : MonoBehaviour
{

    [SerializeField]
    private UILabel damageValue;
    [SerializeField]
    private UILabel attackSpeedValue;
    [SerializeField]
    private UILabel rangeValue;
    [SerializeField]
    private UITexture bg;
    [SerializeField]
    private UITexture animationPart;
    [SerializeField]
    private UILabel upgradeTitle;
    [SerializeField]
    private ParticleSystem ps;
    [SerializeField]
    private UIWidget selector;
    private Upgrade upgrade;

    public UpgradeData SelectUpgradeData;

    /// <summary>
    /// Resets the card to invisible and zero scale so every reveal starts from nothing.
    /// </summary>
    public void Animate(float timeToAnimate, Action<UpgradeView> afterAnimation, bool needToExecute, float delayTime)
    {
        bg.alpha = 0;
        selector.alpha = 0;
        bg.transform.localScale = Vector3.zero;
        StartCoroutine(AnimateCorotine(timeToAnimate, afterAnimation, needToExecute, delayTime));
    }

    IEnumerator AnimateCorotine(float timeToAnimate, Action<UpgradeView> afterAnimation, bool needToExecute, float delayTime)
    {

                if (delayTime != 0)
                {
                    yield return new WaitForSeconds(delayTime);
                }
                ps.Play();
                // Waits for the particle system's configured duration, not for its particles to
                // die out.
                yield return new WaitForSeconds(ps.main.duration);
                bg.transform.DOScale(1, timeToAnimate);
                // Example: timeToAnimate 0.8 fades in over 0.8 s, then pulses up to 1.2 scale and
                // back in 0.2 s each.
                DOTween.To(() => bg.alpha, x => bg.alpha = x, 1, timeToAnimate).OnComplete(() => {
                    animationPart.width = bg.width;
                    animationPart.height = bg.height;
                    animationPart.gameObject.SetActive(true);
                    animationPart.transform.DOScale(1.2f, timeToAnimate/4).OnComplete(() => {
                        animationPart.transform.DOScale(1f, timeToAnimate/4).OnComplete(() => 
                    {
                        animationPart.gameObject.SetActive(false);
                        // With needToExecute false the animation still plays but the caller is not
                        // notified.
                        if (needToExecute)
                        {
                            afterAnimation?.Invoke(this);
                        }
                    });
                });
                });
        
    }

    public void Activate(bool activate)
    {
        // Fades the highlight fully in or out over 0.3 s.
        DOTween.To(() => selector.alpha, x => selector.alpha = x, activate ? 1 : 0, 0.3f);
    }

    public void Init(UpgradeData upgradeData)
    {
        SelectUpgradeData = upgradeData;
        upgrade = ScriptableObjectDatabase.Link.GetUpgradeByData(SelectUpgradeData);
        List<Transform> effects = new List<Transform>();

        // Other rarities keep the previous background color.
        switch (SelectUpgradeData.upgradeType)
        {
            case UpgradeType.Common:
                bg.color = new Color(0.248f, 0.823f, 0.917f);
                break;
            case UpgradeType.Rare:
                bg.color = Color.yellow;
                break;
            case UpgradeType.Legendary:
                bg.color = Color.magenta;
                break;
                
        }

        // The key comes from the enum name, e.g. Panels/Rare_tower_upgrade.
        upgradeTitle.text = I2.Loc.ScriptLocalization.Get("Panels/" + SelectUpgradeData.upgradeType + "_tower_upgrade");
        // Copied after the switch so the pulse overlay matches the rarity tint.
        animationPart.color = bg.color;

        damageValue.gameObject.SetActive(upgrade.DamageBonus(SelectUpgradeData.upgradeType) != 0);
        attackSpeedValue.gameObject.SetActive(upgrade.AtkSpeedBonus(SelectUpgradeData.upgradeType) != 0);
        rangeValue.gameObject.SetActive(upgrade.RangeBonus(SelectUpgradeData.upgradeType) != 0);

        if (damageValue.gameObject.activeSelf)
        {
            // An NGUI color tag plus the bonus rounded to two decimals as a percent: 0.25 shows
            // +25%, -0.5 shows -50%.
            damageValue.text = (upgrade.DamageBonus(SelectUpgradeData.upgradeType) > 0 ? "[00ff00]+" : "[ff0000]") + Math.Round(upgrade.DamageBonus(SelectUpgradeData.upgradeType), 2) * 100 + "%[-]";
            effects.Add(damageValue.transform);
        }
        if (attackSpeedValue.gameObject.activeSelf)
        {
            attackSpeedValue.text = (upgrade.AtkSpeedBonus(SelectUpgradeData.upgradeType) > 0 ? "[00ff00]+" : "[ff0000]") + Math.Round(upgrade.AtkSpeedBonus(SelectUpgradeData.upgradeType), 2) * 100 + "%[-]";
            effects.Add(attackSpeedValue.transform);
        }
        if (rangeValue.gameObject.activeSelf)
        {
            rangeValue.text = (upgrade.RangeBonus(SelectUpgradeData.upgradeType) > 0 ? "[00ff00]+" : "[ff0000]") + Math.Round(upgrade.RangeBonus(SelectUpgradeData.upgradeType), 2) * 100 + "%[-]";
            effects.Add(rangeValue.transform);
        }

        // Needs at least one nonzero bonus, as the first row is always placed. Three rows sit at
        // 72, -10 and -92; two at 41 and -41; one at -10.
        effects[0].localPosition = effects.Count == 3? new Vector3(0,72,0) : effects.Count == 2? new Vector3(0, 41, 0) : new Vector3(0, -10, 0);

        for (int i = 1; i < effects.Count; i++)
        {
            // Each later row is 82 units below the one before.
            effects[i].localPosition = new Vector3(0, effects[i - 1].localPosition.y - 82, 0);
        }
    }
    
}
