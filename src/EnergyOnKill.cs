/*
 * Builds a kill callback that grants a tower energy in proportion to the killed unit's
 * EnergyCollect. The rate starts at EnergyIncrease and is raised when the callback is built. Other
 * EnergyOnKill entries add SelfStackPercent of their rate, Overkill adds its full rate, and
 * EnergyOnHit adds a per-level bonus. Each pairing is recorded in modRelationships.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EnergyOnKill_1", menuName = "Mode/OnKill/EnergyOnKill", order = 1)]
public class EnergyOnKill : OnKillModule
{
    [Tooltip("Энергии за убийство за 1 ХП")]
    public float EnergyIncrease;

    [Tooltip("Референсное значение энергии за убийство за 1 ХП")]
    [ReadOnly]
    public float EnergyPerKillRef;

    /// <summary>
    /// Indexed by an EnergyOnHit entry's level minus one, so it needs one element for each level
    /// that can appear.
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
            // Only the first entry whose GetType() matches is skipped; later matches go on to the
            // stacking checks.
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
                if (mode.GetType() == typeof(EnergyOnKill))
                {
                    actualEnergyIncrease += (mode.module as EnergyOnKill).EnergyIncrease * SelfStackPercent;
                    modRelationships.Add(new MTrine<Type, Type, bool>(mode.GetType(), typeof(EnergyOnKill), false));
                }
                if (mode.GetType() == typeof(Overkill))
                {
                    actualEnergyIncrease += (mode.module as Overkill).EnergyIncrease;
                    modRelationships.Add(new MTrine<Type, Type, bool>(mode.GetType(), typeof(Overkill), true));
                }
                if (mode.GetType() == typeof(EnergyOnHit))
                {
                    actualEnergyIncrease += EnergyOnHitBonus[mode.level - 1];
                    modRelationships.Add(new MTrine<Type, Type, bool>(mode.GetType(), typeof(EnergyOnHit), true));
                }

                // Counts LevelUp entries into ModLevelsSum; preString passes through unchanged.
                LevelUp.MakeDescStringForMe(mode, ref ModLevelsSum, ref preString);
            }
        }

        return (tB, t, modifier) =>
        {
            // The target must be a UnitTarget, or the cast throws InvalidCastException.
            float DamageTreshold = ((UnitTarget)t).gameObject.GetComponent<UnitBase>().EnergyCollect;
            DamageTreshold *= (actualEnergyIncrease * modifier);
            // Grants at least 1 and rounds fractions up. EnergyCollect 10 at rate 0.15 with
            // modifier 1 gives 1.5, granted as 2; a product of 0.5 grants 1.
            DamageTreshold = DamageTreshold < 1 ? 1 : Mathf.Ceil(DamageTreshold);
            tB.Energy += DamageTreshold;
        };
    }

    void OnValidate()
    {
        // Editor reference value from AddOnCost: an AddOnCost of 400 gives 400 × 2.25 / 4000 =
        // 0.225.
        EnergyPerKillRef = (AddOnCost * v) / 4000;
    }
}
