/*
 * Inventory slot for one module. Init shows the module's level and icon with an active or empty
 * frame. A click passes the stored module, which may be null, to ModulePrototypeClick.
 */
using System;
using UnityEngine;


public class ModuleInventoryItem : MonoBehaviour
{
    [SerializeField] UISprite sprite;
    [SerializeField] UILabel levelLabel;
    [SerializeField] private UISprite borderSprite;

    public Action<ModulePrototype> ModulePrototypeClick;
    private ModulePrototype module;

    public void Init(ModulePrototype module, bool select = false)
    {
        this.module = module;
        borderSprite.spriteName = select ? "stw_active_mod_frame" : "stw_empty_mod_frame";
        if (module != null)
        {
            if (levelLabel != null)
            {
                levelLabel.text = module.level + "";
            }
            if (sprite != null)
            {
                sprite.spriteName = module.SpriteName;
            }
        }
        else
        {
            if (levelLabel != null)
            {
                levelLabel.text = string.Empty;
            }
            // A null module shows the mod_out frame, which overrides the select choice.
            borderSprite.spriteName = "mod_out";
            if (sprite != null)
            {
                sprite.spriteName = "mod_out";
            }
        }
    }

    /// <summary>
    /// Called by NGUI's click message; nothing happens if no handler is assigned.
    /// </summary>
    private void OnClick()
    {
        if (ModulePrototypeClick != null)
        {
            ModulePrototypeClick(module);
        }
    }
}
