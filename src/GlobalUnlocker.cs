/*
 * Keeps the player's unlocked modules and the completed-mission milestones reached, stored as JSON
 * in PlayerPrefs, and grants skills and prototypes at set milestones. Awake builds the
 * start-module set from the player's start modules and from startModuleList. Start then loads the
 * saved data, falling back to that set when no module data is stored, and replays the milestone
 * check when the version has changed. Mission victories and module rewards arrive by message and
 * are saved at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GlobalUnlocker : MonoBehaviour
{
	public static GlobalUnlocker Link;

	public const string GU_KEY_VERSION = "gu_version";
	public const string GU_KEY_MODULE = "gu_key_module";
	public const string GU_KEY_MISSIONS_COMPLITE = "gu_key_missions_complite";
	public const string GU_KEY_SKILLS = "gu_key_skills";

	[SerializeField]
	private int version = 1;

	[SerializeField]
	private PlayerDataHolder pl;

	//стартовые модули
	private Dictionary<string, int> StartModules = new Dictionary<string, int>();

	//избранные уровни для получения бонусов (уровни прототипов)
	[SerializeField]
	private List<int> prototypeLevels = new List<int> { 0, 1, 3, 6, 9 };

	//уровни на которые получаем умение
	private Dictionary<int, SkillType> skillLevels = new Dictionary<int, SkillType>
	{
		{0, SkillType.DoubleDamage},
		{1, SkillType.Energy},
		{5, SkillType.Stun}
	};

	//разблокированные модули
	private Dictionary<string, int> UnlockModules = new Dictionary<string, int>();
	/// <summary>
	/// Returns a new dictionary whose keys join name and level, e.g. DamageUp at level 2 becomes
	/// "DamageUp_2" with value 1; editing it does not touch the stored modules.
	/// </summary>
	public Dictionary<string, int> GetUnlockModules
	{
		get
		{
			Dictionary<string, int> separetedCopy = new Dictionary<string, int>();
			foreach (var item in UnlockModules)
			{
				separetedCopy.Add(item.Key + "_" + item.Value, 1);
			}
			return separetedCopy;
		}
	}

	//пройдеиные миссии
	private List<int> LevelsUnlock = new List<int>();

	//модули которые по умолчанию разблокованны
	public List<string> startModuleList = new List<string> { "DamageUp_1", "RangeUp_1" };

	//данные из PlayerPrefs
	private string preff_data = string.Empty;

	void Awake()
	{
		Messenger<string, int, int>.AddListener("unlock_new_module", AddNewModule);
		Messenger<Mission>.AddListener("MissionVicory", MissionComplete);

		// The listeners are added before this check, and a duplicate destroys only this component.
		if (Link != null)
		{
			Destroy(this);
		}
		else
		{
			Link = this;

			StartModules.Clear();

			if (PlayerDataHolder.Link != null)
			{
				pl = PlayerDataHolder.Link;
			}

			// Without a PlayerDataHolder the start set stays empty, so a first run seeds no
			// default modules.
			if (pl == null)
			{
				return;
			}


			string parsedModule = string.Empty;
			foreach (var module in pl.SimpleStartModules)
			{
				parsedModule = ModImageFiller.ParseModuleObjectName(module);
				// Each new parsed name also gets an Unstable variant, e.g. X and XUnstable, both
				// at level 1.
				if (!StartModules.ContainsKey(parsedModule))
				{
					StartModules.Add(parsedModule, 1);
					StartModules.Add(parsedModule + "Unstable", 1);
				}
			}

			foreach (var module in startModuleList)
			{
				parsedModule = ModImageFiller.ParseModuleObjectName(module);
				if (!StartModules.ContainsKey(parsedModule))
				{
					StartModules.Add(parsedModule, 1);
					StartModules.Add(parsedModule + "Unstable", 1);
				}
			}
		}
	}

	void MissionComplete(Mission mission)
	{
		// A mission whose Level is already in LevelsUnlock triggers neither a check nor a save.
		if (!LevelsUnlock.Contains(mission.Level))
		{
			CheckByLevel(mission.Level);
			SaveLevels();
		}
	}

	void CheckByLevel(int level = 0)
	{
		// The parameter is overwritten here, so every caller checks the current completed-mission
		// count instead of the level it passed in.
		level = PlayerDataHolder.Link.GetCountMissionsComplite;
		// Example: a count of 5 maps to Stun, which is granted only while that skill's value is 0
		// or less.
		if (skillLevels.ContainsKey(level) && PlayerDataHolder.Link.Skills[skillLevels[level]] <= 0)
		{
			PlayerDataHolder.Link.UnlockSkill(skillLevels[level]);
			Messenger<SkillType>.Broadcast("open_new_skill", skillLevels[level], MessengerMode.DONT_REQUIRE_LISTENER);
		}

		// A level's position in prototypeLevels is the prototype index; with the default list, a
		// count of 3 sits at position 2, so prototype 2 unlocks if it is still locked.
		if (prototypeLevels.Contains(level) && PlayerDataHolder.Link.Prototypes[prototypeLevels.IndexOf(level)].isLock)
		{
			PlayerDataHolder.Link.UnlockPrototype(prototypeLevels.IndexOf(level));
			Messenger<ElementType>.Broadcast("open_new_prototype", PlayerDataHolder.Link.Prototypes[prototypeLevels.IndexOf(level)].MyElement, MessengerMode.DONT_REQUIRE_LISTENER);
		}

		if (!LevelsUnlock.Contains(level))
		{
			LevelsUnlock.Add(level);
		}
	}

	public int GetLevelForUnlockPrototype(int index)
	{
		int output = 0;
		// An index outside the list returns 0.
		if (index >= 0 && prototypeLevels.Count > index)
		{
			return prototypeLevels[index];
		}
		return output;
	}

	void OnDestroy()
	{
		Messenger<string, int, int>.RemoveListener("unlock_new_module", AddNewModule);
		Messenger<Mission>.RemoveListener("MissionVicory", MissionComplete);
	}

	void Start()
	{
		FullLoading();

		//версионность с самым молодым сейвом апдейтить приоритетные значения.        
		if (version != PlayerPrefs.GetInt(GU_KEY_VERSION, 0))
		{

			if (LevelsUnlock.Count > 0)
			{
				// ToList takes a copy because CheckByLevel can add to LevelsUnlock while the loop
				// runs.
				foreach (int level in LevelsUnlock.ToList())
				{
					CheckByLevel(level);
				}
			}
			else
			{
				CheckByLevel(0); //старт
			}
			PlayerPrefs.SetInt(GU_KEY_VERSION, version);
		}
	}

	//мето вызываеться при получении модулей от рулетки
	void AddNewModule(string moduleName, int level = 1, int count = 1)
	{
		// A module already known only moves up in level; an equal or lower level changes nothing.
		if (UnlockModules.ContainsKey(moduleName))
		{
			if (UnlockModules[moduleName] < level)
			{
				UnlockModules[moduleName] = level;
				SaveModule();
			}
		}
		else
		{
			// A new name is accepted only if it appears among all chest modules; any other name is
			// ignored.
			if (SelectModHelper.GetModuleByType(ChestModuleType.ALL).Contains(moduleName))
			{
				UnlockModules.Add(moduleName, level);
				SaveModule();
			}
		}
	}

	// метод проверяет открыт ли модуль
	public int GetUnlockLevelModule(string moduleName)
	{
		if (UnlockModules.ContainsKey(moduleName))
		{
			// A stored level of 1 or 2 reports 1, a level of 3 reports 2, and an absent module
			// reports 0.
			return UnlockModules[moduleName] > 1 ? UnlockModules[moduleName] - 1 : 1;
		}
		else
		{
			return 0;
		}
	}

	private void FullLoading()
	{
		//load modules
		preff_data = PlayerPrefs.GetString(GU_KEY_MODULE, string.Empty);

		if (preff_data != string.Empty)
		{
			UnlockModules = JsonHelper.FromJsonToDictionary<string, int>(preff_data);
		}
		else
		{
			UnlockModules = new Dictionary<string, int>();
			// A first run seeds modules from StartModules, which Awake filled before Start runs.
			foreach (var item in StartModules)
			{
				if (!UnlockModules.ContainsKey(item.Key))
				{
					UnlockModules.Add(item.Key, item.Value);
				}
			}
			SaveModule();
		}

		//load missions
		preff_data = PlayerPrefs.GetString(GU_KEY_MISSIONS_COMPLITE, string.Empty);
		if (preff_data != string.Empty)
		{
			LevelsUnlock = new List<int>(JsonHelper.FromJson<int>(preff_data));
		}
		else
		{
			LevelsUnlock = new List<int>();
		}
	}

	private void SaveLevels()
	{
		PlayerPrefs.SetString(GU_KEY_MISSIONS_COMPLITE, JsonHelper.ToJson<int>(LevelsUnlock.ToArray()));
		PlayerPrefs.Save();
	}

	private void SaveModule()
	{
		// The count broadcast with each save treats Unstable entries as separate modules.
		Messenger<int>.Broadcast("update_unlock_modules_count_achiv", UnlockModules.Count, MessengerMode.DONT_REQUIRE_LISTENER);
		// Keys and values are saved as two parallel arrays taken from the same dictionary.
		PlayerPrefs.SetString(GU_KEY_MODULE, JsonHelper.ToJson<string, int>(UnlockModules.Keys.ToArray(), UnlockModules.Values.ToArray()));
		PlayerPrefs.Save();
	}
}
