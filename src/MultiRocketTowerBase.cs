/*
 * A tower that, after its base stats are applied, adjusts its first attacker for each combo
 * module. PercentDamage modules add an on-hit effect, LevelUp raises damage, and AOEDamageOnKill
 * widens the area range.
 */
using System.Collections.Generic;
using System;
using I2.Loc;
using UnityEngine;

public class MultiRocketTowerBase : TowerBase
{
	public override void SpawnEnd () {
		base.SpawnEnd ();
	}

	public override void SetLevel (int level)
	{
		base.SetLevel(level);
	}

	public override void SetStats(TowerStats stats) {
		base.SetStats(stats);
		foreach (var md in comboMods)
		{
			// Each hit runs the module's computed effect for this tower, the hit target, the
			// damage and the modifier.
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

			if (md.module is LevelUp)
			{
				// Adds 7.5% of base damage per level above 1; e.g. level 3 adds 0.15 × BaseDamage,
				// and level 1 adds nothing.
				MyAttackers[0].Damage += MyAttackers[0].BaseDamage * ((md.module.level - 1) *0.075f);
			}

			if (md.module is AOEDamageOnKill)
			{
				// Scales the current AOERange rather than a base value, so several such modules
				// compound.
				MyAttackers[0].AOERange += MyAttackers[0].AOERange * ((md.module.level - 1) * 0.075f);
			}
		}
	}
}
