/*
 * After the base level setup, sums the levels of slow-or-income and AOE-on-kill modules in
 * comboMods and hooks each percent-damage module into every attacker's OnHit. The sums then scale
 * each attacker's damage and AOE range by 7.5% per level above a threshold.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Volcano2TowerBase : TowerBase {

	public override void SetLevel(int level) {

		base.SetLevel(level);

		int slowLevels = 0;
		int aoeLevels = 0;

		foreach (ModulePrototypeInterLayer md in comboMods)
		{
			if (md.module is SlowOnHit || md.module is Income)
				slowLevels += md.module.level;
			if (md.module is AOEDamageOnKill)
				aoeLevels += md.module.level;
			if (md.module is PercentDamage)
			{
				ModulePrototypeInterLayer modInt = new ModulePrototypeInterLayer();
				// The hit effect uses the module with the same sprite name two levels above this
				// entry, marked stable.
				modInt.module = ScriptableObjectDatabase.GetModuleS(md.SpriteName, md.level + 2);
				modInt.IsModStable = true;

				for (int i = 0; i < MyAttackers.Length; i++)
				{
					if (MyAttackers[i] == null) continue;

					(myAttackers[i] as ModuleAttacker).OnHit += (t, dmg, mod) =>
					{
						var csDmg = (md.module as PercentDamage).CalculateEffects(
							new ModulePrototypeInterLayer[] { modInt },
							out List<string> lt1, out List<MTrine<Type, Type, bool>> lt2
						);

						csDmg((TowerBase)this, t, dmg, mod);
					};
				}
			}
		}

		for (int i = 0; i < MyAttackers.Length; i++) 
		{
			if ((MyAttackers[i] != null)) {
				// E.g. slowLevels 4 adds 0.15 × BaseDamage; fewer than 2 levels lowers damage.
				MyAttackers[i].Damage += MyAttackers [i].BaseDamage * ((slowLevels - 2) * .075f);
				if (MyAttackers[i].AOERange > 0)
					MyAttackers[i].AOERange += MyAttackers[i].AOERange * ((aoeLevels - 1) * .075f);
			}
		}

	}

}
