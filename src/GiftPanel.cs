/*
 * Shows received rewards one at a time in a popup. Show fills tmpData from the first parameter,
 * expanding an ARRAY transaction into its entries, then displays the first entry and runs the open
 * animation. Each ConfirmClick displays the next entry, and once all entries are shown it
 * broadcasts "close_panel" a single time. ShowItem sets up the shared image, border, crack, level
 * and quantity widgets for the entry's transaction type, then plays the effect and the reward
 * sound. index marks the next entry to show and advances with each ShowItem call.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class GiftPanel : MonoBehaviour, IPanelControl
{
    #region Fields

    [SerializeField]
    private UIPanel myPanel;

    [SerializeField]
    private UITexture bg;

    [SerializeField]
    private UITexture blackBg;

    [SerializeField]
    private ParticleSystem effect;

    [SerializeField]
    private UISprite giftImage;

    [SerializeField]
    private UISprite giftImageAdditional;

    [SerializeField]
    private UILabel giftDesc;

    [SerializeField]
    private UIAtlas mainAtlas;

    [SerializeField]
    private UIAtlas modulesAtlas;

    [SerializeField]
    private UIAtlas towerAtlas;

    [SerializeField]
    private UILabel modLevel;

    [SerializeField]
    private UILabel quantity;

    [SerializeField]
    private GameObject modBorder;

    [SerializeField]
    private GameObject crack;

    /// <summary>
    /// Duration in seconds of every scale and fade tween in this panel.
    /// </summary>
    private const float timeToShow = 0.1f;

    /// <summary>
    /// Position of the next tmpData entry to display; after Show it is 1 when at least one entry
    /// exists.
    /// </summary>
    private int index;

    /// <summary>
    /// Set by Show and cleared on the first close broadcast, so further confirm clicks after the
    /// last entry do not send "close_panel" again.
    /// </summary>
    private bool isVisible;

    private List<TransactionData> tmpData = new List<TransactionData>();

    #endregion
    #region IPanelControl

    public int Depth 
    {
        get { return myPanel.depth; }
    }

    public void Show(int widgetDepth, object[] parametres = null) 
    {
        isVisible = true;

        // The list and index are reset on every Show, so entries from an earlier gift are not
        // shown again. Only parametres[0] is read; a null or non-TransactionData argument leaves
        // the list empty, and ShowItem then shows nothing.
        tmpData.Clear();
        index = 0;
        if (parametres != null && parametres[0] is TransactionData)
        {
            // An ARRAY transaction is a bundle; its dataList entries are shown individually rather
            // than the bundle itself.
            if ((parametres[0] as TransactionData).type == TransactionType.ARRAY)
            {
                tmpData.AddRange((parametres[0] as TransactionData).dataList);
            } 
            else 
            {
                tmpData.Add(parametres[0] as TransactionData);
            }
        }

        ShowItem();
        

        myPanel.depth = widgetDepth;
        blackBg.gameObject.SetActive(true);

        // The gift image and background start at zero scale, and the background starts fully
        // transparent. The background scales and fades in over timeToShow, and only when the fade
        // completes does the gift image scale up and the effect play.
        giftImage.transform.localScale = Vector3.zero;
        bg.transform.localScale = Vector3.zero;
        bg.alpha = 0f;
        gameObject.SetActive(true);
        bg.transform.DOScale(1f, timeToShow);        
        DOTween.To(() => bg.alpha, x => bg.alpha = x, 1f, timeToShow).SetEase(Ease.InSine).OnComplete(() => 
        {
            giftImage.transform.DOScale(1f, timeToShow);
            effect.Play();
        });        
    }

    private void ShowItem()
    {
        // Past the end of the list nothing changes and index does not advance.
        if (tmpData.Count <= index)
        {
            return;
        }

        // A null entry is skipped without touching the widgets or playing sound, but index still
        // advances, so the previous item stays on screen for that step.
        if (tmpData[index] != null)
        {
            switch (tmpData[index].type)
            {                                                
                case TransactionType.MODULE:                
                case TransactionType.MODULE_MANAGER:
                    giftImage.width = 166;
                    giftImage.height = 143;
                    giftImage.transform.localPosition = new Vector3(0f, 26f, 0f);
                    quantity.transform.localPosition = new Vector3(61f, -31f, 0f);
                    modBorder.SetActive(true);
                    giftImageAdditional.gameObject.SetActive(false);
                    giftImage.atlas = modulesAtlas;                
                    // The module sprite and level label both come from the same StringValue; the
                    // crack overlay is shown when IsModStable reports the module as not stable.
                    var modName = ModImageFiller.ParseModuleObjectName(tmpData[index].StringValue);
                    giftImage.spriteName = ModImageFiller.GetStableModName(modName);
                    crack.SetActive(!ModImageFiller.IsModStable(modName));
                    modLevel.text = ModImageFiller.ParseModLevel(tmpData[index].StringValue);
                    // A count of 1 shows no quantity text; any other count, e.g. 3, shows "x 3".
                    quantity.text = tmpData[index].IntValue == 1 ? string.Empty : "x " + tmpData[index].IntValue;
                    giftDesc.text = I2.Loc.ScriptLocalization.Get("Modules/module_title_" + ModImageFiller.GetStableModName(modName));
                    break;
                case TransactionType.DUST:
                case TransactionType.CRYSTAL:
                case TransactionType.GOLD:
                case TransactionType.BUFF:                    
                    giftImage.width = 315;
                    giftImage.height = 272;
                    giftImage.transform.localPosition = new Vector3(0f, 26f, 0f);
                    quantity.transform.localPosition = new Vector3(70f, -60f, 0f);
                    modBorder.SetActive(false);
                    giftImageAdditional.gameObject.SetActive(false);
                    giftImage.atlas = mainAtlas;                
                    // GetStringByType supplies both the sprite prefix and the base of the
                    // localization key, e.g. GOLD gives sprite "metamaterials_icon".
                    giftImage.spriteName = GetStringByType(tmpData[index].type) + "_icon";
                    crack.SetActive(false);
                    modLevel.text = string.Empty;
                    quantity.text = "x " + tmpData[index].IntValue;
                    giftDesc.text = I2.Loc.ScriptLocalization.Get(ModImageFiller.ToTitleCase(GetStringByType(tmpData[index].type)));
                    break;
                case TransactionType.TOWER:
                    giftImageAdditional.width = 280;
                    giftImageAdditional.height = 280;
                giftImageAdditional.transform.localPosition = new Vector3(0f, 26f, 0f);
                    modBorder.SetActive(false);
                    giftImage.width = 150;
                    giftImage.height = 160;
                    giftImage.atlas = mainAtlas;
                giftImage.transform.localPosition = new Vector3(-41f, 73f, 0f);

                    // IntDopValue picks the element icon and the holder tint; a value outside 0–4
                    // keeps the sprite and colour from the previously shown item. Element 0 also
                    // gets a flatter icon placed lower.
                    switch (tmpData[index].IntDopValue) 
                    {
                        case 0: 
							giftImage.spriteName = "none_element_icon";
							giftImage.width = 160;
							giftImage.height = 28;
							giftImage.transform.localPosition = new Vector3(-41f, 64f, 0f);
                            giftImageAdditional.color = new Color(86/255f, 210f/255f, 234f /255f); 
                            break;
                        case 1: 
							giftImage.spriteName = "air_element_icon"; 
							giftImageAdditional.color = new Color(1f, 1f, 0f);
							break;
                        case 2: 
							giftImage.spriteName = "fire_element_icon"; 
							giftImageAdditional.color = Color.red;
							break;
                        case 3: 
							giftImage.spriteName = "water_element_icon"; 
							giftImageAdditional.color = Color.blue;
							break;
                        case 4: 
							giftImage.spriteName = "earth_element_icon"; 
							giftImageAdditional.color = Color.green;
							break;
                    }

                giftImageAdditional.gameObject.SetActive(true);
                giftImageAdditional.atlas = mainAtlas;
                giftImageAdditional.spriteName = "element_holder_big";
					
                crack.SetActive(false);
                    modLevel.text = string.Empty;
                    quantity.text = string.Empty;
                    // The upgraded level from IntValue is appended inside NGUI colour markup.
                    giftDesc.text = I2.Loc.ScriptLocalization.Get("Panels/Tower_was_upgraded") + " [78fff7]" + tmpData[index].IntValue + "[-]";
                    break;
                case TransactionType.SKILL:
                    giftImageAdditional.width = 250;
                    giftImageAdditional.height = 250;
                    giftImageAdditional.atlas = mainAtlas;
                    giftImageAdditional.spriteName = "button_round_outer";
                    giftImageAdditional.gameObject.SetActive(true);
                    giftImageAdditional.transform.localPosition = new Vector3(0f, 26f, 0f);
                    giftImage.atlas = mainAtlas;
                    giftImage.transform.localPosition = new Vector3(0f, 26f, 0f);
                    giftImage.width = 200;
                    giftImage.height = 210;

                    // Only values 0–2 set a skill icon; any other value keeps the previous sprite.
                    switch (tmpData[index].IntDopValue) 
                    {             
                        case 0:
                            giftImage.spriteName = "skill_dd_icon";
                            break;
                        case 1:
                            giftImage.spriteName = "skill_stun_icon";
                            break;
                        case 2:
                            giftImage.spriteName = "skill_energy_icon";        
                            break;
                    }
                    crack.SetActive(false);
                    modBorder.SetActive(false);
                    modLevel.text = string.Empty;
                    quantity.text = string.Empty;
                    giftDesc.text = I2.Loc.ScriptLocalization.Get("Panels/Skill_was_upgraded") + " [78fff7]" + tmpData[index].IntValue + "[-]";                
                    break;                
                case TransactionType.COMBO:
                    giftImageAdditional.width = 250;
                    giftImageAdditional.height = 250;
                giftImageAdditional.transform.localPosition = new Vector3(0f, 26f, 0f);
                giftImageAdditional.atlas = towerAtlas;
                    // StringValue serves both as the sprite name in the tower atlas and as the
                    // suffix of the "Encyclopedia/Towername_" localization key.
                    giftImageAdditional.spriteName = tmpData[index].StringValue;
                    giftImageAdditional.gameObject.SetActive(true);
                    giftImage.atlas = mainAtlas;
                    giftImage.transform.localPosition = new Vector3(-121f, 100f, 0f);
                    giftImage.width = 249;
                    giftImage.height = 191;
                    giftImage.spriteName = "combo_text";
                    crack.SetActive(false);
                    modBorder.SetActive(false);
                    modLevel.text = string.Empty;
                    quantity.text = string.Empty;
                    giftDesc.text = I2.Loc.ScriptLocalization.Get("Panels/Combo_was_unlock") + " [78fff7]" + I2.Loc.ScriptLocalization.Get("Encyclopedia/Towername_" + tmpData[index].StringValue) + "[-]";                
                    break;  
            }

            effect.Play();                                        
            // Runs for every non-null entry, so each confirm step gets its own effect and sound.
            Messenger<string, float>.Broadcast("Play_sound", "reward01", 1, MessengerMode.DONT_REQUIRE_LISTENER);        
        }

        index++;
    }

    /// <summary>
    /// CRYSTAL and any type not listed fall to the default "crystal".
    /// </summary>
    private string GetStringByType(TransactionType type)
    {
        switch(type)
        {
            case TransactionType.DUST:
                return "dust";
            
            case TransactionType.GOLD:
                return "metamaterials";

            case TransactionType.BUFF:
                return "battery";

            default:
                return "crystal";
        }
    }

    /// <summary>
    /// With animation, the background shrinks and fades over timeToShow, and the object is
    /// deactivated when the fade completes. isVisible is not changed here.
    /// </summary>
    public void Hide(bool withAnimation = true) 
    {
        if (withAnimation) 
        {
            bg.transform.DOScale(0f, timeToShow);
            DOTween.To(() => bg.alpha, x => bg.alpha = x, 0f, timeToShow).SetEase(Ease.InSine).OnComplete(() => 
            {
                gameObject.SetActive(false);
            });
        } 
        else 
        {
            gameObject.SetActive(false);
        }
    }   
    #endregion

    #region Methods

    public void ConfirmClick()
    {
        // While entries remain, a click advances to the next one; after the last entry, the panel
        // asks to be closed.
        if (tmpData.Count > index)
        {
            ShowItem();
        } 
        else 
        {
            if (isVisible)
            {
                Messenger<IPanelControl>.Broadcast("close_panel", this, MessengerMode.DONT_REQUIRE_LISTENER);
                isVisible = false;
            }
        }
    }
    #endregion
}
