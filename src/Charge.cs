/*
 * Builds a damage bonus that charges up over time and is cleared when the tower attacks. The
 * returned delegate adds an endless buff to the tower. Its fixed-time update adds one stack of
 * bonus damage to the first attacker every AttackDelay, up to MaxStacks. Each OnAttackTower
 * removes the whole bonus and restarts the count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Charge_1", menuName = "Mode/BaseBonus/Charge", order = 2)]
public class Charge : BaseBonusModule
{
    [Tooltip("Максимальный урон")]
    public float MaxDamage;
    [Tooltip("Максимальное количество стаков")]
    public int MaxStacks;
    [Tooltip("Доп урон за каждый выстрел как процент от урона вышки")]
    [ReadOnly]
    public float DamagePercentBonusPerStack;
    [Tooltip("Бонус к MaxDamage от DamageUp ")]
    public float[] DamageUpBonus;
    [Tooltip("Бонус к MaxDamage от DamageHeatUp ")]
    public float[] DamageHeatUpBonus;

    internal override Action<TowerBase> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool meFound = false;
        desc = new List<string>();
        float actualMaxDamage = MaxDamage;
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
            if (theModule.GetType() == typeof(DamageHeatUp))
            {
                actualMaxDamage += DamageHeatUpBonus[theModule.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(DamageHeatUp), true));
            }
            if (theModule.GetType() == typeof(Charge))
            {
                // Extra copies add their MaxDamage times SelfStackPercent.
                actualMaxDamage += (theModule.module as Charge).MaxDamage * SelfStackPercent;
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(Charge), false));
            }
            if (theModule.GetType() == typeof(DamageUp))
            {
                actualMaxDamage += DamageUpBonus[theModule.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(DamageUp), true));
            }
        }
        return (tB) =>
        {
            Buff mBuff = Buff.AddBuff(tB, tB, GetType(), float.PositiveInfinity, 0, BuffTag.None, true, true);
            if (mBuff != null)
            {
                // Fixed from the first attacker's Damage when the buff is added. Damage 10,
                // actualMaxDamage 0.5 and MaxStacks 5 give 1 per stack and 5 at full charge, so
                // MaxStacks must be positive.
                float bonusDamage = tB.MyAttackers[0].Damage * actualMaxDamage / MaxStacks;
                float summDamage = 0;
                int count = MaxStacks;
                float delay = tB.MyAttackers[0].AttackDelay;
                // t is the earliest Time.time for the next stack, and 0 lets the first stack land
                // on the first update.
                float t = 0;

                mBuff.OnFixedTimeUpdate += () =>
                {
                    if (count > 0 && t < Time.time)
                    {
                        summDamage += bonusDamage;
                        tB.MyAttackers[0].Damage += bonusDamage;
                        count--;
                        // Shows the charge as a percentage: with 3 of 5 stacks left it is 100 - 60
                        // = 40.
                        mBuff.Value = 100f - 100f * ((float)count / (float)MaxStacks);
                        t = Time.time + delay;
                    }
                };
                tB.OnAttackTower += (x, y) =>
                {
                    // summDamage holds exactly what was added, so subtracting it undoes only this
                    // bonus. t is not reset, so a stack can land on the next update if the delay
                    // has passed.
                    tB.MyAttackers[0].Damage -= summDamage;
                    summDamage = 0;
                    count = MaxStacks;
                    mBuff.Value = 0;
                };
            }
        };
    }
    /// <summary>
    /// Unity calls this on load or on an inspector edit, and it keeps the read-only field at
    /// MaxDamage / MaxStacks, for example 0.5 / 5 = 0.1.
    /// </summary>
    private void OnValidate()
    {
        DamagePercentBonusPerStack = MaxDamage / MaxStacks;
    }
}
