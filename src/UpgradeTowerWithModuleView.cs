/*
 * Displays one upgrade option with its sprite, level, cost and an unstable-crack overlay. Init
 * fills it in, SetActive greys it out or restores it, and SetNoPossibleUpgrade swaps the button
 * for a can't-upgrade marker. Callers read Cost, IsModule and IsNotPossibleToUpgrade.
 */
using UnityEngine;

public class UpgradeTowerWithModuleView : MonoBehaviour
{
    [SerializeField]
    protected UISprite modSprite;

    [SerializeField]
    protected UISprite modBorder;

    [SerializeField]
    protected GameObject crackSprite;

    [SerializeField]
    protected UILabel modLevel;

    [SerializeField]
    protected UILabel upgradeCost;

    [SerializeField]
    protected UISprite buttonBG;    

    [SerializeField]
    protected GameObject CantUpgrade;

    public int Cost;

    public bool IsNotPossibleToUpgrade;

    public bool IsModule;

    public virtual void Init(string modName, int level, int cost, bool stable)
    {
        IsModule = true;
        // Level 0 shows an empty label.
        modLevel.text = level == 0 ? string.Empty : level.ToString();
		modSprite.spriteName = modName;
		buttonBG.gameObject.SetActive(true);
        Cost = cost;
        upgradeCost.text = cost.ToString();
        crackSprite.SetActive(!stable);
        IsNotPossibleToUpgrade = false;
        // CantUpgrade may be unassigned here, but SetNoPossibleUpgrade uses it without a check, so
        // it must be set wherever that method is called.
        if (CantUpgrade != null)
        {
            CantUpgrade.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Changes colors, alpha and the button sprite only; the upgrade flags and the button's
    /// visibility stay as they were.
    /// </summary>
    public virtual void SetActive(bool active)
	{
        modSprite.color = active ? Color.white : Color.grey;
        modBorder.color = active ? Color.white : Color.grey;
        modLevel.alpha = active ? 1 : .5f;
        upgradeCost.alpha = active ? 1 : .5f;
        buttonBG.spriteName = active ? "button_long_inner" : "button_long_gray";
    }

    public void SetNoPossibleUpgrade()
    {
        IsNotPossibleToUpgrade = true;
        CantUpgrade.gameObject.SetActive(true);
        // The button is hidden, and only Init shows it again; SetActive does not.
        buttonBG.gameObject.SetActive(false);
        modSprite.color = Color.grey;
        modBorder.color = Color.grey;
        modLevel.alpha = 0.5f;
    }
}
