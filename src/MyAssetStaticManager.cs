/*
 * Holds the game's shared asset lists: skills, modules, bases, upgrades, upgrade trees, cost
 * tables and unit stat pools. It also provides lookups over them by name, level or type. The first
 * instance to run Awake becomes the static Link, which most static helpers read, so they need
 * Awake to have run first. Module interaction queries dispatch on the module's runtime type and
 * ask it to compute its effects on the modules it combines with. Cost lookups count how many
 * prototype slots, across all prototypes in DataHolder, already hold a module and price the next
 * one by that count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MyAssetStaticManager : MonoBehaviour
{
    public ModulePrototype testMod;

    public List<SkillData> skills = new List<SkillData>();
    public List<ModulePrototype> allModules = new List<ModulePrototype>();
    [SerializeField]
    List<Basis> allBasis = new List<Basis>();
    [SerializeField]
    List<Upgrade> allUpgrade = new List<Upgrade>();

    [SerializeField]
    List<UpgradeTree> upgradeList = new List<UpgradeTree>();

    /// <summary>
    /// Prices for modules outside the tier-two list in GetModuleCost, indexed by how many copies
    /// are already placed.
    /// </summary>
    [SerializeField]
    public List<int> costTear1 = new List<int>();

    /// <summary>
    /// Prices for the modules named in GetModuleCost's tier-two case list.
    /// </summary>
    [SerializeField]
    public List<int> costTear2 = new List<int>();



    public List<UnitStatsPool> unitStatsPoolList = new List<UnitStatsPool>();

    public void TestWithTestMod()
    {

    }

    /// <summary>
    /// Each matching type check runs CalculateEffects, which overwrites moduleAction, so the last
    /// matching check decides the result. A module that matches no check returns the empty list
    /// created above. For Recycle, the actions come from GetInteractionString instead.
    /// </summary>
    public List<MTrine<Type, Type, bool>> GetModuleCompound(ModulePrototypeInterLayer mod, List<ModulePrototypeInterLayer> modsToCompound)
    {
        List<MTrine<Type, Type, bool>> moduleAction = new List<MTrine<Type, Type, bool>>();
        List<string> stringList = new List<string>();
        if (mod.module is OnHitModule) (mod.module as OnHitModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod.module is OnHitBuffModule) (mod.module as OnHitBuffModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod.module is BaseBonusModule) (mod.module as BaseBonusModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod.module is OnKillModule) (mod.module as OnKillModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod.module is AOEOnKillModule) (mod.module as AOEOnKillModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod.module is AddAttacksModule) (mod.module as AddAttacksModule).CalculateEffects(modsToCompound.ToArray(), out stringList, null, null, null, null, out moduleAction);
        if (mod.module is StaticBonusModule) (mod.module as StaticBonusModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);

        if (mod.module is LevelUp)
        {
            return moduleAction;
        }

        if (mod.module is Recycle)
        {
            (mod.module as Recycle).GetInteractionString(modsToCompound.ToArray(), out moduleAction);
        }
       

        return moduleAction;
    }

    /// <summary>
    /// Returns text describing how mod interacts with modsToCompound. LevelUp, Recycle and Mirror
    /// return their own interaction string first, and Mirror also receives index. For any other
    /// type, the first string produced by CalculateEffects is returned. If nothing matches, the
    /// result is an empty string.
    /// </summary>
    public string GetModuleCompoundString(ModulePrototype mod, List<ModulePrototypeInterLayer> modsToCompound, int index)
    {
        List<MTrine<Type, Type, bool>> moduleAction = new List<MTrine<Type, Type, bool>>();
        List<string> stringList = new List<string>();
        if (mod is OnHitModule) (mod as OnHitModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod is OnHitBuffModule) (mod as OnHitBuffModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod is BaseBonusModule) (mod as BaseBonusModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod is OnKillModule) (mod as OnKillModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod is AOEOnKillModule) (mod as AOEOnKillModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);
        if (mod is AddAttacksModule) (mod as AddAttacksModule).CalculateEffects(modsToCompound.ToArray(), out stringList, null, null, null, null, out moduleAction);
        if (mod is StaticBonusModule) (mod as StaticBonusModule).CalculateEffects(modsToCompound.ToArray(), out stringList, out moduleAction);

        if (mod is LevelUp)
        {
            return (mod as LevelUp).GetInteractionString(modsToCompound.ToArray());
        }

        if (mod is Recycle)
        {
            return ((mod as Recycle).GetInteractionString(modsToCompound.ToArray(), out moduleAction));
        }

        if (mod is Mirror)
        {
            return (mod as Mirror).GetInteractionString(modsToCompound.ToArray(), index);
        }
        if (stringList.Count > 0)
        {
            return (stringList[0]);
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the first skill whose type matches. If none matches, it falls back to the first
    /// skill in the list, and it returns null only when the list is empty.
    /// </summary>
    public SkillData GetSkill(SkillType type)
    {
        if (skills.Count == 0) return null;
        foreach (SkillData skill in skills)
        {
            if (skill.type == type) return skill;
        }
        return skills[0];
    }

    public const string LockModuleSpriteName = "lock_module";

    /// <summary>
    /// Reads the upgrade list at the given level of the first upgrade tree. A level beyond the
    /// tree's depth gives an empty list.
    /// </summary>
    public static List<Upgrade> GetUpgradesByLevelBasis(Basis basis, int level)
    {
        UpgradeTree tree = Link.upgradeList[0];
        List<Upgrade> upgrades = new List<Upgrade>();
        if (tree != null && tree.list.Count > level)
        {
            upgrades = tree.list[level].list;
        }
        return upgrades;
    }

    /// <summary>
    /// Gives the cost stored at that level of the first upgrade tree, or 0 when the level is past
    /// the end.
    /// </summary>
    public static int GetCostUpgradesByLevelBasis(Basis basis, int level)
    {
        UpgradeTree tree = Link.upgradeList[0];
        if (tree != null && tree.list.Count > level)
        {
            return tree.list[level].Cost;
        }
        return 0;
    }

    public void Awake()
    {
        // The first instance becomes Link. A later instance removes only this component, so its
        // GameObject stays.
        if (Link == null)
        {
            Link = this;
        }
        else
        {
            Destroy(gameObject.GetComponent<MyAssetStaticManager>());
        }
    }

    /// <summary>
    /// Matches pools by asset name, so level 3 looks for "NewUnitPool_3". If no name matches, it
    /// falls back to the first pool.
    /// </summary>
    public UnitStatsPool GetUnitStatsPoolByLevel(int level)
    {
        foreach (UnitStatsPool pool in unitStatsPoolList)
        {
            if (pool.name == "NewUnitPool_" + level)
            {
                return pool;
            }
        }
        return unitStatsPoolList[0];
    }

    public static int GetModuleCost(string name)
    {
        // c counts every slot, in every prototype, whose module has this sprite name, so it is the
        // number of copies already placed.
        int c = 0;
        foreach (var p in DataHolder.Link.prototypes)
        {
            foreach (var m in p.MyModes)
            {
                if (m != null && m.module.SpriteName == name)
                {
                    c++;
                }
            }
        }
        switch (name)
        {
            case "CostDecrease":
            case "AOEUp":
            case "LevelUp":
            case "LivesUpOnKill":
            case "PercentDamage":
            case "SelfDestruct":
            case "AOESlowOnKill":
            // Count indexes the cost table. Once the count passes the table's end, the last price
            // repeats: with a three-entry table and c = 5, costTear2[2] is returned.
            case "AOEStunOnKill": return Link.costTear2.Count > c ? Link.costTear2[c] : Link.costTear2[Link.costTear2.Count - 1];
            default: return Link.costTear1.Count > c ? Link.costTear1[c] : Link.costTear1[Link.costTear1.Count - 1];
        }
    }

    /// <summary>
    /// Looks for an asset named name + "_" + level, for example "AOEUp" at level 2 becomes
    /// "AOEUp_2". It returns null when no module has that name.
    /// </summary>
    public static ModulePrototype GetModuleByNameAndLevel(string name, int level)
    {
        ModulePrototype module = null;
        foreach (ModulePrototype m in Link.allModules)
        {
            if (m.name == name + "_" + level)
            {
                module = m;
                break;
            }
        }
        return module;
    }

    public static Upgrade GetUpgrade(string name)
    {
        Upgrade basis = null;
        foreach (Upgrade b in Link.allUpgrade)
        {
            if (b.name == name)
            {
                basis = b;
                break;
            }
        }
        return basis;
    }

    public static Basis GetBasis(string name)
    {
        Basis basis = null;
        foreach (Basis b in Link.allBasis)
        {
            if (b.name == name)
            {
                basis = b;
                break;
            }
        }
        return basis;
    }

    public static MyAssetStaticManager Link = null;


    private static Color AirColor = new Color(1f, 0.643f, 0f, 1f);
    private static Color EarthColor = new Color(0f, 1f, 0.047f, 1f);
    private static Color FireColor = new Color(1f, 0f, 0.392f, 1f);
    private static Color NoneColor = Color.white;
    private static Color WaterColor = new Color(0f, 0.463f, 1f, 1f);
    /// <summary>
    /// Maps each element to its fixed tower emission color. None and any unlisted value both give
    /// white.
    /// </summary>
    public static Color GetEmmisionTowerColor(ElementType elType)
    {
        switch (elType)
        {
            case ElementType.Air: return AirColor;
            case ElementType.Earth: return EarthColor;
            case ElementType.Fire: return FireColor;
            case ElementType.None: return NoneColor;
            case ElementType.Water: return WaterColor;
            default: return Color.white;

        }
    }

    /// <summary>
    /// Returns the localized title for the known basis names. A null basis or an unlisted name
    /// gives an empty string.
    /// </summary>
    public static string GetTitleBasis(Basis basis)
    {
        string title = string.Empty;
        if (basis != null)
        {
            switch (basis.Name)
            {
                case "Arrows":
                    title = I2.Loc.ScriptLocalization.Get("basis/basis_title_gatling_tower");
                    break;
                case "Laser":
                    title = I2.Loc.ScriptLocalization.Get("basis/basis_title_laser_tower");
                    break;
                case "Rocket":
                    title = I2.Loc.ScriptLocalization.Get("basis/basis_title_rocket_tower");
                    break;
                case "Disruptor":
                    title = I2.Loc.ScriptLocalization.Get("basis/basis_title_disrupter_tower");
                    break;
                case "Gauss":
                    title = I2.Loc.ScriptLocalization.Get("basis/basis_title_gauss_tower");
                    break;
                case "Mortar":
                    title = I2.Loc.ScriptLocalization.Get("basis/basis_title_mortar_tower");
                    break;
                case "GaussPremium":
                    title = I2.Loc.ScriptLocalization.Get("basis/basis_title_gauss_premium_tower");
                    break;
                case "LaserPremium":
                    title = I2.Loc.ScriptLocalization.Get("basis/basis_title_laser_premium_tower");
                    break;
                case "RocketPremium":
                    title = I2.Loc.ScriptLocalization.Get("basis/basis_title_rocket_premium_tower");
                    break;

            }
        }
        return title;
    }

    /// <summary>
    /// Falls back to the lock icon when the prototype or its basis is missing.
    /// </summary>
    public static string GetSpriteName(Prototype prototype)
    {
        string spriteName = "stw_lock_icon";
        if (prototype != null && prototype.MyBasis != null)
        {
            spriteName = GetSpriteNameByBasis(prototype.MyBasis);
        }
        return spriteName;
    }

    public static string GetSpriteNameByBasis(Basis basis)
    {
        string spriteName = "stw_lock_icon";
        if (basis != null)
        {
            switch (basis.Name)
            {
                case "Arrows": spriteName = "stw_gatling_tower"; break;
                case "Laser": spriteName = "stw_laser_tower"; break;
                case "Rocket": spriteName = "stw_rocket_tower"; break;
                case "Disruptor": spriteName = "stw_disrupter_tower"; break;
                case "Gauss": spriteName = "stw_gauss_tower"; break;
                case "Mortar": spriteName = "stw_mortar_tower"; break;
                case "GaussPremium": spriteName = "stw_gauss_premium_tower"; break;
                case "LaserPremium": spriteName = "stw_laser_premium_tower"; break;
                case "RocketPremium": spriteName = "stw_rocket_premium_tower"; break;
            }
        }
        return spriteName;
    }
}
