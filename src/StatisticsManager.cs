/*
 * Keeps long-lived play statistics in PlayerPrefs through a single surviving instance. Awake
 * registers Messenger listeners that bump the counters as game events arrive. Each property reads
 * and writes its PlayerPrefs key directly with nothing cached, so an increment such as
 * TOWERS_BUILD++ is a Get followed by a Set. Per-game state (the distinct bases built and the
 * drop-area flag) lives only in memory and is cleared on "hide_loading_view". Keys for per-level,
 * per-module, per-basis and log values come from AllPlayerPreffKeys.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class StatisticsManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake; the listeners go through it rather than through
	/// this.
	/// </summary>
	public static StatisticsManager Link;

	/// <summary>
	/// Set when a tower with the Damage drop-area bonus is built, read at game end, and cleared
	/// when the loading view hides.
	/// </summary>
	private bool useSpecialDropArea = false;

	/// <summary>
	/// Distinct basis names built during the current game; its Count is mirrored into
	/// CountUniqBasisInOneGame.
	/// </summary>
	public List<string> basisInOneGame = new List<string>();

	private void Awake()
	{
		if (Link != null)
		{
			// Destroys only this component, and returns before any listener is added, so events
			// are never counted twice.
			Destroy(this);
			return;
		}
		Link = this;
		DontDestroyOnLoad(this);

		// The id is generated only when none is stored, so later launches keep the same one.
		if (string.IsNullOrEmpty(ID))
		{
			ID = Guid.NewGuid().ToString();
		}
		// Runs once per launch, because a duplicate instance returns before reaching this line.
		Link.APP_STARTED++;

		// This class removes none of these listeners, so they stay active for as long as the
		// Messenger keeps them.
		Messenger<UnitBase>.AddListener("Object_Die_End", x =>
		{
			Link.ENEMIES_KILLED++;
		});
		Messenger<TowerBase, bool>.AddListener("TowerBuild", (x, b) =>
		{
			Link.TOWERS_BUILD++;
			// Besides counting uses, AddBasisBuild also updates the distinct-basis count for this
			// game.
			AddBasisBuild(x.MyPrototype.MyBasis.Name);
			if (x.MyBonus == CurrentDropAreaBonus.Damage)
			{
				useSpecialDropArea = true;
			}
		});
		Messenger<TowerBase>.AddListener("tower_sale", x => { Link.TOWERS_SOLD++; });
		Messenger<int>.AddListener("EnergySpent", x => { Link.ENERGY_SPENT += x; });

		// Clears the per-game state, so the distinct-basis count and the drop-area flag start
		// fresh for the next game.
		Messenger.AddListener("hide_loading_view", () =>
		{
			basisInOneGame.Clear();
			useSpecialDropArea = false;
		});
		Messenger<int, int>.AddListener("end_game_event", (x, y) => {
			// A second argument above zero counts as a win.
			if (y > 0)
			{
				Link.GAMES_WON++;
			}
			if (!useSpecialDropArea)
			{
				// Runs only when no tower with the Damage bonus was built during this game.
				PlayGamesScript.CheckForUseDropArea();
			}
			// Compares the stored start value (10000 if absent) with x − y. For example, with
			// nothing stored, x = 12000 and y = 500 give 11500 > 10000, so the error is logged and
			// the key is set to 1. The logged value uses a default of 0 instead.
			if(PlayerPrefs.GetInt("start_soul", 10000) < x - y)
			{
				Debug.LogError(PlayerPrefs.GetInt("start_soul", 0) + " " + (x - y));
				PlayerPrefs.SetInt("YOUR_GPGS_EVENT_ID", 1);
			}
		});
		Messenger<int>.AddListener("spend_gold_event", (x) => {
			Link.GOLD_SPENT += x;
		});

		Messenger<short,bool>.AddListener("new_wave_complite", (x, z)=>{
			Link.WAVES_ELEMINATED++;
		});

		// A second listener on the same event; both run, and this one stores only the second
		// argument.
		Messenger<int, int>.AddListener("end_game_event", (soulsCountInEnd, souls) => {
			// Сохраняем значение души на момент последней игры
			Link.LAST_GAME_SOUL_SAFE = souls;
		});
		Messenger<int, object[]>.AddListener("level_complite", (stars, parametres) => {
			// Сохраняем значение текущих звезд на момент последней игры
			Link.LAST_GAME_STARS = stars;
		});
		Messenger.AddListener("door_opened", () => {
			Link.DOOR_OPENED++;
		});
	}

	/// <summary>
	/// Persisted copy of basisInOneGame.Count, rewritten on every AddBasisBuild.
	/// </summary>
	public int CountUniqBasisInOneGame
    {
		get { return PlayerPrefs.GetInt("CountUniqBasisInOneGame", 0); }
		set { PlayerPrefs.SetInt("CountUniqBasisInOneGame", value); }
	}


	public int LAST_GAME_SOUL_SAFE {
		get { return PlayerPrefs.GetInt("last_game_soul_safe", 0); }
		set { PlayerPrefs.SetInt("last_game_soul_safe", value); }
	}
	public int LAST_GAME_STARS
	{
		get { return PlayerPrefs.GetInt("last_game_stars", 0); }
		set { PlayerPrefs.SetInt("last_game_stars", value); }
	}
//	оличество нажатий на дверь
	public int DOOR_OPENED
	{
		get { return PlayerPrefs.GetInt("door_opened", 0); }
		set { PlayerPrefs.SetInt("door_opened", value); }
	}



	/// <summary>
	/// Counts a build the same way as the TowerBuild listener, but without the drop-area check.
	/// </summary>
	void OnTowerBuild(TowerBase tB)
	{
		Link.TOWERS_BUILD++;
		AddBasisBuild(tB.MyPrototype.MyBasis.Name);

	}


	[ExposeProperty]
	public string ID
	{
		get { return PlayerPrefs.GetString("PLAYER_ID"); }
		set { PlayerPrefs.SetString("PLAYER_ID", value); }
	}

	[ExposeProperty]
	public int GAMES_PLAYED
	{
		get { return PlayerPrefs.GetInt("GAMES_PLAYED", 0); }
		set { PlayerPrefs.SetInt("GAMES_PLAYED", value); }
	}

	[ExposeProperty]
	public int APP_STARTED
	{
		get { return PlayerPrefs.GetInt("APP_STARTED", 0); }
		set { PlayerPrefs.SetInt("APP_STARTED", value); }
	}

	[ExposeProperty]
	public int ENEMIES_KILLED
	{
		get { return PlayerPrefs.GetInt("ENEMIES_KILLED", 0); }
		set { PlayerPrefs.SetInt("ENEMIES_KILLED", value); }
	}

	[ExposeProperty]
	public int TOWERS_BUILD
	{
		get { return PlayerPrefs.GetInt("TOWERS_BUILD", 0); }
		set { PlayerPrefs.SetInt("TOWERS_BUILD", value); }
	}

	[ExposeProperty]
	public int TOWERS_SOLD
	{
		get { return PlayerPrefs.GetInt("TOWERS_SOLD", 0); }
		set { PlayerPrefs.SetInt("TOWERS_SOLD", value); }
	}

	[ExposeProperty]
	public int ENERGY_SPENT
	{
		get { return PlayerPrefs.GetInt("ENERGY_SPENT", 0); }
		set { PlayerPrefs.SetInt("ENERGY_SPENT", value); }
	}
	[ExposeProperty]
	public int GAMES_WON
	{
		get { return PlayerPrefs.GetInt("GAMES_WON", 0); }
		set { PlayerPrefs.SetInt("GAMES_WON", value); }
	}

	[ExposeProperty]
	public int SOULS_LOST
	{
		get { return PlayerPrefs.GetInt("SOULS_LOST", 0); }
		set { PlayerPrefs.SetInt("SOULS_LOST", value); }
	}

	[ExposeProperty]
	public int GOLD_EARNED
	{
		get { return PlayerPrefs.GetInt("GOLD_EARNED", 0); }
		set { PlayerPrefs.SetInt("GOLD_EARNED", value); }
	}

	[ExposeProperty]
	public int GOLD_BOUGHT
	{
		get { return PlayerPrefs.GetInt("GOLD_BOUGHT", 0); }
		set { PlayerPrefs.SetInt("GOLD_BOUGHT", value); }
	}

	[ExposeProperty]
	public int GOLD_ADVETISED
	{
		get { return PlayerPrefs.GetInt("GOLD_ADVETISED", 0); }
		set { PlayerPrefs.SetInt("GOLD_ADVETISED", value); }
	}

	[ExposeProperty]
	public int CRYSTAL_EARNED
	{
		// GetInt without a default still returns 0 for a missing key, so these properties read
		// like the ones with an explicit 0.
		get { return PlayerPrefs.GetInt("CRYSTAL_EARNED"); }
		set { PlayerPrefs.SetInt("CRYSTAL_EARNED", value); }
	}

	[ExposeProperty]
	public int CRYSTAL_BOUGHT
	{
		get { return PlayerPrefs.GetInt("CRYSTAL_BOUGHT"); }
		set { PlayerPrefs.SetInt("CRYSTAL_BOUGHT", value); }
	}

	[ExposeProperty]
	public int GOLD_SPENT
	{
		get { return PlayerPrefs.GetInt("GOLD_SPENT"); }
		set { PlayerPrefs.SetInt("GOLD_SPENT", value); }
	}

	public int MAX_DAMAGE
	{
		get { return PlayerPrefs.GetInt("MAX_DAMAGE"); }
		set { PlayerPrefs.SetInt("MAX_DAMAGE", value); }
	}
	
	public int FINISHED_WITH_MORE_SOULS
	{
		get { return PlayerPrefs.GetInt("FINISHED_WITH_MORE_SOULS"); }
		set { PlayerPrefs.SetInt("FINISHED_WITH_MORE_SOULS", value); }
	}

	public int MAX_ENERGY
	{
		get { return PlayerPrefs.GetInt("MAX_ENERGY"); }
		set { PlayerPrefs.SetInt("MAX_ENERGY", value); }
	}

	[ExposeProperty]
	public int WAVES_ELEMINATED
	{
		get { return PlayerPrefs.GetInt("WAVES_ELEMINATED"); }
		set { PlayerPrefs.SetInt("WAVES_ELEMINATED", value); }
	}

	[ExposeProperty]
	public int LEVELS_COMPLETED
	{
		get { return PlayerPrefs.GetInt("LEVELS_COMPLETED"); }
		set { PlayerPrefs.SetInt("LEVELS_COMPLETED", value); }
	}

	public float MISSION_SELECTION_TIME
	{
		// GetFloat returns 0 and GetString returns an empty string when the key is missing.
		get { return PlayerPrefs.GetFloat("MISSION_SELECTION_TIME"); }
		set { PlayerPrefs.SetFloat("MISSION_SELECTION_TIME", value); }
	}

	public float PROTOTYPE_PANEL_TIME
	{
		get { return PlayerPrefs.GetFloat("PROTOTYPE_PANEL_TIME"); }
		set { PlayerPrefs.SetFloat("PROTOTYPE_PANEL_TIME", value); }
	}

	public float APP_TIME
	{
		get { return PlayerPrefs.GetFloat("APP_TIME"); }
		set { PlayerPrefs.SetFloat("APP_TIME", value); }
	}

	public float GAME_TIME
	{
		get { return PlayerPrefs.GetFloat("GAME_TIME"); }
		set { PlayerPrefs.SetFloat("GAME_TIME", value); }
	}

	public string MODE_BUY_ORDER
	{
		get { return PlayerPrefs.GetString("MODE_BUY_ORDER"); }
		set { PlayerPrefs.SetString("MODE_BUY_ORDER", value); }
	}

	/// <summary>
	/// Increments the per-level counter; a missing key reads as 0, so the first call stores 1.
	/// </summary>
	public void AddLevelTries(int level)
	{
		var key = AllPlayerPreffKeys.LevelTriesKey(level);
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + 1);
	}

	public void AddModeUses(ModulePrototype mod)
	{
		var key = AllPlayerPreffKeys.ModeKey(mod, AllPlayerPreffKeys.ModeKeyType.USES);
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + 1);
	}

	public void AddModuleWins(ModulePrototype mod)
	{
		var key = AllPlayerPreffKeys.ModeKey(mod, AllPlayerPreffKeys.ModeKeyType.WINS);
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + 1);
	}

	/// <summary>
	/// Reads with a -1 sentinel: a missing key, or any negative stored value, is replaced by value;
	/// otherwise value is added. For example, missing and then value 1 gives 1, and a later value 2
	/// gives 3. It uses the same WINS key as AddModuleWins.
	/// </summary>
	public void SetModuleBuy(ModulePrototype mod, int value)
	{
		var key = AllPlayerPreffKeys.ModeKey(mod, AllPlayerPreffKeys.ModeKeyType.WINS);
		if(PlayerPrefs.GetInt(key, -1) < 0)
		{
			PlayerPrefs.SetInt(key, value);
		}
		else
		{
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + value);
		}
		// Only a value of exactly 1 appends the module name to the buy order, with no separator,
		// so buying "A" and then "B" stores "AB".
		if(value == 1)
		{
			PlayerPrefs.SetString("MODE_BUY_ORDER", PlayerPrefs.GetString("MODE_BUY_ORDER", string.Empty) + mod.name);
		}
	}

	/// <summary>
	/// The list only gains names it lacks, but the per-name counter rises on every call. For
	/// example, building Fire, Fire, Ice gives a distinct count of 2, and Fire's counter goes up by
	/// 2.
	/// </summary>
	public void AddBasisBuild(string basisName)
	{
		var key = AllPlayerPreffKeys.BasisUses(basisName);
		if (!basisInOneGame.Contains(basisName))
		{
			basisInOneGame.Add(basisName);
		}

		CountUniqBasisInOneGame = basisInOneGame.Count;
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
	}

	/// <summary>
	/// Accumulates float damage per basis number; a missing key starts at 0.
	/// </summary>
	public void AddBasisDamage(int basisNum, float value)
	{
		var key = AllPlayerPreffKeys.BasisDamage(basisNum);
		PlayerPrefs.SetFloat(key, PlayerPrefs.GetFloat(key, 0) + value);
	}

	public void AddDropZoneDamage(int level, int zone, float value)
	{
		var key = AllPlayerPreffKeys.DropZoneDamage(level, zone);
		PlayerPrefs.SetFloat(key, PlayerPrefs.GetFloat(key, 0) + value);
	}

	public void LostOnWave(int level, int wave)
	{
		var key = AllPlayerPreffKeys.LevelWaveLoses(level, wave);
		// The loss count is kept as a float, so it must be read back with GetFloat.
		PlayerPrefs.SetFloat(key, PlayerPrefs.GetFloat(key, 0) + 1);

	}

	/// <summary>
	/// Appends a log entry at the current count and then increments it: the first entry goes to
	/// Log(0) and LOGS_COUNT becomes 1. No entry is removed here.
	/// </summary>
	public void WriteLog(string logStr)
	{
		var count = PlayerPrefs.GetInt("LOGS_COUNT", 0);
		var key = AllPlayerPreffKeys.Log(count);
		PlayerPrefs.SetString(key, logStr);
		PlayerPrefs.SetInt("LOGS_COUNT", count + 1);
	}
}
