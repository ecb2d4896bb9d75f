/*
 * Runs a one-shot active skill chosen from static skill data. Start reads the active skill's type,
 * duration and factor and picks the matching button sprites. Activate applies the effect and
 * animates the button and background. DoubleDamage raises attacker damage on towers under UnitsMap
 * through a buff whose end handler takes the bonus back. Energy broadcasts a multiplier to the
 * energy generator for the duration, and Stun nearly freezes and burns each unit's target.
 * Activate relies on Start having filled type, Duration, Factor and UnitsMap first.
 */
using DG.Tweening;
using UnityEngine;

public class DoubleDamage : MonoBehaviour
{
    public GameObject UnitsMap;
    private float Duration;
    private float Factor;
    [SerializeField]
    private UITexture bg;
    [SerializeField]
    private UISprite button;
    [SerializeField]
    private UISprite buttonBack;
    private SkillType type;

    private void Start()
    {
        UnitsMap = GameObject.Find("UnitsMap");
        this.type = SkillStaticData.GetActivSkill();
        // Duration and Factor are cached once here, so Activate uses the values of the skill that
        // was active when this object started.
        this.Duration = SkillStaticData.Duration(this.type);
        this.Factor = SkillStaticData.Factor(this.type);
        // Types not listed here keep whatever sprites the button already has.
        switch (this.type)
        {
            case SkillType.DoubleDamage:
                this.button.spriteName = "gs_double_damage_button";
                this.buttonBack.spriteName = "gs_double_damage_button_gray";
                break;
            case SkillType.Energy:
                this.button.spriteName = "gs_double_energy_button";
                this.buttonBack.spriteName = "gs_double_energy_button_gray";
                break;
            case SkillType.Stun:
                this.button.spriteName = "gs_stun_button";
                this.buttonBack.spriteName = "gs_stun_button_gray";
                break;
        }
    }

    public void Activate()
    {
        var sequence = DOTween.Sequence();
        // The button's fill drains from its current amount to 0 over the skill duration. The
        // background slide appended to the same sequence only starts after this drain ends.
        sequence.Append(DOTween.To(() => { return this.button.fillAmount; }, (x) => { this.button.fillAmount = x; }, 0f, this.Duration));

        switch (this.type)
        {
            case SkillType.DoubleDamage:
                var units = UnitsMap.GetComponentsInChildren<TowerBase>();
                foreach (var item in units)
                {
                    var tb = item;
                    // Towers without attackers get no buff.
                    if (tb.MyAttackers.Length > 0)
                    {
                        var curBuff = Buff.AddBuff(tb, tb, GetType(), Duration, 1, BuffTag.None, false, false);
                        // When AddBuff returns null, no bonus is applied to this tower.
                        if (curBuff != null)
                        {
                            // Bonuses are stored per attacker so the end handler subtracts exactly
                            // what was added. With BaseDamage 40 and Factor 1, each attacker gains
                            // 40 and loses 40 when the buff ends.
                            var DamageBonus = new float[tb.MyAttackers.Length];
                            for (var i = 0; i < tb.MyAttackers.Length; i++)
                            {
                                DamageBonus[i] = tb.MyAttackers[i].BaseDamage * this.Factor;
                                tb.MyAttackers[i].Damage += DamageBonus[i];
                            }
                            // On each level-up while the buff lasts, the stored bonus is added to
                            // the attackers' damage again.
                            System.Action<TowerBase> levelUpAction = (TowerBase _) =>
                            {
                                for (var i = 0; i < tb.MyAttackers.Length; i++)
                                {
                                    tb.MyAttackers[i].Damage += DamageBonus[i];
                                }
                            };
                            tb.OnLevelUpEvent += levelUpAction;
                            // When the buff ends, the stored bonuses are subtracted once and the
                            // level-up handler is removed so it stops adding.
                            curBuff.OnEnd += () =>
                            {
                                for (var i = 0; i < tb.MyAttackers.Length; i++)
                                {
                                    tb.MyAttackers[i].Damage -= DamageBonus[i];
                                }
                                tb.OnLevelUpEvent -= levelUpAction;
                            };
                        }
                    }
                }
                break;
            case SkillType.Energy:
                StartCoroutine(this.EnergyCoroutine(this.Duration));
                break;
            case SkillType.Stun:
                var unitsArr = UnitsMap.GetComponentsInChildren<UnitBase>();
                foreach (var ub in unitsArr)
                {
                    // The buff is placed on the unit's target, with no tower as its source.
                    var mBuff = Buff.AddBuff(ub.myTarget, (TowerBase)null, GetType(), Duration, 1, BuffTag.None, false, false);
                    if (mBuff != null)
                    {
                        EffectsVisualManager.Link.AddBurn(ub.myTarget);
                        EffectsVisualManager.Link.AddStunVisual(ub.myTarget);
                        // Each fixed step deals Factor of the unit's MaxHP per second, scaled by
                        // fixedDeltaTime. With MaxHP 200 and Factor 0.1, that is 20 damage per
                        // second.
                        mBuff.OnFixedTimeUpdate += () => { mBuff.MyBase.TakeDamage(ub.MaxHP * this.Factor * Time.fixedDeltaTime, DamageType.FIX_DAMAGE); };
                        // Multiplying by 0.0001 nearly stops movement. The end handler divides by
                        // the same number to restore the speed.
                        mBuff.MyMovement.MoveSpeed *= 0.0001f;
                        mBuff.OnEnd += () =>
                        {
                            mBuff.MyMovement.MoveSpeed /= 0.0001f;
                            EffectsVisualManager.Link.RemoveBurn(ub.myTarget);
                            EffectsVisualManager.Link.RemoveStunVisual(ub.myTarget);
                        };
                    }
                }
                break;
        }

        // After the drain, the background slides right by its own width over one second.
        sequence.Append(DOTween.To(() => { return this.bg.transform.localPosition; }, 
                                    (x) => { this.bg.transform.localPosition = x; }, 
                                    new Vector3(this.bg.transform.localPosition.x + this.bg.width, 
                                                      this.bg.transform.localPosition.y,
                                                      this.bg.transform.localPosition.z), 
                                    1f));        
    }

    System.Collections.IEnumerator EnergyCoroutine(float Duration)
    {
        // The factor applies to energy gains until the wait ends, and then 1 restores normal
        // gains.
        Messenger<float>.Broadcast("SetEnergyFactor", Factor);
        yield return new WaitForSeconds(Duration);
        Messenger<float>.Broadcast("SetEnergyFactor", 1f);
    }
}
