/*
 * Bonus module that stacks a timed range buff on the first attacker with each shot.
 * CalculateEffects adds extra stacks from other RangeHeatUp copies and a larger per-stack share
 * from RangeUp, and half as much from AOEUp. It then returns a delegate that subscribes to the
 * tower's attacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RangeHeatUp_1", menuName = "Mode/BaseBonus/RangeHeatUp", order = 5)]
public class RangeHeatUp : BaseBonusModule
{
    [Tooltip("Время бафа")]
    public float Duration;
    [Tooltip("Максимальное количество стаков этого бафа")]
    public int MaxStacks;
    [Tooltip("Доп ренджа за каждый выстрел как процент от оригинальной ренджи ")]
    public float RangePercentBonusPerBuff;

    [Tooltip("Бонус к RangePercentBonusPerBuff от RangeUp в процентах")]
    public float[] RangeUpBonus;

    internal override Action<TowerBase> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool isSelf = false;
        desc = new List<string>();
        string preString = string.Empty;
        int ModLevelsSum = 0;
        float actualRangePercentBonusPerBuff = RangePercentBonusPerBuff;
        int actualMaxStacks = MaxStacks;

        for (int i = 0; i < modules.Length; i++)
        {
            if (!isSelf && modules[i].GetType() == GetType())
            {
                isSelf = true;
                continue;
            }

            var module = modules[i];
            if (modules[i].module is Mirror)
            {
                int v = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (v != -1)
                {
                    module = modules[v];
                }
            }

            if (module.GetType() == typeof(RangeHeatUp))
            {
                // Extra stacks are cut down to a whole number, as in DamageHeatUp.
                actualMaxStacks += (int)((module.module as RangeHeatUp).MaxStacks * SelfStackPercent);
            }

            if (module.GetType() == typeof(AOEUp))
            {
                // AOEUp gives half the RangeUp bonus at the same level: a bonus of 0.1 becomes
                // 0.05.
                actualRangePercentBonusPerBuff += RangeUpBonus[module.level - 1] / 2;
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(AOEUp), true));
            }

            if (module.GetType() == typeof(RangeUp))
            {
                actualRangePercentBonusPerBuff += RangeUpBonus[module.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(RangeUp), true));
            }

            LevelUp.MakeDescStringForMe(module, ref ModLevelsSum, ref preString);
        }

        return delegate (TowerBase tB)
        {
            tB.OnAttackTower += delegate (TowerBase tB2, ITarget t2)
             {
                 // Each attack tries to add a stack capped at actualMaxStacks; null means no stack
                 // and no range change.
                 Buff curHeatUpBuff = Buff.AddBuff(tB2, tB2, GetType(), Duration, actualMaxStacks,
                                                  BuffTag.None, false, false);
                 if (curHeatUpBuff != null)
                 {
                     // The bonus is taken from the current MaxRange, so stacks compound: 100 with
                     // 0.1 becomes 110, and the next stack adds 11.
                     float RangeBonus = tB2.MyAttackers[0].MaxRange * actualRangePercentBonusPerBuff;
                     (tB2.MyAttackers[0] as ModuleAttacker).MaxRange += RangeBonus;
                     // After a level up, the same fixed RangeBonus is added to MaxRange again.
                     Action<TowerBase> det = delegate (TowerBase _)
                     {
                         (tB2.MyAttackers[0] as ModuleAttacker).MaxRange += RangeBonus;
                     };
                     tB2.OnLevelUpEvent += det;
                     // When the stack ends, RangeBonus is taken off once and the level-up handler
                     // is removed.
                     curHeatUpBuff.OnEnd += delegate ()
                     {
                         (tB2.MyAttackers[0] as ModuleAttacker).MaxRange -= RangeBonus;
                         tB2.OnLevelUpEvent -= det;
                     };
                 }
             };
        }; 
    }
}
