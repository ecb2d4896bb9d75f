/*
 * Base for tower-wide bonus modules, plus a combiner that merges one CalculateEffects delegate per
 * distinct entry type into a single Action<TowerBase>, or null when none exist.
 */
using System;
using System.Collections.Generic;

public abstract class BaseBonusModule : ModulePrototype
{
    internal abstract Action<TowerBase> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships);

    public static Action<TowerBase> SumEffects(ModulePrototypeInterLayer[] modules)
    {
        Action<TowerBase> del = null;
        List<Type> usedModulesTypes = new List<Type>();
        foreach (ModulePrototypeInterLayer m in modules)
        {
            if (m.module is BaseBonusModule)
            {
                // Later entries of a used type are skipped, since the first entry's
                // CalculateEffects accounts for the copies.
                if (usedModulesTypes.Contains(m.GetType()))
                    continue;
                del += (m.module as BaseBonusModule).CalculateEffects(modules, out _, out _);
                usedModulesTypes.Add(m.GetType());
            }
        }
        return del;
    }
}
