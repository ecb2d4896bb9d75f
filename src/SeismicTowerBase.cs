/*
 * After the base stats are set, adds effects from the tower's combo modules. Each PercentDamage
 * module hooks the first attacker's OnHit, and each DamageFromEnergy module raises that attacker's
 * damage.
 */
using System.Collections.Generic;

public class SeismicTowerBase : TowerBase
{
    public override void SetStats(TowerStats stats)
    {
        base.SetStats(stats);
        foreach (ModulePrototypeInterLayer md in comboMods)
        {
            if (md.module is PercentDamage)
            {
                ModulePrototypeInterLayer modInt = new ModulePrototypeInterLayer();
                modInt.module = md.module;
                modInt.IsModStable = true;
                List<string> lt1;
                List<MTrine<System.Type, System.Type, bool>> lt2;
                ((myAttackers[0] as ModuleAttacker)).OnHit += ((target, baseDamage, modifierDamage) => (md.module as PercentDamage).CalculateEffects(new ModulePrototypeInterLayer[] { modInt }, out lt1, out lt2)(this, target, baseDamage, modifierDamage));
            }
            if(md.module is DamageFromEnergy)
            {
                // Example: level 3 adds 15% of base damage, and level 1 adds nothing.
                MyAttackers[0].Damage += MyAttackers[0].BaseDamage * ((md.module.level-1) * 0.075f);
            }
        }
    }
}
