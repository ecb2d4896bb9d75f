/*
 * Round module slot whose state is read back from its image sprite: empty_mod means the slot is
 * empty and locked_mod means it is locked. SetMod turns a name_level string into a sprite, a crack
 * and a level label, and Activate switches the highlighted look.
 */
using UnityEngine;
public class RoundButtonForModule : MonoBehaviour
{
    [SerializeField]
    private Animator myAnimator;

    [SerializeField]
    private UISprite modBorder;
    [SerializeField]
    private UISprite modImage;
    [SerializeField]
    private UILabel modLevel;

    [SerializeField]
    private GameObject pullout;

    [SerializeField]
    private GameObject crackSprite;

    private const string animString = "Activate";

    private string _mod;

    public string GetModule
    {
        get 
        {
            return _mod;
        }
    }

    /// <summary>
    /// Returns the sprite name, which comes from GetStableModName, not the raw name_level string
    /// that GetModule returns.
    /// </summary>
    public string ModuleName
    {
        get 
        {
            return modImage.spriteName;
        }
    }

    public bool IsEmpty
    {
        get 
        {
            return modImage.spriteName == "empty_mod";
        }
    }

    public bool IsLock
    {
        get
        {
            return modImage.spriteName == "locked_mod";
        }
    }

    private void Start()
    {
        pullout.SetActive(false);
    }

    public void SetMod(string mod)
    {
        _mod = mod;
		modImage.spriteName = (mod.Length == 0) ? "empty_mod" : mod == "locked_mod"?mod:ModImageFiller.GetStableModName(mod.Substring(0,mod.LastIndexOf('_')));
        crackSprite.SetActive(!ModImageFiller.IsModStable(mod));
        // mod_a_3 shows the level 3; empty and locked slots show no level.
        modLevel.text = (mod.Length == 0 || mod == "locked_mod") ? string.Empty : mod.Substring(mod.LastIndexOf('_') + 1);
    }

    public void Activate(bool activate)
    {
        modBorder.spriteName = activate ? "mod_border_active" : "mod_border";
        myAnimator.SetBool(animString, activate);
        // The pull-out appears only on a selected slot that holds a real module.
        pullout.SetActive(activate && !IsEmpty && !IsLock);
	}
}
