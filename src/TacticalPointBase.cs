/*
 * Whenever stats are set, applies comboMods to the tower's attackers: attack-speed module levels
 * are summed into one speed bonus, AOE-on-kill modules enlarge each attacker's AOE range, and each
 * PercentDamage module attaches an on-hit effect to the slowest attacker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Башня, применяющая бонусы установленных модулей к своему оружию.
/// </summary>
public class TacticalPointBase : TowerBase
{
    public override void SpawnEnd()
    {
        base.SpawnEnd();
    }

    public override void SetStats(TowerStats stats)
    {
        base.SetStats(stats);
        int MultiIntAttackSpeed = 0;
        int MultiIntDamage = 0;

        foreach (var mod in this.comboMods)
        {
            if (mod.module is AttackSpeedUp)
            {
                MultiIntAttackSpeed += mod.module.level;
            }
            if (mod.module is AOEDamageOnKill)
            {
                for (int i = 0; i < MyAttackers.Length; i++)
                {
                    if (MyAttackers[i] == null)
                    {
                        continue;
                    }

                    // Grows from the current range, so several such modules compound: two level-3
                    // modules give 1.15 * 1.15, about 1.32 times the range.
                    MyAttackers[i].AOERange += MyAttackers[i].AOERange *
                        ((mod.module.level - 1) * 0.075f);

                }
            }

            if (mod.module is PercentDamage)
            {
                ModulePrototypeInterLayer modInt = new ModulePrototypeInterLayer();
                modInt.module = mod.module;
                modInt.IsModStable = true;

                // Finds the attacker with the lowest AttackSpeed below 3000; if none qualifies,
                // index 0 is used.
                float min = 3000;
                int number = 0;

                for (int i = 0; i < myAttackers.Length; i++)
                {
                    if (myAttackers[i] == null)
                    {
                        continue;
                    }
                    if (myAttackers[i].AttackSpeed < min)
                    {
                        min = myAttackers[i].AttackSpeed;
                        number = i;
                    }
                }

                List<string> successfulEffects; 
                List<MTrine<Type, Type, bool>> combosActivated;
                // Each hit rebuilds the module's effects via CalculateEffects and invokes the
                // returned delegate with this tower; each SetStats call subscribes one more
                // handler.
                if (myAttackers[number] != null)
                    (myAttackers[number] as ModuleAttacker).OnHit += (target, dmg, modifier) => 
                    (mod.module as PercentDamage).CalculateEffects(new ModulePrototypeInterLayer[] { modInt }, 
                        out successfulEffects, out combosActivated)(this, target, dmg, modifier);
            }
        }


        for (int i = 0; i < MyAttackers.Length; i++)
        {
            if (MyAttackers[i] == null)
            {
                continue;
            }
            // Offset here is 2 rather than 1: a speed level sum of 4 adds 15% of base, a sum of 0
            // takes away 15%.
            MyAttackers[i].AttackSpeed += MyAttackers[i].BaseAttackSpeed * ((MultiIntAttackSpeed - 2) * 0.075f);
        }
    }
}
