using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the tower's shots a chance to hit for a multiple of their damage.
/// </summary>
[CreateAssetMenu(fileName = "CriticalStrike_1", menuName = "Mode/Stats/CriticalStrike", order = 6)]
public class CriticalStrike : StaticBonusModule
{
    [Tooltip("Шанс крита, доля от 1")]
    public float CritChance;
    [Tooltip("Множитель урона крита")]
    public float CritMultiplier;

    /// <summary>
    /// The first CriticalStrike slot gives its full chance; each further one, or a Mirror copying
    /// one, adds its chance * SelfStackPercent. The highest multiplier is used.
    /// </summary>
    internal override Action<TowerStats> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        desc = new List<string>();
        bool firstShow = false;
        float actualChance = CritChance;
        float actualMultiplier = CritMultiplier;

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
            if (mod.module is CriticalStrike)
            {
                actualChance += (mod.module as CriticalStrike).CritChance * SelfStackPercent;
                actualMultiplier = Mathf.Max(actualMultiplier, (mod.module as CriticalStrike).CritMultiplier);
                modRelationships.Add(new MTrine<Type, Type, bool>(mod.GetType(), typeof(CriticalStrike), false));
            }
        }

        return (ts) =>
        {
            ts.CriticalChance += actualChance;
            ts.CriticalMultiler = Mathf.Max(ts.CriticalMultiler, actualMultiplier);
        };
    }
}
