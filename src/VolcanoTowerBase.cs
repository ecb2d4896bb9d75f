/*
 * After the base stats are applied, sums slow-or-income module levels from comboMods and hooks
 * each percent-damage module into every attacker's OnHit, using a stable wrapper of that same
 * module. The sum then adjusts attack speed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class VolcanoTowerBase : TowerBase {
	
	public override void SetStats(TowerStats stats) {
		base.SetStats(stats);

		int slowLevels = 0;

		foreach (ModulePrototypeInterLayer md in comboMods) {
			if (md.module is SlowOnHit || md.module is Income)
				slowLevels += md.module.level;
			
			if (md.module is PercentDamage)
			{
				ModulePrototypeInterLayer modInt = new ModulePrototypeInterLayer();
				modInt.module = md.module;
				modInt.IsModStable = true;
			
				for (int i = 0; i < MyAttackers.Length; i++) 
				{
					if (MyAttackers[i] == null) continue;
				
					(myAttackers[i] as ModuleAttacker).OnHit += (t, dmg, mod) =>
					{
						// The effect delegate is rebuilt on every hit, and its out lists are
						// discarded.
						var csDmg = (md.module as PercentDamage).CalculateEffects(
							new ModulePrototypeInterLayer[] { modInt },
							out List<string> lt1, out List<MTrine<Type, Type, bool>> lt2
						);

						csDmg((TowerBase)this, t, dmg, mod);
					};
				}
			}
		}

		// Stats from Effects
		for (int i = 0; i < MyAttackers.Length; i++) 
		{
			if (MyAttackers[i] == null) continue;
			
			// Each level beyond 2 adds 7.5% of BaseAttackSpeed, e.g. 3 levels add 0.075 ×
			// BaseAttackSpeed.
			MyAttackers[i].AttackSpeed += MyAttackers[i].BaseAttackSpeed * ((slowLevels - 2) * .075f);
		}
	}
}
