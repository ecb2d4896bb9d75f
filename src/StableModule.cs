/*
 * Bonus module whose CalculateEffects returns an empty description, no relationships and an action
 * that does nothing, so in this code installing it makes no change to the tower.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StabileModule_1", menuName = "Mode/BaseBonus/StabileModule", order = 4)]
public class StableModule : BaseBonusModule
{
    internal override Action<TowerBase> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();

        desc = new List<string>();
        Action<TowerBase> ata = delegate (TowerBase tB)
        {
        };

        return ata;
    }
}
