/*
 * Shows an upgrade with only a cost. Init(int) sets the cost but not IsModule, and SetActive
 * leaves the border and level untouched.
 */
using UnityEngine;

public class UpgradeTowerWithoutModuleView : UpgradeTowerWithModuleView
{
    public void Init(int cost)
    {
        Cost = cost;
        upgradeCost.text = cost.ToString();
    }

    public override void SetActive(bool active)
    {
        modSprite.color = active ? Color.white : Color.grey;
        upgradeCost.alpha = active ? 1 : .5f;
        buttonBG.spriteName = active ? "button_long_inner" : "button_long_gray";
    }    
}
