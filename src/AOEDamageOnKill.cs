/*
 * Builds the damage that an on-kill area blast deals to each target it reaches. CalculateEffects
 * walks the tower's module list once. It folds DamageUp, DamageHeatUp and further copies of this
 * module into one damage percentage, and it captures the first EnergyOnHit, EnergyOnKill and
 * LivesUpOnKill effects it meets. The returned delegate is run per target by
 * AOEOnKillModule.SumEffects: it deals a share of the killed target's MaxHP, then fires the
 * captured effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AOEDamageOnKill_1", menuName = "Mode/AOEOnKill/AOEDamageOnKill", order = 1)]
public class AOEDamageOnKill : AOEOnKillModule
{
    [Tooltip("Урон от взрыва как процент от ХП умершей цели")]
    public float DamagePercentage;
    [Tooltip("Бонус к DamagePercentage от DamageHeatUp в процентах")]
    public float[] DamageHeatUpBonus;
    [Tooltip("Бонус к DamagePercentage от DamageUp в процентах")]
    public float[] DamageUpBonus;
    [Tooltip("Модификатор эффекта EnergyOnHit")]
    public float EnergyOnHitModifier;
    [Tooltip("Модификатор эффекта EnergyOnKill")]
    public float EnergyOnKillModifier;
    [Tooltip("Модификатор эффекта LivesUpOnKill")]
    public float LivesUpOnKillModifier;
    [Tooltip("Модификатор эффекта RaiseDead")]
    public float RaiseDeadModifier;

    /// <summary>
    /// Only the first entry that passes the meFound check is skipped. Every other entry is read for
    /// bonuses and passed to LevelUp.MakeDescStringForMe. A Mirror entry is first swapped for the
    /// entry whose index GetMirrorValue returns; -1 keeps the Mirror entry itself.
    /// </summary>
    public override Action<TowerBase, ITarget, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool meFound = false;
        desc = new List<string>();
        string desc1 = string.Empty;
        int countnotobv = 0;
        Action<TowerBase, ITarget, float, float> EnergyOnHitAction = null;
        Action<TowerBase, ITarget, float> EnergyOnKillAction = null;
        Action<TowerBase, ITarget, float> LivesUpOnKillAction = null;
        Action<TowerBase, ITarget, float> RaiseDeadAction = null;
        float actualDamagePercentage = DamagePercentage;
        float multDamagePercentage = 1;
        float actualAOE = AOE;
        for (int i = 0; i < modules.Length; i++)
        {
            if (!meFound && modules[i].GetType() == GetType())
            {
                meFound = true;
                continue;
            }
            ModulePrototypeInterLayer theModule = modules[i];
            if (modules[i].module is Mirror)
            {
                int indexMirorValue = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (indexMirorValue != -1)
                {
                    theModule = modules[indexMirorValue];
                }
            }
            if (theModule.module is AOEDamageOnKill)
            {
                // Extra copies add their DamagePercentage scaled by SelfStackPercent, so 0.1 plus
                // a copy at SelfStackPercent 0.5 gives 0.15.
                actualDamagePercentage += (theModule.module as AOEDamageOnKill).DamagePercentage * SelfStackPercent;
            }
            if (theModule.module is DamageHeatUp)
            {
                // Bonuses are additive and indexed by level minus one: a level 2 DamageHeatUp adds
                // DamageHeatUpBonus[1], and a level outside 1..array length throws.
                actualDamagePercentage += DamageHeatUpBonus[theModule.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(DamageHeatUp), true));
            }
            if (theModule.module is DamageUp)
            {
                actualDamagePercentage += DamageUpBonus[theModule.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(DamageUp), true));
            }
            if (theModule.module is AOEUp)
            {
                actualAOE += AOEOnKillModule.AOEUpBonus[theModule.level - 1];
            }
            // The null check keeps only the first EnergyOnHit found, so duplicates do not fire it
            // twice per target; its description and relationship outputs are discarded.
            if (theModule.module is EnergyOnHit && EnergyOnHitAction == null)
            {
                List<string> _;
                List<MTrine<Type, Type, bool>> __;
                EnergyOnHitAction = (theModule.module as EnergyOnHit).CalculateEffects(modules, out _, out __);
            }
            if (theModule.module is EnergyOnKill && EnergyOnKillAction == null)
            {
                List<string> _;
                List<MTrine<Type, Type, bool>> __;
                EnergyOnKillAction = (theModule.module as EnergyOnKill).CalculateEffects(modules, out _, out __);
            }
            if (theModule.module is LivesUpOnKill && LivesUpOnKillAction == null)
            {
                List<string> _;
                List<MTrine<Type, Type, bool>> __;
                LivesUpOnKillAction = (theModule.module as LivesUpOnKill).CalculateEffects(modules, out _, out __);
            }
            LevelUp.MakeDescStringForMe(theModule, ref countnotobv, ref desc1);
        }
        actualDamagePercentage *= multDamagePercentage;
        return (tB, killedTarget, t, modifier) =>
        {
            // Example: killed MaxHP 200, actualDamagePercentage 0.1 and modifier 1.5 give 30
            // damage. The as-cast yields null, and the call throws, when t is not a UnitTarget.
            float damageForImpact = killedTarget.MaxHP * actualDamagePercentage * modifier;
            (t as UnitTarget).TakeDamage(damageForImpact, DamageType.NORMAL, tB.MyElement);
            // EnergyOnHit gets the damage just dealt and this module's EnergyOnHitModifier, not
            // the blast modifier.
            EnergyOnHitAction?.Invoke(tB, t, damageForImpact, EnergyOnHitModifier);
            // The comparison is strict, so a target left at exactly 0 HP does not trigger the kill
            // effects here.
            if (t.HP < 0)
            {
                // Kill effects get the blast modifier times this module's own per-effect modifier,
                // for example 1.5 * 0.5 = 0.75.
                EnergyOnKillAction?.Invoke(tB, t, modifier * EnergyOnKillModifier);
                LivesUpOnKillAction?.Invoke(tB, t, modifier * LivesUpOnKillModifier);
                RaiseDeadAction?.Invoke(tB, t, modifier * RaiseDeadModifier);
            }
        };
    }
}
