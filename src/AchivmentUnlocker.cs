/*
 * Tracks gameplay events and reports them as Google Play Games achievements, and shows or hides
 * the scene's achievements button to match the sign-in state. Start keeps one persistent instance,
 * activates the platform and begins a sign-in; a successful sign-in loads completed achievements
 * and subscribes to game events through Messenger. Kill and energy counts build up between
 * missions and are sent on "end_game_event", while other events unlock or increment achievements
 * at once. The unlockUchevement list is shared by every path and keeps known-complete ids from
 * being sent again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.Rendering;



public class AchivmentUnlocker : MonoBehaviour
{
	/// <summary>
	/// Event names that other code broadcasts through Messenger; SignInCallback subscribes to them.
	/// </summary>
	public const string UpgradeTower = "upgrade_tower_achiv";
	public const string WatchVideo = "watch_video_achiv";
	public const string ReRollUpgrade = "re_roll_upgrade_achiv";
	public const string CreateNewModule = "create_new_module_achiv";
	public const string UpdateUnlockModulesCount = "update_unlock_modules_count_achiv";
	public const string OpenNewCombo = "open_new_combo_achiv";
	public const string BuildNewCombo = "build_new_combo_achiv";
	public const string UseBuff = "use_buff_achiv";
	public const string ModuleStabilization = "module_stabilization_achiv";
	public const string ModuleAtomize = "module_atomize_achiv";
	public const string UseSkill = "use_skill_achiv";
	public const string OpenTimeChest = "open_time_chest_achiv";
	public const string AddEnergy = "add_energy_achiv";
	public const string LevelUpDisableTower = "level_up_disable_tower_achiv";
	public const string LevelUpModule = "level_up_module_achiv";
	public const string EncyclopediaReadItem = "encyclopedia_read_item_achiv";
	public static AchivmentUnlocker Link = null;
	SimpleButton achivementButton;

	/// <summary>
	/// Achievement ids passed to PlayGamesPlatform and matched against ids returned by
	/// Social.LoadAchievements.
	/// </summary>
	string WarmUP = "ACHIEVEMENT_ID_WARM_UP";
	string Mercenary = "ACHIEVEMENT_ID_MERCENARY";
	string Experienced = "ACHIEVEMENT_ID_EXPERIENCED";
	string Feud = "ACHIEVEMENT_ID_FEUD";
	string Merzko = "ACHIEVEMENT_ID_MERZKO";
	string LordOfTheUnverse = "ACHIEVEMENT_ID_LORD_OF_THE_UNIVERSE";
	string NewModule = "ACHIEVEMENT_ID_NEW_MODULE";
	string ReRoll = "ACHIEVEMENT_ID_RE_ROLL";
	string Observer = "ACHIEVEMENT_ID_OBSERVER";
	string Collector = "ACHIEVEMENT_ID_COLLECTOR";
	string Investigator = "ACHIEVEMENT_ID_INVESTIGATOR";

	string INeedHelp = "ACHIEVEMENT_ID_I_NEED_HELP";
	string Watchman = "ACHIEVEMENT_ID_WATCHMAN";
	string Aimer = "ACHIEVEMENT_ID_AIMER";
	string Manager = "ACHIEVEMENT_ID_MANAGER";
	string HowItWorks = "ACHIEVEMENT_ID_HOW_IT_WORKS";
	string MasterOfLight = "ACHIEVEMENT_ID_MASTER_OF_LIGHT";
	string Pyromaniac = "ACHIEVEMENT_ID_PYROMANIAC";
	string Inventor = "ACHIEVEMENT_ID_INVENTOR";
	string Theoretics = "ACHIEVEMENT_ID_THEORETICS";

	string NikolaTeslaDisciple = "ACHIEVEMENT_ID_TESLA_DISCIPLE";
	string Purposeful = "ACHIEVEMENT_ID_PURPOSEFUL";
	string Magician = "ACHIEVEMENT_ID_MAGICIAN";
	string Impossibru = "ACHIEVEMENT_ID_IMPOSSIBRU";
	string Atomizer = "ACHIEVEMENT_ID_ATOMIZER";
	string Strategist = "ACHIEVEMENT_ID_STRATEGIST";
	string Investor = "ACHIEVEMENT_ID_INVESTOR";
	string Conservative = "ACHIEVEMENT_ID_CONSERVATIVE";
	string Economis = "ACHIEVEMENT_ID_ECONOMIST";
	string Fanatic = "ACHIEVEMENT_ID_FANATIC"; // Завоевать 29 достижений

	/// <summary>
	/// Ids known to be complete. It is filled from loaded achievements and from unlock callbacks
	/// that report success, and it is never cleared. Increment callbacks never add to it.
	/// </summary>
	List<string> unlockUchevement = new List<string>();
	int countDie;
	int countDieFromPyro;
	int energy;
	/// <summary>
	/// Threshold for Economist: the generator must hold more than this at mission end, so 1001
	/// qualifies and 1000 does not.
	/// </summary>
	int countEnergy = 1000;

	static Action<bool> zd;
	/// <summary>
	/// Link acts as a singleton, so only the first instance subscribes and persists across scenes.
	/// A later copy removes only this component, not its GameObject.
	/// </summary>
	public void Start()
	{
		if (Link == null)
		{
			Link = this;
			FindAchivButton();
			SceneManager.sceneLoaded += SceneLoaded;

			if (IsPlayServicesAvailable())
			{
				// The end-of-mission listener, configuration, activation and the sign-in coroutine
				// are set up only when Play Services reports a usable status.
				Messenger<int, int>.AddListener("end_game_event", MissionComplete);
				PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

				PlayGamesPlatform.InitializeInstance(config);
				PlayGamesPlatform.Activate();
				StartCoroutine(Authenticate());
			}
			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(this);
		}
	}
	/// <summary>
	/// Queries Android's GoogleApiAvailability for the current activity through JNI. Exactly three
	/// status values count as available, and every other value returns false.
	/// </summary>
	public bool IsPlayServicesAvailable()
	{
		AndroidJavaClass apiAvailabilityClass = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
		AndroidJavaObject apiAvailability = apiAvailabilityClass.CallStatic<AndroidJavaObject>("getInstance");
		AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		int status = apiAvailability.Call<int>("isGooglePlayServicesAvailable", currentActivity);
		if (status == 0 || status == 2 || status == 18)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Waits until the end of the frame, then checks availability again before a sign-in that
	/// passes false as its second argument. SignIn and SceneLoaded pass true instead.
	/// </summary>
	IEnumerator Authenticate()
	{
		yield return new WaitForEndOfFrame();

		if (IsPlayServicesAvailable())
		{
			PlayGamesPlatform.Instance.Authenticate(SignInCallback, false);
			Debug.LogError("Authenticate");
		}
	}

	void MissionComplete(int arg1, int arg2)
	{
		// Outside the macOS editor, nothing is reported without an authenticated user, and the
		// counters keep their values for the next mission.
		if (!PlayGamesPlatform.Instance.localUser.authenticated && Application.platform != RuntimePlatform.OSXEditor)
		{
			return;
		}

		// The three kill achievements each get the same accumulated count, even when it is zero.
		// For example, 40 kills add 40 to each of them.
		IncrementAchiv(WarmUP, countDie);
		IncrementAchiv(Mercenary, countDie);
		IncrementAchiv(Experienced, countDie);
		if (countDieFromPyro > 0)
		{
			IncrementAchiv(Pyromaniac, countDieFromPyro);
		}
		if (energy > 0)
		{
			IncrementAchiv(Investor, energy);
		}
		// Resetting here makes each mission report only the kills and energy gathered since the
		// previous report.
		countDie = 0;
		countDieFromPyro = 0;
		energy = 0;

		// Each level-specific unlock and Economist need arg2 to be positive. Strategist only
		// compares the two arguments.
		if (arg2 > 0 && DataHolder.Link.mission.Level == 10)
		{
			UnlockAchiv(Feud);
		}
		if (arg2 > 0 && DataHolder.Link.mission.Level == 20)
		{
			UnlockAchiv(Merzko);
		}
		if (arg2 > 0 && DataHolder.Link.mission.Level == 30)
		{
			UnlockAchiv(LordOfTheUnverse);
		}

		if (arg2 > 0 && EnergyGenerator.Link != null && EnergyGenerator.Link.Energy > countEnergy)
		{
			UnlockAchiv(Economis);
		}
		if (arg2 >= arg1)
		{
			UnlockAchiv(Strategist);
		}
	}
	/// <summary>
	/// Skips ids already known complete. The empty callback means a completed increment never
	/// reaches unlockUchevement.
	/// </summary>
	void IncrementAchiv(string achiv, int count)
	{
		if (!unlockUchevement.Contains(achiv))
		{
			PlayGamesPlatform.Instance.IncrementAchievement(achiv, count, (x) =>
			{
			});
		}
	}
	/// <summary>
	/// Adds the id only when the platform reports success, so a failed unlock is tried again on the
	/// next trigger.
	/// </summary>
	void UnlockAchiv(string achiv)
	{
		if (!unlockUchevement.Contains(achiv))
		{
			PlayGamesPlatform.Instance.UnlockAchievement(achiv, (x) =>
			{
				if (x)
				{
					unlockUchevement.Add(achiv);
				}
			});
		}
	}
	/// <summary>
	/// Fires only when exactly 29 ids are known. SignInCallback calls it after achievements load.
	/// </summary>
	void CheckAllChivements()
	{
		if (unlockUchevement.Count == 29)
		{
			UnlockAchiv(Fanatic);
		}
	}
	/// <summary>
	/// Only the scene with build index 1 is handled. The button stays hidden until the user is
	/// authenticated, and an unauthenticated user gets a new sign-in attempt with true. Any
	/// exception is logged as a warning instead of being passed on.
	/// </summary>
	void SceneLoaded(Scene arg0, LoadSceneMode arg1)
	{
		if (arg0.buildIndex == 1)
		{
			FindAchivButton();
			if (achivementButton == null)
			{
				return;
			}
			try
			{
				if (IsPlayServicesAvailable())
				{
					if (PlayGamesPlatform.Instance.localUser.authenticated)
					{
						achivementButton.gameObject.SetActive(true);
					}
					else
					{
						achivementButton.gameObject.SetActive(false);
						PlayGamesPlatform.Instance.Authenticate(SignInCallback, true);
					}
				}
				else
				{
					achivementButton.gameObject.SetActive(false);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning(e.ToString());
			}
		}
	}

	/// <summary>
	/// Searches only while the field is null. A button destroyed by a scene change compares equal
	/// to null in Unity, so the next scene's button is found again. Clearing onClick first prevents
	/// a second SignIn handler, and the button starts hidden.
	/// </summary>
	void FindAchivButton()
	{
		if (achivementButton == null)
		{
			achivementButton = GameObject.Find("AchivementButton")?.GetComponent<SimpleButton>();
			if (achivementButton != null)
			{
				achivementButton.onClick.Clear();
				achivementButton.onClick.Add(new EventDelegate(() => SignIn()));
				achivementButton.gameObject.SetActive(false);
			}
		}
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= SceneLoaded;
		Messenger<int, int>.RemoveListener("end_game_event", MissionComplete);
	}
	/// <summary>
	/// The button's action: it opens the achievements screen when signed in and otherwise starts a
	/// sign-in with true.
	/// </summary>
	public void SignIn()
	{
		if (PlayGamesPlatform.Instance.localUser.authenticated)
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
		else
		{
			PlayGamesPlatform.Instance.Authenticate(SignInCallback, true);
		}
	}
	/// <summary>
	/// On success, or always in the macOS editor, the button is shown and listeners are registered.
	/// On failure the message is logged and the button is hidden.
	/// </summary>
	public void SignInCallback(bool success, string message)
	{
		FindAchivButton();
		if (success || Application.platform == RuntimePlatform.OSXEditor)
		{
			if (achivementButton != null)
			{
				achivementButton.gameObject.SetActive(true);
			}

			// Completed achievements from the platform seed unlockUchevement, and the Fanatic
			// count is checked afterward. Each completed id is added only once.
			Social.LoadAchievements(achievements =>
			{
				if (achievements != null && achievements.Length > 0)
				{

					string message2 = "My achievements:\n";
					foreach (var item in achievements)
					{
						message2 += "\t" + item.id + " " + item.percentCompleted + " || ";
						if (item.completed && !unlockUchevement.Contains(item.id))
						{
							unlockUchevement.Add(item.id);
						}
					}
					Debug.Log(message2);
				}
				else if (achievements != null)
				{
					Debug.Log("Got " + achievements.Length + " achievement instances");
				}
				CheckAllChivements();
			});

			// These checks run right after LoadAchievements is requested. They see loaded ids only
			// if that callback has already run.
			if (!unlockUchevement.Contains(Experienced) || !unlockUchevement.Contains(Pyromaniac))
			{
				Messenger<IBaseInfo>.AddListener("Object_Die_Start", UnitsDie);
			}

			if (!unlockUchevement.Contains(ReRoll))
			{
				Messenger.AddListener(ReRollUpgrade, () => { UnlockAchiv(ReRoll); });
			}
			if (!unlockUchevement.Contains(NewModule))
			{
				Messenger.AddListener(CreateNewModule, () => { UnlockAchiv(NewModule); });
			}
			if (!unlockUchevement.Contains(Collector))
			{
				// Collector unlocks once the reported count reaches the number of modules of type
				// ALL. For example, with 12 modules a value of 12 or more unlocks it.
				Messenger<int>.AddListener(UpdateUnlockModulesCount, (x) => { if (x >= SelectModHelper.GetModuleByType(ChestModuleType.ALL).Count) { UnlockAchiv(Collector); }; });
			}
			// The Investigator listener is registered only if ComboResolver.Link exists at sign-in
			// time.
			if (!unlockUchevement.Contains(Investigator) && ComboResolver.Link != null)
			{
				Messenger<int>.AddListener(OpenNewCombo, (x) => { if (x >= ComboResolver.Link.Combos.Count) { UnlockAchiv(Investigator); }; });
			}
			if (!unlockUchevement.Contains(Theoretics))
			{
				Messenger.AddListener(EncyclopediaReadItem, () => { UnlockAchiv(Theoretics); });
			}

			if (!unlockUchevement.Contains(Inventor))
			{
				Messenger.AddListener(UpgradeTower, () => { UnlockAchiv(Inventor); });
			}
			if (!unlockUchevement.Contains(HowItWorks) || !unlockUchevement.Contains(Aimer) || !unlockUchevement.Contains(Manager) || !unlockUchevement.Contains(MasterOfLight) || !unlockUchevement.Contains(NikolaTeslaDisciple))
			{
				Messenger<TowerType>.AddListener(BuildNewCombo, BuildNewTower);
			}
			if (!unlockUchevement.Contains(Purposeful))
			{
				Messenger.AddListener(UseBuff, () => { UnlockAchiv(Purposeful); });
			}
			if (!unlockUchevement.Contains(Conservative))
			{
				Messenger.AddListener(ModuleStabilization, () => { UnlockAchiv(Conservative); });
			}
			if (!unlockUchevement.Contains(Atomizer))
			{
				Messenger.AddListener(ModuleAtomize, () => { IncrementAchiv(Atomizer, 1); });
			}
			if (!unlockUchevement.Contains(Magician))
			{
				Messenger.AddListener(UseSkill, () => { IncrementAchiv(Magician, 1); });
			}
			if (!unlockUchevement.Contains(Watchman))
			{
				Messenger.AddListener(OpenTimeChest, () => { IncrementAchiv(Watchman, 1); });
			}
			if (!unlockUchevement.Contains(Observer))
			{
				Messenger.AddListener(WatchVideo, WatchVideoMethod);
			}
			if (!unlockUchevement.Contains(Investor))
			{
				// Energy is only accumulated here and is reported to Investor at mission end.
				Messenger<int>.AddListener(AddEnergy, AddEnergyFromModule);
			}

			if (!unlockUchevement.Contains(INeedHelp))
			{
				Messenger.AddListener(LevelUpDisableTower, () => { IncrementAchiv(INeedHelp, 1); });
			}
			if (!unlockUchevement.Contains(Impossibru))
			{
				Messenger.AddListener(LevelUpModule, () => { UnlockAchiv(Impossibru); });
			}

		}
		else
		{
			Debug.LogError("Sign in message: " + message);
			if (achivementButton != null)
			{
				achivementButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Every build unlocks HowItWorks. The listed types also increment one or two achievements; for
	/// example, OrbitalLaser adds 1 to both MasterOfLight and Aimer. Types that are not listed only
	/// unlock HowItWorks.
	/// </summary>
	void BuildNewTower(TowerType type)
	{
		UnlockAchiv(HowItWorks);
		switch (type)
		{
			case TowerType.OrbitalPlatform:
			case TowerType.OrbitalRocket:
			case TowerType.OrbitalBlaster:
				IncrementAchiv(Aimer, 1);
				break;
			case TowerType.Drones:
			case TowerType.RocketDrones:
			case TowerType.BlasterDrones:
				IncrementAchiv(Manager, 1);
				break;
			case TowerType.SolidStateLaser:
			case TowerType.LaserV2:
			case TowerType.TacticalPoint:
			case TowerType.StrategicPoint:
			case TowerType.LiquidStateLaser:
			case TowerType.Laser:
				IncrementAchiv(MasterOfLight, 1);
				break;
			case TowerType.OrbitalLaser:
			case TowerType.OrbitalPrism:
				IncrementAchiv(MasterOfLight, 1);
				IncrementAchiv(Aimer, 1);
				break;
			case TowerType.LaserDrones:
				IncrementAchiv(MasterOfLight, 1);
				IncrementAchiv(Manager, 1);
				break;
			case TowerType.TeslaV2:
				UnlockAchiv(NikolaTeslaDisciple);
				break;
		}
	}
	void WatchVideoMethod()
	{
		UnlockAchiv(Observer);
	}
	void AddEnergyFromModule(int value)
	{
		energy += value;
	}
	/// <summary>
	/// A value that is not a UnitBase throws on the cast, and the exception is logged and the event
	/// skipped. A kill counts toward Pyromaniac only when the unit was not unspawned and its
	/// target's last attacker is a Flamethrower tower.
	/// </summary>
	void UnitsDie(IBaseInfo iUunitBase)
	{
		try
		{
			UnitBase mUnitBase = (UnitBase)iUunitBase;
			if (!unlockUchevement.Contains(Pyromaniac) && !mUnitBase.Unspawned && mUnitBase.myTarget != null && (UnitTarget)mUnitBase.myTarget != null && ((UnitTarget)mUnitBase.myTarget).LastAttacker != null && ((UnitTarget)mUnitBase.myTarget).LastAttacker.MyTowerBase.MyTowerType == TowerType.Flamethrower)
			{
				countDieFromPyro++;
			}

			// Kills are counted while Experienced is unknown. The total is sent to all three kill
			// achievements at mission end.
			if (!unlockUchevement.Contains(Experienced))
			{
				countDie++;
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}
	}
}
