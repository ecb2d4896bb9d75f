/*
 * Builds the list of tower combo blueprints from ComboResolver, sorted by module count. Opened
 * combos list their real module names; unopened ones are skipped when onlyAvailable is true, and
 * otherwise listed with one "unknown_mod" placeholder per module, so their slot count and Cost
 * still show.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboBlueprintChecker : MonoBehaviour
{
	public static List<BlueprintCombo> GetAllCombos(bool onlyAvailable = false)
	{
		var result = new List<BlueprintCombo>();

		foreach (var combo in ComboResolver.Link.Combos)
		{
			if (EncyclopediaHolder.Link.IsTowerComboOpened(combo.MyTowerType))
			{
				result.Add(new BlueprintCombo
				{
					MyTowerType = combo.MyTowerType,
					Modules = combo.GetModulesAsString(),
					BaseDamage = (int)combo.TowerBasis.BaseDamage,
					BaseAttackSpeed = (int)combo.TowerBasis.BaseAttackSpeed,
					BaseRange = (int)combo.TowerBasis.BaseRange,
				});
			}
			else if (!onlyAvailable)
			{
				var mods = new List<string>();
				for (int i = 0; i < combo.Modules.Count; i++)
				{
					mods.Add("unknown_mod");
				}

				result.Add(new BlueprintCombo
				{
					MyTowerType = combo.MyTowerType,
					Modules = mods,
					BaseDamage = (int)combo.TowerBasis.BaseDamage,
					BaseAttackSpeed = (int)combo.TowerBasis.BaseAttackSpeed,
					BaseRange = (int)combo.TowerBasis.BaseRange,
				});
			}
		}

		// Combos with fewer modules come first; List.Sort is not stable, so order among equal
		// counts is not fixed.
		result.Sort(delegate(BlueprintCombo x, BlueprintCombo y)
		{
			return x.Modules.Count.CompareTo(y.Modules.Count);
		});

		return result;
	}
}

public class BlueprintCombo
{
	public TowerType MyTowerType;
	public List<string> Modules;
	/// <summary>
	/// Price grows by 5 per module: 1 gives 5, 4 gives 20, and any other count, including 0 or more
	/// than 4, gives 25.
	/// </summary>
	public int Cost
	{
		get
		{
			switch (Modules.Count)
			{
				case 1:
					return 5;
				case 2:
					return 10;
				case 3:
					return 15;
				case 4:
					return 20;
				default:
					return 25;
			}
		}
	}

	public int BaseDamage;
	public int BaseAttackSpeed;
	public int BaseRange;
}
