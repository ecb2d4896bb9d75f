/*
 * Fills one blueprint card from a combo: tower sprite and name, base stats and module icons. For
 * combos whose first module is unknown_mod it also shows a price button, whose sprite records
 * whether the player can afford the combo.
 */
using I2.Loc;
using UnityEngine;

public class BlueprintView : MonoBehaviour
{
#pragma warning disable 0649

    [SerializeField]
    private UISprite towerSprite;
    [SerializeField]
    private UISprite[] modSprites;
    [SerializeField]
    public UILabel towerLabel;
    [SerializeField]
    private UILabel damageLabel;
    [SerializeField]
    private UILabel attackSpeedLabel;
    [SerializeField]
    private UILabel rangeLabel;
    [SerializeField]
    private UISprite button;
    [SerializeField]
    private UILabel price;

#pragma warning restore 0649

    public BlueprintCombo MyCombo;
    /// <summary>
    /// Read from the button sprite set in Init, so it reflects affordability only as of the last
    /// Init that showed the button.
    /// </summary>
    public bool EnoughCrystal
    {
        get
        {
            return button.spriteName == "button_long_inner";
        }
    }

    public void Init(BlueprintCombo combo)
    {
        MyCombo = combo;
        towerSprite.spriteName = combo.MyTowerType.ToString();
        // A first module of unknown_mod tints the sprite black, and that black tint is what
        // decides below whether the price button shows.
        towerSprite.color = combo.Modules[0] == "unknown_mod" ? Color.black : Color.white;
        towerLabel.text = ScriptLocalization.Get("Encyclopedia/Towername_" + combo.MyTowerType.ToString());
        button.gameObject.SetActive(towerSprite.color == Color.black);
        if (button.gameObject.activeSelf)
        {
            button.spriteName = PlayerDataHolder.Link.CanSpendCrystals(combo.Cost) ? "button_long_inner" : "button_long_gray";
            price.text = combo.Cost.ToString();
        }

        damageLabel.text = combo.BaseDamage.ToString();
        attackSpeedLabel.text = combo.BaseAttackSpeed.ToString();
        rangeLabel.text = combo.BaseRange.ToString();

        //модули
        for (int i = 0; i < modSprites.Length; i++)
        {
            // Slots beyond the module count are hidden; for example, three modules in four slots
            // leaves slot 3 off.
            if (i < combo.Modules.Count)
            {
                modSprites[i].gameObject.SetActive(true);
                modSprites[i].spriteName = combo.Modules[i];
            }
            else
            {
                modSprites[i].gameObject.SetActive(false);
            }
        }
    }
}
