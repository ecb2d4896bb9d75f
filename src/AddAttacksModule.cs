/*
 * Defines the module kind that adds extra attacks. Each subclass turns the module list into an
 * attack delegate, and SumEffects chains those delegates into one multicast delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AddAttacksModule : ModulePrototype
{
    /// <summary>
    /// Implementations receive the tower's already-summed hit, buff, kill and AOE-kill delegates so
    /// that the extra attack can fire them too. desc returns description text and modRelationships
    /// returns module pairings.
    /// </summary>
    public abstract Action<TowerBase, ITarget, float, float, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, Action<TowerBase, ITarget, float, float> onHit, Action<TowerBase, ITarget, float> onHitBuff, Action<TowerBase, ITarget, float> onKill, Action<TowerBase, ITarget, float, float> aOEOnKill, out List<MTrine<Type, Type, bool>> modRelationships);
    /// <summary>
    /// Returns null when no entry holds an AddAttacksModule. An entry whose own type was seen
    /// earlier is skipped, and both description outputs are discarded.
    /// </summary>
    internal static Action<TowerBase, ITarget, float, float, float> SumEffects(ModulePrototypeInterLayer[] modules, Action<TowerBase, ITarget, float, float> onHit, Action<TowerBase, ITarget, float> onHitBuff, Action<TowerBase, ITarget, float> onKill, Action<TowerBase, ITarget, float, float> aOEOnKill)
    {
        Action<TowerBase, ITarget, float, float, float> result = null;
        List<Type> passed = new List<Type>();
        foreach (var item in modules)
        {
            if (item.module is AddAttacksModule)
            {
                if (passed.Contains(item.GetType()))
                    continue;
                result += (item.module as AddAttacksModule).CalculateEffects(modules, out _, onHit, onHitBuff, onKill, aOEOnKill, out _);
                passed.Add(item.GetType());
            }
        }
        return result;
    }
}
