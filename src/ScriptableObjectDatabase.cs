using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's asset registry: modules, elements, tower bases, upgrades, skills and the drop area
/// bonus, with the laboratory and shop prices of modules.
/// </summary>
public class ScriptableObjectDatabase : MonoBehaviour
{
    public static ScriptableObjectDatabase Link = null;

    /// <summary>Module assets are named as sprite name plus level, for example "Burn_2".</summary>
    [SerializeField]
    private List<ModulePrototype> modules = new List<ModulePrototype>();
    [SerializeField]
    private List<Element> elements = new List<Element>();
    [SerializeField]
    private List<Basis> bases = new List<Basis>();
    public Upgrade[] MyUpgrades;
    [SerializeField]
    private List<SkillData> skills = new List<SkillData>();
    [SerializeField]
    private DropAreaBonus bonusData;

    [Tooltip("Crystal price of a module in the shop, one entry a level starting at level 1")]
    [SerializeField]
    private List<int> moduleCosts = new List<int>();
    [Tooltip("Share of the price paid for an unstable module")]
    [SerializeField]
    private float unstableCostFactor = 0.5f;
    [Tooltip("Dust per module level for a fusion, as ModulePrototype.levelUpCost")]
    [SerializeField]
    private int levelUpCostPerLevel = 100;
    [Tooltip("Dust per module level to stabilize a module")]
    [SerializeField]
    private int stabilizationCostPerLevel = 50;

    /// <summary>
    /// The first instance becomes Link and survives scene loads; a later copy removes itself.
    /// </summary>
    void Awake()
    {
        if (Link == null)
        {
            Link = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this);
        }
    }

    public static DropAreaBonus BonusData
    {
        get { return Link.bonusData; }
    }

    /// <summary>
    /// Takes a key of name and level, for example "Burn_2"; an empty or unknown key gives null.
    /// </summary>
    public ModulePrototype GetModuleByName(string name)
    {
        return modules.Find(x => x != null && x.name == name);
    }

    public static ModulePrototype GetModuleS(string name, int level = 1)
    {
        return Link.GetModuleByName(name + "_" + level);
    }

    /// <summary>
    /// Levels past the end of the price list cost as the last entry; an unstable module costs its
    /// share of the stable price, rounded down.
    /// </summary>
    public int GetModuleCost(string name, int level)
    {
        int cost = moduleCosts[Mathf.Max(0, Mathf.Min(level, moduleCosts.Count) - 1)];
        if (!ModImageFiller.IsModStable(name))
        {
            cost = (int)(cost * unstableCostFactor);
        }
        return cost;
    }

    /// <summary>Fusing a level 2 module costs 200 dust with the default step.</summary>
    public static int GetModuleLevelUpCost(int level)
    {
        return level * Link.levelUpCostPerLevel;
    }

    public static int GetStabilizationCost(int level)
    {
        return level * Link.stabilizationCostPerLevel;
    }

    /// <summary>
    /// The sprite name of every module, once each; a new list on each read.
    /// </summary>
    public List<string> GetStableModules
    {
        get
        {
            List<string> result = new List<string>();
            foreach (ModulePrototype m in modules)
            {
                if (m != null && !result.Contains(m.SpriteName))
                {
                    result.Add(m.SpriteName);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The unstable name, for example "BurnUnstable", of every module that can be unstable.
    /// </summary>
    public List<string> AllUnstableModules
    {
        get
        {
            List<string> result = new List<string>();
            foreach (ModulePrototype m in modules)
            {
                if (m != null && m.canUnstable && !result.Contains(m.SpriteName + ModulePrototype.UnstableKey))
                {
                    result.Add(m.SpriteName + ModulePrototype.UnstableKey);
                }
            }
            return result;
        }
    }

    public Element GetElement(ElementType type)
    {
        return elements.Find(x => x != null && x.EType == type);
    }

    public static Element GetElementS(ElementType type)
    {
        return Link.GetElement(type);
    }

    /// <summary>Matches the asset name, for example "BaseBasis".</summary>
    public Basis GetBasisByName(string name)
    {
        return bases.Find(x => x != null && x.name == name);
    }

    /// <summary>
    /// Matches the upgrade asset by name; the rarity in the data is kept by the prototype, not
    /// here.
    /// </summary>
    public Upgrade GetUpgradeByData(UpgradeData data)
    {
        foreach (Upgrade up in MyUpgrades)
        {
            if (up != null && up.name == data.UpgradeName)
            {
                return up;
            }
        }
        return null;
    }

    public SkillData GetSkillByType(SkillType type)
    {
        return skills.Find(x => x != null && x.type == type);
    }

    public static SkillData GetSkillByTypeS(SkillType type)
    {
        return Link.GetSkillByType(type);
    }
}
