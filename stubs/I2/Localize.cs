// Stand-in for I2 Localization's Localize: puts its term's translation into the `text` of a component beside it
// (a label, a text mesh...), when enabled and whenever the language changes.
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public string mTerm;
		private string mLocalizedLanguage;

		private void OnEnable()
		{
			OnLocalize();
		}

		public void OnLocalize(bool Force = false)
		{
			if (!enabled || !gameObject.activeInHierarchy || string.IsNullOrEmpty(mTerm))
				return;
			string language = LocalizationManager.CurrentLanguage;
			if (!Force && language == mLocalizedLanguage)
				return;
			mLocalizedLanguage = language;
			string translation = LocalizationManager.GetTermTranslation(mTerm, applyParameters: true, localParametersRoot: gameObject);
			foreach (Component component in GetComponents<Component>())
			{
				PropertyInfo text = component == this ? null : component.GetType().GetProperty("text", typeof(string));
				if (text != null && text.CanWrite)
				{
					text.SetValue(component, translation);
					return;
				}
			}
		}
	}
}
