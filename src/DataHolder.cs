/*
 * Keeps one persistent instance that carries the chosen mission and the tower prototypes from the
 * menu into the level, and settles rewards when the level ends. LoadMission copies hard mode from
 * PlayerDataHolder and rebuilds the prototypes, either as a fixed loadout for the final level or
 * from the player's saved prototypes. It then announces encyclopedia entries and loads the loading
 * scene. When "end_game_event" arrives, MissionComplete turns the soul count into stars, works out
 * gold, dust, crystals and a module, grants them through PlayerDataHolder and broadcasts the
 * result. Most getters read mission, so a mission must be loaded first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class DataHolder : MonoBehaviour
{
    public bool goToMainMenu = false;

    public static DataHolder Link;
    /// <summary>
    /// Mission level number that makes ResetData use a fixed loadout instead of the player's own
    /// prototypes.
    /// </summary>
    private const int IndexOfFinalLevel = 40;

    public bool HardModIsActiv = false;
    public float HardHpFactor = 3;
    public float HardMoveSpeed = 1.5f;
    public float HardGoldFactor = 2;
    public float HardStartEnergyFactor = 3;
    private float _speed_factor = 1;
    [SerializeField] public Mission firstMission = null;
    [SerializeField]
    public Mission mission = null;
    private Quality _quality;


    /// <summary>
    /// Slots that ResetData overwrites in place without growing the list. The list must already
    /// hold at least five entries for the final level, and otherwise one entry per saved player
    /// prototype.
    /// </summary>
    public List<Prototype> prototypes = new List<Prototype>();

    //transfer data
    private int stars = 0;
    private int crystal = 0;
    private int gold = 0;
    private int dust = 0;
    /// <summary>
    /// Stars already recorded for the mission before this result. MissionComplete reads it to
    /// decide which first-time rewards apply.
    /// </summary>
    private int playerStars = 0;
    private string module = string.Empty;

    private static Dictionary<string, int> atq;

    /// <summary>
    /// No mission gives the Terran path scene. Levels up to 30 choose by race, and an unlisted race
    /// falls back to the Terran scene. Anything above 30 uses the Protoss scene. For example, level
    /// 12 Zerg gives "Level_path_zerg" and level 35 gives "protoss_level_test".
    /// </summary>
    public string GetLoadingSceneName
    {
        get
        {
            switch (mission != null)
            {
                
                case (false):
                    {
                        return "Level_path_test";
                    }
                  
                case true:
                    {
                        if (mission.Level <= 30)
                        {
                            switch (mission.levelRace)
                            {
                                case MapRaceType.Terran:
                                    {
                                        return "Level_path_test";
                                    }
                                     

                                case MapRaceType.Protos:
                                    {
                                        return "protoss_level_test";
                                    }
                                     

                                case MapRaceType.Zerg:
                                    {
                                        return "Level_path_zerg";
                                    }
                                default:
                                    {
                                        return "Level_path_test";
                                    }
                            }
                        }
                        else
                        {
                            return "protoss_level_test";
                        }
                    }
            }
            return "Level_path_test";
        }
    }

    public float SpeedFactor
    {
        get{return _speed_factor;}
    }


	/// <summary>
	/// StringId and MissionName both return the mission's LevelName, so they need a mission loaded.
	/// </summary>
	public string StringId
	{
		get{return mission.LevelName; }
	}

    public MapRaceType LevelRace
	{
		get{return mission.levelRace; }
	}

	public string MissionName
	{
		get{return mission.LevelName; }
	}

    public void StartFirstMission()
    {
        LoadMission(firstMission);
    }

    /// <summary>
    /// Order matters: hard mode and the prototypes are set before the scene load starts, so the
    /// level reads the new mission data. goToMainMenu is cleared for the new run.
    /// </summary>
    public void LoadMission(Mission missionData)
    {
        HardModIsActiv = PlayerDataHolder.Link.HardModIsActiv;
        ResetData(missionData);
       CheckMapUnit(missionData);
        Messenger.Broadcast("show_loading_view", MessengerMode.DONT_REQUIRE_LISTENER);
		goToMainMenu = false;
        SceneManager.LoadSceneAsync("load_test");
    }

    /// <summary>
    /// Announces the encyclopedia entries unlocked by specific level names. Level_21 adds two
    /// entries, and a name not listed adds none.
    /// </summary>
    void CheckMapUnit(Mission missionData)
    {
        switch (missionData.LevelName)
        {
            case "Level_3":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_Terrandoors", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_5":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_Terranrooms", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_7":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_Terrangun", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_13":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_Eclipse", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_15":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_Sandstorm", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_19":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_Electromagneticstorm", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_21":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_SimpleTeleport", MessengerMode.DONT_REQUIRE_LISTENER);
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/About_protos_shields", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_23":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_ShieldGate", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_25":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_SpeedBlocks", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_27":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_CloneTeleport", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
            case "Level_29":
                Messenger<string>.Broadcast("encyclopedia_new_map_unit", "Encyclopedia/Mapobject_RankGate", MessengerMode.DONT_REQUIRE_LISTENER);
                break;
        }
    }

    /// <summary>
    /// Stores the mission, then refills the prototype slots. The final level gets a fixed loadout,
    /// and any other level copies the player's saved prototypes in the dictionary's enumeration
    /// order. PrototypeId is set to the slot index as a string.
    /// </summary>
    void ResetData(Mission missionData)
    {
        mission = missionData;
        var i = 0;
        if (mission.Level == IndexOfFinalLevel)
        {
            // Final-level slot 0 gets the base basis, fifty legendary Damage upgrades, five empty
            // module slots and no element.
            prototypes[0].MyBasis = ScriptableObjectDatabase.Link.GetBasisByName("BaseBasis");

            prototypes[0].PrototypeId = 0.ToString();
            prototypes[0].MyUpgrades.Clear();
            prototypes[0].MyUpgradeTypes.Clear();
            for (int j = 0; j < 50; j++)
            {
                prototypes[0].MyUpgrades.Add(ScriptableObjectDatabase.Link.GetUpgradeByData(new UpgradeData() {
                    UpgradeName = "Damage",
                    upgradeType = UpgradeType.Legendary
                }));
                prototypes[0].MyUpgradeTypes.Add(UpgradeType.Legendary);
            }

            prototypes[0].MyModes = new ModulePrototypeInterLayer[5];
            for (int k = 0; k < prototypes[0].MyModes.Length; k++)
            {
                prototypes[0].MyModes[k] = new ModulePrototypeInterLayer();
            }
            prototypes[0].MyElement = ScriptableObjectDatabase.Link.GetElement(ElementType.None);


            // Slots 1 to 4 get no basis, no upgrades, empty module slots and no element.
            for (int j = 1; j < 5; j++)
            {
                prototypes[j].MyBasis = null;

                prototypes[j].PrototypeId = j.ToString();
                prototypes[j].MyUpgrades.Clear();
                prototypes[j].MyUpgradeTypes.Clear();

                prototypes[j].MyModes = new ModulePrototypeInterLayer[5];
                for (int k = 0; k < prototypes[j].MyModes.Length; k++)
                {
                    prototypes[j].MyModes[k] = new ModulePrototypeInterLayer();
                }
                prototypes[j].MyElement = ScriptableObjectDatabase.Link.GetElement(ElementType.None);


            }
        }
        else
        {
            // i counts the prototypes copied so far, so each saved entry fills the next slot.
            foreach (var item in PlayerDataHolder.Link.Prototypes.Values)
            {
                // Locked saved prototypes get a null basis, and unlocked ones get the base basis.
                prototypes[i].MyBasis = item.isLock ? null : ScriptableObjectDatabase.Link.GetBasisByName("BaseBasis");

                prototypes[i].PrototypeId = i.ToString();
                prototypes[i].MyUpgrades.Clear();
                prototypes[i].MyUpgradeTypes.Clear();
                foreach (UpgradeData _item in item.MyUpgrades)
                {
                    prototypes[i].MyUpgrades.Add(ScriptableObjectDatabase.Link.GetUpgradeByData(_item));
                    prototypes[i].MyUpgradeTypes.Add(_item.upgradeType);
                }
                prototypes[i].MyModes = new ModulePrototypeInterLayer[5];
                for (int j = 0; j < prototypes[i].MyModes.Length; j++)
                {
                    // Each of the five slots reads the saved entry at the same index, so every
                    // saved prototype needs at least five module entries. The stable name and the
                    // stability flag both come from ModImageFiller.
                    prototypes[i].MyModes[j] = new ModulePrototypeInterLayer {
                        module = ScriptableObjectDatabase.Link.GetModuleByName(ModImageFiller.GetStableModName(item.MyModes[j])),
                        IsModStable = ModImageFiller.IsModStable(item.MyModes[j])
                    };
                }
                prototypes[i].MyElement = ScriptableObjectDatabase.Link.GetElement(item.MyElement);

                i++;
            }
        }


    }

    public Quality Quality
    {
        get{return _quality;}
    }
    
    /// <summary>
    /// Listener for "quality_update" that stores the new quality.
    /// </summary>
    void UpdateQuality(Quality q)
    {
        if(this.Quality != q)
        {
            _quality = q;
        }
    }
    
    /// <summary>
    /// Returns 0 while no PlayerDataHolder exists, and otherwise the player's count.
    /// </summary>
    public int CountConsumableItems
    {
        get
        {
            if(PlayerDataHolder.Link == null)
            {
                return 0;
            }

            return PlayerDataHolder.Link.ConsumableItems;
        }
    }

    public void UseConsumableItem()
    {
        PlayerDataHolder.Link.UseConsumableItem();
    }

    /// <summary>
    /// Every instance subscribes before the singleton check; a duplicate is then destroyed, and its
    /// OnDestroy removes those listeners again. "new_game" is set to 0 for the first instance and
    /// to 1 when a duplicate appears. Screen sleep is turned off for the whole session.
    /// </summary>
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Messenger<Quality>.AddListener("quality_update", UpdateQuality);

        Messenger<int, int>.AddListener("end_game_event", MissionComplete);

        if (Link == null)
        {
            _quality = global::Quality.Normal;
            PlayerPrefs.SetInt("new_game", 0);
            Link = this;
            // Keeps this instance, and with it the mission and prototypes, alive across scene
            // loads.
            DontDestroyOnLoad(this);
        }
        else
        {
            PlayerPrefs.SetInt("new_game", 1);
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        Messenger<int, int>.RemoveListener("end_game_event", MissionComplete);
        Messenger<Quality>.RemoveListener("quality_update", UpdateQuality);
    }

    public int GetMaxSoul
    {
        get { return mission.CountSoul; }
    }

    /// <summary>
    /// In hard mode the start energy is scaled and truncated. With the default factor of 3, 50
    /// gives 150; with a factor of 1.5, 15 gives 22.
    /// </summary>
    public int GetStartEnergy
    {
        get
        {
            if (HardModIsActiv)
            {
                return (int)(mission.StartEnergy * HardStartEnergyFactor);
            }
            else
            {
                return mission.StartEnergy;
            }
        }
    }

    /// <summary>
    /// Returns null for an index at or beyond the list's count, or for a null slot.
    /// </summary>
    public Prototype GetPrototype(int index)
    {
        if (prototypes.Count > index && prototypes[index] != null)
        {
            return prototypes[index];
        }
        else
            return null;
    }

    /// <summary>
    /// Handler for "end_game_event", which passes the level's maximum and earned souls. The reward
    /// fields are cleared first so values from an earlier mission are never reported.
    /// </summary>
    void MissionComplete(int maxSoul, int soul)
    {
        gold = 0;
        crystal = 0;
        dust = 0;
        module = string.Empty;
        
        // Stars come from the share of souls earned: none gives 0, under 40% gives 1, under 90%
        // gives 2, and the rest gives 3. With maxSoul 20 the limits are 8 and 18, so 7 souls give
        // 1 star, 12 give 2 and 18 give 3.
        if (soul == 0)
        {
            stars = 0;
        }
        else
        if (soul < maxSoul * 0.4f)
        {
            stars = 1;
        }
        else
            if (soul < maxSoul * 0.9f)
        {
            stars = 2;
        }
        else
        {
            stars = 3;
        }


        if (mission != null)
        {
            // With zero stars nothing is granted or recorded, though the result is still broadcast
            // below.
            if(PlayerDataHolder.Link != null && stars > 0)
            {
                 playerStars = PlayerDataHolder.Link.GetMissionStarsByLevel(mission.Level);
                // First-time rewards apply only to tiers newly reached. Crossing into one star
                // gives dust and FirstGold, into two stars gives crystals, and into three stars
                // gives the mission's first module.
                if (stars > playerStars)
                {
                    if(stars>0 && playerStars< 1)
                    {
                        dust = mission.Dust;
                        gold = mission.FirstGold;

                    }

                    if (stars > 1 && playerStars < 2)
                    {
                        crystal = mission.Crystals;

                    }

                    if (stars > 2 && playerStars < 3)
                    {
                        module = mission.modules.Count > 0 ? mission.modules[0] : string.Empty;

                    }
                }

                // A repeat clear replaces any gold with SecondGold, even when it also reached a
                // new tier.
                if (playerStars > 0 && stars > 0)
                {
                    gold = mission.SecondGold;

                }

                // факторы
                if (stars == 1)
                {
                    gold = (int)(gold * 0.9f);
                }
                else
                {
                    if (stars == 3)
                    {
                        gold = (int)(gold * 1.2f);
                    }
                }
                
                // Hard mode multiplies after the star factor. A first three-star clear with
                // FirstGold 100 gives 120, then 240 with the default factor of 2. A one-star
                // repeat with SecondGold 50 gives 45.
                if(HardModIsActiv)
                {
                    gold =(int)(gold * HardGoldFactor);
                }
                if (gold > 0)
                    PlayerDataHolder.Link.AddGoLd(gold);

                if (crystal > 0)
                    PlayerDataHolder.Link.AddCrystals(crystal);


                // An empty module name means no module reward.
                if(module != string.Empty)
                {
                    PlayerDataHolder.Link.AddModule(module, 1, true);
                }

                if (dust > 0)
                    PlayerDataHolder.Link.AddDust(dust);


                //запись в плеер дату данных миссий и слудующей миссии
                PlayerDataHolder.Link.MissionComlite(mission.Level, stars);
            }

            // Sends the stars and the rewards in the order gold, dust, crystals, module, then the
            // mission. Both broadcasts go out whenever a mission is set, even at zero stars.
            Messenger<int, object[]>.Broadcast("level_complite", stars, new object[] { gold, dust, crystal, module }, MessengerMode.DONT_REQUIRE_LISTENER);
            Messenger<Mission>.Broadcast("MissionVicory", mission, MessengerMode.DONT_REQUIRE_LISTENER);
        }      
    }
}
