/*
 * Controls the options window and the game's language choice. Awake hides the window. If
 * PlayerPrefs has no stored "LANGUAGE", it picks a language from the system language, and any
 * language not listed falls back to English. SelectLanguagePrivate accepts either a language code
 * or the name of a language button's GameObject. It sets the I2 localization language and saves
 * the code under "LANGUAGE", so later launches skip the detection.
 */
using I2.Loc;
using System;
using UnityEngine;

public class OptionsWindow : MonoBehaviour
{
    private void Awake()
    {
        Hide();

        string language_to_set = PlayerPrefs.GetString("LANGUAGE", string.Empty);

        if (language_to_set == string.Empty)
        {

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian: SelectLanguagePrivate("ru"); break;
                case SystemLanguage.Spanish: SelectLanguagePrivate("es"); break;
                // Dutch system languages fall through to German.
                case SystemLanguage.Dutch:
                case SystemLanguage.German: SelectLanguagePrivate("de"); break;
                case SystemLanguage.Chinese: SelectLanguagePrivate("zh"); break;
                case SystemLanguage.ChineseSimplified: SelectLanguagePrivate("zh"); break;
                case SystemLanguage.ChineseTraditional: SelectLanguagePrivate("zh"); break;

                default: SelectLanguagePrivate("en"); break;
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Expects a GameObject whose name matches one of the button cases in SelectLanguagePrivate.
    /// </summary>
    public void SelectLanguagePublic(UnityEngine.Object go)
    {
        SelectLanguagePrivate((go as GameObject).name);
    }

    /// <summary>
    /// A string that matches no case changes nothing and saves nothing. Korean is set only by "ko"
    /// or its button, because the system-language detection never maps to it.
    /// </summary>
    void SelectLanguagePrivate(string text)
    {
        switch (text)
        {
            case "en":
            case "EnglishButton":
                {
                    LocalizationManager.CurrentLanguageCode = "en";
                    PlayerPrefs.SetString("LANGUAGE", "en");
                    return;
                }
            case "ru":
            case "RussinButton":
                {
                    LocalizationManager.CurrentLanguageCode = "ru";
                    PlayerPrefs.SetString("LANGUAGE", "ru");
                    return;
                }
            case "es":
            case "SpanishButton":
                {
                    LocalizationManager.CurrentLanguageCode = "es";
                    PlayerPrefs.SetString("LANGUAGE", "es");
                    return;
                }
            case "de":
            case "GermanButton":
                {
                    LocalizationManager.CurrentLanguageCode = "de";
                    PlayerPrefs.SetString("LANGUAGE", "de");
                    return;
                }
            case "zh":
            case "ChainiseButton":
                {
                    LocalizationManager.CurrentLanguageCode = "zh";
                    PlayerPrefs.SetString("LANGUAGE", "zh");
                    return;
                }
            case "ko":
            case "KoreanButton":
                {
                    LocalizationManager.CurrentLanguageCode = "ko";
                    PlayerPrefs.SetString("LANGUAGE", "ko");
                    return;
                }

        }
    }


}
