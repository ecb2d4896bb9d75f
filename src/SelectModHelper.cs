/*
 * Drives a filterable grid of module tiles. Category tab handlers pass one of the static name
 * lists as a filter to Show, which first resets every presenter to the locked sprite and then
 * fills presenters from ModsToShow, plus a second grid from modsInTowers when the in-tower toggle
 * is on. Init must run before any Show, because it stores the dictionaries, the selection callback
 * and the inventory mode, and sizes the clip area and grids. The last filter and tab are
 * remembered so that Refresh and the in-tower toggle can redraw the same view, and tile clicks
 * reach the caller through OnModeClick.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SelectModHelper : MonoBehaviour
{
	[SerializeField] private UISprite buttonAll;
	[SerializeField] private UIGrid allModsGrid;
	[SerializeField] private List<ModulePresenterInShop> allElements;
	[SerializeField] private UIGrid towerModsGrid;
	[SerializeField] private List<ModulePresenterInShop> towerElements;
	[SerializeField] private UIPanel gridPanel;
	[SerializeField] private UIWidget myWidget;
	[SerializeField] private UIPanel myPanel;

	[SerializeField] private UIWidget inTowerChecker;
	[SerializeField] private UISprite checkBox;
	[SerializeField] private UILabel categoryTitle;

	[SerializeField] private GameObject upLineSearator;
	[SerializeField] private GameObject downLineSeparator;
	[SerializeField] private GameObject noModules;


	/// <summary>
	/// Chooses how Show fills tiles: counted entries per key when true, or one tile per owned
	/// module name followed by locked tiles when false.
	/// </summary>
	private bool inventoryShow;
	/// <summary>
	/// Flipped by ShowModsInTowers and reset to false by Init.
	/// </summary>
	private bool modsInTowersShow;
	/// <summary>
	/// Set to 220 by Init; this is the main grid's downward offset when no extra tower rows push it
	/// lower.
	/// </summary>
	private int mainGridYOffset;
	/// <summary>
	/// Starts as buttonAll in Awake; Show dims it to alpha 0.5 before the newly chosen tab is
	/// raised to 1.
	/// </summary>
	private UISprite lastButton;
	/// <summary>
	/// Null until the first Show; Refresh and ShowModsInTowers redraw with it.
	/// </summary>
	private string[] lastFilter;
	private Action<string, int> WhenModeSelectedWithLevel;
	/// <summary>
	/// Keys are module strings whose text before the first '_' is the module name and whose text
	/// after the last '_' is the level; values are counts.
	/// </summary>
	public Dictionary<string, int> ModsToShow;
	private Dictionary<string, int> modsInTowers;

	/// <summary>
	/// Also works as a marker name: OnModeClick ignores it and TempModuleItem skips level parsing
	/// for it.
	/// </summary>
	private const string lockedModSpriteName = "locked_mod";
	private const float fadeAnimationTime = 0.3f;

	/// <summary>
	/// Entries in these lists are compared against the key prefix before the first '_', so they
	/// must match it exactly.
	/// </summary>
	private static string[] baseMods = new string[]
	{
		"AttackSpeedUp",
		"AttackSpeedUpUnstable",
		"DamageUp",
		"DamageUpUnstable",
		"RangeUp",
		"RangeUpUnstable",
	};

	private static string[] miscMods = new string[]
	{
		"DamageAura",
		"DamageAuraUnstable",
		"RangeAura",
		"RangeAuraUnstable",
		"SpeedAura",
		"SpeedAuraUnstable",
		"LevelUp",
		"Mirror",
		"StableModule",
	};

	private static string[] economyMods = new string[]
	{
		"Income",
		"EnergyOnKill",
		"LivesUpOnKill",
		"Overkill",
		"CostDecrease",
		"Recycle",
	};

	private static string[] attackMods = new string[]
	{
		"PercentDamage",
		"PercentDamageUnstable",
		"DesolatorOnHit",
		"DesolatorOnHitUnstable",
		"DamageFromEnergy",
		"DamageFromEnergyUnstable",
		"CriticalStrike",
		"CriticalStrikeUnstable",
		"Charge",
		"ChargeUnstable",
		"ChainAttack",
		"ChainAttackUnstable",
	};

	private static string[] debuffMods = new string[]
	{
		"Fear",
		"FearUnstable",
		"SlowOnHit",
		"SlowOnHitUnstable",
		"Burn",
		"BurnUnstable",
		"StunOnHit",
		"StunOnHitUnstable",
		"AOEBurn"
	};

	private static string[] buffMods = new string[]
	{
		"EnergyOnHit",
		"EnergyOnHitUnstable",
		"RangeHeatUp",
		"RangeHeatUpUnstable",
		"DamageHeatUp",
		"DamageHeatUpUnstable",
		"AttackSpeedHeatUp",
		"AttackSpeedHeatUpUnstable",
	};

	private static string[] onKillMods = new string[]
	{
		"AOEDamageOnKill",
		"AOESlowOnKill",
		"AOEStunOnKill",
		"DamageStackOnKill",
		"RangeStackOnKill",
		"SpeedStackOnKill",
	};

	/// <summary>
	/// Built in Awake in a different order from the ALL case of GetModuleByType; in non-inventory
	/// mode this order decides the order of the locked tiles on the All tab.
	/// </summary>
	private List<string> allMods = new List<string>();

	/// <summary>
	/// Returns a new list on each call; ALL joins base, misc, economy, attack, debuff, buff and
	/// onKill in that order, and an unmatched value returns an empty list.
	/// </summary>
	public static List<string> GetModuleByType(ChestModuleType type)
	{
		List<string> result = new List<string>();
		switch (type)
		{
			case ChestModuleType.ATTACK:
				result.AddRange(attackMods);
				break;
			case ChestModuleType.BASE:
				result.AddRange(baseMods);
				break;
			case ChestModuleType.BUFF:
				result.AddRange(buffMods);
				break;
			case ChestModuleType.DEBUFF:
				result.AddRange(debuffMods);
				break;
			case ChestModuleType.ECONOMY:
				result.AddRange(economyMods);
				break;
			case ChestModuleType.MISC:
				result.AddRange(miscMods);
				break;
			case ChestModuleType.ONKILL:
				result.AddRange(onKillMods);
				break;
			case ChestModuleType.ALL:
				result.AddRange(baseMods);
				result.AddRange(miscMods);
				result.AddRange(economyMods);
				result.AddRange(attackMods);
				result.AddRange(debuffMods);
				result.AddRange(buffMods);
				result.AddRange(onKillMods);
					
				break;
		}

		return result;
	}

	public int Depth
	{
		get { return myPanel.depth; }
		set
		{
			// The grid panel is kept one depth above this panel so the tiles draw over it.
			myPanel.depth = value;
			gridPanel.depth = value + 1;
		}
	}

	void Awake()
	{
		allMods.AddRange(baseMods);
		allMods.AddRange(onKillMods);
		allMods.AddRange(economyMods);
		allMods.AddRange(attackMods);
		allMods.AddRange(debuffMods);
		allMods.AddRange(miscMods);
		allMods.AddRange(buffMods);

		lastButton = buttonAll;

		// Only the serialized presenters are subscribed here; presenters cloned later are
		// subscribed in FillTheModVievs.
		foreach (var item in allElements)
		{
			item.ModSelected += OnModeClick;
		}

		foreach (var item in towerElements)
		{
			item.ModSelected += OnModeClick;
		}
	}

	private void OnDestroy()
	{
		foreach (var item in allElements)
		{
			item.ModSelected -= OnModeClick;
		}
	}

	/// <summary>
	/// Each tab handler sets the localized category title, then redraws with its own list as the
	/// filter, and the button passed in becomes the highlighted tab.
	/// </summary>
	public void ShowAll(UISprite button)
	{
		categoryTitle.text = I2.Loc.ScriptLocalization.Get("Panels/Categoty_modules_all");

		Show(allMods.ToArray(), button);
	}

	public void ShowBase(UISprite button)
	{
		categoryTitle.text = I2.Loc.ScriptLocalization.Get("Panels/Categoty_modules_base");

		Show(baseMods, button);
	}

	public void ShowMisc(UISprite button)
	{
		categoryTitle.text = I2.Loc.ScriptLocalization.Get("Panels/Categoty_modules_misk");

		Show(miscMods, button);
	}

	public void ShowEconomy(UISprite button)
	{
		categoryTitle.text = I2.Loc.ScriptLocalization.Get("Panels/Categoty_modules_economy");

		Show(economyMods, button);
	}

	public void ShowPower(UISprite button)
	{
		categoryTitle.text = I2.Loc.ScriptLocalization.Get("Panels/Categoty_modules_attack");

		Show(attackMods, button);
	}

	public void ShowDebaff(UISprite button)
	{
		categoryTitle.text = I2.Loc.ScriptLocalization.Get("Panels/Categoty_modules_debuff");

		Show(debuffMods, button);
	}

	public void ShowBuff(UISprite button)
	{
		categoryTitle.text = I2.Loc.ScriptLocalization.Get("Panels/Categoty_modules_buff");

		Show(buffMods, button);
	}

	public void ShowOnkill(UISprite button)
	{
		categoryTitle.text = I2.Loc.ScriptLocalization.Get("Panels/Categoty_modules_onkill");

		Show(onKillMods, button);
	}

    

	public void ShowModsInTowers()
	{
		modsInTowersShow = !modsInTowersShow;
		// The checker is dimmed to half alpha while the toggle is off.
		inTowerChecker.alpha = modsInTowersShow ? 1 : 0.5f;
		checkBox.spriteName = modsInTowersShow ? "checkbox_active" : "checkbox_inactive";
		Show(lastFilter, lastButton);
	}

	/// <summary>
	/// Both dictionaries are replaced only when modsToShow is non-null, so passing modsToShow alone
	/// clears modsInTowers, while calling with no arguments just redraws the current data.
	/// </summary>
	public void Refresh(Dictionary<string, int> modsToShow = null, Dictionary<string, int> modsInTowers = null)
	{
		if (modsToShow != null)
		{
			ModsToShow = modsToShow;
			this.modsInTowers = modsInTowers;
		}
		Show(lastFilter, lastButton);
	}

	public void Init(int x, int y, int width, int height, Action<string, int> WhenModeSelected,
		Dictionary<string, int> modsToShow, bool inventoryShow, Dictionary<string, int> modsInTowers = null)
	{
		this.WhenModeSelectedWithLevel = WhenModeSelected;
		this.ModsToShow = modsToShow;
		this.modsInTowers = modsInTowers;
		this.inventoryShow = inventoryShow;
		// The in-tower checker is offered only in inventory mode and only when a tower dictionary
		// is given.
		inTowerChecker.gameObject.SetActive(modsInTowers != null && inventoryShow);

		myWidget.width = width;
		myWidget.height = height;

		transform.localPosition = new Vector3(x, y, 0);
		// With header h = 60 + buttonAll.height, the clip area is height − h tall and centred at
		// −(height − h)/2 − h; for example, height 600 and a button height of 40 give h = 100, a
		// clip height of 500 and a centre y of −350.
		gridPanel.clipRange = new Vector4(0, -((height - (60 + buttonAll.height))/2)-(60 + buttonAll.height), width, height - (60 + buttonAll.height));
		// Columns equal the whole number of cells that fit in the width; for example, 500 / 120
		// gives 4.
		allModsGrid.maxPerLine =(int) (width / allModsGrid.cellWidth);
		mainGridYOffset = 220;
		towerModsGrid.maxPerLine = (int)(width / towerModsGrid.cellWidth);

		modsInTowersShow = false;
		buttonAll.color = Color.white;
	}

	private void Show(string[] choosenFilter, UISprite button)
	{
		// A tile highlighted by OnModeClick is cleared before the grid is rebuilt.
		if (lastClicked!= null)
		{
			lastClicked.SetSelected(false);
		}
		lastFilter = choosenFilter;

		lastButton.alpha = 0.5f;
		lastButton = button;
		lastButton.alpha = 1;

		ClearAll();

		// first stays −1 outside inventory mode, so first + second is never 0 there and noModules
		// stays hidden.
		int first = -1;
		int second = 0;

		// Resets any scrolling so each redraw starts at the top.
		gridPanel.transform.localPosition = Vector3.zero;
		gridPanel.clipOffset = Vector2.zero;
		if (inventoryShow)
		{
			first = 0;
			first += FillTheModVievs(ModsToShow, allElements, choosenFilter);

			towerModsGrid.gameObject.SetActive(modsInTowersShow);
			// mods in towers
			if (modsInTowersShow)
			{
				second += FillTheModVievs(modsInTowers, towerElements, choosenFilter);
			}
			// The separators appear only when the tower grid is on and at least one tower entry
			// matched the filter.
			upLineSearator.SetActive(modsInTowersShow && second != 0);
			downLineSeparator.SetActive(modsInTowersShow && second!=0);
		}
		else
		{
			// Uses exactly choosenFilter.Length presenters from allElements: one tile per distinct
			// owned name found in the filter, then one locked tile per filter entry the player
			// lacks. For example, the base filter with keys DamageUp_1, DamageUp_2 and RangeUp_1
			// gives DamageUp and RangeUp tiles followed by 4 locked tiles. Unlike FillTheModVievs,
			// this branch never adds presenters.
			int p = 0;
			var moduleTypes = new List<string>();
			upLineSearator.SetActive(false);
			downLineSeparator.SetActive(false);

			foreach (string s in ModsToShow.Keys)
			{
				// A key with no '_' makes IndexOf return −1, and Substring then throws.
				moduleTypes.Add(s.Substring(0, s.IndexOf('_')));
			}
			moduleTypes.Sort();

			p = 0;
			var pickedModules = new List<string>();
			foreach (string s in moduleTypes)
			{
				if (Array.IndexOf(choosenFilter, s) > -1 && !pickedModules.Contains(s))
				{
					pickedModules.Add(s);
					allElements[p].Init(s, true, 0, "0");
					p++;
				}
			}

			for (int i = 0; i < choosenFilter.Length; ++i)
			{
				if (moduleTypes.IndexOf(choosenFilter[i]) < 0)
				{
					allElements[p].Init(lockedModSpriteName, true, 0, "0");					
					p++;
				}
			}
		}

		allModsGrid.Reposition();

		// Tower rows are computed as second / maxPerLine rounded up; for example, 5 tiles with 4
		// per line give 2 rows.
		if (modsInTowersShow && second!= 0)
		{
			towerModsGrid.Reposition();
			towerModsGrid.transform.localPosition = new Vector3(0, -190, 0);

			// One row of in-tower modules gives no separator offset; more rows give one cell height,
			// halved.
			upLineSearator.transform.localPosition = new Vector3(0, towerModsGrid.transform.localPosition.y  +5 + towerModsGrid.cellHeight *((second / towerModsGrid.maxPerLine + (second % towerModsGrid.maxPerLine == 0 ? 0 : 1) == 1?0:1))/2, 0);
			downLineSeparator.transform.localPosition = new Vector3(0, towerModsGrid.transform.localPosition.y  - 5 - towerModsGrid.cellHeight * ((second / towerModsGrid.maxPerLine + (second % towerModsGrid.maxPerLine == 0 ? 0 : 1) == 1 ? 0 : 1)) / 2, 0);
		}
		
		// The main grid moves down by 220 plus one tower cell height when the tower tiles span
		// more than one row; a single row, or a hidden or empty tower grid, leaves it at −220.
		allModsGrid.transform.localPosition =
			new Vector3(0, modsInTowersShow && second != 0 ?
			-(mainGridYOffset + towerModsGrid.cellHeight * (second / towerModsGrid.maxPerLine + (second % towerModsGrid.maxPerLine == 0 ? 0 : 1) == 1 ? 0 : 1)) :
			-mainGridYOffset, 0);
		noModules.SetActive(first + second == 0);
	}

	/// <summary>
	/// Holds the sort keys for one dictionary entry; the locked marker keeps level 1 because its
	/// level is not parsed.
	/// </summary>
	class TempModuleItem
	{
		public bool stable;
		public int counter;
		public string name = string.Empty;
		public string saveMod = string.Empty;
		public int level = 1;

		public TempModuleItem(string module, int count)
		{
			saveMod = module;
			name = ModImageFiller.ParseModuleObjectName(module);
			if (module != lockedModSpriteName)
			{
				level = Convert.ToInt32(ModImageFiller.ParseModLevel(module));
			}
			stable = ModImageFiller.IsModStable(module);
			counter = count;
		}
	}

	/// <summary>
	/// A shared buffer that is cleared at the start of each fill.
	/// </summary>
	List<TempModuleItem> tmpModules = new List<TempModuleItem>();

	/// <summary>
	/// Returns how many entries matched the filter. When the matches outnumber the presenters,
	/// clones of vievs[0] are added, so vievs must not be empty in that case.
	/// </summary>
	private int FillTheModVievs(Dictionary<string, int> mods, List<ModulePresenterInShop> vievs, string[] filter)
	{
		int counter = 0;
		tmpModules.Clear();	

        foreach (var item in mods)
		{
			tmpModules.Add(new TempModuleItem(item.Key, item.Value));
		}

		// Entries with different parsed names are ordered by full key using string CompareTo;
		// entries with the same name put the higher level first, so DamageUp_3 comes before
		// DamageUp_1.
		tmpModules.Sort((x, y) =>
		{
			if (x.name != y.name)
				return x.saveMod.CompareTo(y.saveMod);
			else
				return y.level.CompareTo(x.level);
		});		

		foreach (var item in tmpModules)
		{
			string clearModName = item.saveMod.Substring(0, item.saveMod.IndexOf('_'));
			if (Array.Exists(filter, (element) => { return element == clearModName; }))
			{
				if (vievs.Count > counter)
				{
					// The level passed on is the text after the last '_'; for example, DamageUp_3
					// gives 3.
					vievs [counter].Init(clearModName, true, item.counter, item.saveMod.Substring(item.saveMod.LastIndexOf('_') + 1, item.saveMod.Length - item.saveMod.LastIndexOf('_') - 1));
				}
				else
				{
					vievs.Add(AddNewPresenter(clearModName, true, item.counter, item.saveMod.Substring(item.saveMod.LastIndexOf('_') + 1, item.saveMod.Length - item.saveMod.LastIndexOf('_') - 1), vievs));
					// Cloned presenters are added after Awake, so they must be subscribed here to
					// forward clicks.
					vievs [vievs.Count - 1].ModSelected += OnModeClick;
				}
				counter++;
			}
		}
				
		return counter;
	}

	/// <summary>
	/// NGUITools.AddChild instantiates the template under this object, and the clone is then moved
	/// under the template's parent so the same grid positions it.
	/// </summary>
	public ModulePresenterInShop AddNewPresenter(string clearModName, bool enable, int quantity, string level, List<ModulePresenterInShop> vievs)
	{
		var newModuleViev = NGUITools.AddChild(gameObject, vievs [0].gameObject).GetComponent<ModulePresenterInShop>();
		newModuleViev.transform.parent = vievs [0].transform.parent;
		newModuleViev.Init(clearModName, enable, quantity, level);
		return newModuleViev;
	}

	/// <summary>
	/// Every presenter is set to locked, disabled, count 0 and level 0, so leftover tiles from a
	/// previous filter never stay visible.
	/// </summary>
	private void ClearAll()
	{
		foreach (var item in allElements)
		{
			item.Init(lockedModSpriteName, false,0,"0");
		}

		foreach (var item in towerElements)
		{
			item.Init(lockedModSpriteName, false, 0, "0");
		}
	}

	public void Show(float timeToAnimate)
	{
		// Alpha is set to 0 before activation so the panel fades in instead of appearing at full
		// opacity; each open returns to the All tab.
		myWidget.alpha = 0;
		gameObject.SetActive(true);
		ShowAll(buttonAll);

		DOTween.To(() => myWidget.alpha, x => myWidget.alpha = x, 1, timeToAnimate);
	}

	public void Hide(float timeToAnimate)
	{
		// The object is deactivated only when the fade completes.
		DOTween.To(() => myWidget.alpha, x => myWidget.alpha = x, 0, timeToAnimate).OnComplete(() =>
		{
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Set only in non-inventory mode.
	/// </summary>
	ModulePresenterInShop lastClicked;

	/// <summary>
	/// Clicks on locked tiles do nothing. Int32.Parse throws FormatException when the level text is
	/// not an integer.
	/// </summary>
	private void OnModeClick(string modName, string modLevel, ModulePresenterInShop presenter)
	{
		if (modName != lockedModSpriteName)
		{
			Messenger<string, float>.Broadcast("Play_sound", "Mech_Gear_Clunk_Lock_1", 1, MessengerMode.DONT_REQUIRE_LISTENER);

			if (!inventoryShow)
			{
				if (lastClicked != null)
				{
					lastClicked.SetSelected(false);
				}
				lastClicked = presenter;
				lastClicked.SetSelected(true);
			}

			if (WhenModeSelectedWithLevel != null)
			{
				WhenModeSelectedWithLevel(modName, Int32.Parse(modLevel));
			}
		}
	}
}
