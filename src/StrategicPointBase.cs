/*
 * After spawning, totals the levels of attack-speed and damage modules in comboMods and raises
 * each attacker's current stats by a share of its base stats.
 */
using UnityEngine;

public class StrategicPointBase : TowerBase
{
    public override void SpawnEnd()
    {
        base.SpawnEnd();

        int MultiIntAttackSpeed = 0;
        int MultiIntDamage = 0;
        int c;

        foreach (var module in this.comboMods)
        {
            // Modules are looked up by sprite name and level; DamageFromEnergy and DamageHeatUp
            // levels both count toward the damage total.
            ModulePrototype tempModule = ScriptableObjectDatabase.GetModuleS(module.SpriteName, module.level);

            if (tempModule is AttackSpeedUp)
            {
                MultiIntAttackSpeed += tempModule.level;
            }
            if (tempModule is DamageFromEnergy || tempModule is DamageHeatUp)
            {
                MultiIntDamage += tempModule.level;
            }

        }

        for (c = 0; c < MyAttackers.Length; c++)
        {
            if (MyAttackers[c] == null)
            {
                continue;
            }
            // Bonus is (sum - 1) * 7.5% of base, capped at 60% above 9: a level sum of 3 gives
            // +15%, a sum of 0 gives -7.5%.
            if (MultiIntAttackSpeed > 9)
            {
                MyAttackers[c].AttackSpeed += MyAttackers[c].BaseAttackSpeed * 0.6f;
            }
            else
            {
                MyAttackers[c].AttackSpeed +=
                    MyAttackers[c].BaseAttackSpeed * ((MultiIntAttackSpeed - 1) * 0.075f);
            }

        }

        for (c = 0; c < MyAttackers.Length; c++)
        {
            if (MyAttackers[c] == null)
            {
                continue;
            }
            // Same formula and cap as attack speed.
            if (MultiIntDamage > 9)
            {
                MyAttackers[c].Damage += MyAttackers[c].BaseDamage * 0.6f;
            }
            else
            {
                MyAttackers[c].Damage +=
                    MyAttackers[c].BaseDamage * ((MultiIntDamage - 1) * 0.075f);
            }
        }
    }
}
