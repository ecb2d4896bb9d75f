/*
 * Fills and opens a chest details popup. Init picks one or two category icons, builds a colored
 * category list, and writes the chance line, the price button and a description of how many
 * modules, at what levels, the chest gives. The buy action passed to Init is held until
 * BuyButtonClick runs it once and hides the panel. Any Hide drops it, so after closing a buy click
 * does nothing until the next Init. Opening and closing animations are handed to
 * StaticWindowShower with the border, background and container widgets.
 */
using DG.Tweening;
using I2.Loc;
using System;
using UnityEngine;

public class ChestInfoPanel : MonoBehaviour, IPanelControl
{
#pragma warning disable 0649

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
    private Collider exitCollider;

    [SerializeField] private UITexture border1;
    [SerializeField] private UISprite icon1;

    [SerializeField] private UITexture border2;
    [SerializeField] private UISprite icon2;

    [SerializeField] private UILabel desc;

    [SerializeField] private UIAtlas mainAtlas;
    [SerializeField] private UIAtlas towersAtlas;

    [SerializeField] private LongButton buyButton;

    [SerializeField] private UILabel chanceLabel;

#pragma warning restore 0649

    /// <summary>
    /// Right border x, recorded on the first non-animated Hide and passed to every Show; it stays 0
    /// until then.
    /// </summary>
    private int absBorderPosition = 0;
    /// <summary>
    /// Set by FillImage when a sprite name is not a module category, and read after both icons are
    /// filled to pick the chance text.
    /// </summary>
    private bool isForTower;
    private Action BuyChestAction;


    public int Depth
    {
        get
        {
            return myPanel.depth;
        }
        set
        {
            myPanel.depth = value;
        }
    }

    public void Init(Chest chest, Action BuyChestAction)
    {
        // Reset first, since only FillImage can set it for this chest.
        isForTower = false;
        this.BuyChestAction = BuyChestAction;

        #region Иконки для сундуков
        string categories = string.Empty;

        FillImage(icon1, chest.Chest_sprite_name, ref categories);

        // Two different sprite names get a smaller first frame, moved up and left, plus the second
        // frame; matching names get one larger frame.
        if (chest.Chest_sprite_name != chest.Chest_sprite_name_dop)
        {
            // The separator is added before the second FillImage, which appends after it for a
            // category but overwrites the whole list for a tower.
            categories += ", ";
            border1.transform.localPosition = new Vector3(-214, 84f, 0);
            border1.width = 190;
            border1.height = 190;
            border2.gameObject.SetActive(true);
            FillImage(icon2, chest.Chest_sprite_name_dop, ref categories);
        }
        else
        {
            border1.transform.localPosition = new Vector3(-185f, 40f, 0);
            border1.width = 200;
            border1.height = 200;
            border2.gameObject.SetActive(false);
        }
        #endregion

        // For a tower chest the text names the tower; for category chests the generic module
        // chance text is used.
        chanceLabel.text = isForTower ? ScriptLocalization.Get("Panels/Chest_tower").Replace("%combo_name%", categories) : ScriptLocalization.Get("Panels/Chest_module_chance");

        buyButton.Init(true, chest.CrystalCost.ToString());

        desc.text = ScriptLocalization.Get("Panels/You_will_gain").Replace("%mods_count%", GetModulesCount(chest)).Replace("%category_name%", categories).Replace("%mods_level%", chest.GetModLevels());
    }

    private string GetModulesCount(Chest chest)
    {
        // Counts the fixed modules plus the size of every random group: 2 fixed and groups of 1
        // and 2 make 5.
        int count = chest.modules.Count;
        foreach (var randomModules in chest.randomModules)
        {
            count += randomModules.Count;
        }
        // Wrapped in NGUI color markup, with [-] closing the color.
        return "[78fff7]" + count + "[-]";
    }

    /// <summary>
    /// Генерирует строку с категориями для описания
    /// </summary>
   private void FillImage(UISprite sprite, string spriteName, ref string categories)
    {
        // Each module category sets the main atlas and its icon, then appends its quoted localized
        // name with hyphens removed, trimmed and lowercased; any other name is treated as a tower
        // sprite.
        switch (spriteName)
        {
            case "modules_attack":
                sprite.atlas = mainAtlas;
                sprite.spriteName = "modules_attack_icon";
                categories += "[78fff7]\"" + ScriptLocalization.Get("Panels/Categoty_modules_attack").Replace("-", string.Empty).Trim().ToLower() + "\"[-]";
                break;
            case "modules_buff":
                sprite.atlas = mainAtlas;
                sprite.spriteName = "modules_buff_icon";
                categories += "[78fff7]\"" + ScriptLocalization.Get("Panels/Categoty_modules_buff").Replace("-", string.Empty).Trim().ToLower() + "\"[-]";
                break;
            case "modules_economy":
                sprite.atlas = mainAtlas;
                sprite.spriteName = "modules_economy_icon";
                categories += "[78fff7]\"" + ScriptLocalization.Get("Panels/Categoty_modules_economy").Replace("-", string.Empty).Trim().ToLower() + "\"[-]";
                break;
            case "modules_base":
                sprite.atlas = mainAtlas;
                sprite.spriteName = "modules_base_icon";
                categories += "[78fff7]\"" + ScriptLocalization.Get("Panels/Categoty_modules_base").Replace("-", string.Empty).Trim().ToLower() + "\"[-]";
                break;
            case "modules_debuff":
                sprite.atlas = mainAtlas;
                sprite.spriteName = "modules_debuff_icon";
                categories += "[78fff7]\"" + ScriptLocalization.Get("Panels/Categoty_modules_debuff").Replace("-", string.Empty).Trim().ToLower() + "\"[-]";
                break;
            case "modules_onkill":
                sprite.atlas = mainAtlas;
                sprite.spriteName = "modules_onkill_icon";
                categories += "[78fff7]\"" + ScriptLocalization.Get("Panels/Categoty_modules_onkill").Replace("-", string.Empty).Trim().ToLower() + "\"[-]";
                break;
            case "modules_other":
                sprite.atlas = mainAtlas;
                sprite.spriteName = "modules_other_icon";
                categories += "[78fff7]\"" + ScriptLocalization.Get("Panels/Categoty_modules_misk").Replace("-", string.Empty).Trim().ToLower() + "\"[-]";
                break;
            case "modules_all":
                sprite.atlas = mainAtlas;
                sprite.spriteName = "modules_all_icon";
                categories += "[78fff7]\"" + ScriptLocalization.Get("Panels/Categoty_modules_all").Replace("-", string.Empty).Trim().ToLower() + "\"[-]";
                break;
            default:
                sprite.atlas = towersAtlas;
                sprite.spriteName = spriteName;
                // Assigns rather than appends, so the tower name replaces any category text and
                // separator already built.
                categories = "[78fff7]\"" +
                                    ScriptLocalization.Get("Encyclopedia/Towername_" + spriteName) +
                                    "\"[-]";
                isForTower = true;
                break;
        }
    }

    public void Hide(bool withAnimation = true)
    {
        if (absBorderPosition == 0 && !withAnimation)
            absBorderPosition = (int)rightBorder.transform.localPosition.x;

        // Dropping the action here means a buy click after closing does nothing.
        this.BuyChestAction = null;
        StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider, null);
    }

    public void Show(int a, object[] parametres = null)
    {
        StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider, null);
    }

    public void BuyButtonClick()
    {
        // Null-checked because a Hide or an earlier click may already have cleared it.
        if (BuyChestAction != null)
        {
            BuyChestAction.Invoke();
        }
        this.BuyChestAction = null;

        Hide();
    }
}
