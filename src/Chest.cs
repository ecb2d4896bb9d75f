/*
 * Chest asset that rolls a reward of modules, alongside gold, dust, crystal and buff amounts and a
 * crystal price. Fixed entries in modules and random entries in randomModules are turned into
 * "name_level" keys, and identical keys are counted in one dictionary. Random entries pick their
 * names from pools taken from ScriptableObjectDatabase and PlayerDataHolder. GetModLevels builds a
 * level label from the first entry, and GetShuffleList returns a randomly ordered copy of a chest
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "NewChest", menuName = "Create Chest", order = 10)]
public class Chest : ScriptableObject
{
    public SizeOfTarget Size;

    public int CrystalCost = 40;

    public string Chest_sprite_name = "modules_base";
    [SerializeField] string Chest_dop_sprite_name = string.Empty;
    /// <summary>
    /// Falls back to Chest_sprite_name while the extra sprite name is left empty, so an asset only
    /// needs the second name when it wants a different image.
    /// </summary>
    public string Chest_sprite_name_dop
    {
        get
        {
            if (Chest_dop_sprite_name == string.Empty)
                return Chest_sprite_name;
            else
                return Chest_dop_sprite_name;
        }
    }

    public int Gold;
    public int Dust;
    public int Crystal;
    public int Buff;

    public List<EstablishedModulesData> modules = new List<EstablishedModulesData>();
    public List<RandomModulesData> randomModules = new List<RandomModulesData>();

    /// <summary>
    /// Each read rolls again, so two reads of the same chest can give different results; read it
    /// once per opening and keep the dictionary.
    /// </summary>
    public Dictionary<string, int> GetModulesByChest
    {
        get
        {
            var res = new Dictionary<string, int>();


            string value =string.Empty;
            if (modules.Count>0)
            foreach (var v in modules)
            {
                    // Unity's integer Random.Range excludes its maximum, hence the +1: startLevel
                    // 1 and endLevel 3 give a level from 1 to 3, for a key such as "Laser_2".
                    value = v.ModuleName + "_" + Random.Range(v.startLevel, v.endLevel + 1);
                    // Keys repeat when the same module and level come up twice; the count is
                    // raised instead of Add throwing on a duplicate key.
                    if (res.ContainsKey(value))
                    {
                        res[value]++;
                    }
                    else
                    {
                        res.Add(value, 1);
                    }
            }

            if (randomModules.Count>0)
            foreach (var v in randomModules)
            {
                var list = new List<string>();
                // Chooses the pool of module names for this entry before any rolls are made.
                switch (v.randomChestType)
                {
                    case RandomChestType.RandomUnstable:
                        list = ScriptableObjectDatabase.Link.AllUnstableModules;
                        break;
                    case RandomChestType.RandomStable:
                        list = ScriptableObjectDatabase.Link.GetStableModules;
                        break;
                    // Starts from all stable modules and removes every module of each type (except
                    // None) that the entry does not list, leaving only the allowed types.
                    case RandomChestType.RandomByType:
                        list = ScriptableObjectDatabase.Link.GetStableModules;
                        foreach (ChestModuleType cmt in Enum.GetValues(typeof(ChestModuleType)))
                        {
                            if (cmt == ChestModuleType.None) { continue;  }
                            if (!v.moduleTypes.Contains(cmt)){
                                list = list.Except(SelectModHelper.GetModuleByType(cmt)).ToList();
                            }
                        }
                        // If the filtering removed everything, the full stable list is used so the
                        // roll below still has names to draw from.
                        if (list.Count == 0)
                        {
                            list = ScriptableObjectDatabase.Link.GetStableModules;
                        }
                        break;
                    case RandomChestType.NewStable:
                        list = ScriptableObjectDatabase.Link.GetStableModules;
                        // Keeps only stable modules the player has not unlocked yet, and falls
                        // back to all stable ones once everything is unlocked.
                        list = list.Except(PlayerDataHolder.Link.GetUnlockModules).ToList();
                        if (list.Count == 0)
                        {
                            list = ScriptableObjectDatabase.Link.GetStableModules;
                        }
                        break;
                    case RandomChestType.HasStable:
                        // Draws only from modules the player already has; with none unlocked it
                        // uses all stable modules.
                        list = PlayerDataHolder.Link.GetUnlockModules;
                        if (list.Count == 0)
                        {
                            list = ScriptableObjectDatabase.Link.GetStableModules;
                        }
                        break;
                }
                // Makes Count draws with replacement, each with its own name and level, so one
                // entry can produce the same key more than once.
                for (int i = 0; i < v.Count; i++)
                {
                    value = list[Random.Range(0, list.Count)] + "_"
                        + Random.Range(v.startLevel, v.endLevel + 1);
                    if (res.ContainsKey(value))
                    {
                        res[value]++;
                    }
                    else
                    {
                        res.Add(value, 1);
                    }
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Only the first fixed entry is read, or the first random one when there are no fixed entries.
    /// Levels 2 to 4 give "2-4" and equal levels give "2", inside the [78fff7]...[-] markup and
    /// followed by the localized "Level" word. Returns an empty string when the chest has no
    /// entries.
    /// </summary>
    public string GetModLevels()
    {
        if (modules.Count>0)
        {
            return " ([78fff7]"
                + (modules[0].startLevel == modules[0].endLevel ? modules[0].startLevel.ToString()
                : modules[0].startLevel + "-" + modules[0].endLevel) + "[-] "
                + I2.Loc.ScriptLocalization.Get("Level").ToLower() + ") ";
        }
        if (randomModules.Count>0)
        {
            return " ([78fff7]"
                + (randomModules[0].startLevel == randomModules[0].endLevel ? randomModules[0].startLevel.ToString()
                : randomModules[0].startLevel + "-" + randomModules[0].endLevel) + "[-] "
                + I2.Loc.ScriptLocalization.Get("Level").ToLower() + ") ";
        }
        return string.Empty;
    }

    public static List<Chest> GetShuffleList(IList<Chest> list)
    {
        List<Chest> result = new List<Chest>();
        foreach (var e in list)
        {
            // Each element goes to a random index from 0 to result.Count inclusive, which builds a
            // random order and leaves the input list unchanged.
            result.Insert(UnityEngine.Random.Range(0, result.Count + 1), e);
        }
        return result;
    }
}

[Serializable]
public class RandomModulesData
{
    public RandomChestType randomChestType;

    public string Key = string.Empty;

    public int Count = 1;
    public int startLevel = 1;
    public int endLevel = 1;

    /// <summary>
    /// Read only by the RandomByType case, as the set of module types that may be drawn.
    /// </summary>
    public List<ChestModuleType> moduleTypes  = new List<ChestModuleType>();
}
/// <summary>
/// A guaranteed module: one key per entry, with its level rolled between startLevel and endLevel
/// inclusive.
/// </summary>
[Serializable]
public class EstablishedModulesData
{
    public string ModuleName = string.Empty;
    public int startLevel = 1;
    public int endLevel = 1;    
}
