// Stand-in for I2 Localization's LocalizationManager: the current language, and the translation of terms from the
// game's terms file (Resources/I2Languages.csv beside the assemblies). A term that the file lacks translates to "".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public static List<LanguageSource> Sources = new List<LanguageSource>();
		public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();
		public static event Action OnLocalizeEvent;

		private static string mCurrentLanguage;
		private static string mLanguageCode;
		private static bool mChangeCultureInfo;

		public static string CurrentLanguage
		{
			get { InitializeIfNeeded(); return mCurrentLanguage; }
			set
			{
				InitializeIfNeeded();
				foreach (LanguageSource source in Sources)
				{
					int index = source.Languages.FindIndex(l => string.Equals(l, value, StringComparison.OrdinalIgnoreCase));
					if (index >= 0)
					{
						SetLanguageAndCode(source.Languages[index], source.Codes[index]);
						return;
					}
				}
			}
		}

		public static string CurrentLanguageCode
		{
			get { InitializeIfNeeded(); return mLanguageCode; }
			set
			{
				InitializeIfNeeded();
				foreach (LanguageSource source in Sources)
				{
					int index = source.Codes.FindIndex(c => string.Equals(c, value, StringComparison.OrdinalIgnoreCase));
					if (index >= 0)
					{
						SetLanguageAndCode(source.Languages[index], source.Codes[index]);
						return;
					}
				}
			}
		}

		public static bool IsRight2Left
		{
			get { return Array.IndexOf(new[] { "ar", "he", "fa", "ur" }, CurrentLanguageCode) >= 0; }
		}

		public static void UpdateSources()
		{
			Sources.Clear();
			// Reads one CSV file beside the assemblies, whereas I2 gathers LanguageSource assets
			// from the game's resources.
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
			if (File.Exists(path))
				Sources.Add(LanguageSource.Load(path));
		}

		private static void InitializeIfNeeded()
		{
			if (Sources.Count == 0)
				UpdateSources();
			// The file's first language becomes current, while I2 itself starts from a saved
			// choice or the device's language.
			if (mCurrentLanguage == null && Sources.Count > 0 && Sources[0].Languages.Count > 0)
			{
				mCurrentLanguage = Sources[0].Languages[0];
				mLanguageCode = Sources[0].Codes[0];
			}
		}

		private static void SetLanguageAndCode(string language, string code)
		{
			if (language == mCurrentLanguage)
				return;
			mCurrentLanguage = language;
			mLanguageCode = code;
			if (mChangeCultureInfo)
				SetCurrentCultureInfo();
			LocalizeAll(true);
		}

		public static void EnableChangingCultureInfo(bool bEnable)
		{
			if (!mChangeCultureInfo && bEnable)
				SetCurrentCultureInfo();
			mChangeCultureInfo = bEnable;
		}

		private static void SetCurrentCultureInfo()
		{
			if (!string.IsNullOrEmpty(CurrentLanguageCode))
				CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(CurrentLanguageCode);
		}

		public static bool HasLanguage(string Language)
		{
			return GetAllLanguages().Exists(l => string.Equals(l, Language, StringComparison.OrdinalIgnoreCase));
		}

		public static List<string> GetAllLanguages()
		{
			InitializeIfNeeded();
			List<string> languages = new List<string>();
			foreach (LanguageSource source in Sources)
				foreach (string language in source.Languages)
					if (!languages.Contains(language))
						languages.Add(language);
			return languages;
		}

		// The terms of a category (the part of a term before its last '/'), or all terms when none is given.
		public static List<string> GetTermsList(string Category = null)
		{
			InitializeIfNeeded();
			List<string> terms = new List<string>();
			foreach (LanguageSource source in Sources)
				foreach (string term in source.Terms)
				{
					int slash = term.LastIndexOf('/');
					string category = slash < 0 ? "" : term.Substring(0, slash);
					if (Category == null || string.Equals(category, Category, StringComparison.OrdinalIgnoreCase))
						terms.Add(term);
				}
			return terms;
		}

		// The file holds no right-to-left language, so the RTL arguments change nothing.
		public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null)
		{
			InitializeIfNeeded();
			string translation = "";
			foreach (LanguageSource source in Sources)
				if (source.TryGetTranslation(Term, mCurrentLanguage, out translation))
					break;
			if (applyParameters)
				ApplyLocalizationParams(ref translation, localParametersRoot);
			return translation;
		}

		// Replaces each {[NAME]} with the value given by the root's parameter components, else by the global ones.
		public static void ApplyLocalizationParams(ref string translation, GameObject root)
		{
			if (translation == null)
				return;
			int start = 0;
			while ((start = translation.IndexOf("{[", start, StringComparison.Ordinal)) >= 0)
			{
				int end = translation.IndexOf("]}", start, StringComparison.Ordinal);
				if (end < 0)
					return;
				string value = GetParameterValue(translation.Substring(start + 2, end - start - 2), root);
				if (value == null)
				{
					start = end + 2;
					continue;
				}
				translation = translation.Substring(0, start) + value + translation.Substring(end + 2);
				start += value.Length;
			}
		}

		private static string GetParameterValue(string name, GameObject root)
		{
			if (root != null)
				foreach (Component component in root.GetComponents<Component>())
				{
					ILocalizationParamsManager manager = component as ILocalizationParamsManager;
					string value = manager == null ? null : manager.GetParameterValue(name);
					if (value != null)
						return value;
				}
			foreach (ILocalizationParamsManager manager in ParamManagers)
			{
				string value = manager.GetParameterValue(name);
				if (value != null)
					return value;
			}
			return null;
		}

		// Re-localizes every active Localize component and tells the listeners.
		public static void LocalizeAll(bool Force = false)
		{
			foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>())
				localize.OnLocalize(Force);
			if (OnLocalizeEvent != null)
				OnLocalizeEvent();
		}
	}
}
