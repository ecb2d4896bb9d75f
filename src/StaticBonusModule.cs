using System;
using System.Collections.Generic;

/// <summary>
/// Module that changes the tower's stats once, when they are built, rather than acting in battle.
/// </summary>
public abstract class StaticBonusModule : ModulePrototype
{
    internal abstract Action<TowerStats> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships);

    /// <summary>
    /// Builds each module type only once; every one gets the full module list and counts its own
    /// duplicates itself. Null when no slot holds such a module.
    /// </summary>
    public static Action<TowerStats> SumEffects(ModulePrototypeInterLayer[] modules)
    {
        Action<TowerStats> del = null;
        List<Type> usedModulesTypes = new List<Type>();
        foreach (ModulePrototypeInterLayer m in modules)
        {
            if (m.module is StaticBonusModule)
            {
                if (usedModulesTypes.Contains(m.GetType()))
                    continue;
                del += (m.module as StaticBonusModule).CalculateEffects(modules, out _, out _);
                usedModulesTypes.Add(m.GetType());
            }
        }
        return del;
    }
}
