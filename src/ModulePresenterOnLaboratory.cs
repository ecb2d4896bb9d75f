/*
 * Shows a laboratory module slot. IsActive is read back from the border sprite name, so the border
 * is the only place the selection is stored. Activate and Init both refresh the pull-out to match
 * it.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class ModulePresenterOnLaboratory : MonoBehaviour
{
    public string ModName;
    public int ModLevel;

    [SerializeField] private UISprite border;
    [SerializeField] private UISprite moduleIcon;
    [SerializeField] private UILabel modLabel;
    [SerializeField] private GameObject pullOut;
    [SerializeField] private GameObject crackSprite;
    
    public bool IsActive => border.spriteName == "mod_border_active";

    public void Activate(bool activate)
    {
        border.spriteName = activate ? "mod_border_active" : "mod_border";
        CheckPullOut();
    }

    public void Init(string modName = "", int level = 0)
    {
        ModName = modName;
        ModLevel = level;
        ModImageFiller.SliceAndFill(moduleIcon, crackSprite, modName);
        // An empty slot gets a blank label instead of "0".
        modLabel.text = modName == string.Empty ? string.Empty : level.ToString();
        
        CheckPullOut();
    }
    
    private void CheckPullOut()
    {
        // pullOut is optional. It shows only when the slot is active and holds a module.
        if (pullOut != null)
            pullOut.SetActive(IsActive && ModName != string.Empty);
    }
}
