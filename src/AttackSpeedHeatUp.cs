/*
 * Builds a stacking attack-speed buff that a tower gives itself on each attack. CalculateEffects
 * raises the per-stack bonus from AttackSpeedUp levels and the stack cap from further copies. The
 * returned delegate subscribes to OnAttackTower, and each call adds another handler, so it should
 * run once per tower. Each attack that gets a buff raises every attacker's AttackSpeed by a share
 * of its BaseAttackSpeed. It adds more on level-up, and it takes the stored amounts off and
 * unsubscribes when that buff ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AttackSpeedHeatUp_1", menuName = "Mode/BaseBonus/AttackSpeedHeatUp", order = 1)]
public class AttackSpeedHeatUp : BaseBonusModule
{
    [Tooltip("Время бафа")]
    public float Duration;
    [Tooltip("максимальное количество стаков этого бафа")]
    public int MaxStacks;
    [Tooltip("Доп скорость атаки за каждый выстрел как процент от оригинальной скорости атаки ")]
    public float AttackSpeedPercentBonusPerBuff;
    [Tooltip("Бонус к AttackSpeedPercentBonusPerBuff от AttackSpeedUp в процентах")]
    public float[] AttackSpeedUpBonus;

    internal override Action<TowerBase> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool meFound = false;
        desc = new List<string>();
        string desc1 = string.Empty;
        int countnotobv = 0;
        float actualAttackSpeedPercentBonusPerBuff = AttackSpeedPercentBonusPerBuff;
        int actualMaxStacks = MaxStacks;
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
            if (theModule.GetType() == typeof(AttackSpeedHeatUp))
            {
                // The (int) cast truncates: MaxStacks 5 with SelfStackPercent 0.5 adds 2, not 2.5.
                actualMaxStacks += (int)((theModule.module as AttackSpeedHeatUp).MaxStacks * SelfStackPercent);
            }
            if (theModule.GetType() == typeof(AttackSpeedUp))
            {
                // Indexed by AttackSpeedUp level minus one; a level outside the array's range
                // throws.
                actualAttackSpeedPercentBonusPerBuff += AttackSpeedUpBonus[theModule.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(AttackSpeedUp), true));
            }
            LevelUp.MakeDescStringForMe(theModule, ref countnotobv, ref desc1);
        }
        return (tB) =>
        {
            tB.OnAttackTower += (tB2, t2) =>
            {
                // Uses the base Duration with actualMaxStacks as the stack limit, and a null
                // result adds no bonus for this attack.
                Buff mBuff = Buff.AddBuff(tB2, tB2, GetType(), Duration, actualMaxStacks, BuffTag.None, false, false);
                if (mBuff != null)
                {
                    // mods keeps each attacker's added amount so OnEnd can subtract it, and it is
                    // sized from MyAttackers at this moment.
                    float[] mods = new float[tB2.MyAttackers.Length];
                    for (int i = 0; i < tB2.MyAttackers.Length; i++)
                    {
                        // Example: BaseAttackSpeed 2 with a per-buff bonus of 0.1 adds 0.2.
                        mods[i] = tB2.MyAttackers[i].BaseAttackSpeed * actualAttackSpeedPercentBonusPerBuff;
                        tB2.MyAttackers[i].AttackSpeed += mods[i];
                    }
                    // On level-up the amounts are recomputed from the new BaseAttackSpeed and
                    // added again, and mods is overwritten with the latest values.
                    Action<TowerBase> del = (x) =>
                    {
                        for (int i = 0; i < tB2.MyAttackers.Length; i++)
                        {
                            mods[i] = tB2.MyAttackers[i].BaseAttackSpeed * actualAttackSpeedPercentBonusPerBuff;
                            tB2.MyAttackers[i].AttackSpeed += mods[i];
                        }
                    };
                    tB2.OnLevelUpEvent += del;
                    // Subtracts the values currently in mods and unsubscribes the level-up
                    // handler, so it stops firing after the buff ends.
                    mBuff.OnEnd += () =>
                    {
                        for (int j = 0; j < tB2.MyAttackers.Length; j++)
                        {
                            tB2.MyAttackers[j].AttackSpeed -= mods[j];
                        }
                        tB2.OnLevelUpEvent -= del;
                    };
                }
            };
        };
    }
}
