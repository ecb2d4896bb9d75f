/*
 * Fills the encyclopedia description pane for one key and picks a layout from the key text. Keys
 * containing "Towername" get the tower view: image, description, combo module slots, locked module
 * slots and truncated base stats read from ComboResolver. Other keys get the common view; keys
 * containing "Element" also show element damage percentages, and the exact key "Battery" gets a
 * fixed text and icon. Every call first resets the element block and the common icon, so nothing
 * from a previous key stays visible.
 */
using System;
using UnityEngine;

public class EncyclopediaTowerDesc : MonoBehaviour 
{
    #region Fields
    
    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UILabel towerDesc;

    [SerializeField]
    private UISprite towerImage;

    [SerializeField]
    private ModulePresenterInShop[] comboMods;

    [SerializeField]
    private ModulePresenterInShop[] noInsertableMods;

    [SerializeField]
    private UILabel damageLabel;

    [SerializeField]
    private UILabel speedLabel;

    [SerializeField]
    private UILabel rangeLabel;

    [SerializeField]
    private GameObject towerObject;

    [SerializeField]
    private GameObject commonObject;

    [SerializeField]
    private UILabel commonDesc;

    [SerializeField]
    private GameObject elementsDesc;

    [SerializeField]
    private UISprite elementBorder;

    [SerializeField]
    private UISprite elementIcon;

    [SerializeField]
    private UILabel[] percents;

    [SerializeField]
    private UISprite commonSprite;

    #endregion
    #region Methods

    public void Init(string key) 
    {
        this.title.text = I2.Loc.ScriptLocalization.Get(key);
        this.elementsDesc.SetActive(false);
        this.commonSprite.gameObject.SetActive(false);

        if (key.Contains("Towername")) 
        {
            this.towerObject.SetActive(true);
            this.commonObject.SetActive(false);

            this.towerImage.gameObject.SetActive(true);
            // The sprite name is also parsed as a TowerType name below, e.g.
            // "Encyclopedia/Towername_X" gives sprite "X" and TowerType.X; a name with no matching
            // enum member makes Enum.Parse throw ArgumentException.
            this.towerImage.spriteName = key.Replace("Encyclopedia/Towername_", string.Empty);
            // Literal backslash-n sequences in the localized text become real line breaks followed
            // by three spaces of indent.
            this.towerDesc.text = I2.Loc.ScriptLocalization.Get(key + "_desc").Replace("\\n", "\n   ");

            var comboUnityClass = ComboResolver.GetCombo((TowerType)Enum.Parse(typeof(TowerType), towerImage.spriteName));

            // Slot i shows combo module i while such a module exists and is hidden otherwise;
            // modules beyond the number of slots are not shown. The locked-module loop below
            // follows the same rule.
            for (int i = 0; i < comboMods.Length; i++)
            {
                if (i < comboUnityClass.Modules.Count)
                {
                    comboMods[i].gameObject.SetActive(true);    
                    comboMods[i].Init(comboUnityClass.Modules[i].SpriteName, true, 0, "0");
                }
                else
                {
                    comboMods[i].gameObject.SetActive(false);
                }         
            }  

            for (int i = 0; i < noInsertableMods.Length; i++)
            {
                if (i < comboUnityClass.LockModules.Count)
                {
                    noInsertableMods[i].gameObject.SetActive(true);
                    noInsertableMods[i].Init(comboUnityClass.LockModules[i].SpriteName, true, 0, "0");
                }
                else
                {
                    noInsertableMods[i].gameObject.SetActive(false);
                }         
            }

            // The int casts truncate, so a base damage of 12.7 is shown as "12".
            damageLabel.text = ((int)comboUnityClass.TowerBasis.BaseDamage).ToString();
            speedLabel.text = ((int)comboUnityClass.TowerBasis.BaseAttackSpeed).ToString();
            rangeLabel.text = ((int)comboUnityClass.TowerBasis.BaseRange).ToString();
        }
        else
        {
            this.towerObject.SetActive(false);
            this.commonObject.SetActive(true);

            if (key.Contains("Element")) 
            {
                // "Encyclopedia/Element_fire" gives elementKey "fire" and icon
                // "fire_element_icon". The title-cased key must name an ElementType member, or
                // Enum.Parse throws.
                var elementKey = key.Replace("Encyclopedia/Element_", string.Empty);
                elementIcon.spriteName = elementKey + "_element_icon";
                
                var element = ScriptableObjectDatabase.Link.GetElement((ElementType)Enum.Parse(typeof(ElementType), ModImageFiller.ToTitleCase(elementKey)));
                // Label i reads DamageK[i], so DamageK needs at least as many entries as there are
                // labels; a factor of 0.5 prints "50%".
                for(int i = 0; i < percents.Length; i++)
                {
                    percents[i].text = element.DamageK[i] * 100f + "%";
                }

				// A key outside these five cases keeps the icon height and border colour left by
				// the previous call.
				switch (elementKey)
				{
					case "none": 
						elementIcon.height = 15; 
						elementBorder.color = new Color(86f / 255f, 210f / 255f, 234f / 255f);
						break;
					case "air": 
						elementIcon.height = 89; 
						elementBorder.color = new Color(1f, 1f, 0f);
						break;
					case "water": 
						elementIcon.height = 89; 
						elementBorder.color = Color.blue;
						break;
					case "fire": 
						elementIcon.height = 89; 
						elementBorder.color = Color.red;
						break;
					case "earth": 
						elementIcon.height = 89; 
						elementBorder.color = Color.green;
						break;
				}

                elementsDesc.SetActive(true);
            }

            // This exact-match check runs after the element branch. Its return skips the generic
            // key + "_desc" lookup below, which element keys do reach.
            if (key == "Battery") 
            {
                commonDesc.text = I2.Loc.ScriptLocalization.Get("Encyclopedia/About_battery_desc").Replace("\\n", "\n   ");
                commonSprite.spriteName = "battery_icon";
                this.commonSprite.gameObject.SetActive(true);

                return;
            }

            commonDesc.text = I2.Loc.ScriptLocalization.Get(key + "_desc").Replace("\\n", "\n   ");
        }
    }

    #endregion
}
