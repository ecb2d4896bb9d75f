/*
 * Renders the panel for one selected tower. Init binds a TowerBase as selectBase, lays out module
 * slots, buff icons, stats, upgrade buttons and the range circle, and subscribes to the tower's
 * stability progress. While the panel is not hidden, Update refreshes buff icons and stats about
 * once per second; Hide unbinds the tower and stops that refresh. Clicks on upgrade buttons become
 * TowerUpgradeClick(index, cost) for the listener, and a single toast label shows short messages
 * with a move-and-fade animation. Item counts from the update_consumable_items message decide
 * whether the consumable button or a narrower stats background is shown.
 */
using DG.Tweening;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TowerManagerView : MonoBehaviour
{
	/// <summary>
	/// Raised with the clicked button's index in upgradesWithMod and its cost. IndexOf gives -1 for
	/// a clicker that is not in that list, matching the -1 module used for the plain upgrade's
	/// cost.
	/// </summary>
	public event Action<int, int> TowerUpgradeClick;

	[SerializeField]
	private ApplyedTowerModuleView[] modsInTower;

	[SerializeField]
	private BuffOnTowerView[] buffsOnTower;

	[SerializeField]
	private UITexture underBuff;

	[SerializeField]
	private UILabel sellCostLabel;

	[SerializeField]
	private UILabel speedLabel;

	[SerializeField]
	private UILabel damageLabel;

	/// <summary>
	/// Range circle. If it is not assigned, Init creates one from towerRangePrefab as a child of
	/// the UnitsMap object.
	/// </summary>
	[SerializeField]
	private Transform RangeView;

	[SerializeField]
	private UILabel RangeLabel;

	[SerializeField]
	private UILabel levellabel;

	[SerializeField]
	private GameObject towerRangePrefab;

	[SerializeField]
	private List<UpgradeTowerWithModuleView> upgradesWithMod;

	[SerializeField]
	private UpgradeTowerWithoutModuleView upgradeWithoutMods;

	[SerializeField]
	private UIGrid upgradesGrid;

	[SerializeField]
	private ConsumableBuffButton consumableButton;

	[SerializeField]
	private UITexture towerStatsBg;

	[SerializeField]
	private Transform upTowerStatsBgDecor;

    [SerializeField]
    private GameObject upgradesGo;

    [SerializeField]
    private UILabel toastLabel;

    [SerializeField]
    private UISprite towerSprite;

    [SerializeField]
    private StabilityShower stabilityShower;

    /// <summary>
    /// Fetched on the first ShowLevelUpEffect call and reused after that.
    /// </summary>
    private ParticleSystem levelUpEffect;

	private Aura aura;
	/// <summary>
	/// Minimum seconds between the periodic refreshes in Update.
	/// </summary>
	private float timeBetweenUpdates = 1;
	private float lastTimeUpdated;
	/// <summary>
	/// Blocks a new toast while one is still visible.
	/// </summary>
	private bool isToastShow;
	/// <summary>
	/// Duration of each toast tween. The toast also stays fully shown for twice this time, 1
	/// second, between fade-in and fade-out.
	/// </summary>
	private float timeToAnimate = 0.5f;

	private void Awake()
	{
		Messenger<int>.AddListener("update_consumable_items", UpdateConsumableData);
	}

	private void Start()
	{
		foreach (var b in buffsOnTower)
		{
			// Every buff slot and the background fill start empty.
			b.UpdateBuff(string.Empty, 0);
		}
		underBuff.fillAmount = 0;

		isToastShow = false;
		toastLabel.gameObject.SetActive(false);
	}

    private void OnDestroy()
    {
		Messenger<int>.RemoveListener("update_consumable_items", UpdateConsumableData);
		if (selectBase != null)
		{
			selectBase.DisableProggresAction -= DisableCounterUpdate;
		}
	}

	private void DisableCounterUpdate(float value)
    {
		// Pushes the stability state to the shower. The fourth argument is 5 for aura towers and
		// the first attacker's AttackDelay otherwise.
		stabilityShower.UpdateValues(selectBase.IsStable, selectBase.CountDisableMods, value, selectBase.IsAura ? 5 : selectBase.MyAttackers[0].AttackDelay, selectBase.Destabilized);
	}

	/// <summary>
	/// Tower bound by the last Init; null after Hide.
	/// </summary>
	private TowerBase selectBase;

	public void Init(TowerBase bas)
	{
		// Clearing isHide restarts the periodic refresh in Update and lets UpdateConsumableData
		// run again.
		isHide = false;
		stabilityShower.IsTowerManagerShow = true;
		if (RangeView == null)
		{
			RangeView = NGUITools.AddChild(GameObject.Find("UnitsMap"), towerRangePrefab).transform;
		}

		// The previous tower is unsubscribed first, so only one tower's progress feeds the shower.
		if (selectBase != null)
		{
			selectBase.DisableProggresAction -= DisableCounterUpdate;
		}

		selectBase = bas;
		// Shows the current ratio at once instead of waiting for the next progress event; for
		// example, Stability 30 of MaxStability 60 gives 0.5.
		DisableCounterUpdate(selectBase.Stability / selectBase.MaxStability);
		selectBase.DisableProggresAction += DisableCounterUpdate;

		SetModeSprites(bas);
		UpdateBuffIcons();
		UpdateTowerStats();
		sellCostLabel.text = bas.GetSellCost.ToString();
		levellabel.text = I2.Loc.ScriptLocalization.Get("Level") + " " + bas.Level;
		towerSprite.spriteName = bas.MyTowerType.ToString();
		if (!RangeView.gameObject.activeInHierarchy)
		{
			RangeView.gameObject.SetActive(true);
		}
		RangeView.position = selectBase.Position;

		if (bas.IsMaxLevel)
		{
			upgradesGo.SetActive(false);
		}
		else
		{
			upgradesGo.SetActive(true);
			// Each prototype mode index has its own button. A button shows only for a mode that
			// has a module not yet chosen, and is marked not upgradable when its index is in
			// lockModule. The button's position in the list is therefore the mode index that
			// UpgradeClick reports.
			for (int i = 0; i < bas.MyPrototype.MyModes.Length; i++)
			{
				if (bas.MyPrototype.MyModes[i].module != null && !bas.choosenMods.Contains(i))
				{
					upgradesWithMod[i].gameObject.SetActive(true);
					upgradesWithMod[i].Init(bas.MyPrototype.MyModes[i].SpriteName, bas.MyPrototype.MyModes[i].level, bas.GetUpgradeCostWithSelectedModule(i), bas.MyPrototype.MyModes[i].IsModStable);
					if (bas.lockModule.Contains(i))
                    {
						upgradesWithMod[i].SetNoPossibleUpgrade();
                    }
				}
				else
				{
					upgradesWithMod[i].gameObject.SetActive(false);
				}
			}
			// The plain upgrade uses the cost for module -1.
			upgradeWithoutMods.Init(bas.GetUpgradeCostWithSelectedModule(-1));
			// The grid is repositioned after button visibility changes so the shown buttons sit
			// without gaps.
			upgradesGrid.Reposition();
		}

		// Enables or disables each upgrade button for the current energy.
		UpdateView();

		if(PlayerDataHolder.Link != null)
        {
			UpdateConsumableData(PlayerDataHolder.Link.ConsumableItems);
		}
    }

	private void UpdateTowerStats()
	{
		// The bool cast uses Unity's object check, so a destroyed tower also causes a return.
		if (!(bool)selectBase)
		{
			return;
		}

		if (!selectBase.IsAura)
		{
			// The circle is scaled to twice MaxRange, its diameter; a range of 3 gives a scale of
			// 6 on each axis.
			RangeView.localScale = new Vector3(selectBase.MyAttackers[0].MaxRange, selectBase.MyAttackers[0].MaxRange, selectBase.MyAttackers[0].MaxRange) * 2;
			RangeLabel.text = string.Format("{0:F0}", selectBase.MyAttackers[0].MaxRange);
			damageLabel.text = string.Format("{0:F0}", selectBase.MyAttackers[0].Damage);
			speedLabel.text = string.Format("{0:F0}", selectBase.MyAttackers[0].AttackSpeed);
		}
		else
		{
			// Aura towers show range only, with damage and speed reading 0. The range label and
			// circle update only when an Aura component is found.
			aura = selectBase.GetComponent<Aura>();
			if (aura != null)
			{
				RangeLabel.text = string.Format("{0:F0}", aura.GetRange);
			}
			damageLabel.text = "0";
			speedLabel.text = "0";

			if (aura != null)
			{
				RangeView.localScale = new Vector3(aura.GetRange, aura.GetRange, aura.GetRange) * 2;
			}
		}
	}

	private void UpdateConsumableData(int CountConsumableItems)
	{
		// Skipped while hidden, since selectBase is then null.
		if (isHide)
			return;

		// A tower that already has the consumable buff gets the 520-wide background and no button.
		// Otherwise the 666-wide background holds the button, which shows the item count.
		if (TowerManager.HasConsumableBuff(selectBase))
		{
			towerStatsBg.width = 520;
			upTowerStatsBgDecor.localPosition = new Vector3(-163, 132, 0);
			consumableButton.Hide();
		}
		else
		{
			towerStatsBg.width = 666;
			upTowerStatsBgDecor.localPosition = new Vector3(-17, 132, 0);
			consumableButton.Show(CountConsumableItems);
		}
	}

    private void Update()
	{
		// Throttled refresh: if the last refresh ran at 10.2 s, the next one runs once
		// timeSinceLevelLoad passes 11.2 s.
		if (!isHide && Time.timeSinceLevelLoad - lastTimeUpdated > timeBetweenUpdates)
		{
			lastTimeUpdated = Time.timeSinceLevelLoad;
			UpdateBuffIcons();
			UpdateTowerStats();
		}
	}

	public void ShowToast(string text)
	{
		// Text sent while a toast is visible is dropped, not queued.
		if (isToastShow)
			return;
		isToastShow = true;
		toastLabel.alpha = 0;
		toastLabel.transform.localPosition = new Vector3(0, 65, 0);
		toastLabel.text = text;
		toastLabel.gameObject.SetActive(true);
		// The label rises from y 65 to 135 while fading in; HideToastCorotine then waits and
		// reverses both.
		toastLabel.transform.DOLocalMoveY(135, timeToAnimate);
		DOTween.To(() => toastLabel.alpha, x => toastLabel.alpha = x, 1, timeToAnimate).OnComplete(() => StartCoroutine(HideToastCorotine()));
	}

	private IEnumerator HideToastCorotine()
	{
		yield return new WaitForSeconds(timeToAnimate * 2);
		toastLabel.transform.DOLocalMoveY(65, timeToAnimate);
		DOTween.To(() => toastLabel.alpha, x => toastLabel.alpha = x, 0, timeToAnimate).OnComplete(() => {
			// isToastShow clears only after the fade-out, so ShowToast stays blocked for about 2
			// seconds: 0.5 to fade in, 1 of hold, 0.5 to fade out.
			isToastShow = false;
			toastLabel.gameObject.SetActive(false);
		});
	}

	private void UpdateBuffIcons()
	{
		if (selectBase == null)
		{
			return;
		}
		// Maps a display key to a number. Heat-up buffs count one per instance, charge and
		// stack-on-kill buffs use their Value, and aura and consumable tags give 1 under the tag
		// name. Only Buff components on the tower object itself are read.
		Dictionary<string, int> strBuffs = new Dictionary<string, int>();

		Buff[] buffs = selectBase.GetComponents<Buff>();
		foreach (var itemBuff in buffs)
		{
			if (itemBuff.BuffType == typeof(DamageHeatUp)
				|| itemBuff.BuffType == typeof(RangeHeatUp)
				|| itemBuff.BuffType == typeof(AttackSpeedHeatUp))
			{
				if (strBuffs.ContainsKey(itemBuff.BuffType.ToString()))
				{
					strBuffs[itemBuff.BuffType.ToString()]++;
				}
				else
				{
					strBuffs.Add(itemBuff.BuffType.ToString(), 1);
				}
			}
			if (itemBuff.BuffType == typeof(Charge) || itemBuff.BuffType == typeof(DamageStackOnKill) || itemBuff.BuffType == typeof(RangeStackOnKill) ||
				itemBuff.BuffType == typeof(SpeedStackOnKill))
			{
				strBuffs.Add(itemBuff.BuffType.ToString(), (int)itemBuff.Value);
			}
			if (itemBuff.MyTag == BuffTag.RangeAura
				|| itemBuff.MyTag == BuffTag.DamageAura
				|| itemBuff.MyTag == BuffTag.SpeedAura
				|| itemBuff.MyTag == BuffTag.Consumable)
			{
				strBuffs.Add(itemBuff.MyTag.ToString(), 1);
			}
		}

		// The sell label's parent moves to y 280 when any buff icon shows, and to 215 when none
		// does.
		sellCostLabel.parent.transform.localPosition = new Vector3(sellCostLabel.parent.transform.localPosition.x,
			strBuffs.Count == 0 ? 215 : 280, sellCostLabel.parent.transform.localPosition.z);
		int countBuffIcons = 0;
		foreach (string key in strBuffs.Keys)
		{
			if (countBuffIcons >= strBuffs.Count)
				break;
			buffsOnTower[countBuffIcons].UpdateBuff(key, strBuffs[key]);
			countBuffIcons++;
		}
		// Slots after the used ones are cleared.
		for (int i = countBuffIcons; i < buffsOnTower.Length; i++)
		{
			buffsOnTower[i].UpdateBuff(string.Empty, 0);
		}
		// The background fill is a share of 12 icons; for example, 3 icons give 0.25.
		underBuff.fillAmount = countBuffIcons / 12f;
	}

	public void UpgradeClick(UpgradeTowerWithModuleView clicker)
	{
		// A locked button only shows a toast and raises no event.
		if (clicker.IsNotPossibleToUpgrade)
		{
			ShowToast(I2.Loc.ScriptLocalization.Get("Panels/Can_not_upgrade_with_mod"));
			return;
		}
		if (clicker.IsModule)
		{
			// The sound plays only for module upgrades.
			Messenger<string, float>.Broadcast("Play_sound", "Abstract_Game_Item_Hit_2", .2f, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		if (TowerUpgradeClick != null)
			TowerUpgradeClick(upgradesWithMod.IndexOf(clicker), clicker.Cost);
	}

	public void ShowLevelUpEffect(Vector3 towerPosition)
	{
		if (levelUpEffect == null)
		{
			// The effect comes from the effects manager for VolcanoV2 with no element. It is
			// activated once, then moved and replayed on each call.
			levelUpEffect = EffectsVisualManager.Link.GetEffect(TowerType.VolcanoV2, ElementType.None).GetComponent<ParticleSystem>();
			levelUpEffect.gameObject.SetActive(true);
		}
		levelUpEffect.transform.position = towerPosition;

		levelUpEffect.Play();
	}

	private void SetModeSprites(TowerBase bas)
	{
		// The tower type sets how many module slots show (5, 4, 3, 2, 1 or 0) and where they sit.
		// A type that is not listed leaves slot visibility as it was and fills no slot.
		int modsCount = 0;
		switch (bas.MyTowerType)
		{
			case TowerType.Default:
				modsCount = 5;
				modsInTower[0].gameObject.SetActive(true);
				modsInTower[0].transform.localPosition = new Vector3(262, 50, 0);
				modsInTower[1].gameObject.SetActive(true);
				modsInTower[1].transform.localPosition = new Vector3(262, -50, 0);
				modsInTower[2].gameObject.SetActive(true);
				modsInTower[2].transform.localPosition = new Vector3(462, 50, 0);
				modsInTower[3].gameObject.SetActive(true);
				modsInTower[3].transform.localPosition = new Vector3(462, -50, 0);
				modsInTower[4].gameObject.SetActive(true);
				modsInTower[4].transform.localPosition = new Vector3(362, 0, 0);
				break;
			case TowerType.DamageAuraTower:
			case TowerType.SpeedAuraTower:
			case TowerType.RangeAuraTower:
			case TowerType.Tesla:
			case TowerType.Gatling:
				modsCount = 4;
				modsInTower[0].gameObject.SetActive(true);
				modsInTower[0].transform.localPosition = new Vector3(262, 50, 0);
				modsInTower[1].gameObject.SetActive(true);
				modsInTower[1].transform.localPosition = new Vector3(262, -50, 0);
				modsInTower[2].gameObject.SetActive(true);
				modsInTower[2].transform.localPosition = new Vector3(462, 50, 0);
				modsInTower[3].gameObject.SetActive(true);
				modsInTower[3].transform.localPosition = new Vector3(462, -50, 0);
				modsInTower[4].gameObject.SetActive(false);
				break;
			case TowerType.Mortar:
			case TowerType.Gauss:
			case TowerType.Laser:
			case TowerType.Flamethrower:
			case TowerType.Rocket:
			case TowerType.Sawblade:
			case TowerType.Blaster:
			case TowerType.TeslaV2:
			case TowerType.OrbitalPlatform:
				modsCount = 3;
				modsInTower[0].gameObject.SetActive(true);
				modsInTower[0].transform.localPosition = new Vector3(262, 50, 0);
				modsInTower[1].gameObject.SetActive(true);
				modsInTower[1].transform.localPosition = new Vector3(262, -50, 0);
				modsInTower[2].gameObject.SetActive(true);
				modsInTower[2].transform.localPosition = new Vector3(462, -50, 0);
				modsInTower[3].gameObject.SetActive(false);
				modsInTower[4].gameObject.SetActive(false);
				break;
			case TowerType.VacuumMortar:
			case TowerType.MultiRocket:
			case TowerType.GatlingV2:
			case TowerType.SolidStateLaser:
			case TowerType.LaserV2:
			case TowerType.SawbladeV2:
			case TowerType.Volcano:
			case TowerType.Saboteur:
            case TowerType.Drones:
			case TowerType.EnergySwarm:
				modsCount = 2;
				modsInTower[0].gameObject.SetActive(true);
				modsInTower[0].transform.localPosition = new Vector3(262, 0, 0);
				modsInTower[1].gameObject.SetActive(true);
				modsInTower[1].transform.localPosition = new Vector3(462, 0, 0);
				modsInTower[2].gameObject.SetActive(false);
				modsInTower[3].gameObject.SetActive(false);
				modsInTower[4].gameObject.SetActive(false);
				break;
			case TowerType.Plasma:
			case TowerType.TacticalPoint:
			case TowerType.StrategicPoint:
			case TowerType.CommandPoint:
			case TowerType.LiquidStateLaser:
			case TowerType.VolcanoV2:
			case TowerType.OrbitalLaser:
			case TowerType.OrbitalRocket:
			case TowerType.OrbitalBlaster:
			case TowerType.SaboteurV2:
				modsCount = 1;
				modsInTower[0].gameObject.SetActive(true);
				modsInTower[0].transform.localPosition = new Vector3(262, -50, 0);
				modsInTower[1].gameObject.SetActive(false);
				modsInTower[2].gameObject.SetActive(false);
				modsInTower[3].gameObject.SetActive(false);
				modsInTower[4].gameObject.SetActive(false);
				break;
			case TowerType.RocketDrones:
			case TowerType.LaserDrones:
			case TowerType.BlasterDrones:
			case TowerType.PlasmaV2:
			case TowerType.Seismic:
			case TowerType.OrbitalPrism:
				modsCount = 0;
				modsInTower[0].gameObject.SetActive(false);
				modsInTower[1].gameObject.SetActive(false);
				modsInTower[2].gameObject.SetActive(false);
				modsInTower[3].gameObject.SetActive(false);
				modsInTower[4].gameObject.SetActive(false);
				break;
		}
		// Slots beyond the tower's own modes are filled as empty and stable.
		for (int i = 0; i < modsCount; i++)
		{
			if (i < bas.MyModes.Length)
			{
				modsInTower[i].Init(bas.MyModes[i].SpriteName, bas.MyModes[i].level, 0, bas.MyModes[i].IsModStable);
			}
			else
			{
				modsInTower[i].Init(string.Empty, 0, 0, true);
			}
		}
	}

	/// <summary>
	/// True from Hide until the next Init. It stops the Update refresh and consumable updates.
	/// </summary>
	private bool isHide;

	public void Hide()
	{
		// Only hides the range circle and unbinds the tower; the panel object itself is left as it
		// is.
		if (RangeView != null)
		{
			RangeView.gameObject.SetActive(false);
		}
		isHide = true;
        if (selectBase != null)
		{
			selectBase.DisableProggresAction -= DisableCounterUpdate;
		}
		selectBase = null;
	}

	public void HideStability()
	{
		stabilityShower.IsTowerManagerShow = false;
	}

	public void UpdateView()
	{
		for (int i = 0; i < upgradesWithMod.Count; i++)
		{
			// Hidden buttons and buttons marked not upgradable keep their state. The others are
			// enabled only when energy covers their cost.
			if (!upgradesWithMod[i].gameObject.activeSelf || upgradesWithMod[i].IsNotPossibleToUpgrade)
			{
				continue;
			}
			upgradesWithMod[i].SetActive(EnergyGenerator.Link.CanBuy(upgradesWithMod[i].Cost));
		}
		upgradeWithoutMods.SetActive(EnergyGenerator.Link.CanBuy(upgradeWithoutMods.Cost));
	}

	public void UseConsumablePlatform()
    {
		Messenger<string, float>.Broadcast("Play_sound", "Game_Water_Pressure_Burst", .2f, MessengerMode.DONT_REQUIRE_LISTENER);

		// The visual, the buff and the item spend all target selectBase, so a tower must be bound
		// by Init first.
		TowerVisual visual = selectBase.GetComponentInChildren<TowerVisual>();

		TowerManager.AddConsumableBuff(selectBase);
		visual.ActivateConsumableBuff();
		DataHolder.Link.UseConsumableItem();
	}
}
