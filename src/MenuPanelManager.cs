/*
 * Coordinates the main menu's panels. It subscribes to map, planet-panel and Messenger events,
 * waits until player data is loaded, then hides every panel, builds the map, reopens the last
 * visited planet and picks a start-up panel. Open panels are kept in a list used as a stack for
 * depth assignment and closing. Each ShowPanel call also checks whether that panel's one-time
 * tutorial should appear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;
using I2.Loc;



public class MenuPanelManager : MonoBehaviour
{

    [SerializeField]
    private MapPanel mapPanel;

    [SerializeField]
    private TopFixedPanel topPanel;

    [SerializeField]
    private ButtonsPanel buttonsPanel;

    [SerializeField]
    private PlanetPanel planetPanel;

    [SerializeField]
    private LoadingPanel loadingPanel;

    [SerializeField]
    private ShopPanel shopPanel;

    [SerializeField]
    private ModuleActionPanel moduleActionPanel;

    [SerializeField]
    private SkillPanel skillPanel;

    [SerializeField]
    private PrototypePanel prototypePanel;

    [SerializeField]
    private KnowledgePanel encyclopediaPanel;

    [SerializeField]
    private SettingsPanel settingsPanel;

    [SerializeField]
    private PrototypeInfoPanel prototypeInfoPanel;

    [SerializeField]
    private SelectUpgradePanel selectUpgradePanel;

    [SerializeField]
    private GiftPanel giftPanel;

    [SerializeField]
    private VotePanel votePanel;

    [SerializeField]
    private MainMenuTutorialPanel tutorialPanel;

    [SerializeField]
    private AppUpdatePanel appUpdatePanel;

    [SerializeField]
    private SelectComboPanel selectComboPanel;

    [SerializeField]
    private RewardForFirstPartPanel rewardForFirstPartPanel;

    /// <summary>
    /// Fixed depths for the map and planet panels. buttonsDepth is also the step added above the
    /// topmost panel's depth for each stacked panel.
    /// </summary>
    private const int mapDepth = 2;
    private const int planetDepth = 3;
    private const int topPanelDepth = 500;
    private const int buttonsDepth = 5;
    /// <summary>
    /// PlayerPrefs key that must still be 0 for the reward panel for the other installed app to be
    /// offered.
    /// </summary>
    public const string RewardIsGet = "i_play_module_td_game";

        
    /// <summary>
    /// Set by CheckTutorial for the panel shown last. Start-up skips the reward and vote prompts
    /// while it is true.
    /// </summary>
    bool needShowTutorial;

    /// <summary>
    /// Open panels in the order they were opened. The last entry is the topmost and sets the depth
    /// of the next panel.
    /// </summary>
    List<IPanelControl> panelsStack = new List<IPanelControl>();
    string moduleTdOneId = "com.gg.moduleTd";

    /// <summary>
    /// Each handler registered here is removed in OnDestroy under the same event name and
    /// signature. Changing one side without the other leaves a stale listener.
    /// </summary>
    private void Awake()
    {
        mapPanel.PlanetClick += OnPlanetClick;
        planetPanel.CloseEvent += OnPlanetClose;

        Messenger<IPanelControl, object[]>.AddListener("show_panel", ShowPanelByEvent);
        Messenger<IPanelControl>.AddListener("close_panel", ClosePanel);
        Messenger<object[]>.AddListener("show_gift_panel", ShowGiftWindowByEvent);
        Messenger<string, int>.AddListener("add_new_module", ShowGiftWindowModule);
        Messenger.AddListener("hard_level_is_updated", UpdateMap);
    }

    void OnDestroy()
    {
        mapPanel.PlanetClick -= OnPlanetClick;
        planetPanel.CloseEvent -= OnPlanetClose;

        Messenger<IPanelControl, object[]>.RemoveListener("show_panel", ShowPanelByEvent);
        Messenger<IPanelControl>.RemoveListener("close_panel", ClosePanel);
        Messenger<object[]>.RemoveListener("show_gift_panel", ShowGiftWindowByEvent);
        Messenger<string, int>.RemoveListener("add_new_module", ShowGiftWindowModule);
        Messenger.RemoveListener("hard_level_is_updated", UpdateMap);
    }
    void UpdateMap()
    {
        mapPanel.Init();
        topPanel.UpdateTopPanel();
    }

    void Start()
    {
        StartCoroutine(WiatLoadingData());        
    }

    IEnumerator WiatLoadingData()
    {
        // Checks at the end of a frame and restarts itself in a new coroutine until player data
        // reports that it is loaded.
        yield return new WaitForEndOfFrame();
        if(PlayerDataHolder.Link.IsLoaded)
        {
            // Hide panels
            shopPanel.Hide(false);
            planetPanel.Hide(false);
            moduleActionPanel.Hide(false);
            skillPanel.Hide(false);
            prototypePanel.Hide(false);
            encyclopediaPanel.Hide(false);
            settingsPanel.Hide(false);
            prototypeInfoPanel.Hide(false);
            selectUpgradePanel.Hide(false);
            giftPanel.Hide(false);
            votePanel.Hide(false);
            appUpdatePanel.Hide(false);
            selectComboPanel.Hide(false);
            rewardForFirstPartPanel.Hide(false);

            tutorialPanel.Hide();

            mapPanel.Init();

            // Reopens the planet visited last, stored by OnPlanetClick as its index in the map's
            // mission list, and gives its panel one second before the loading screen hides.
            if (PlayerPrefs.GetInt("LAST_PLANET_ID", -1) != -1)
            {
                OnPlanetClick(mapPanel.missions[PlayerPrefs.GetInt("LAST_PLANET_ID")]);
                yield return new WaitForSeconds(1f);
            }

            loadingPanel.Hide(true);
            Messenger<string, bool, float>.Broadcast("Play_music", "menu_music", true, 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);

            // At most one start-up panel appears. The update notes come first when there is a new
            // version with localized text. Otherwise, if no tutorial is pending, the app reward is
            // offered first and a vote request second.
            if (appUpdatePanel.IsNewVersion && ScriptLocalization.Get("Updates/UpdateToVersion_"+Application.version) != null)
                ShowPanel(appUpdatePanel);
            else if(!needShowTutorial)
            {
                if (IsAppInstalled(moduleTdOneId) && PlayerPrefs.GetInt(RewardIsGet, 0) == 0)
                    ShowPanel(rewardForFirstPartPanel);
                else if (PlayerDataHolder.Link.CanVote())
                    ShowPanel(votePanel);
            }
        }
        else
        {
            StartCoroutine(WiatLoadingData());
        }
    }

    /// <summary>
    /// Asks the Android package manager for the package's launch intent. A null result and a thrown
    /// Java exception both count as not installed.
    /// </summary>
    public bool IsAppInstalled(string bundleID)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

        Debug.Log(" ********LaunchOtherApp ");
        AndroidJavaObject launchIntent = null;
        try
        {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        }
        catch (System.Exception ex)
        {
            Debug.Log("exception" + ex.Message);
        }

        if (launchIntent == null)
            return false;
        else
            return true;

    }

    void OnPlanetClick(PlanetPresenter planet)
    {
        // Stores the planet's list index so the next start-up can reopen it. IndexOf gives -1 for
        // a planet not in the list, which start-up reads as no planet.
        PlayerPrefs.SetInt("LAST_PLANET_ID", mapPanel.missions.IndexOf(planet));

        planetPanel.SetPlanet(planet);
        mapPanel.Hide();
        ShowPanel(planetPanel, planetDepth);
    }

    /// <summary>
    /// CheckTutorial(null) matches no panel type, so here it only clears needShowTutorial.
    /// </summary>
    void OnPlanetClose()
    {
        ClosePanel(planetPanel);
        mapPanel.Show(mapDepth);
        CheckTutorial(null);
    }

    /// <summary>
    /// Each tutorial appears once per panel type, because its PlayerPrefs flag is set to 1 as soon
    /// as the overlay is queued.
    /// </summary>
    void CheckTutorial(IPanelControl ipc)
    {
        needShowTutorial = false;
        if (ipc is PlanetPanel && PlayerPrefs.GetInt("TUTORIAL_PLANET", 0) == 0)
        {
            needShowTutorial = true;
            PlayerPrefs.SetInt("TUTORIAL_PLANET", 1);
        }

        if (ipc is PrototypePanel && PlayerPrefs.GetInt("TUTORIAL_SELECT_PROTOTYPE", 0) == 0)
        {
            needShowTutorial = true;
            PlayerPrefs.SetInt("TUTORIAL_SELECT_PROTOTYPE", 1);
        }

        if (ipc is PrototypeInfoPanel && PlayerPrefs.GetInt("TUTORIAL_PROTOTYPE", 0) == 0)
        {
            needShowTutorial = true;
            PlayerPrefs.SetInt("TUTORIAL_PROTOTYPE", 1);
        }

        if (ipc is SelectUpgradePanel && PlayerPrefs.GetInt("TUTORIAL_UPGRADE_PROTOTYPE", 0) == 0)
        {
            needShowTutorial = true;
            PlayerPrefs.SetInt("TUTORIAL_UPGRADE_PROTOTYPE", 1);
        }

        if (ipc is ModuleActionPanel && PlayerPrefs.GetInt("TUTORIAL_LABORATORY", 0) == 0)
        {
            needShowTutorial = true;
            PlayerPrefs.SetInt("TUTORIAL_LABORATORY", 1);
        }

        if (ipc is SkillPanel && PlayerPrefs.GetInt("TUTORIAL_SKILL", 0) == 0)
        {
            needShowTutorial = true;
            PlayerPrefs.SetInt("TUTORIAL_SKILL", 1);
        }

        if (ipc is ShopPanel && PlayerPrefs.GetInt("TUTORIAL_SHOP", 0) == 0)
        {
            needShowTutorial = true;
            PlayerPrefs.SetInt("TUTORIAL_SHOP", 1);
        }

        if(needShowTutorial)
            tutorialPanel.Show(ipc, StaticWindowShower.GetTimeBeforMainContentShowen);
    }

    void ShowGiftWindowByEvent(object[] parametres = null)
    {
        ShowPanelByEvent(giftPanel,parametres);
    }

    /// <summary>
    /// Wraps a module reward in a module-manager transaction, so the gift panel gets the same
    /// parameter shape as show_gift_panel events.
    /// </summary>
    void ShowGiftWindowModule(string name, int quantity)
    {
        TransactionData td = new TransactionData();
        td.type = TransactionType.MODULE_MANAGER;
        td.StringValue = name;
        td.IntValue = quantity;

        ShowPanelByEvent(giftPanel, new object[] { td });
    }

    void ShowPanelByEvent(IPanelControl ipc, object[] parametres = null)
    {
        ShowPanel(ipc, 0, parametres);
    }

    /// <summary>
    /// Throws when ipc is not in the stack, because IndexOf returns -1. Star particles come back
    /// only once no panel remains open.
    /// </summary>
    public void ClosePanel(IPanelControl ipc)
    {
        panelsStack[panelsStack.IndexOf(ipc)].Hide(true);
        panelsStack.Remove(ipc);

        if (panelsStack.Count == 0)
            mapPanel.ShowParticles(true);
    }

    /// <summary>
    /// With no open panel the map tutorial is shown; otherwise the tutorial for the topmost panel
    /// is shown, with no delay.
    /// </summary>
    public void ShowTutorial()
    {
        if(panelsStack.Count == 0)
            tutorialPanel.Show(null, 0f);
        else
            tutorialPanel.Show(panelsStack[panelsStack.Count - 1], 0f);
    }

    public void ShowPanel(IPanelControl ipc, int depth = 0 ,  object[] parametres = null)
    {
        if(ipc != mapPanel)
            mapPanel.ShowParticles(false);

      

        // Depth 0 means automatic: the first panel gets 10, and any later panel gets the topmost
        // panel's Depth plus buttonsDepth (5). For example, a top panel reporting 10 places the
        // next one at 15.
        ipc.Show(depth == 0 ? panelsStack.Count == 0 ?10 : panelsStack[panelsStack.Count - 1].Depth + buttonsDepth : depth , parametres);
        panelsStack.Add(ipc);
        CheckTutorial(ipc);
    }
}
