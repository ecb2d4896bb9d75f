/*
 * An orbital rocket platform that, after its base stats are applied, adjusts its first attacker
 * from its combo modules. AOEDamageOnKill widens the area range, PercentDamage adds an on-hit
 * effect, and Mirror and Charge levels add damage.
 */
using System.Collections.Generic;
using System;
using I2.Loc;
using UnityEngine;

public class OrbitalPlatformBaseRocket : OrbitalPlatformBase
{
	public override void SpawnEnd () {
		base.SpawnEnd ();
	}

	

	public override void SetStats(TowerStats stats) {
		base.SetStats(stats);

		int sum = 0;
		int id = 0;


		foreach (var md in comboMods)
		{
			if (md.module is Mirror ||md.module is Charge)
			{
				sum += md.module.level;
			}

			if (md.module is AOEDamageOnKill)
			{
				MyAttackers[0].AOERange += MyAttackers[0].AOERange * ((md.module.level - 1) * 0.075f);
			}

			if (md.module is PercentDamage)
			{
				var modInt = new ModulePrototypeInterLayer();
				modInt.module = md.module;
				modInt.IsModStable = true;
				((myAttackers[0] as ModuleAttacker)).OnHit += delegate(ITarget t, float dmg, float mod)
				{
					List<string> lt1;
					List<MTrine<Type, Type, bool>> lt2;
					((PercentDamage)(md.module)).CalculateEffects(new ModulePrototypeInterLayer[] {modInt}, out lt1, out lt2).Invoke(this, t, dmg, mod);
				};
			}
		}
		// Bonus is (sum − 2) × 7.5% of base damage with no cap; sum 4 gives +15%, and sum 2 gives
		// nothing.
		MyAttackers[id].Damage += MyAttackers[id].BaseDamage * ((sum  - 2) * 0.075f);
	}
}
