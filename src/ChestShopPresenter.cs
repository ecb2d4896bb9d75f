/*
 * Renders one chest shop slot, either as an offline placeholder or as a live offer.
 * InitErrorConnection darkens the chest, hides every offer element and clears the saved chest.
 * Init shows them again and sizes the chest texture and glows by chest size. It also sets both
 * category icons and the glow color from the chest's sprite names, and greys the button and
 * currency icon when the offer is not enabled. CanBuy reads that currency icon color back.
 */
using UnityEngine;

public class ChestShopPresenter : MonoBehaviour
{
#pragma warning disable 0649

    [SerializeField]
    private UITexture chestSprite;
    [SerializeField]
    private UITexture whiteGlow;
    [SerializeField]
    private UITexture colorGlow;
    [SerializeField]
    private UISprite upGlow;
    [SerializeField]
    private UISprite currencyIcon;
    [SerializeField]
    private UILabel costLabel;
    [SerializeField]
    private UISprite chestIcon;
    [SerializeField]
    private UISprite chestIcon2;
    [SerializeField]
    private UISprite buttonSprite;

    [SerializeField]
    private Texture[] chests;
    [SerializeField]
    private Texture[] whiteG;
    [SerializeField]
    private Texture[] colorG;

    [SerializeField]
    private GameObject ErrorConnection;

    [SerializeField]
    private UIAtlas mainAtlas;
    [SerializeField]
    private UIAtlas towersAtlas;


#pragma warning restore 0649

    //стоимость и данные сундука для текущего периода
    public Chest saveChest;
    public int saveUpgradeCost;


    /// <summary>
    /// True only after an Init with enable set. Init with enable false makes the icon gray, and
    /// InitErrorConnection leaves the last color in place while hiding the icon.
    /// </summary>
    public bool CanBuy
    {
        get
        {
            return currencyIcon.color == Color.white;
        }
    }

    public void InitErrorConnection(int chestIndex)
    {
        // chestIndex is used directly as an index into chests, so it must fall within that array.
        chestSprite.mainTexture = chests[chestIndex];

        // A dark grey tint marks the chest as unavailable; Init restores white.
        chestSprite.color = new Color(0.2f, 0.2f, 0.2f);
        whiteGlow.gameObject.SetActive(false);
        colorGlow.gameObject.SetActive(false);
        upGlow.gameObject.SetActive(false);
        chestIcon.gameObject.SetActive(false);
        chestIcon2.gameObject.SetActive(false);
        costLabel.gameObject.SetActive(false);
        currencyIcon.gameObject.SetActive(false);
        buttonSprite.gameObject.SetActive(false);
        ErrorConnection.SetActive(true);
        // Nulls the saved chest so it no longer holds the data of an earlier offer.
        saveChest = null;
    }

