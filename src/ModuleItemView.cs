/*
 * Shows one module slot of a prototype as a sprite with a border frame, and reports clicks through
 * the moduleItemClick callback. InitModule must run before SetNewModule, because SetNewModule
 * reuses the slot and prototype indices that InitModule stored. SetNewModule also broadcasts the
 * change through Messenger. Select and SetCompound both write the same border sprite, so the call
 * made last decides which frame shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModuleItemView : MonoBehaviour
{
    [SerializeField]
    UISprite modeSprite;

    [SerializeField]
    UISprite borderSprite;

    [SerializeField]
    ParticleSystemRenderer ps;

    [SerializeField]
    Material positiveMaterial;

    [SerializeField]
    Material negativeMaterial;


    public ModulePrototype module;
    bool _isSelect;


    int index;
    /// <summary>
    /// Stays -1 until InitModule assigns the slot's position.
    /// </summary>
    int moduleIndex = -1;

    void SetSprite(string spriteName)
    {
        modeSprite.spriteName = spriteName;
    }

    public void InitModule(ModulePrototype module, int moduleIndex, int prototypeIndex)
    {
        if (ps != null) ps.gameObject.SetActive(false);
        this.moduleIndex = moduleIndex;
        this.index = prototypeIndex;
        this.module = module;
        // A null module shows the "mod_empty" sprite rather than a module icon.
        SetSprite(this.module == null ? "mod_empty" : module.SpriteName);
    }

    public void SetNewModule(ModulePrototype module)
    {
        InitModule(module, moduleIndex, index);
        // Both broadcasts use DONT_REQUIRE_LISTENER, so a missing listener does not fail the call.
        // The second message sends the prototype index first and then the slot index.
        Messenger<ModulePrototype>.Broadcast("use_module_prototype", module, MessengerMode.DONT_REQUIRE_LISTENER);

        Messenger<int, int, ModulePrototype>.Broadcast("module_in_prototype_updated"
            , index
            , moduleIndex
            , module
            , MessengerMode.DONT_REQUIRE_LISTENER);

    }

    public bool Select
    {
        set
        {
            this._isSelect = value;
            borderSprite.spriteName = this._isSelect ? "stw_active_mod_frame" : "stw_empty_mod_frame";
        }

        get
        {
            return _isSelect;
        }
    }

    public void SetCompound(bool positive)
    {
        // A selected slot keeps its active frame, and no compound effect is applied to it.
        if (Select) return;


        // The particle object is switched off before the material swap and on again after it.
        ps.gameObject.SetActive(false);
        ps.material = positive ? positiveMaterial : negativeMaterial;
        ps.gameObject.SetActive(true);


        borderSprite.spriteName = positive ? "positive_mod_frame" : "negative_mod_frame";
    }

    public System.Action<ModuleItemView> moduleItemClick;

    public void OnClick()
    {
        if (moduleItemClick != null) moduleItemClick(this);
    }
}
