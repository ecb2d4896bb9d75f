/*
 * Deals extra damage on hit as a share of the target's HP. CalculateEffects raises the share from
 * DamageUp entries and switches from current HP to maximum HP when a second PercentDamage is
 * present. It also evaluates the first EnergyOnHit so energy is granted for the extra damage. The
 * returned closure adds a tagged buff and applies the damage only when that buff is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PercentDamage_1", menuName = "Mode/OnHit/PercentDamage", order = 2)]
public class PercentDamage : OnHitModule
{
    [Tooltip("Процент от Хп каторый нанесется доп уроном за каждую единицу базового урона")]
    public float BasePercent;

    [Tooltip("Бонус к BasePercent от DamageUp в процентах")]
    public float[] DamageUpBonus;

    [Tooltip("модификатор эффекта EnergyOnHit")]
    public float EnergyOnHitModifier;


    internal override Action<TowerBase, ITarget, float, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        bool firstShow = false;
        desc = new List<string>();
        string mergeString = string.Empty;
        int weight = 0;
        modRelationships = new List<MTrine<Type, Type, bool>>();
        float actualPercent = BasePercent;
        bool FromMaxHp = false;

        Action<TowerBase, ITarget, float, float> EnAction = null;

        int countPercent = 0;

        for (int i = 0; i < modules.Length; i++)
        {
            if (!firstShow && modules[i].GetType() == GetType())
            {
                firstShow = true;
                continue;
            }
            var mod = modules[i];
            if (modules[i].module is Mirror)
            {
                int mirrorValue = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (mirrorValue != -1)
                {
                    mod = modules[mirrorValue];
                }
            }

            // Exact type comparison, so only DamageUp itself matches, not subclasses.
            if (mod.GetType() == typeof(DamageUp))
            {
                actualPercent += DamageUpBonus[mod.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(mod.GetType(), typeof(DamageUp), true));
            }

            if (mod.GetType() == typeof(PercentDamage))
            {
                // The first extra copy turns on MaxHP scaling and is recorded as true; later
                // copies change nothing but are recorded as false.
                if (countPercent < 1)
                {
                    FromMaxHp = true;
                    modRelationships.Add(new MTrine<Type, Type, bool>(mod.GetType(), typeof(PercentDamage), true));
                }
                else
                {
                    modRelationships.Add(new MTrine<Type, Type, bool>(mod.GetType(), typeof(PercentDamage), false));
                }

                countPercent += 1;
            }


            if (mod.GetType() == typeof(EnergyOnHit) && EnAction == null)
            {
                List<string> desc2;
                List<MTrine<Type, Type, bool>> tr2;
                EnAction = (mod.module as EnergyOnHit).CalculateEffects(modules, out desc2, out tr2);
            }

            LevelUp.MakeDescStringForMe(mod, ref weight, ref mergeString);
        }

        Action<TowerBase, ITarget, float, float> Result = delegate (TowerBase tB, ITarget t, float dmg, float modifier)
        {
            // The buff has a float.MaxValue lifetime and the PercentDamage tag; a null result
            // skips the damage.
            Buff mBuff = Buff.AddBuff(t, tB, GetType(), float.MaxValue, 1, BuffTag.PercentDamage);
            if (mBuff != null)
            {
                float percentOfDMG;
                if (FromMaxHp)
                {
                    // Example: HP 200, MaxHP 500, share 0.05 and modifier 1 give 25 from MaxHP or
                    // 10 from current HP.
                    percentOfDMG = t.MaxHP * actualPercent * modifier;
                }
                else
                {
                    percentOfDMG = t.HP * actualPercent * modifier;
                }

                (t as UnitTarget).TakeDamage(percentOfDMG, DamageType.NORMAL, tB.MyElement);
                // EnergyOnHit receives the percent damage and EnergyOnHitModifier as its fourth
                // argument.
                EnAction?.Invoke(tB, t, percentOfDMG, EnergyOnHitModifier);
            }


        };
        return Result;
    }
}
