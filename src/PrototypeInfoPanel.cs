/*
 * Shows one prototype's details (element, level, stat percentages and its row of module slots) and
 * lets the player put modules from a shared selector into slots or pull them out. Show fills the
 * view through Init, which wires the selector with OnClickOnModOnSelecter as its callback, and
 * then selects the first slot. Slot clicks go through OnModClick, which tracks the selected slot
 * in lastClicked. Every change is written to PlayerDataHolder under the prototype index held in
 * selectIndex, and the "prototype_is_modifed" message brings labels and slots back in line with
 * the saved data. The upgrade, encyclopedia and combo panels are opened by broadcasting
 * "show_panel".
 */
using I2.Loc;
using UnityEngine;

public class PrototypeInfoPanel : MonoBehaviour, IPanelControl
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
    private LongButton upgradeButton;

    [SerializeField]
    private UILabel rangeLabel;
    [SerializeField]
    private UILabel damageLabel;
    [SerializeField]
    private UILabel attackSpeedLabel;

    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UISprite elementIcon;
    [SerializeField]
    private UISprite underElement;
    [SerializeField]
    private UILabel elementDesc;

    [SerializeField]
    private UILabel levelLabel;

    [SerializeField]
    private RoundButtonForModule[] myModules;

    [SerializeField]
    private UILabel modDesc;

    [SerializeField]
    private UIWidget modSelectorContainer;
    [SerializeField]
    private SelectModHelper modSelecter;

    [SerializeField]
    private Collider exitCollider;


    [SerializeField]
    private SelectUpgradePanel sup;

    [SerializeField]
    private KnowledgePanel encyclopediaPanel;

    [SerializeField]
    private SelectComboPanel selectComboPanel;

    [SerializeField]
    private GameObject comboNotificator;

    /// <summary>
    /// Right border x, saved when the panel is hidden without animation; Show hands it to the open
    /// animation as its target.
    /// </summary>
    private int absBorderPosition;

    /// <summary>
    /// Slot whose module the selector edits; OnModClick and OnClickOnModOnSelecter both act on it.
    /// </summary>
    private RoundButtonForModule lastClicked;

    /// <summary>
    /// Prototype index set by Init, used for every save write and passed on to the upgrade and
    /// combo panels.
    /// </summary>
    private int selectIndex;

    public int Depth
    {
        get 
        {
             return myPanel.depth;
        }
    }

    private void Awake()
    {
        // Paired with the removal in OnDestroy, so a destroyed panel receives no more messages.
        Messenger<int>.AddListener("prototype_is_modifed", PrototypeIsModified);
    }

    private void OnDestroy()
    {
        Messenger<int>.RemoveListener("prototype_is_modifed", PrototypeIsModified);
    }

    private void PrototypeIsModified(int index)
    {
        PrototypeData data = PlayerDataHolder.Link.Prototypes[index];
        // Stats are rebuilt from scratch: the start stats with all upgrades applied, then the
        // element's modifiers on top.
        TowerStats stat = Upgrade.ApplyUpgrades(data.GetStartTowerStat, data.MyUpgrades);
        Element el = ScriptableObjectDatabase.Link.GetElement(data.MyElement);
        Element.ApplyElement(stat, el);
        // Level is the upgrade count plus one, so 2 upgrades show "Level: 3".
        levelLabel.text = ScriptLocalization.Get("Level") + ": " + (data.MyUpgrades.Count + 1);
        // The loop bound is the prototype's slot count, so myModules needs at least that many
        // entries.
        for (int i = 0; i < data.MyModes.Length; i++)
        {
            myModules[i].SetMod(data.MyModes[i]);
        }
        // Stat labels refresh only while the panel is shown; the level, slots and button update
        // regardless.
        if (gameObject.activeInHierarchy)
        {
            SetPrototypeStat(stat);
        }
        ButtonUpdate(index);
    }

    private void ButtonUpdate(int index)
    {
        if (PlayerDataHolder.Link != null)
        {
            // The button is usable only below max level, and it is disabled outright when no
            // player data exists.
            upgradeButton.Init(!(PlayerDataHolder.Link.PrototypeLevelIsMax(index)));
        }
        else
        {
            upgradeButton.Init(false);
        }
    }

    private void SetPrototypeStat(TowerStats stat)
    {
        // Stat values are treated as percentages of a base of 100, so a Damage of 125 is passed on
        // as 25 and 80 as -20.
        damageLabel.text = StaticHelper.TowerStatsInPercents((int)stat.Damage[0] - 100);
        attackSpeedLabel.text = StaticHelper.TowerStatsInPercents((int)stat.AtkSpeed[0] - 100);
        rangeLabel.text = StaticHelper.TowerStatsInPercents((int)stat.Range[0] - 100);
    }

    public void Init(int indexOfPrototype, TowerStats stat)
    {
        selectIndex = indexOfPrototype;
        PrototypeData data = PlayerDataHolder.Link.Prototypes[indexOfPrototype];
        // The element picks the icon height and the underline colour; None gets a height of 16
        // instead of 89.
        switch (data.MyElement)
        {
            case ElementType.None:
                elementIcon.height = 16;
                underElement.color = new Color(0.3373f, 0.8235f, 0.9176f);
                break;
            case ElementType.Fire:
                elementIcon.height = 89;
                underElement.color = Color.red;
                break;
            case ElementType.Water:
                elementIcon.height = 89;
                underElement.color = Color.blue;
                break;
            case ElementType.Air:
                elementIcon.height = 89;
                underElement.color = new Color(1f, 1f, 0f);
                break;
            case ElementType.Earth:
                elementIcon.height = 89;
                underElement.color = Color.green;
                break;
        }
       
		// The sprite name is the lowercased element plus a suffix, so Fire gives
		// fire_element_icon; ShowEncyclopedia later strips the suffix off again.
		elementIcon.spriteName = data.MyElement.ToString().ToLower() + "_element_icon";
        // Localized text stores line breaks as a backslash followed by n, and these are turned
        // into real newlines here.
        elementDesc.text = ScriptLocalization.Get("Panels/" + data.MyElement.ToString() + "_element_short_desc").Replace("\\n", "\n");
        titleLabel.text = ScriptLocalization.Get("Panels/Slot") + " " + indexOfPrototype;
        levelLabel.text = ScriptLocalization.Get("Level") + ": " + (data.MyUpgrades.Count + 1);

        for (int i = 0; i < data.MyModes.Length; i++)
        {
            myModules[i].SetMod(data.MyModes[i]);
        }

        SetPrototypeStat(stat);
        // The selector gets this container's position and size, the click callback, the player's
        // module counts and the modules already placed in towers.
        modSelecter.Init((int)modSelectorContainer.transform.localPosition.x,
               (int)modSelectorContainer.transform.localPosition.y, modSelectorContainer.width, modSelectorContainer.height, OnClickOnModOnSelecter,
               DictionaryClone.ExtensionCopy(PlayerDataHolder.Link.Modules), true, PlayerDataHolder.Link.GetModsInTowers());

        ButtonUpdate(indexOfPrototype);
    }

    /// <summary>
    /// SelectComboPanel calls this after rewriting this prototype's slots, so the selector's counts
    /// match the new assignment.
    /// </summary>
    public void ModSelectorRefresh()
    {
        modSelecter.Refresh(DictionaryClone.ExtensionCopy(PlayerDataHolder.Link.Modules), PlayerDataHolder.Link.GetModsInTowers());
    }

    private void OnClickOnModOnSelecter(string modName, int modLevel)
    {
        // Finds lastClicked's position so the save gets the right slot index; the mod is stored as
        // name_level, so mod_a and 3 give mod_a_3.
        for (int i = 0; i < myModules.Length; i++)
        {
            if (myModules[i] == lastClicked)
            {
                PlayerDataHolder.Link.SetModuleToPrototype(selectIndex, i, modName + "_" + modLevel);
                break;
            }
        }
        lastClicked.SetMod(modName + "_" + modLevel);
        lastClicked.Activate(true);
        // The refresh runs after the save so the selector counts the module just placed as used.
        modSelecter.Refresh(DictionaryClone.ExtensionCopy(PlayerDataHolder.Link.Modules), PlayerDataHolder.Link.GetModsInTowers());
        // The description key uses ModuleName, which is the slot's sprite name and not the raw
        // name_level string.
        modDesc.text = lastClicked.IsEmpty ? ScriptLocalization.Get("Modules/No_module") : ScriptLocalization.Get("Modules/module_description_" + lastClicked.ModuleName);
    }

    //_______________________________________________________________________________________________________________________
    //______________________________________________________IPanelControl____________________________________________________

    public void Hide(bool withAnimation = true)
    {
        // Only an instant hide records the border position; after an animated hide the previous
        // value stays.
        if (!withAnimation)
        {
            absBorderPosition = (int)rightBorder.transform.localPosition.x;
        }
        // modSelecter.Hide is handed to the close animation along with the panel's parts.
        StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider, modSelecter.Hide);
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        // parametres must hold the prototype index and its TowerStats, in that order.
        Init((int)parametres[0], (TowerStats)parametres[1]);
        // Seeding the selection with slot 4 makes the OnModClick(myModules[0]) call below take the
        // switch branch when slot 0 is unlocked: slot 4 is deactivated and the first slot is
        // selected. This needs at least five slots.
        lastClicked = myModules[4];//for effect
        myPanel.depth = widgetDepth;
        // The selector sits one depth above the panel so it draws on top of it.
        modSelecter.Depth = widgetDepth + 1;
        // The notificator shows while the saved combo count differs from the current one;
        // SelectComboPanel saves that count under the same key when it opens.
        comboNotificator.SetActive(PlayerPrefs.GetInt("cobmo_inserter_notificator", 0) != ComboBlueprintChecker.GetAllCombos(true).Count);
        StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider, modSelecter.Show);
        // The loop starts at 1 because slot 0 is handled by the OnModClick call that follows.
        for (int i = 1; i < myModules.Length; i++)
        {
            myModules[i].Activate(false);
        }
        OnModClick(myModules[0]);
    }

    //_______________________________________________________________________________________________________________________

    public void ShowEncyclopedia()
    {
        // Rebuilds the element name from the icon sprite, so fire_element_icon gives
        // Encyclopedia/Element_fire.
        Messenger<IPanelControl, object[]>.Broadcast("show_panel", encyclopediaPanel, new string[] { "Encyclopedia/Element_" + elementIcon.spriteName.Replace("_element_icon",string.Empty) }, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public void ShowCombos()
    {
        Messenger<IPanelControl,object[]>.Broadcast("show_panel", selectComboPanel, new object[] { selectIndex }, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public void OnUpgradeButtonClick()
    {
        // IsActiv follows ButtonUpdate, so nothing opens at max level.
        if (upgradeButton.IsActiv)
        {
            Messenger<IPanelControl, object[]>.Broadcast("show_panel", sup, new object[] { selectIndex }, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    public void OnModClick(RoundButtonForModule rbfm)
    {
        // A second click on the selected slot removes its module, unless the slot is empty or
        // locked.
        if (lastClicked == rbfm)
        {
            if (!lastClicked.IsEmpty && !lastClicked.IsLock)
            {
                Messenger<string, float>.Broadcast("Play_sound", "Mech_Gear_Clunk_Lock_21", 0.3f, MessengerMode.DONT_REQUIRE_LISTENER);
                for (int i = 0; i < myModules.Length; i++)
                {
                    if (myModules[i] == lastClicked)
                    {
                        // The slot is cleared with an empty string, the same value Init and SetMod
                        // treat as an empty slot.
                        PlayerDataHolder.Link.SetModuleToPrototype(selectIndex, i, string.Empty);
                        break;
                    }
                }
                lastClicked.SetMod(string.Empty);
                // The refresh runs after the save so the selector sees the slot as freed.
                modSelecter.Refresh(DictionaryClone.ExtensionCopy(PlayerDataHolder.Link.Modules), PlayerDataHolder.Link.GetModsInTowers());
            }
        }
        else if (!rbfm.IsLock)
        {
            // Clicking a different, unlocked slot moves the selection; clicking a locked slot
            // leaves the selection where it was.
            Messenger<string, float>.Broadcast("Play_sound", "Modern_App_UI_Button_1", 0.3f, MessengerMode.DONT_REQUIRE_LISTENER);
            lastClicked.Activate(false);
            lastClicked = rbfm;
        }
        // This runs on every path, so the selected slot is highlighted again even when the click
        // changed nothing.
        lastClicked.Activate(true);
        
        modDesc.text = lastClicked.IsEmpty ? ScriptLocalization.Get("Modules/No_module") : ScriptLocalization.Get("Modules/module_description_" + lastClicked.ModuleName);
    }
}
