/*
 * After the base level setup, the first attacker gets one hit handler per PercentDamage combo
 * module. Each handler is built through CalculateEffects from a stable copy of that module and
 * called with this drone, the target, the damage and the modifier.
 */
using System.Collections.Generic;

public class RocketDronesBase : DronesBase
{
    public override void SetLevel(int level)
    {
        base.SetLevel(level);
        foreach (ModulePrototypeInterLayer md in comboMods)
        {
            if (md.module is PercentDamage)
            {
                List<string> foo;
                List<MTrine<System.Type, System.Type, bool>> foo2;

                ModulePrototypeInterLayer modInt = new ModulePrototypeInterLayer();
                modInt.module = md.module;
                modInt.IsModStable = true;

                (myAttackers[0] as ModuleAttacker).OnHit += (ITarget t, float dmg, float mod) =>
                    (md.module as PercentDamage).CalculateEffects(
                        new ModulePrototypeInterLayer[] {modInt}, out foo, out foo2) 
                        (this, t, dmg, mod);
            }
        }
    }
}
