/*
 * Base for modules that turn a module set into an on-hit callback. SumEffects merges all such
 * callbacks into one multicast delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class OnHitBuffModule : ModulePrototype
{
    [Tooltip("Продолжительность бафа")]
    public float Duration;
    public abstract Action<TowerBase, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships);

    /// <summary>
    /// Calls CalculateEffects once for each distinct entry GetType() result among OnHitBuffModule
    /// entries, passing the whole array. Descriptions and relationships are discarded, and the
    /// result is null when there are no such entries.
    /// </summary>
    public static Action<TowerBase, ITarget, float> SumEffects(ModulePrototypeInterLayer[] modules)
    {
        Action<TowerBase, ITarget, float> result = null;
        List<Type> used = new List<Type>();
        List<string> _;
        List<MTrine<Type, Type, bool>> ___;
        foreach (ModulePrototypeInterLayer m in modules)
            if (m.module is OnHitBuffModule)
            {
                if (used.Contains(m.GetType()))
                    continue;
                result += (m.module as OnHitBuffModule).CalculateEffects(modules, out _, out ___);
                used.Add(m.GetType());
            }

        return result;
    }
}
