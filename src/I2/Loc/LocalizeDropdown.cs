/*
 * Fills a Dropdown's options with the translations of a list of terms and refreshes them when the
 * language changes or the object is enabled. Start subscribes to
 * LocalizationManager.OnLocalizeEvent and OnDestroy unsubscribes. OnLocalize skips the work while
 * the component or object is inactive or no language is set.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace I2.Loc
{
	[UnityEngine.AddComponentMenu("I2/Localization/Localize Dropdown")]
	public class LocalizeDropdown : UnityEngine.MonoBehaviour
	{
		public List<string> _Terms = new List<string>();

        public void Start ()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        public void OnDestroy ()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        private void OnEnable()
        {
            OnLocalize();
        }

        public void OnLocalize ()
        {
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
                return;

            if (string.IsNullOrEmpty(LocalizationManager.CurrentLanguage))
				return;

			UpdateLocalization();
        }

		public void UpdateLocalization()
		{
            Dropdown dropdown = GetComponent<Dropdown>();
            if (dropdown == null)
                return;
            // Options are rebuilt in _Terms order, so the selected index keeps naming the same
            // term; RefreshShownValue then updates the caption.
            dropdown.options.Clear();
			foreach (string term in _Terms)
			{
				string translation = LocalizationManager.GetTermTranslation(term);
				dropdown.options.Add(new Dropdown.OptionData(translation));
			}
            dropdown.RefreshShownValue();
        }
    }
}
