using System;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "SpeedAura_1", menuName = "Mode/Aura/AddSpeedAura", order = 8)]
public class SpeedAura : AuraModule
{
    internal override Action<TowerStats> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        desc = new List<string>();
        // The aura acts on the towers around it through the Aura component, so the tower's own
        // stats stay as they are.
        Action<TowerStats> ath = (ts) =>
        {
        };
        return ath;
    }
}
