/*
 * Runs the shop window, which switches between category tabs (chests, crystals, metamaterials,
 * dust, power-ups, blueprints and modules) inside one scrolling grid panel. Show hides every
 * category and opens the window only when it is not already shown. It then picks a tab from the
 * first parameter, or chests when there are none. The non-module tabs go through a shared step
 * that runs and clears the pending action, swaps the active round button, hides all categories and
 * resets the grid scroll. The modules tab instead sets up a module selector whose picks fill the
 * labels and level selectors, and the buy button spends crystals on the chosen module and level.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class ShopPanel : MonoBehaviour, IPanelControl
{
	[SerializeField]
	private UIPanel myPanel;
	[SerializeField]
	private Transform leftBoreder;
	[SerializeField]
	private Transform rightBorder;
	[SerializeField]
	private UITexture blackBg;
	[SerializeField]
	private UIWidget container;
	[SerializeField]
	private GameObject panelBg;
    [SerializeField]
    private RoundButtonForShop moduleButton;
    [SerializeField]
    private RoundButtonForShop crystalButton;
    [SerializeField]
    private RoundButtonForShop chestsButton;
    [SerializeField]
    private RoundButtonForShop metamaterialsButton;
    [SerializeField]
    private RoundButtonForShop dustButton;
    [SerializeField]
    private RoundButtonForShop powerupButton;
    [SerializeField]
    private RoundButtonForShop blueprintButton;
	[SerializeField]
	private UIWidget goodsWidget;
	[SerializeField]
	private UIPanel gridsPanel;
	[SerializeField]
	private Collider exitCollider;

    /// <summary>
    /// Round button of the active tab. It is deactivated whenever another tab takes over.
    /// </summary>
    private RoundButtonForShop lastButton;
    /// <summary>
    /// Level selector that is currently highlighted. Its SelectedLevel sets the price and the key
    /// of the bought module.
    /// </summary>
    private ModLevelSelecter lastModLevelSelector;

    /// <summary>
    /// Level selectors in order. The first N are enabled, where N is the module's unlock level, and
    /// they are indexed directly.
    /// </summary>
    [SerializeField]
    private ModLevelSelecter[] modLevelSelecters;

    [SerializeField]
    private UILabel modName;
    [SerializeField]
    private UILabel modDesc;
    [SerializeField]
    private UILabel modStats;

    [SerializeField]
    private LongButton buyModButton;

    [SerializeField]
    private SelectModHelper modSelecter;
    [SerializeField]
    private UIWidget modSelectorContainer;

	[SerializeField]
	private GameObject allModulesGO;

	[SerializeField]
	private CrystalsInShop allCrystalsGO;
    [SerializeField]
    private ChestsInShop allChestsGo;
    [SerializeField]
    private MetamaterialsInShop allMetamaterialssGO;
    [SerializeField]
    private DustInShop allDustsGO;
    [SerializeField]
    private PowerupInShop allPowerUpsGO;
    [SerializeField]
    private BlueprintsInShop allBlueprintsGO;

    [SerializeField]
    private ChestInfoPanel chestInfoPanel;

	private int absBorderPosition;

	/// <summary>
	/// Callback handed to the window shower, and cleanup for the current tab. The modules tab sets
	/// it to hide the module selector, and SwitchButtonsAndHideAll calls it with 0 and then clears
	/// it.
	/// </summary>
	private Action<float> action;

	/// <summary>
	/// Stops Show from replaying the open animation and resetting depths when the window is already
	/// open, as happens through ShowCrystals.
	/// </summary>
	private bool isShown;

    /// <summary>
    /// Name of the module picked in the selector. It is joined with the selected level to price and
    /// name a purchase.
    /// </summary>
    private string selectModName = string.Empty;

    /// <summary>
    /// Selector callback. It clears every level selector, enables one per unlocked level, then
    /// selects the first so the buy button is priced at once; an unlock level of 3, for example,
    /// enables selectors 0 to 2. The labels are filled from localization keys built on the stable
    /// module name.
    /// </summary>
    private void OnClickOnModOnSelecter(string modName, int modLevel)
    {
        ClearAvailableModLevels();
        
        for (int i = 0; i < GlobalUnlocker.Link.GetUnlockLevelModule(modName); i++)
        {
            modLevelSelecters[i].Init(true);
        }
       
        selectModName = modName;
        ModLevelSelecterClick(modLevelSelecters[0]);

        string stableModName = ModImageFiller.GetStableModName(modName);
        this.modName.text = I2.Loc.ScriptLocalization.Get(string.Format("Modules/module_title_{0}", stableModName));
        modDesc.text = I2.Loc.ScriptLocalization.Get(string.Format("Modules/module_description_{0}", stableModName));
        modStats.text = I2.Loc.ScriptLocalization.Get(string.Format("Modules/module_advanced_description_{0}", stableModName)).Replace("\\n", "\n");

        // Three modules skip the extra line. The rest get their level 1 add-on cost as a red
        // percentage: an AddOnCost of 0.5 shows as 50%.
        if(stableModName != "Recycle" && stableModName != "CostDecrease" && stableModName != "StableModule")
        {
            modStats.text += "\n" + I2.Loc.ScriptLocalization.Get("Panels/Module_add_cost_factor") + " [ff0000]" +
                (ScriptableObjectDatabase.GetModuleS(stableModName, 1).AddOnCost * 100f).ToString() + "%[-]";
        }
    }

    public int Depth { get { return myPanel.depth; } }

	public void Hide(bool withAnimation = true)
    {
        // An instant hide also resets the grid clipping and position. It sets each cell-based
        // list's width to a third of the goods widget (a 900 wide widget gives 300 per cell),
        // while blueprints take the full width.
        if(!withAnimation)
        {
            absBorderPosition = (int)rightBorder.transform.localPosition.x;
            gridsPanel.clipRange=new Vector4(0, 0, goodsWidget.width, goodsWidget.height);
			gridsPanel.transform.localPosition=Vector3.zero;
			allCrystalsGO.cellWidth=goodsWidget.width/3;
			allChestsGo.cellWidth=allCrystalsGO.cellWidth;
			allMetamaterialssGO.cellWidth=allCrystalsGO.cellWidth;
			allDustsGO.cellWidth=allCrystalsGO.cellWidth;
			allPowerUpsGO.cellWidth=allCrystalsGO.cellWidth;
			allBlueprintsGO.WidgetWidth=goodsWidget.width;
			chestInfoPanel.Hide(false);
        }
		StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider, action);
		isShown=false;
    }

	public void AskAboutCrystals()
	{
		// Asks for confirmation first. ShowCrystals runs only if the confirm window invokes the
		// callback.
		Messenger<string, Action>.Broadcast("show_confirm_window",I2.Loc.ScriptLocalization.Get("Panels/Go_to_shop_crystal"),ShowCrystals, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	private void ShowCrystals()
	{
		// Depth 0 applies only when the window is closed. When it is already shown, Show just
		// switches to the crystals tab.
		Show(0,new object[]{"crystals"});
	}

    public void Show(int widgetDepth,object[] parametres=null)
    {
		// Every category is hidden before a tab is chosen, so only the selected one becomes
		// visible.
		allModulesGO.SetActive(false);
		allMetamaterialssGO.gameObject.SetActive(false);
		allDustsGO.gameObject.SetActive(false);
		allPowerUpsGO.gameObject.SetActive(false);
		allCrystalsGO.gameObject.SetActive(false);
        allBlueprintsGO.gameObject.SetActive(false);
        allChestsGo.Hide();

		if(isShown==false)
		{
			// The pending action is cleared, so the open animation gets no leftover tab callback.
			action=null;
	        // Nested panels sit above the window in steps: selector +1, grid +2, chest info +3.
	        myPanel.depth=widgetDepth;
	        modSelecter.Depth=widgetDepth+1;
			gridsPanel.depth=widgetDepth+2;
	        chestInfoPanel.Depth=widgetDepth+3;

			StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition,blackBg, panelBg, container, exitCollider, action);
			isShown=true;
		}

        // With no parameters the chests tab opens. A string not listed selects no tab and leaves
        // every category hidden.
        if (parametres == null)
        {
            OnChestButtonClick();
        }
		else
		{
			switch((string)parametres[0])
			{
			case "crystals":
				OnCrystalButtonClick();
				break;
			case "dust":
				OnDustButtonClick();
                break;
            case "metamaterials":
                OnMetamaterialsButtonClick();
                break;
			}
		}
    }

    /// <summary>
    /// Moves the highlight to sender, then prices the module at its selected level. The buy button
    /// is enabled only if the player's crystals cover that cost. SelectedLevel is turned into an
    /// int through its string form.
    /// </summary>
    public void ModLevelSelecterClick(ModLevelSelecter sender)
    {
        if(lastModLevelSelector!=null)
        {
            lastModLevelSelector.SetSelect(false);
        }

        lastModLevelSelector = sender;
        lastModLevelSelector.SetSelect(true);

        int cost = ScriptableObjectDatabase.Link.GetModuleCost(selectModName, Convert.ToInt32(lastModLevelSelector.SelectedLevel + string.Empty));
        buyModButton.Init(PlayerDataHolder.Link.CanSpendCrystals(cost), cost.ToString());
    }

	/// <summary>
	/// Shared tab-switch step. The previous tab's cleanup action runs once with 0 and is cleared,
	/// the round buttons swap, every category hides, and the grid position and clip offset return
	/// to zero.
	/// </summary>
	private void SwitchButtonsAndHideAll(RoundButtonForShop button)
	{
		if(action!=null)
		{
			action.Invoke(0);
		}
		action=null;
		if(lastButton!=null)
		{
			lastButton.Activate(false);
		}
		lastButton=button;
		lastButton.Activate(true);

        allModulesGO.SetActive(false);
        allMetamaterialssGO.Hide();
        allDustsGO.Hide();
        allPowerUpsGO.Hide();
        allCrystalsGO.Hide();
        allChestsGo.Hide();
        allBlueprintsGO.Hide();

		gridsPanel.transform.localPosition=Vector3.zero;
		gridsPanel.clipOffset=Vector2.zero;
	}

	public void OnCrystalButtonClick()
	{
		SwitchButtonsAndHideAll(crystalButton);
		allCrystalsGO.Show();
	}

    public void OnMetamaterialsButtonClick()
    {
        SwitchButtonsAndHideAll(metamaterialsButton);
        allMetamaterialssGO.Show();
    }

	public void OnDustButtonClick()
	{
		SwitchButtonsAndHideAll(dustButton);
		allDustsGO.Show();
	}

	public void OnPowerupButtonClick()
	{
		SwitchButtonsAndHideAll(powerupButton);
		allPowerUpsGO.Show();
	}

    public void OnChestButtonClick()
    {
        SwitchButtonsAndHideAll(chestsButton);
        allChestsGo.Show();
    }

    public void OnBlueprintButtonsClick()
    {
        SwitchButtonsAndHideAll(blueprintButton);
        allBlueprintsGO.Show();
    }

    /// <summary>
    /// Disables every level selector, so levels from a previously picked module don't stay enabled.
    /// </summary>
    private void ClearAvailableModLevels()
    {
        foreach (ModLevelSelecter mls in modLevelSelecters)
        {
            mls.Init(false);
        }
    }

    public void OnModulesButtonClick()
    {
        // Ignored while the container's alpha is below 1.
        if(container.alpha<1)
        {
            return;
        }
        
        if (lastButton != null)
        {
            lastButton.Activate(false);
        }

        lastButton = moduleButton;
        lastButton.Activate(true);

        allModulesGO.SetActive(true);
        allMetamaterialssGO.Hide();
        allDustsGO.Hide();
        allPowerUpsGO.Hide();
        allCrystalsGO.Hide();
        allChestsGo.Hide();
        allBlueprintsGO.Hide();
		gridsPanel.transform.localPosition=Vector3.zero;
		gridsPanel.clipOffset=Vector2.zero;

        // The selector is laid out over modSelectorContainer's position and size. It gets
        // OnClickOnModOnSelecter as its pick callback, along with the unlocked module list.
        modSelecter.Init((int)modSelectorContainer.transform.localPosition.x, (int)modSelectorContainer.transform.localPosition.y,
            modSelectorContainer.width, modSelectorContainer.height, OnClickOnModOnSelecter, GlobalUnlocker.Link.GetUnlockModules, false);

		if(container.alpha==1)
		{
			modSelecter.Show(0);
		}

        // Labels and level selectors are reset, and the buy button is disabled at 0, until a
        // module is picked.
        modStats.text = string.Empty;
        modDesc.text = I2.Loc.ScriptLocalization.Get("Modules/No_module_select");
        modName.text = string.Empty;

        ClearAvailableModLevels();

        buyModButton.Init(false, "0");
		// Stored so that the next tab switch or close hides the selector.
		action=modSelecter.Hide;

		// The scrollbars are refreshed after the grid position reset above.
		UIScrollView panelGrid=gridsPanel.GetComponent<UIScrollView>();
		panelGrid.UpdateScrollbars();
    }

    public void OnBuyModuleClick()
    {
        // A value of 0 matches the disabled state set by OnModulesButtonClick, so no purchase is
        // tried.
        int value = buyModButton.GetValue();
        if (value != 0)
        {
            // Affordability is checked again here. The module is added once, under the name and
            // the level joined by "_": level 2 gives "name_2".
            if (PlayerDataHolder.Link.CanSpendCrystals(value))
            {
                PlayerDataHolder.Link.SpendCrystals(value);
                Messenger<string, float>.Broadcast("Play_sound", "reward01", 1, MessengerMode.DONT_REQUIRE_LISTENER);

                PlayerDataHolder.Link.AddModule(selectModName + "_" + lastModLevelSelector.SelectedLevel, 1);
            }

            // Selecting the same level again refreshes the price and button state against the new
            // crystal balance, whether or not a purchase happened.
            ModLevelSelecterClick(lastModLevelSelector);
        }
    }
}
