/*
 * Tracks which encyclopedia entries the player has unlocked and read, and saves the list as JSON
 * in PlayerPrefs. One instance survives scene loads, and any later copy destroys its game object.
 * Messages for unlocked modules, towers, units, races and map objects each build an entry key and
 * pass it to OpenItem, which adds a New entry, saves it and announces that there are unread items.
 * The read message marks an entry as Know. Each change is written through SaveItems, and each
 * OpenItem call broadcasts the number of tower entries for achievements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// One entry holds its key string, its stage (New or Know) and its category; it is serializable so
/// that JsonUtility can store it inside a list.
/// </summary>
[Serializable]
public class EncyclopediaDataItem
{
    public String stringId;
    public EncyclopediaStages stage;
    public EncyclopediaType type;
}

public class EncyclopediaHolder : MonoBehaviour
{
    private const string EncyclopediaKey = "encyclopedia_key_";
    /// <summary>
    /// Wrapper rebuilt on each save, because JsonUtility serializes an object and not a bare list.
    /// </summary>
    private EncyclopediaDataBase tmpBase; 
    public String StringId;
    public List<EncyclopediaDataItem> items = new List<EncyclopediaDataItem>();
    public static EncyclopediaHolder Link;
    public PlayerDataHolder pl; 

    void Awake()
    {
        Messenger<string>.AddListener("encyclopedia_read_tem", ReadItem);
        Messenger<string>.AddListener("encyclopedia_new_module", OpenNewModule);
        Messenger<string>.AddListener("encyclopedia_new_tower", OpenNewTower);
        Messenger<string>.AddListener("encyclopedia_new_unit", OpenNewUnit);
        Messenger<string>.AddListener("encyclopedia_new_map_unit", OpenNewMapObject);
        // Race messages reuse OpenNewUnit, so race entries share the Encyclopedia/Unitname_ key
        // prefix with units.
        Messenger<string>.AddListener("encyclopedia_new_race", OpenNewUnit);

        if (Link == null)
        {
            Link = this;
            // pl keeps its inspector value unless a PlayerDataHolder.Link exists, and the loop
            // below needs one of the two to be set.
            if (PlayerDataHolder.Link != null)
            {
                pl = PlayerDataHolder.Link;
            }
            LoadEncyclopediaData();
            
            // Start modules are offered each time the singleton starts; OpenItem skips keys that
            // are already stored, so only genuinely new ones appear as New.
            for (int i = 0; i < pl.SimpleStartModules.Count; i++)
            {
                OpenNewModule(ModImageFiller.GetClearModuleName(pl.SimpleStartModules[i]));
            }

            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// True as soon as any entry is still New; false for an empty list.
    /// </summary>
    public bool HasUnReadItems
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].stage == EncyclopediaStages.New)
                {
                    return true;
                }
            }
            return false;
        }
    }
    void OnDestroy()
    {
        Messenger<string>.RemoveListener("encyclopedia_read_tem", ReadItem);
        Messenger<string>.RemoveListener("encyclopedia_new_module", OpenNewModule);
        Messenger<string>.RemoveListener("encyclopedia_new_tower", OpenNewTower);
        Messenger<string>.RemoveListener("encyclopedia_new_unit", OpenNewUnit);
        Messenger<string>.RemoveListener("encyclopedia_new_map_unit", OpenNewMapObject);
        Messenger<string>.RemoveListener("encyclopedia_new_race", OpenNewUnit);
    }

    private void LoadEncyclopediaData()
    {
        // An empty stored string means nothing has been saved yet, so the current list is saved as
        // it is and the key then exists.
        string preff_data = PlayerPrefs.GetString(EncyclopediaKey, string.Empty);
        if (preff_data != string.Empty)
        {
            items = JsonUtility.FromJson<EncyclopediaDataBase>(preff_data).data;
        }
        else
        {
            SaveItems();
        }
    }

    private void OpenNewModule(string module)
    {
        OpenItem("Modules/module_title_" + module, EncyclopediaType.Modules);
    }

    private void OpenNewMapObject(string map_object)
    {
        // Map objects are stored under the raw key they arrive with, with no prefix, and are filed
        // as Units.
        OpenItem(map_object, EncyclopediaType.Units);
    }

    private void OpenNewUnit(string unit_key)
    {
        OpenItem("Encyclopedia/Unitname_" + unit_key, EncyclopediaType.Units);
    }

    private void OpenNewTower(string tower)
    {
        OpenItem("Encyclopedia/Towername_" + tower, EncyclopediaType.Towers);
    }

    /// <summary>
    /// The key is built from the enum value's name, e.g. Encyclopedia/Towername_ followed by the
    /// TowerType name.
    /// </summary>
    public bool IsTowerComboOpened(TowerType towerType)
    {
        return items.Find(x => x.stringId == "Encyclopedia/Towername_" + towerType) != null;
    }

    private void OpenItem(string itemId, EncyclopediaType type)
    {
        int id = -1;
        for (int i = 0; i < items.Count; i++ )
        {
            if (items[i].stringId == itemId)
            {
                id = i;
                break;
            }
        }

        // Outcome: new entry is added as New; an entry already present, read or New,
        // leaves id at -1 so nothing is saved or announced.
        if (id < 0)
        {
            items.Add(new EncyclopediaDataItem { stringId = itemId, stage = EncyclopediaStages.New, type = type });
            id = items.Count - 1;
        }
        else
        {
            id = -1;
        }
        // The combo count is broadcast on every call, even when nothing changed, and counts all
        // opened tower entries.
        int towerComboCount = 0;
        for (int i = 0; i < items.Count; i++)
        {
            // This counts any key that contains the tower prefix anywhere, not only at its start.
            if (items[i].stringId.Contains("Encyclopedia/Towername_"))
            {
                towerComboCount++;
            }
        }
        Messenger<int>.Broadcast("open_new_combo_achiv", towerComboCount, MessengerMode.DONT_REQUIRE_LISTENER);

        if (id >= 0)
        {
            SaveItems();
            Messenger.Broadcast("encyclopedia_has_unread_item", MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    /// <summary>
    /// The scan runs from the end, so it returns the most recently added entry that is still New,
    /// or null if none is.
    /// </summary>
    public EncyclopediaDataItem GetLastOpenItem()
    {
        for (int i = items.Count - 1; i >= 0; i--)
        {
            if (items[i].stage == EncyclopediaStages.New)
            {
                return items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Only the first entry with a matching key is checked. An entry already at Know is left alone,
    /// so the achievement message and the save happen once per entry.
    /// </summary>
    private void ReadItem(string itemId)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].stringId == itemId)
            {
                if (items[i].stage != EncyclopediaStages.Know)
                {
                    Messenger.Broadcast("encyclopedia_read_item_achiv", MessengerMode.DONT_REQUIRE_LISTENER);
                    items[i].stage = EncyclopediaStages.Know;
                    SaveItems();
                }
                return;
            }
        }
    }

    public void SaveItems()
    {
        tmpBase = new EncyclopediaDataBase();
        // Each save copies items into a fresh wrapper, so later edits to items do not change
        // tmpBase.
        tmpBase.data = new List<EncyclopediaDataItem>(items);
        PlayerPrefs.SetString(EncyclopediaKey, JsonUtility.ToJson(tmpBase));
        // PlayerPrefs.Save writes to disk at once instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    void NewRace(string raceKey)
    {

    }
}