    public void Init(Chest chest, int upgradeCost, bool enable)
    {
        saveChest = chest;
        saveUpgradeCost = upgradeCost;

        chestSprite.color = Color.white;
        // Re-enables everything InitErrorConnection hid, so a slot can move from offline back to a
        // live offer.
        whiteGlow.gameObject.SetActive(true);
        colorGlow.gameObject.SetActive(true);
        upGlow.gameObject.SetActive(true);
        chestIcon.gameObject.SetActive(true);
        chestIcon2.gameObject.SetActive(true);
        costLabel.gameObject.SetActive(true);
        currencyIcon.gameObject.SetActive(true);
        buttonSprite.gameObject.SetActive(true);
        ErrorConnection.SetActive(false);

        // Each size maps to index 0, 1 or 2 of the three texture arrays and has its own glow
        // layout; a size outside these cases leaves the textures and positions from before.
        switch (chest.Size)
        {
            case SizeOfTarget.SMALL:
                chestSprite.mainTexture = chests[0];
                whiteGlow.mainTexture = whiteG[0];
                whiteGlow.transform.localPosition = new Vector3(0, -0.3f, 0);
                whiteGlow.width = 254;
                whiteGlow.height = 126;
                colorGlow.mainTexture = colorG[0];
                colorGlow.transform.localPosition = new Vector3(8.9f, 53.3f, 0);
                colorGlow.width = 261;
                colorGlow.height = 133;
                upGlow.transform.localPosition = new Vector3(8f, 133.5f, 0);
                break;
            case SizeOfTarget.MEDIUM:
                chestSprite.mainTexture = chests[1];
                whiteGlow.mainTexture = whiteG[1];
                whiteGlow.transform.localPosition = new Vector3(13.2f, 14.7f, 0);
                whiteGlow.width = 266;
                whiteGlow.height = 181;
                colorGlow.mainTexture = colorG[1];
                colorGlow.transform.localPosition = new Vector3(-2.6f, 11.6f, 0);
                colorGlow.width = 345;
                colorGlow.height = 238;
                upGlow.transform.localPosition = new Vector3(17f, 133.5f, 0);
                break;
            case SizeOfTarget.BIG:
                chestSprite.mainTexture = chests[2];
                whiteGlow.mainTexture = whiteG[2];
                whiteGlow.transform.localPosition = new Vector3(24f, 21.1f, 0);
                whiteGlow.width = 266;
                whiteGlow.height = 181;
                colorGlow.mainTexture = colorG[2];
                colorGlow.transform.localPosition = new Vector3(-13.5f, 3.2f, 0);
                colorGlow.width = 322;
                colorGlow.height = 228;
                upGlow.transform.localPosition = new Vector3(17f, 133.5f, 0);
                break;
        }

        // Both calls set colorGlow, so the second icon's color wins: attack plus buff gives a
        // yellow glow.
        GetIconForChest(chest.Chest_sprite_name, chestIcon);
        GetIconForChest(chest.Chest_sprite_name_dop, chestIcon2);

        // Copied after both icon calls so the upper glow matches the final glow color.
        upGlow.color = colorGlow.color;
        // enable picks the active or gray button and the currency icon color, which CanBuy later
        // reads.
        buttonSprite.spriteName = enable ? "button_long_inner" : "button_long_gray";
        currencyIcon.color = enable ? Color.white : Color.gray;
        costLabel.text = upgradeCost.ToString();
    }

    private void GetIconForChest(string stringInchest, UISprite sprite)
    {
        // The main atlas is set first for the category cases; only the tower default switches to
        // the towers atlas.
        sprite.atlas = mainAtlas;
        switch (stringInchest)
        {
            case "modules_attack":
                sprite.spriteName = "modules_attack_icon";
                colorGlow.color = Color.red;
                break;
            case "modules_buff":
                sprite.spriteName = "modules_buff_icon";
                colorGlow.color = Color.yellow;
                break;
            case "modules_economy":
                sprite.spriteName = "modules_economy_icon";
                colorGlow.color = Color.green;
                break;
            case "modules_base":
                sprite.spriteName = "modules_base_icon";
                colorGlow.color = new Color(0f, 1f, 0.94f);
                break;
            case "modules_debuff":
                sprite.spriteName = "modules_debuff_icon";
                colorGlow.color = new Color(1, 0f, 1f);
                break;
            case "modules_onkill":
                sprite.spriteName = "modules_onkill_icon";
                colorGlow.color = new Color(1f, 0.729f, 0f);
                break;
            case "modules_other":
                sprite.spriteName = "modules_other_icon";
                colorGlow.color = Color.blue;
                break;
            case "modules_all":
                sprite.spriteName = "modules_all_icon";
                colorGlow.color = Color.white;
                break;
            // Any name that is not a module category is taken as a tower sprite in the towers
            // atlas, with a fixed glow color.
            default:
                sprite.atlas = towersAtlas;
                sprite.spriteName = stringInchest;
                colorGlow.color = new Color(0.286f, 0.965f, 0.937f);
                break;
        }
    }
}
