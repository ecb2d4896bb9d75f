/*
 * Lists every available language in a Dropdown when enabled, selects the current one, and sets the
 * current language from whichever option the user picks.
 */
using UnityEngine;

using UI = UnityEngine.UI;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
	public class SetLanguageDropdown : UnityEngine.MonoBehaviour
	{
        void OnEnable()
		{
			UI.Dropdown dropdown = GetComponent<UI.Dropdown>();
			if ( dropdown == null )
				return;

            string CurLang = LocalizationManager.CurrentLanguage;

            // Sources are updated only when none are registered yet.
            if (LocalizationManager.Sources.Count==0)
                LocalizationManager.UpdateSources();

            var languages = LocalizationManager.GetAllLanguages();
			dropdown.ClearOptions();
            dropdown.AddOptions( languages );

            // IndexOf gives -1 when the current language is not in the list.
            dropdown.value = languages.IndexOf(CurLang);
            // Removing first keeps repeated enables from adding the handler twice.
            dropdown.onValueChanged.RemoveListener(OnValueChanged);
            dropdown.onValueChanged.AddListener(OnValueChanged);
        }

		void OnValueChanged(int index)
		{
            UI.Dropdown dropdown = GetComponent<UI.Dropdown>();

            // A negative index is moved to the first option before it is read.
            if (index < 0)
            {
                index = 0;
                dropdown.value = index;
            }
            LocalizationManager.CurrentLanguage = dropdown.options[index].text;
		}

	}
}
