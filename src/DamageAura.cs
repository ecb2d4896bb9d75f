/*
 * Defines an aura module asset whose effect calculation returns an action that leaves tower stats
 * unchanged, along with an empty description list and no module relationships.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "DamageAura_1", menuName = "Mode/Aura/AddDamageAura", order = 6)]
public class DamageAura : AuraModule
{
    static Action<TowerStats> ath;
    internal override Action<TowerStats> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc,out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        desc = new List<string>();
        // The delegate body is empty, so applying it to a TowerStats changes nothing.
        Action<TowerStats> ath = (ts) =>
        {
        };
        return ath;
    }
}
