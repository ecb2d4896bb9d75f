/*
 * Fills an encyclopedia page about modules. The four general module topics show a placeholder
 * module image with their own title and description; any other key is treated as a module name,
 * and its title, description and advanced description come from the Modules localisation terms
 * built from it.
 */
using I2.Loc;
using UnityEngine;

public class EncyclopediaModDesc : MonoBehaviour
{
	[SerializeField]
	private ModulePresenterInShop modImage;

	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel desc;

	public void Init(string key)
	{
		if (key == "Encyclopedia/About_modules" || key == "Encyclopedia/About_unstable_modules" || key == "Encyclopedia/About_modules_gain" || key == "Encyclopedia/About_modules_combo")
		{
			modImage.Init("empty_modUnstable", true, 0, "0");
			title.text = ScriptLocalization.Get(key);
			desc.text = "   " + ScriptLocalization.Get(key + "_desc").Replace("\\n", "\n   ");
		}
		else
		{
			modImage.Init(key, true, 0, "0");
			// The module name is wrapped in an NGUI colour tag after the general modules title.
			title.text = ScriptLocalization.Get("Encyclopedia/About_modules") + " [78fff7]" + ScriptLocalization.Get("Modules/module_title_" + key) + "[-]";
			desc.text = ScriptLocalization.Get("Modules/module_description_" + key) + "\n" +
					ScriptLocalization.Get("Modules/module_advanced_description_" + key).Replace("\\n", "\n");
		}
	}
}
