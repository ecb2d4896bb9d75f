/*
 * Builds a kill callback that grants energy scaled by the target's absolute HP relative to MaxHP
 * and by the unit's EnergyCollect. The rate starts at EnergyIncrease. Other Overkill entries add
 * SelfStackPercent of their rate, EnergyOnKill adds its full rate and EnergyOnHit adds a per-level
 * bonus. Each is logged in modRelationships, with false for the same type and true for the others.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Overkill_1", menuName = "Mode/OnKill/Overkill", order = 1)]
public class Overkill : OnKillModule
{
    [Tooltip("Энергии за убийство за 1 ХП")]
    public float EnergyIncrease;

    [Tooltip("Референсное значение энергии за убийство за 1 ХП")]
    [ReadOnly]
    public float EnergyPerKillRef;

    /// <summary>
    /// Indexed by an EnergyOnHit entry's level minus one, so level 1 reads element 0.
    /// </summary>
    [Tooltip("боус к EnergyPerKill от EnergyOnHit")]
    public float[] EnergyOnHitBonus;

    const float v = 2.25f;
    const float Ec = 1000f;
    const float n = 2f;
    internal override Action<TowerBase, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool fl = false;
        desc = new List<string>();
        string preString = string.Empty; int ModLevelsSum = 0;

        float actualEnergyIncrease = EnergyIncrease;

        for (int m = 0; m < modules.Length; m++)
        {
            // Only the first entry whose GetType() equals this type is skipped; any later match is
            // handled by the checks below.
            if (!fl && modules[m].GetType() == GetType())
            {
                fl = true;
            }
            else
            {
                ModulePrototypeInterLayer mode = modules[m];
                if (modules[m].module is Mirror)
                {
                    var mirrOffset = (modules[m].module as Mirror).GetMirrorValue(modules, m);
                    if (mirrOffset != -1)
                        mode = modules[mirrOffset];
                }
                if (mode.GetType() == typeof(Overkill))
                {
                    actualEnergyIncrease += (mode.module as Overkill).EnergyIncrease * SelfStackPercent;
                    modRelationships.Add(new MTrine<Type, Type, bool>(mode.GetType(), typeof(Overkill), false));
                }
                if (mode.GetType() == typeof(EnergyOnKill))
                {
                    actualEnergyIncrease += (mode.module as EnergyOnKill).EnergyIncrease;
                    modRelationships.Add(new MTrine<Type, Type, bool>(mode.GetType(), typeof(EnergyOnKill), true));
                }
                if (mode.GetType() == typeof(EnergyOnHit))
                {
                    actualEnergyIncrease += EnergyOnHitBonus[mode.level - 1];
                    modRelationships.Add(new MTrine<Type, Type, bool>(mode.GetType(), typeof(EnergyOnHit), true));
                }

                // Adds LevelUp entries to ModLevelsSum; preString is left untouched.
                LevelUp.MakeDescStringForMe(mode, ref ModLevelsSum, ref preString);
            }
        }

        return (tB, t, modifier) =>
        {
            // Uses the absolute value, so a target at -50 HP counts as 50.
            float actualProfit = t.HP < 0 ? -1 * t.HP : t.HP;
            float DamageTreshold = ((UnitTarget)t).gameObject.GetComponent<UnitBase>().EnergyCollect;
            // For example, EnergyCollect 20, rate 0.5, HP -50 and MaxHP 200 give 20 × 0.5 × 50 /
            // 200 = 2.5, rounded up to 3. Any result below 1 becomes 1.
            DamageTreshold *= (actualEnergyIncrease * actualProfit / t.MaxHP);
            DamageTreshold = DamageTreshold < 1 ? 1 : Mathf.Ceil(DamageTreshold);
            tB.Energy += DamageTreshold;
        };
    }

    void OnValidate()
    {
        // An AddOnCost of 400 gives a reference of 400 × 2.25 / 4000 = 0.225.
        EnergyPerKillRef = (AddOnCost * v) / 4000;
    }
}
