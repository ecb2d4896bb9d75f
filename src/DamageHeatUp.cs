/*
 * Bonus module that stacks a timed damage buff on the tower each time it attacks. Every stack adds
 * a share of each attacker's base damage and takes it away when the stack ends. CalculateEffects
 * first adds extra stacks from other DamageHeatUp copies and a larger per-stack share from
 * DamageUp modules, then returns a delegate that subscribes to the tower's attacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DamageHeatUp_1", menuName = "Mode/BaseBonus/DamageHeatUp", order = 2)]
public class DamageHeatUp : BaseBonusModule
{
    [Tooltip("Время бафа")]
    public float Duration;
    [Tooltip ("максимальное количество стаков этого бафа")]
    public int MaxStacks;
    [Tooltip("Доп урон за каждый выстрел как процент от урона вышки")]
    public float DamagePercentBonusPerBuff;

    [Tooltip("Бонус к DamagePercentBonusPerBuff от DamageUp  в процентах")]
    public float[] DamageUpBonus;

    internal override Action<TowerBase> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();

        bool isSelf = false;
        desc = new List<string>();
        float actualDamagePercentBonusPerBuff = DamagePercentBonusPerBuff;
        int actualMaxStacks = MaxStacks;
        string preString = string.Empty;
        int ModLevelsSum = 0;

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

            if (module.GetType() == typeof(DamageHeatUp))
            {
                // Extra stacks are cut down to a whole number: MaxStacks 5 with SelfStackPercent
                // 0.5 adds 2, not 2.5.
                actualMaxStacks += (int)((module.module as DamageHeatUp).MaxStacks * SelfStackPercent);
            }

            if (module.GetType() == typeof(DamageUp))
            {
                // DamageUpBonus is indexed by the DamageUp level - 1 and raises the share that
                // each stack gives.
                actualDamagePercentBonusPerBuff += DamageUpBonus[module.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(DamageUp), true));
            }
            LevelUp.MakeDescStringForMe(module, ref ModLevelsSum, ref preString);
        }

        return delegate (TowerBase tB)
        {
            tB.OnAttackTower += delegate (TowerBase tB2, ITarget t2)
            {
                // Each attack tries to add a stack capped at actualMaxStacks; a null result means
                // no stack was added and no damage changes.
                Buff curHeatUpBuff = Buff.AddBuff(tB2, tB2, GetType(), Duration, actualMaxStacks,
                                                  BuffTag.None, false, false);
                if (curHeatUpBuff != null)
                {
                    // One entry per attacker holds the amount this stack added, so the end handler
                    // can take back the same amount.
                    float[] damageBonus = new float[tB2.MyAttackers.Length];
                    for (int j = 0; j < tB2.MyAttackers.Length; j++)
                    {
                        damageBonus[j] = tB2.MyAttackers[j].BaseDamage * actualDamagePercentBonusPerBuff;
                        tB2.MyAttackers[j].Damage += damageBonus[j];
                    }
                    // After a level up the share is worked out again from the new BaseDamage,
                    // added again and stored over the old entry.
                    Action<TowerBase> det = delegate (TowerBase _)
                    {
                        for (int j = 0; j < tB2.MyAttackers.Length; j++)
                        {
                            damageBonus[j] = tB2.MyAttackers[j].BaseDamage * actualDamagePercentBonusPerBuff;
                            tB2.MyAttackers[j].Damage += damageBonus[j];
                        }
                    };
                    tB2.OnLevelUpEvent += det;
                    // When the stack expires, the level-up handler is removed and each attacker
                    // loses whatever amount its entry holds at that moment.
                    curHeatUpBuff.OnEnd += delegate ()
                    {
                        tB2.OnLevelUpEvent -= det;
                        for (int j = 0; j < tB2.MyAttackers.Length; j++)
                        {
                            tB2.MyAttackers[j].Damage -= damageBonus[j];
                        }
                    };
                }
            };
        };
    }
}
