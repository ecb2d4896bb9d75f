/*
 * Shows an applied module in a slot, setting its level label, border, icon and crack mark either
 * from explicit values or by parsing one encoded name.
 */
using UnityEngine;

public class ApplyedTowerModuleView : UpgradeTowerWithModuleView
{
    public override void Init(string modName, int level, int cost, bool stable)
    {
        modLevel.text = level == 0 ? string.Empty : level.ToString();
        modBorder.spriteName = modName == string.Empty ? "mod_border" : "mod_border_active";
        modSprite.spriteName = modName == string.Empty ? "empty_mod" : modName;
        crackSprite.SetActive(!stable);
    }

    public void Init(string modName)
    {
        if (modName == string.Empty)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            // For "name_3" the label shows "3" and the icon comes from "name". Without an
            // underscore, Substring(0, -1) on the next line throws.
            modLevel.text = modName.Substring(modName.LastIndexOf('_') + 1);
            modSprite.spriteName = ModImageFiller.GetStableModName(modName.Substring(0, modName.LastIndexOf('_')));
            crackSprite.SetActive(!ModImageFiller.IsModStable(modName));
        }
    }
}
