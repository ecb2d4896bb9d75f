/*
 * Base for modules that turn a module set into an on-kill callback. SumEffects combines them into
 * one multicast delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class OnKillModule : ModulePrototype
{
    internal abstract Action<TowerBase, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships);

    /// <summary>
    /// Invokes CalculateEffects once for each distinct entry GetType() result among OnKillModule
    /// entries, passing the full array and discarding the out lists. Returns null when none match.
    /// </summary>
    public static Action<TowerBase, ITarget, float> SumEffects(ModulePrototypeInterLayer[] modules)
    {
        Action<TowerBase, ITarget, float> result = null;
        List<Type> used = new List<Type>();
        List<string> _;
        List<MTrine<Type, Type, bool>> ___;
        foreach (ModulePrototypeInterLayer m in modules)
            if (m.module is OnKillModule)
            {
                if (used.Contains(m.GetType()))
                    continue;
                result += (m.module as OnKillModule).CalculateEffects(modules, out _, out ___);
                used.Add(m.GetType());
            }
        return result;
    }
}
