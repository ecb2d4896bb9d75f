/*
 * Base for modules that act on hit. SumEffects asks each distinct OnHitModule type in the list to
 * build its action over the whole list. It chains the results into one multicast delegate, which
 * is null when the list has no on-hit modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class OnHitModule : ModulePrototype
{
    internal abstract Action<TowerBase, ITarget, float, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships);

    public static Action<TowerBase, ITarget, float, float> SumEffects(ModulePrototypeInterLayer[] modules)
    {
        Action<TowerBase, ITarget, float, float> Result = null;

        List<Type> calculatedMod = new List<Type>();

        foreach (var mInter in modules)
        {
            if (mInter.module is OnHitModule)
            {
                // Each type is built only once, from its first entry, because its CalculateEffects
                // already stacks every later copy; building it again would apply the stacked
                // effect twice.
                if (calculatedMod.Contains(mInter.module.GetType()))
                    continue;
                Result += (mInter.module as OnHitModule).CalculateEffects(modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships);
                calculatedMod.Add(mInter.module.GetType());
            }
        }

        return Result;
    }
}
