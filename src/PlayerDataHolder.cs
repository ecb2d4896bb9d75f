/*
 * Holds the player's saved progress as a single MonoBehaviour: currencies, consumables, owned
 * modules, tower prototypes with their upgrades and module slots, mission stars for normal and
 * hard mode, skills, and the rate-prompt state. Awake keeps the first instance in the static Link,
 * wipes PlayerPrefs and seeds the inspector start data on a clear start, and otherwise rebuilds
 * every dictionary from JSON strings in PlayerPrefs. Gameplay code calls the public methods, which
 * change the in-memory state, write the matching PlayerPrefs key and broadcast Messenger events so
 * listeners can refresh. The HardModIsActiv flag picks which mission table the mission queries
 * read and write.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using I2.Loc;

/// <summary>
/// One instance is meant to live at a time; later copies remove themselves in Awake, and everyone
/// else reaches the live one through Link. Every change goes to the dictionaries first and then to
/// PlayerPrefs, so the dictionaries are the source of truth while the game runs.
/// </summary>
public class PlayerDataHolder : MonoBehaviour
{
      public int ADSRewarCrystals = 20;

      /// <summary>
      /// Read only by PrototypeLevelIsMax, which counts a prototype as maxed at MaxLevelUpgrade - 1
      /// upgrades, so 49 with the default of 50.
      /// </summary>
      [Tooltip("Максимальный уровень вышки , количество апгрейдов")]
      [SerializeField] private int MaxLevelUpgrade = 50;

      /// <summary>
      /// ReRoll keeps redrawing a candidate upgrade while the tower's first range value after
      /// applying it would fall below this number.
      /// </summary>
      [Tooltip("Минимальная дистанция атаки - если меньше то не даем апгрейды на - дистанции")]
      [SerializeField] private int MinAttackRange = 6;

      /// <summary>
      /// On a clear start these inspector values are kept as the starting balances and then saved;
      /// otherwise they are overwritten from PlayerPrefs in LoadingPlayerData.
      /// </summary>
      [SerializeField] private int _gold;
      [SerializeField] private int _crystals;
      [SerializeField] private int _dust;
      [SerializeField] private int _consumable;

      private float time;

      /// <summary>
      /// Maps a module name to how many unequipped copies the player owns; DeleteModule removes the
      /// entry once its count reaches zero.
      /// </summary>
      public Dictionary<string, int> Modules = new Dictionary<string, int>();
      public Dictionary<int, PrototypeData> Prototypes = new Dictionary<int, PrototypeData>();
      /// <summary>
      /// Maps a level number to the best stars earned there; a key with 0 stars marks a level that
      /// is present but not yet beaten, as in StartMissions.
      /// </summary>
      public Dictionary<int, int> Missions = new Dictionary<int, int>();
      public Dictionary<int, int> HardMissions = new Dictionary<int, int>();
      /// <summary>
      /// Maps a skill to its level; UnlockSkill treats a value of 0 or below as locked.
      /// </summary>
      public Dictionary<SkillType, int> Skills = new Dictionary<SkillType, int>();
      public SkillType SelectSkill;

      /// <summary>
      /// The setter broadcasts but does not persist; AddConsumableitems, UseConsumableItem and
      /// FullSave write the "consumable_items" key themselves.
      /// </summary>
      public int ConsumableItems { get { return _consumable; } set { _consumable = value; Messenger<int>.Broadcast("update_consumable_items", _consumable, MessengerMode.DONT_REQUIRE_LISTENER); } }

      /// <summary>
      /// Holds a long stored as a string: 0 after Vote, -1 after VoteCancel, or a tick count after
      /// VoteReplace before which CanVote stays false. When the key is missing it reads as 1.
      /// </summary>
      public const string VOTE_TIME = "vote_time_key";
      public const string VOTE_LAST_MISSION_VIN = "vote_last_mission_vin_key";
      /// <summary>
      /// A duration in DateTime ticks of 100 ns, so 288000000000 ticks is 28,800 seconds (eight
      /// hours) added by VoteReplace.
      /// </summary>
      long MinDuration = 288000000000L;
      private const int MinLevelForVote = 5;
      /// <summary>
      /// Set by MissionComlite only when a level is recorded for the first time or first gets more
      /// than zero stars, and reset to false at the start of each call, so CanVote only passes
      /// right after such a win.
      /// </summary>
      bool ComplitNewMission = false;

      /// <summary>
      /// Persisted at once with its own PlayerPrefs.Save, so the flag survives even if nothing else
      /// is saved afterwards.
      /// </summary>
      public bool LastGameWin
      {
            get
            {
                  return PlayerPrefs.GetInt(KEY_LAST_GAME_WIN, 0) == 1;
            }
            set
            {
                  PlayerPrefs.SetInt(KEY_LAST_GAME_WIN, value ? 1 : 0);
                  PlayerPrefs.Save();
            }
      }

      public int Gold
      {
            get
            {
                  return _gold;
            }
            // The setter only updates the field and broadcasts "gold_update_event"; writing to
            // PlayerPrefs happens in AddGoLd and SpendGold.
            set
            {
                  _gold = value;
                  Messenger<int>.Broadcast("gold_update_event", _gold, MessengerMode.DONT_REQUIRE_LISTENER);
            }
      }

      public int Crystals
      {
            get
            {
                  return _crystals;
            }
            set
            {
                  _crystals = value;
                  Messenger<int>.Broadcast("crystal_update_event", _crystals, MessengerMode.DONT_REQUIRE_LISTENER);
            }
      }

      public int Dust
      {
            get
            {
                  return _dust;
            }
            set
            {
                  _dust = value;
                  Messenger<int>.Broadcast("dust_update_event", _dust, MessengerMode.DONT_REQUIRE_LISTENER);
            }
      }

      public bool IsVoted()
      {
            // True only after Vote stored 0; a cancelled prompt (-1) or a pending one (a positive
            // tick count) counts as not voted.
            return (GetVoteTime() == 0);
      }

      private long GetVoteTime()
      {
            // The default "1" makes a fresh install look like a pending prompt whose time has
            // already passed, so CanVote can succeed before any vote method has run.
            return System.Convert.ToInt64(PlayerPrefs.GetString(VOTE_TIME, "1"));
      }

      private void SetVoteTime(long time)
      {
            PlayerPrefs.SetString(VOTE_TIME, time.ToString());
            Save();
      }

      public void Vote()
      {
            Application.OpenURL("market://details?id=com.example.towerdefense");
            SetVoteTime(0);
      }

      public void VoteCancel()
      {
            SetVoteTime(-1);
      }

      /// <summary>
      /// Moves the next possible prompt to now plus MinDuration instead of turning it off.
      /// </summary>
      public void VoteReplace()
      {
            SetVoteTime(System.DateTime.Now.Ticks + MinDuration);
      }

      private int VoteLastMissionVin()
      {
            // The stored value is never written in the shown code, so this always returns
            // MinLevelForVote unless the key exists from elsewhere.
            return PlayerPrefs.GetInt(VOTE_LAST_MISSION_VIN, MinLevelForVote);
      }

      /// <summary>
      /// Walks the active mission table and, for each key at least as large as the best seen so
      /// far, takes that key and adds one if it has stars. Because dictionary order is not sorted,
      /// the result depends on insertion order. Example: with {1:3, 2:0} inserted in that order,
      /// key 1 gives 2, then key 2 gives 2, so the result is 2. With an empty table the result is
      /// -1.
      /// </summary>
      private int GetLastMission()
      {
            int maxLvl = -1;
            Dictionary<int, int> TempDict;
            if (HardModIsActiv)
            {
                  TempDict = new Dictionary<int, int>(HardMissions);
            }
            else
            {
                  TempDict = new Dictionary<int, int>(Missions);
            }

            foreach (var item in TempDict)
            {
                  if (item.Key >= maxLvl)
                  {
                        maxLvl = item.Key;
                        if (item.Value > 0)
                        {
                              ++maxLvl;
                        }
                  }
            }
            return maxLvl;
      }

      /// <summary>
      /// All three conditions must hold: the stored time is positive and already in the past, the
      /// value from GetLastMission is above MinLevelForVote (so at least 6), and the last
      /// MissionComlite call completed something new. A voted (0) or cancelled (-1) state returns
      /// false at once.
      /// </summary>
      public bool CanVote()
      {
            bool vote = false;
            if (GetVoteTime() <= 0)
            {
                  return vote;
            }
            //долго не наигранно
            vote = GetVoteTime() < System.DateTime.Now.Ticks;
            vote &= GetLastMission() > MinLevelForVote;

            vote &= ComplitNewMission;

            return vote;
      }

      /// <summary>
      /// Counts levels in the table for the active mode whose stars are above zero; levels stored
      /// with 0 stars do not count.
      /// </summary>
      public int GetCountMissionsComplite
      {
            get
            {
                  int result = 0;
                  Dictionary<int, int> TempDict;
                  if (HardModIsActiv)
                  {
                        TempDict = new Dictionary<int, int>(HardMissions);
                  }
                  else
                  {
                        TempDict = new Dictionary<int, int>(Missions);
                  }
                  foreach (var item in TempDict.Values)
                  {
                        if (item > 0)
                        {
                              result++;
                        }
                  }
                  return result;
            }
      }

      /// <summary>
      /// Reads from the table for the active mode and returns 0 for a level that has no entry.
      /// </summary>
      public int GetMissionStarsByLevel(int level)
      {
            if (HardModIsActiv)
            {
                  if (HardMissions.ContainsKey(level))
                  {
                        return HardMissions[level];
                  }
            }
            else
            {
                  if (Missions.ContainsKey(level))
                  {
                        return Missions[level];
                  }
            }
            return 0;
      }

      /// <summary>
      /// Keeps only the best result: an existing level is overwritten only when the new stars are
      /// higher. Example: stored 2, call with 3 gives 3; call with 1 leaves 2 and saves unchanged
      /// data. ComplitNewMission turns true only for a new key or one that had 0 or fewer stars
      /// before.
      /// </summary>
      public void MissionComlite(int level, int stars)
      {
            ComplitNewMission = false;
            if (HardModIsActiv)
            {
                  if ((HardMissions.ContainsKey(level)) && (HardMissions[level] < stars))
                  {
                        if (HardMissions[level] <= 0)
                        {
                              ComplitNewMission = true;
                        }
                        HardMissions[level] = stars;
                  }
                  else
                  {
                        if (!HardMissions.ContainsKey(level))
                        {
                              ComplitNewMission = true;
                              HardMissions.Add(level, stars);
                        }
                  }
            }
            else
            {
                  if ((Missions.ContainsKey(level)) && (Missions[level] < stars))
                  {
                        if (Missions[level] <= 0)
                        {
                              ComplitNewMission = true;
                        }
                        Missions[level] = stars;
                  }
                  else
                  {
                        if (!Missions.ContainsKey(level))
                        {
                              ComplitNewMission = true;
                              Missions.Add(level, stars);
                        }
                  }
            }
            // SaveMissions writes both tables but does not flush, so Save must follow it.
            SaveMissions();
            Save();
      }

      /// <summary>
      /// Each row i of the caller's array gets, in column 0, the star sum of keys 10*i+1 to 10*i+10
      /// and, in column 1, how many of those keys exist. Example: with {11:3, 12:2} row 1 gets 5
      /// and 2.
      /// </summary>
      public void GetStatsForPlanets(ref int[,] array)
      {
            Dictionary<int, int> TempDict;
            if (HardModIsActiv)
            {
                  TempDict = new Dictionary<int, int>(HardMissions);
            }
            else
            {
                  TempDict = new Dictionary<int, int>(Missions);
            }
            for (int i = 0; i <= array.GetUpperBound(0); i++)
            {
                  array[i, 0] = 0;
                  array[i, 1] = 0;
                  for (int j = 1; j < 11; j++)
                  {
                        if (TempDict.ContainsKey(10 * i + j))
                        {
                              array[i, 0] += TempDict[10 * i + j];
                              array[i, 1]++;
                        }
                  }
            }

            // From row 1 on, a row whose star sum is 0 is set to 0 when key 10*i-1 exists and to
            // -1 otherwise; for row 2 that means checking key 19. Row 0 is never changed by this
            // pass.
            for (int i = 1; i <= array.GetUpperBound(0); i++)
            {
                  if (array[i, 0] == 0)
                  {
                        array[i, 0] = TempDict.ContainsKey(i * 10 - 1) ? 0 : -1;
                  }
            }
      }

      /// <summary>
      /// Walks keys 10*planetIndex+1 upward and adds stars while each level exists with stars above
      /// zero, then adds a single 0 and stops at the first level that fails. Example: stars 3, 2,
      /// then a missing level give [3, 2, 0]; ten beaten levels give ten entries with no trailing
      /// 0.
      /// </summary>
      public List<int> GetStatsForOnePlanet(int planetIndex)
      {
            List<int> result = new List<int>();

            Dictionary<int, int> TempDict;
            if (HardModIsActiv)
            {
                  TempDict = new Dictionary<int, int>(HardMissions);
            }
            else
            {
                  TempDict = new Dictionary<int, int>(Missions);
            }
            for (int j = 1; j < 11; j++)
            {
                  if (TempDict.ContainsKey(10 * planetIndex + j) && TempDict[10 * planetIndex + j] > 0)
                  {
                        result.Add(TempDict[10 * planetIndex + j]);
                  }
                  else
                  {
                        result.Add(0);
                        break;
                  }
            }

            return result;
      }

      /// <summary>
      /// The property setter broadcasts the new total, then the value is written and flushed to
      /// PlayerPrefs.
      /// </summary>
      public void AddCrystals(int value)
      {
            Crystals += value;
            SaveCrystals();
            Save();
      }

      public bool CanSpendCrystals(int value)
      {
            return Crystals >= value;
      }

      /// <summary>
      /// Does nothing when the balance is too low, so callers that need to know the outcome must
      /// check CanSpendCrystals first.
      /// </summary>
      public void SpendCrystals(int value)
      {
            if (CanSpendCrystals(value))
            {
                  Crystals -= value;
                  SaveCrystals();
                  Save();
            }
      }

      public void AddConsumableitems(int count = 1)
      {
            ConsumableItems += count;
            PlayerPrefs.SetInt("consumable_items", ConsumableItems);
            Save();
      }

      /// <summary>
      /// Only acts when at least one item remains; the count never goes below zero through this
      /// method, and "use_buff_achiv" is broadcast only on a real use.
      /// </summary>
      public void UseConsumableItem()
      {
            if (ConsumableItems > 0)
            {
                  --ConsumableItems;
                  PlayerPrefs.SetInt("consumable_items", ConsumableItems);

                  Messenger.Broadcast("use_buff_achiv", MessengerMode.DONT_REQUIRE_LISTENER);
                  Save();
            }
      }

      public void AddGoLd(int value)
      {
            Gold += value;
            SaveGold();
            Save();
      }

      public bool CanSpendGold(int value)
      {
            return Gold >= value;
      }

      /// <summary>
      /// Same pattern as SpendCrystals: a short balance is silently ignored, and a successful spend
      /// broadcasts through Gold, then saves and flushes.
      /// </summary>
      public void SpendGold(int value)
      {
            if (CanSpendGold(value))
            {
                  Gold -= value;
                  SaveGold();
                  Save();
            }
      }

      public void AddDust(int value)
      {
            Dust += value;
            SaveDust();
            Save();
      }

      public bool CanSpendDust(int value)
      {
            return Dust >= value;
      }

      public void SpendDust(int value)
      {
            if (CanSpendDust(value))
            {
                  Dust -= value;
                  SaveDust();
                  Save();
            }
      }

      /// <summary>
      /// Counts how many times each module name is equipped across all prototypes. Only null and
      /// empty slots are skipped, so "locked_mod" placeholders are counted like any other name.
      /// </summary>
      public Dictionary<string, int> GetModsInTowers()
      {
            Dictionary<string, int> result = new Dictionary<string, int>();

            foreach (var item in Prototypes.Values)
            {
                  foreach (var mod in item.MyModes)
                  {
                        if (mod != null && mod != string.Empty && mod != string.Empty)
                        {
                              if (result.ContainsKey(mod))
                              {
                                    result[mod]++;
                              }
                              else
                              {
                                    result.Add(mod, 1);
                              }
                        }
                  }
            }
            return result;
      }

      #region StaticVariables
      private void PrintAllData()
      {
      }

      /// <summary>
      /// Set once in Awake by the first instance; later instances see it is non-null and remove
      /// themselves.
      /// </summary>
      public static PlayerDataHolder Link
      {
            get
            {
                  return _link;
            }
            set
            {
                  _link = value;
            }
      }

      /// <summary>
      /// Entry i is the upgrade count that opens module slot i+2, so the first upgrade opens slot
      /// 2, the third opens slot 3 and the seventh opens slot 4.
      /// </summary>
      public static readonly List<int> LevelToUnlockModule = new List<int>()
    {
        1,3,7
    };
      #endregion

      private static PlayerDataHolder _link;

      public const string KEY_LAST_GAME_WIN = "last_game_win";
      public const string KEY_GOLD = "KEY_GOLD";
      public const string KEY_VIP_GOLD = "KEY_VIP_GOLD";
      public const string KEY_DUST = "KEY_DUST";
      public const string KEY_MODULES = "KEY_MODULES";
      public const string KEY_PROTOTYPES = "KEY_PROTOTYPES";
      public const string KEY_MISSIONS = "KEY_MISSIONS";
      public const string KEY_MISSIONS_HARD = "KEY_MISSIONS_HARD";
      public const string KEY_CLEAR_START = "CLEAR_START";
      public const string KEY_SKILLS = "KEY_SKILLS";
      public const string KEY_SELECT_SKILL = "KEY_SELECT_SKILL";

      /// <summary>
      /// Read in Awake from KEY_CLEAR_START, which defaults to 1, so a device with no saved data
      /// takes the clear-start path.
      /// </summary>
      private bool ClearStart = false;

      public void Awake()
      {
            // The listener is added before the duplicate check; OnDestroy removes it again when a
            // duplicate component is destroyed.
            Messenger.AddListener("call_start_data", CallStartData);

            if (Link != null)
            {
                  // Destroy(this) removes only this component, not the GameObject it sits on.
                  Destroy(this);
            }
            else
            {
                  ClearStart = PlayerPrefs.GetInt(KEY_CLEAR_START, 1) == 1;
                  if (ClearStart)
                  {
                        // Builds StartModules as a count per name, so a name listed twice in
                        // SimpleStartModules starts with two copies.
                        foreach (var module in SimpleStartModules)
                        {
                              if (StartModules.ContainsKey(module))
                              {
                                    StartModules[module]++;
                              }
                              else
                              {
                                    StartModules.Add(module, 1);
                              }
                        }
                        // Wipes every PlayerPrefs key, including the hard-mode flag, vote state
                        // and last-win flag, so all of them go back to their defaults before the
                        // language is stored.
                        PlayerPrefs.DeleteAll();
                        //Устанавливаем язык
                        //Получаем язык системы
                        switch (Application.systemLanguage)
                        {
                              case SystemLanguage.Russian:
                                    PlayerPrefs.SetString("LANGUAGE", language_ru);
                                    break;
                              case SystemLanguage.Spanish:
                                    PlayerPrefs.SetString("LANGUAGE", language_es);
                                    break;
                              case SystemLanguage.German:
                                    PlayerPrefs.SetString("LANGUAGE", language_de);
                                    break;
                              case SystemLanguage.ChineseTraditional:
                              case SystemLanguage.ChineseSimplified:
                              case SystemLanguage.Chinese:
                                    PlayerPrefs.SetString("LANGUAGE", language_zh);
                                    break;
                              case SystemLanguage.French:
                                    PlayerPrefs.SetString("LANGUAGE", language_fr);
                                    break;
                              default:
                                    PlayerPrefs.SetString("LANGUAGE", language_en);
                                    break;
                        }
                        PlayerPrefs.Save();
                  }

                  // Applies the stored language code, falling back to "en" when the key is
                  // missing.
                  LocalizationManager.CurrentLanguageCode = PlayerPrefs.GetString("LANGUAGE", language_en);

                  // Set after the clear-start check, so a fresh start stores 0 and a normal launch
                  // stores -1.
                  PlayerPrefs.SetInt("LAST_PLANET_ID", ClearStart ? 0 : -1);
                  // Link must be set before LoadingPlayerData, because the load can call code that
                  // reaches this holder through Link.
                  Link = this;
                  LoadingPlayerData();
            }
      }

      /// <summary>
      /// Read from PlayerPrefs on every access rather than cached, so the mission queries always
      /// follow the stored value. The setter saves at once and broadcasts "hard_level_is_updated".
      /// </summary>
      public bool HardModIsActiv
      {
            get
            {
                  return PlayerPrefs.GetInt("hard_level_key", 0) == 1;
            }
            set
            {
                  PlayerPrefs.SetInt("hard_level_key", value ? 1 : 0);
                  PlayerPrefs.Save();
                  Messenger.Broadcast("hard_level_is_updated", MessengerMode.DONT_REQUIRE_LISTENER);
            }
      }

      public void ChangeWorld()
      {
            HardModIsActiv = !HardModIsActiv;
      }

      [SerializeField] private int levelToUnlockHardMod = 40;

      /// <summary>
      /// Counts only normal-mode Missions with stars above zero, even while hard mode is active, so
      /// with the default of 40 the player needs 40 beaten normal levels.
      /// </summary>
      public bool HardModIsEnabled
      {
            get
            {
                  int count = 0;
                  foreach (var item in Missions.Values)
                  {
                        if (item > 0)
                        {
                              ++count;
                        }
                  }
                  return count >= levelToUnlockHardMod;
            }
      }

      void OnDestroy()
      {
            Messenger.RemoveListener("call_start_data", CallStartData);
      }

      /// <summary>
      /// Runs on "call_start_data" and rebroadcasts the current gold, crystals and dust, so
      /// listeners that subscribe late can pick up the values without a change having happened.
      /// </summary>
      private void CallStartData()
      {
            Messenger<int>.Broadcast("gold_update_event", Gold, MessengerMode.DONT_REQUIRE_LISTENER);
            Messenger<int>.Broadcast("crystal_update_event", Crystals, MessengerMode.DONT_REQUIRE_LISTENER);
            Messenger<int>.Broadcast("dust_update_event", Dust, MessengerMode.DONT_REQUIRE_LISTENER);
      }

      /// <summary>
      /// Set only at the end of LoadingPlayerData, so code that reads the dictionaries can wait for
      /// this flag.
      /// </summary>
      [HideInInspector] public bool IsLoaded;
      private void LoadingPlayerData()
      {
            // On a clear start the inspector and start data are copied into the live dictionaries
            // and written with FullSave. The copies are new dictionaries, so adding or removing
            // keys does not change the start data.
            if (ClearStart)
            {
                  _gold = Gold;
                  _crystals = Crystals;
                  _dust = Dust;
                  // Assigning through the property broadcasts "update_consumable_items" with the
                  // starting amount.
                  ConsumableItems = _consumable;
                  Modules = new Dictionary<string, int>(StartModules);
                  Prototypes = new Dictionary<int, PrototypeData>(StartPrototype);
                  Missions = new Dictionary<int, int>(StartMissions);
                  HardMissions = new Dictionary<int, int>(StartMissions);
                  Skills = new Dictionary<SkillType, int>(StartSkills);
                  FullSave();
                  DataHolder.Link.StartFirstMission();
                  // Clears the clear-start flag so the next launch loads from PlayerPrefs; this
                  // line itself does not flush.
                  PlayerPrefs.SetInt(PlayerDataHolder.KEY_CLEAR_START, 0);
            }
            else
            {
                  string key = string.Empty;

                  // Missing integer keys read as 0, so an absent currency key loads as an empty
                  // balance.
                  _gold = PlayerPrefs.GetInt(PlayerDataHolder.KEY_GOLD);
                  _crystals = PlayerPrefs.GetInt(PlayerDataHolder.KEY_VIP_GOLD);
                  _dust = PlayerPrefs.GetInt(PlayerDataHolder.KEY_DUST);

                  ConsumableItems = PlayerPrefs.GetInt("consumable_items");

                  //Modules
                  key = PlayerPrefs.GetString(PlayerDataHolder.KEY_MODULES, string.Empty);
                  // An empty or missing JSON string falls back to a copy of the start data; the
                  // same pattern repeats for prototypes, missions, hard missions and skills.
                  if (!key.Equals(string.Empty))
                  {
                        Modules = JsonHelper.FromJsonToDictionary<string, int>(key);
                  }
                  else
                  {
                        Modules = new Dictionary<string, int>(StartModules);
                  }

                  //Prototypes
                  key = PlayerPrefs.GetString(PlayerDataHolder.KEY_PROTOTYPES, string.Empty);
                  if (!key.Equals(string.Empty))
                  {
                        Prototypes = JsonHelper.FromJsonToDictionary<int, PrototypeData>(key);
                  }
                  else
                  {
                        Prototypes = new Dictionary<int, PrototypeData>(StartPrototype);
                  }

                  //Missions
                  key = PlayerPrefs.GetString(PlayerDataHolder.KEY_MISSIONS, string.Empty);
                  if (!key.Equals(string.Empty))
                  {
                        Missions = JsonHelper.FromJsonToDictionary<int, int>(key);
                  }
                  else
                  {
                        Missions = new Dictionary<int, int>(StartMissions);
                  }

                  //Hard Missions
                  key = PlayerPrefs.GetString(PlayerDataHolder.KEY_MISSIONS_HARD, string.Empty);
                  if (!key.Equals(string.Empty))
                  {
                        HardMissions = JsonHelper.FromJsonToDictionary<int, int>(key);
                  }
                  else
                  {
                        HardMissions = new Dictionary<int, int>(StartMissions);
                  }

                  //Skills
                  key = PlayerPrefs.GetString(PlayerDataHolder.KEY_SKILLS, string.Empty);
                  if (!key.Equals(string.Empty))
                  {
                        Skills = JsonHelper.FromJsonToDictionary<SkillType, int>(key);
                  }
                  else
                  {
                        Skills = new Dictionary<SkillType, int>(StartSkills);
                  }

                  // Converts the stored integer back to SkillType, with 0 as the default when the
                  // key is missing.
                  SelectSkill = (SkillType)Enum.ToObject(typeof(SkillType), PlayerPrefs.GetInt(PlayerDataHolder.KEY_SELECT_SKILL, 0));
            }
            IsLoaded = true;
            PrintAllData();
      }

      /// <summary>
      /// Codes written to the "LANGUAGE" key in Awake and passed to
      /// LocalizationManager.CurrentLanguageCode.
      /// </summary>
      public const string language_en = "en";
      public const string language_ru = "ru";
      public const string language_es = "es";
      public const string language_de = "de";
      public const string language_fr = "fr";
      public const string language_zh = "zh";

      /// <summary>
      /// Equips module_name into slot modIndex of prototype index. The new module is taken out of
      /// inventory first, and the module that was in the slot goes back to inventory unless the
      /// slot was empty or "locked_mod"; AddModule is called with broadcast false for that return.
      /// Passing an empty name clears the slot and takes nothing from inventory.
      /// </summary>
      public void SetModuleToPrototype(int index, int modIndex, string module_name)
      {
            if (module_name != string.Empty)
            {
                  DeleteModule(module_name);
            }

            if (Prototypes.ContainsKey(index) && Prototypes[index].MyModes.Length > modIndex)
            {
                  if (Prototypes[index].MyModes[modIndex] != string.Empty &&
                      Prototypes[index].MyModes[modIndex] != "locked_mod")
                  {
                        AddModule(Prototypes[index].MyModes[modIndex], 1, false);
                  }
                  Prototypes[index].MyModes[modIndex] = module_name;
            }
            SaveModules();
            SavePrototypes();
            Save();

            // Broadcasts "prototype_is_modifed" with the index after everything has been saved.
            PrototypeIsModified(index);
      }

      private void PrototypeIsModified(int index)
      {
            Messenger<int>.Broadcast("prototype_is_modifed", index, MessengerMode.DONT_REQUIRE_LISTENER);
      }

      public void UnlockPrototype(int index)
      {
            if (Prototypes.ContainsKey(index))
            {
                  Prototypes[index].isLock = false;
                  SavePrototypes();
                  Save();
                  PrototypeIsModified(index);
            }
      }

      /// <summary>
      /// Stores the offered upgrade choices and counts one more reroll, which raises the price of
      /// the next one in GetReRollCost.
      /// </summary>
      public void SetNextUpgrades(int index, List<UpgradeData> ups)
      {
            if (Prototypes.ContainsKey(index))
            {
                  Prototypes[index].NexLevelUpgrades = ups;
                  Prototypes[index].CountReRoll++;
                  SavePrototypes();
                  Save();
            }
      }

      /// <summary>
      /// The first reroll after an upgrade is free, then the price doubles from 15 up to 240; six
      /// or more rerolls cost 480 each.
      /// </summary>
      public int GetReRollCost(int countReRoll)
      {
            switch (countReRoll)
            {
                  case 0: return 0;
                  case 1: return 15;
                  case 2: return 30;
                  case 3: return 60;
                  case 4: return 120;
                  case 5: return 240;
                  default: return 480;
            }
      }

      /// <summary>
      /// Draws three new upgrade offers for a prototype and charges crystals. The reroll count is
      /// read before SetNextUpgrades increases it, so the price charged belongs to the current
      /// count.
      /// </summary>
      public void ReRoll(int index)
      {
            if (!Prototypes.ContainsKey(index))
                  return;

            //Если использовали первый бесплатный то проверяем отдельно ресурсы и отдельно понижаем
            int cost = GetReRollCost(Prototypes[index].CountReRoll);

            if (!CanSpendCrystals(cost))
                  return;
            // The reroll achievement event fires only for paid rerolls, not for the free first
            // one.
            if (cost > 0)
                  Messenger.Broadcast("re_roll_upgrade_achiv", MessengerMode.DONT_REQUIRE_LISTENER);

            int CommonCount = Prototypes[index].GetCountUpgradeByType(UpgradeType.Common);
            int RareCount = Prototypes[index].GetCountUpgradeByType(UpgradeType.Rare);
            int LegendaryCount = Prototypes[index].GetCountUpgradeByType(UpgradeType.Legendary);

            // Subtracts from each count the number GetCountUpgradesPerLevel gives for this upgrade
            // level, and the remaining numbers decide each rarity's weight through GetPersentage.
            CommonCount -= Upgrade.GetCountUpgradesPerLevel(UpgradeType.Common, Prototypes[index].MyUpgrades.Count);
            RareCount -= Upgrade.GetCountUpgradesPerLevel(UpgradeType.Rare, Prototypes[index].MyUpgrades.Count);
            LegendaryCount -= Upgrade.GetCountUpgradesPerLevel(UpgradeType.Legendary, Prototypes[index].MyUpgrades.Count);

            float CommonPers = Upgrade.GetPersentage(UpgradeType.Common, CommonCount);
            float RarePers = Upgrade.GetPersentage(UpgradeType.Rare, RareCount);
            float LegendaryPers = Upgrade.GetPersentage(UpgradeType.Legendary, LegendaryCount);

            List<UpgradeData> NewUps = new List<UpgradeData>();

            float Range = 0;
            TowerStats ts = null;
            List<UpgradeData> TempUps = new List<UpgradeData>();
            Upgrade up = null;

            for (int i = 0; i < 3; i++)
            {
                  // Picks a value in 0 to the sum of the three weights. Legendary takes the lowest
                  // band, Rare the next and Common the rest. Example: with Legendary 5, Rare 20
                  // and Common 75, a roll of 3 gives Legendary, 15 gives Rare and 40 gives Common.
                  Range = UnityEngine.Random.Range(0, (CommonPers + RarePers + LegendaryPers));

                  UpgradeData data = new UpgradeData();
                  data.upgradeType = Range <= LegendaryPers ? UpgradeType.Legendary : (Range <= LegendaryPers + RarePers ? UpgradeType.Rare : UpgradeType.Common);
                  // Picks random upgrade assets and applies the prototype's current upgrades plus
                  // the candidate to its start stats, retrying until the first range value is at
                  // least MinAttackRange. The rarity chosen above is kept and is not used to
                  // filter the asset.
                  do
                  {
                        up = ScriptableObjectDatabase.Link.MyUpgrades[UnityEngine.Random.Range(0, ScriptableObjectDatabase.Link.MyUpgrades.Length)];
                        data.UpgradeName = up.name;
                        TempUps = new List<UpgradeData>(Prototypes[index].MyUpgrades);
                        TempUps.Add(data);
                        ts = Upgrade.ApplyUpgrades(Prototypes[index].GetStartTowerStat, TempUps);
                  }
                  while (ts.Range[0] < MinAttackRange);
                  NewUps.Add(data);
            }
            // The offers are saved before the crystals are spent; CanSpendCrystals was already
            // checked above, so SpendCrystals succeeds here.
            SetNextUpgrades(index, NewUps);
            SpendCrystals(cost);
      }

      /// <summary>
      /// Adds a chosen upgrade when the prototype exists, is not at max level and gold covers
      /// Upgrade.GetUpgradeCost for the next level.
      /// </summary>
      public void UpgradePrototype(int indexPrototype, UpgradeData upData)
      {
            if (!Prototypes.ContainsKey(indexPrototype))
                  return;

            if (PrototypeLevelIsMax(indexPrototype))
                  return;

            int cost = Upgrade.GetUpgradeCost(Prototypes[indexPrototype].MyUpgrades.Count + 1);
            if (CanSpendGold(cost))
            {
                  Prototypes[indexPrototype].MyUpgrades.Add(upData);

                  // Opens every slot whose threshold in LevelToUnlockModule has been reached and
                  // that still shows "locked_mod". Example: at the third upgrade the thresholds 1
                  // and 3 apply, so slots 2 and 3 are opened and slot 4 stays locked until the
                  // seventh.
                  foreach (var item in LevelToUnlockModule)
                  {
                        if (item <= Prototypes[indexPrototype].MyUpgrades.Count)
                        {
                              if (Prototypes[indexPrototype].MyModes[LevelToUnlockModule.IndexOf(item) + 2] == "locked_mod")
                              {
                                    Prototypes[indexPrototype].MyModes[LevelToUnlockModule.IndexOf(item) + 2] = string.Empty;
                              }
                        }
                  }
                  // Resetting the reroll count makes the first reroll for the new level free
                  // again.
                  Prototypes[indexPrototype].CountReRoll = 0;
                  SpendGold(cost);
                  SavePrototypes();
                  PrototypeIsModified(indexPrototype);
                  Messenger.Broadcast("upgrade_tower_achiv", MessengerMode.DONT_REQUIRE_LISTENER);
            }
      }

      public bool PrototypeLevelIsMax(int indexPrototype)
      {
            // Returns false early for some bad indexes or missing upgrade lists, so a caller sees
            // "not maxed" in those cases.
            if (indexPrototype > Prototypes.Count || Prototypes[indexPrototype] == null || Prototypes[indexPrototype].MyUpgrades == null)
            {
                  return false;
            }

            return Prototypes[indexPrototype].MyUpgrades.Count >= MaxLevelUpgrade - 1;
      }

      /// <summary>
      /// Needs the skill to already have a key in Skills; the cost comes from the caller, and a
      /// short balance does nothing.
      /// </summary>
      public void UpgradeSkill(SkillType type, int cost)
      {
            if (Skills.ContainsKey(type) && CanSpendGold(cost))
            {
                  SpendGold(cost);
                  ++Skills[type];
                  SaveSkills();
                  Save();
            }
      }

      private void SkillIsModified()
      {
            Messenger.Broadcast("skill_is_modified", MessengerMode.DONT_REQUIRE_LISTENER);
      }

      /// <summary>
      /// Only lifts a locked skill (0 or below) to level 1; a skill that is already unlocked keeps
      /// its level.
      /// </summary>
      public void UnlockSkill(SkillType type)
      {
            if (Skills.ContainsKey(type))
            {
                  if (Skills[type] <= 0)
                  {
                        Skills[type] = 1;
                        SaveSkills();
                        Save();
                  }
            }
      }

      /// <summary>
      /// Stores the selection and broadcasts "skill_is_modified" after saving.
      /// </summary>
      public void UseSkill(SkillType type)
      {
            SelectSkill = type;
            SaveSelectSkill();
            Save();
            SkillIsModified();
      }

      public int GetLevelSkill(SkillType type)
      {
            if (Skills.ContainsKey(type))
            {
                  return Skills[type];
            }
            return 0;
      }

      /// <summary>
      /// Builds a new list on each read by mapping every owned module key through
      /// ModulePrototype.GetModuleNameByModule.
      /// </summary>
      public List<string> GetUnlockModules
      {
            get
            {
                  List<string> result = new List<string>();
                  foreach (var item in Modules)
                  {
                        result.Add(ModulePrototype.GetModuleNameByModule(item.Key));
                  }
                  return result;
            }
      }

      #region Logic

      #region dictionaries
      /// <summary>
      /// Takes away one copy and removes the key when no copies remain; an unknown name changes
      /// nothing but still triggers a save.
      /// </summary>
      public void DeleteModule(string module)
      {
            if (Modules.ContainsKey(module))
            {
                  Modules[module]--;
                  if (Modules[module] <= 0)
                  {
                        Modules.Remove(module);
                  }
            }
            SaveModules();
            Save();
      }

      /// <param name="broadcast">Отподписываем листенер , если модуль использутеся в префабе по умодчанию</param>
      public void AddModule(string module, int count = 1, bool broadcast = true)
      {
            if (Modules.ContainsKey(module))
            {
                  Modules[module] += count;
            }
            else
            {
                  Modules.Add(module, count);
            }

            if (broadcast)
            {
                  Messenger<string, int>.Broadcast("add_new_module", module, count, MessengerMode.DONT_REQUIRE_LISTENER);
            }

            string mod_level = ModImageFiller.GetClearModuleName(module);
            Messenger<string, int, int>.Broadcast("unlock_new_module", mod_level, Convert.ToInt32(ModImageFiller.ParseModLevel(module)), count, MessengerMode.DONT_REQUIRE_LISTENER);
            Messenger<string, int, int>.Broadcast("unlock_new_module", mod_level + "Unstable", Convert.ToInt32(ModImageFiller.ParseModLevel(module)), count, MessengerMode.DONT_REQUIRE_LISTENER);

            Messenger<string>.Broadcast("encyclopedia_new_module", ModImageFiller.GetClearModuleName(module), MessengerMode.DONT_REQUIRE_LISTENER);

            SaveModules();
            Save();
      }
      #endregion

      #endregion

      #region SAVES
      /// <summary>
      /// Writes both normal and hard tables every time, whichever mode is active. Keys and values
      /// come from the same dictionary, so the two arrays line up pair by pair. This method does
      /// not flush.
      /// </summary>
      public void SaveMissions()
      {
            PlayerPrefs.SetString(PlayerDataHolder.KEY_MISSIONS, JsonHelper.ToJson<int, int>(Missions.Keys.ToArray(), Missions.Values.ToArray()));
            PlayerPrefs.SetString(PlayerDataHolder.KEY_MISSIONS_HARD, JsonHelper.ToJson<int, int>(HardMissions.Keys.ToArray(), HardMissions.Values.ToArray()));
      }

      /// <summary>
      /// Unlike the other Save helpers, this one flushes PlayerPrefs itself.
      /// </summary>
      private void SavePrototypes()
      {
            PlayerPrefs.SetString(PlayerDataHolder.KEY_PROTOTYPES, JsonHelper.ToJson<int, PrototypeData>(Prototypes.Keys.ToArray(), Prototypes.Values.ToArray()));
            Save();
      }

      private void SaveModules()
      {
            PlayerPrefs.SetString(PlayerDataHolder.KEY_MODULES, JsonHelper.ToJson<string, int>(Modules.Keys.ToArray(), Modules.Values.ToArray()));
      }

      private void SaveGold()
      {
            PlayerPrefs.SetInt(PlayerDataHolder.KEY_GOLD, Gold);
      }

      private void SaveCrystals()
      {
            PlayerPrefs.SetInt(PlayerDataHolder.KEY_VIP_GOLD, Crystals);
      }

      private void SaveDust()
      {
            PlayerPrefs.SetInt(PlayerDataHolder.KEY_DUST, Dust);
      }

      private void SaveSkills()
      {
            PlayerPrefs.SetString(PlayerDataHolder.KEY_SKILLS, JsonHelper.ToJson<SkillType, int>(Skills.Keys.ToArray(), Skills.Values.ToArray()));
      }

      private void SaveSelectSkill()
      {
            PlayerPrefs.SetInt(PlayerDataHolder.KEY_SELECT_SKILL, (int)SelectSkill);
      }

      /// <summary>
      /// All Save helpers only queue values; this call writes them to disk.
      /// </summary>
      private void Save()
      {
            PlayerPrefs.Save();
      }

      /// <summary>
      /// Writes every part of the progress, but not the last-win flag.
      /// </summary>
      private void FullSave()
      {
            SaveMissions();
            SavePrototypes();
            SaveModules();
            SaveDust();
            SaveCrystals();
            SaveGold();
            SaveSkills();
            SaveSelectSkill();
            // Consumables have no save helper of their own, so the key is written here directly,
            // the same way AddConsumableitems and UseConsumableItem do it.
            PlayerPrefs.SetInt("consumable_items", ConsumableItems);
            Save();
      }
      #endregion

      #region SimpleStartData

      /// <summary>
      /// Names listed here are counted into StartModules in Awake on a clear start.
      /// </summary>
      public List<string> SimpleStartModules = new List<string>();

      /// <summary>
      /// Стартовые данные которые не хранятся в prefs
      /// </summary>
      private Dictionary<string, int> StartModules = new Dictionary<string, int>();
      /// <summary>
      /// Each prototype starts with five module slots: two filled and three "locked_mod" that
      /// UpgradePrototype opens through LevelToUnlockModule. Only prototype 0 sets isLock to false
      /// here.
      /// </summary>
      public Dictionary<int, PrototypeData> StartPrototype = new Dictionary<int, PrototypeData>() {
            {0,new PrototypeData(new string[]{"DamageUp_1","RangeUp_1","locked_mod","locked_mod","locked_mod" },ElementType.None) { isLock = false} },
            {1,new PrototypeData(new string[]{"AttackSpeedUp_1","AttackSpeedUpUnstable_1","locked_mod","locked_mod","locked_mod" },ElementType.Fire) },
            {2,new PrototypeData(new string[]{ "ChargeUnstable_1","Mirror_1","locked_mod","locked_mod","locked_mod" },ElementType.Water)},
            {3,new PrototypeData(new string[]{ "DamageFromEnergy_1","EnergyOnHitUnstable_1","locked_mod","locked_mod","locked_mod" },ElementType.Air)},
            {4,new PrototypeData(new string[]{ "AOEBurn_1", "BurnUnstable_1","locked_mod","locked_mod","locked_mod" },ElementType.Earth)},
      };
      /// <summary>
      /// Level 1 starts present with 0 stars, so it counts as available but not beaten.
      /// </summary>
      public Dictionary<int, int> StartMissions = new Dictionary<int, int>() { { 1, 0 } };
      /// <summary>
      /// DoubleDamage starts at level 1 and the other two at 0, which UnlockSkill treats as locked.
      /// </summary>
      public Dictionary<SkillType, int> StartSkills = new Dictionary<SkillType, int>() { { SkillType.DoubleDamage, 1 }, { SkillType.Energy, 0 }, { SkillType.Stun, 0 } };
      #endregion
}
