/*
 * Adds to the share of energy returned when a tower is sold. SumBonus adds the bonus of every
 * Recycle slot and of every Mirror whose copied slot holds a Recycle. CalculateEffects returns an
 * action that raises sellPercent by that sum, capped at 1. GetInteractionString shows the same
 * sum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Returns more energy when the tower is sold.
/// </summary>
[CreateAssetMenu(fileName = "Recycle_1", menuName = "Mode/Special/Recycle", order = 3)]
public class Recycle : StaticBonusModule
{
    [Tooltip("Добавка к доле возврата энергии при продаже")]
    public float SellPercentBonus;

    /// <summary>
    /// Every Recycle slot, or Mirror copying one, adds its bonus; the share never passes 1.
    /// </summary>
    internal override Action<TowerStats> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        desc = new List<string>();
        // The sum is taken once, here, and captured, so the returned action adds the same amount
        // each time it runs.
        float bonus = SumBonus(modules);
        return (ts) =>
        {
            // With sellPercent 0.5 and two slots of 0.3, 0.5 + 0.6 = 1.1 is cut to 1.
            ts.sellPercent = Mathf.Min(1, ts.sellPercent + bonus);
        };
    }

    public string GetInteractionString(ModulePrototypeInterLayer[] modules, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        return "Recycle\n" + GetBasicStatsString(modules) + $"SellPercentBonus:{SumBonus(modules)}" + "\n" + GetCostString(modules);
    }

    private float SumBonus(ModulePrototypeInterLayer[] modules)
    {
        float bonus = 0;
        for (int i = 0; i < modules.Length; i++)
        {
            var mod = modules[i];
            // A Mirror stands for the slot it copies. When there is none, mod stays the Mirror and
            // adds nothing.
            if (modules[i].module is Mirror)
            {
                int mirrorValue = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (mirrorValue != -1)
                {
                    mod = modules[mirrorValue];
                }
            }
            if (mod.module is Recycle)
            {
                // Each slot adds its own asset's value, so slots of different levels add different
                // amounts.
                bonus += (mod.module as Recycle).SellPercentBonus;
            }
        }
        return bonus;
    }
}
