/*
 * Base asset for tower modules, holding level, cost and flat stat bonuses shared by all module
 * kinds. Static helpers combine a tower's module list into stat multipliers and extra cost,
 * resolving Mirror entries to the module they copy. Instance helpers build key:value text for the
 * bonuses and cost of this module's type, and GetModuleNameByModule trims suffixes from a module
 * name string.
 */
using System;
using System.Linq;
using UnityEngine;

public abstract class ModulePrototype : ScriptableObject
{
    public const string UnstableKey = "Unstable";

    [Tooltip("Может быть не стабильным")]
    public bool canUnstable = true;
    [Tooltip("Уровень мода")]
    public int level;
    [Tooltip("Добавочная стоимость вышки в процентах при использовании этого мода")]
    public float AddOnCost;
    [Tooltip("Бонус к урону вышки от этого модуля в процентах")]
    public float TowerDamageBonus;
    [Tooltip("Бонус к радиусу вышки от этого модуля в процентах")]
    public float TowerRangeBonus;
    [Tooltip("Бонус к скорости атаки вышки от этого модуля в процентах")]
    public float TowerAtkSpeedBonus;
    [Tooltip("Бонус к сплешу вышки от этого модуля в процентах")]
    public float TowerAOEBonus;
    [Tooltip("Процент стака с самим собой")]
    public float SelfStackPercent;
    public const string STATS = "stats";
    public const string SEP = ":";
    public const string MOD = "|";
    public const string NL = "\n";

    public int levelUpCost
    {
        get
        {
            // Example: level 3 costs 300.
            return level * 100;
        }
    }

    /// <summary> применения всех обичных стат бустов от модулей</summary>
    public static void ApplyDefaultBonus(ModulePrototypeInterLayer[] modules, TowerStats ts)
    {
        // Bonuses are summed before they are applied, so damage bonuses of 0.1 and 0.2 multiply
        // damage by 1.3, not 1.1 × 1.2. Null entries are skipped.
        float bD = 0, bR = 0, bA = 0, bAOE = 0;
        foreach (var mInter in modules)
        {
            if (mInter == null || mInter.module == null)
                continue;
            bD += mInter.module.TowerDamageBonus;
            bR += mInter.module.TowerRangeBonus;
            bA += mInter.module.TowerAtkSpeedBonus;
            bAOE += mInter.module.TowerAOEBonus;
        }
        // The loop bound comes from Damage, so Range, AtkSpeed and AOE must be at least as long.
        for (int i = 0; i < ts.Damage.Length; i++)
        {
            ts.Damage[i] *= 1 + bD;
            ts.Range[i] *= 1 + bR;
            ts.AtkSpeed[i] *= 1 + bA;
            ts.AOE[i] *= 1 + bAOE;
        }
    }

    /// <summary> учитываем модули которые увелчивают стоимсть вышки </summary>
    public static int GetAdditionalCost(ModulePrototypeInterLayer[] myModes, int baseCost)
    {
        float multiplier = 0;
        int countMods = 0;
        for (int i = 0; i < myModes.Length; i++)
        {
            if (myModes[i] == null || myModes[i].module == null)
                continue;
            countMods++;
            // The wrapper's GetType returns the module type, so this catches Mirror entries. They
            // contribute the cost of the mirrored entry, or nothing when GetMirrorValue returns
            // -1.
            if (myModes[i].GetType() == typeof(Mirror))
            {
                int mirrorValue = (myModes[i].module as Mirror).GetMirrorValue(myModes, i);
                multiplier += (mirrorValue != -1) ? (myModes[mirrorValue].AddOnCost) : 0;
            }
            else
            {
                multiplier += myModes[i].AddOnCost;
            }
        }
        // Only the extra cost is returned, truncated: base 200 with costs 0.25 and 0.1 gives 70,
        // and an empty list gives 0.
        return (int)(baseCost * multiplier);
    }

    public virtual string SpriteName
    {
        get
        {
            return this.GetType().Name;
        }
    }

    /// <summary>Отдаем строку с бонусами от этого модуля</summary>
    public string GetBasicStatsString(ModulePrototypeInterLayer[] mods)
    {
        string res = string.Empty;
        float bD = 0, bR = 0, bA = 0, bAOE = 0;
        foreach (var mInter in mods)
        {
            // Only entries of this asset's exact type count, so the text covers all copies of this
            // module together.
            if (mInter != null && mInter.module != null && mInter.GetType() == GetType())
            {
                bD += mInter.module.TowerDamageBonus;
                bR += mInter.module.TowerRangeBonus;
                bA += mInter.module.TowerAtkSpeedBonus;
                bAOE += mInter.module.TowerAOEBonus;
            }
        }

        // если они все одинаковые, только одну строку сообщения выводим
        if (bD == bR && bR == bA && bA == bAOE)
        {
            if (bD == 0)
                return string.Empty;
            else
                return STATS + SEP + bD + NL;
        }
        else
        {
            // если есть различия выводим более сложное собщение с просписанными параметрами
            if (bD != 0)
                res += ("TowerDamageBonus" + SEP + bD + NL);
            if (bR != 0)
                res += ("TowerRangeBonus" + SEP + bR + NL);
            if (bA != 0)
                res += ("TowerAtkSpeedBonus" + SEP + bA + NL);
            if (bAOE != 0)
                res += ("TowerAOEBonus" + SEP + bAOE + NL);

            return res;
        }
    }

    /// <summary>Отдаем строку с тем, как стоит дополнительная стоимося от этого модуля</summary>
    public string GetCostString(ModulePrototypeInterLayer[] modules)
    {
        float cost = 0;
        for (int i = 0; i < modules.Length; i++)
        {
            var mInter = modules[i];
            // Mirror entries are resolved first, so a Mirror copying this type adds that module's
            // cost.
            if (modules[i] != null && modules[i].module is Mirror)
            {
                int mirrorValue = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (mirrorValue != -1)
                {
                    mInter = modules[mirrorValue];
                }

            }
            if (mInter != null && mInter.module != null && mInter.GetType() == GetType())
            {
                cost += mInter.AddOnCost;
            }
        }
        // Unlike the stats text, no newline is appended here.
        if (cost == 0)
            return string.Empty;
        else
            return "AddOnCost" + SEP + cost;
    }

    public static string GetModuleNameByModule(string module)
    {

        // UnstableKey is checked before the underscore: BurnUnstable_2 gives Burn, Burn_1 gives
        // Burn, and a name with neither is returned unchanged.
        if (module.Contains(UnstableKey))
            return module.Substring(0, module.IndexOf(UnstableKey));

        if (module.Contains("_"))
            return module.Substring(0, module.IndexOf("_"));

        return module;
    }
}
