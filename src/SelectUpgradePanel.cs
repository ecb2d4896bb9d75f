/*
 * Lets the player choose one of the next-level upgrades offered for the tower prototype at
 * selectIndex, reroll that offer for crystals, or buy the chosen upgrade for gold, with
 * PlayerDataHolder.Link as the data store. Show reads the index from parametres[0], forces a first
 * reroll when the prototype has never been rolled, loads the offers, prices the buttons in Init,
 * and opens the window through StaticWindowShower with a callback that runs after the opening
 * animation. Only one view is highlighted at a time, and it is tracked in lastClicked.
 */
using System;
using UnityEngine;

public class SelectUpgradePanel : MonoBehaviour, IPanelControl
{
	#region UiLink
	[SerializeField] private UIPanel myPanel;
	[SerializeField] private Transform leftBoreder;
	[SerializeField] private Transform rightBorder;
	[SerializeField] private UITexture blackBg;
	[SerializeField] private UIWidget container;
	[SerializeField] private GameObject panelBg;
	[SerializeField] private Collider exitCollider;
	[SerializeField] private UpgradeView[] upgradeViews;
	[SerializeField] private GameObject newSlotOpen;
	[SerializeField] private LongButton upgradeButton;
	[SerializeField] private LongButton rerollButton;
	#endregion

	private int selectIndex;
	/// <summary>
	/// Captured only by Hide(false) and passed to the opening animation as the border's resting x
	/// position.
	/// </summary>
	private int absBorderPosition;
	private UpgradeView lastClicked;
	private Action<float> action;

	private UpgradeData[] upgradesList;

	private const float TimeToAnimate = 0.5f;
	private int costReRoll;

    public int Depth
	{
		get { return myPanel.depth; }
	}

	/// <summary>
	/// The reroll price depends on how many rerolls the prototype has had, and the upgrade price is
	/// for upgrade number Count + 1. Each button is enabled only when the player can afford it.
	/// upgradeViews must have at least as many entries as upgradesList.
	/// </summary>
	private void Init()
	{
		costReRoll = PlayerDataHolder.Link.GetReRollCost(PlayerDataHolder.Link.Prototypes[selectIndex].CountReRoll);
		int upgradeCost = Upgrade.GetUpgradeCost(PlayerDataHolder.Link.Prototypes [selectIndex].MyUpgrades.Count + 1);

		upgradeButton.Init(PlayerDataHolder.Link.CanSpendGold(upgradeCost), upgradeCost.ToString());
		rerollButton.Init(PlayerDataHolder.Link.CanSpendCrystals(costReRoll), costReRoll.ToString());
        

        for (int i = 0; i < upgradesList.Length; i++)
		{
			upgradeViews[i].Init(upgradesList[i]); 
		}

		int currentUpgradeCount = PlayerDataHolder.Link.Prototypes [selectIndex].MyUpgrades.Count;
		// The new-slot marker is shown when the next upgrade count appears in LevelToUnlockModule.
		newSlotOpen.SetActive(PlayerDataHolder.LevelToUnlockModule.Contains(currentUpgradeCount + 1));
	}

	private void NewUpgradesAnimation(float nothing)
	{
		float timeFromStart = 0;
		
		Messenger<string, float>.Broadcast("Play_sound", "Dark_Matter_Power_Up", 1, MessengerMode.DONT_REQUIRE_LISTENER);

		foreach (var item in upgradeViews)
		{
            
            // Each view starts 0.1 s after the previous one, and only the first view gets true for
            // the third argument.
            item.Animate(TimeToAnimate, OnUpgradeClick, item == upgradeViews[0], timeFromStart);
			timeFromStart += 0.1f;
		}
	}

	public void Hide(bool withAnimation = true)
	{
		if (!withAnimation)
		{
			absBorderPosition = (int)rightBorder.transform.localPosition.x;
		}
		StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider);
	}

	private void ReloadUpgrades()
	{
		upgradesList = PlayerDataHolder.Link.Prototypes [selectIndex].NexLevelUpgrades.ToArray();
	}

	public void Show(int widgetDepth, object[] parametres = null)
	{
		// parametres must be non-null and hold an int at index 0, or the cast throws.
		selectIndex = (int)parametres [0];
		// A CountReRoll of 0 means no offer has been rolled yet, so one is rolled before the list
		// is loaded and the reveal animation is chosen instead of preselecting.
		if (PlayerDataHolder.Link.Prototypes [selectIndex].CountReRoll == 0)
		{
			PlayerDataHolder.Link.ReRoll(selectIndex);
			ReloadUpgrades();
			action = NewUpgradesAnimation;
		}
		else
		{
			ReloadUpgrades();
			action = SelectFirst;
		}
			
		Init();
		myPanel.depth = widgetDepth;
		StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider, action);
	}

	/// <summary>
	/// Assumes at least three views.
	/// </summary>
	private void SelectFirst(float nothing)
	{
		upgradeViews[1].Activate(false);
		upgradeViews[2].Activate(false);
		lastClicked = upgradeViews [0];
		lastClicked.Activate(true);	
	}

	public void OnUpgradeClick(UpgradeView view)
	{
		if (lastClicked != null)
		{
			lastClicked.Activate(false);
		}
		lastClicked = view;
		lastClicked.Activate(true);
	}

	public void OnRerollClick()
	{
		if (!rerollButton.IsActiv)
		{
			Messenger<string>.Broadcast("show_toast", I2.Loc.ScriptLocalization.Get("Panels/Not_enough_crystals"), MessengerMode.DONT_REQUIRE_LISTENER);
            
			return;
		}

		// The confirm window gets Reroll as its callback, with the current cost substituted into
		// %reroll_cost%.
		Messenger<string, Action>.Broadcast("show_confirm_window", I2.Loc.ScriptLocalization.Get("Panels/Confirm_reroll").Replace("%reroll_cost%", costReRoll.ToString()), Reroll, MessengerMode.DONT_REQUIRE_LISTENER);
	}
		
	/// <summary>
	/// Init runs after ReRoll so that the reroll price is recomputed from the updated count.
	/// </summary>
	private void Reroll()
	{
		PlayerDataHolder.Link.ReRoll(selectIndex);
		Messenger<string, float>.Broadcast("Play_sound", "reward01", 1, MessengerMode.DONT_REQUIRE_LISTENER);
		ReloadUpgrades();
		NewUpgradesAnimation(0);
		Init();
	}

	public void OnUpgradeButtonClick()
	{
		if (lastClicked == null)
			return;

		if (!upgradeButton.IsActiv)
		{
			Messenger<string>.Broadcast("show_toast", I2.Loc.ScriptLocalization.Get("Panels/Not_enough_metamaterials"), MessengerMode.DONT_REQUIRE_LISTENER);
			return;
		}

        // The transaction values are read before UpgradePrototype runs, so they use the upgrade
        // count from before this purchase.
        Messenger<object[]>.Broadcast("show_gift_panel", new object[] { new TransactionData {
            type = TransactionType.TOWER,
            IntValue = PlayerDataHolder.Link.Prototypes[selectIndex].MyUpgrades.Count + 2,
            IntDopValue = (int) PlayerDataHolder.Link.Prototypes[selectIndex].MyElement
        } }, MessengerMode.DONT_REQUIRE_LISTENER);
		PlayerDataHolder.Link.UpgradePrototype(selectIndex, lastClicked.SelectUpgradeData);

		Hide(true);
	}

}
