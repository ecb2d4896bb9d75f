/*
 * Drives the settings window. It shows the saved language, music and sound choices from
 * PlayerPrefs and writes the player's changes back. Show sets the panel depth, rebuilds the visual
 * state through Init and then runs the shared open animation, which is handed
 * DeactivateSettingsButton; Hide runs the close animation, which is handed ActivateSettingsButton.
 * The chosen language's widget is drawn at full alpha and the rest at half alpha, and lastLanguage
 * tracks the full one. Each language setter saves the code and pushes it to the localization
 * manager.
 */
using UnityEngine;
using UnityEngine.Analytics;
using DG.Tweening;

public class SettingsPanel : MonoBehaviour, IPanelControl
{
    [SerializeField]
    private Collider settingsButton;
    [SerializeField]
    private UIPanel myPanel;
	[SerializeField]
	private Transform leftBoreder;
	[SerializeField]
	private Transform rightBorder;
	[SerializeField]
	private UITexture blackBg;
	[SerializeField]
	private UIWidget container;
	[SerializeField]
	private GameObject panelBg;
	[SerializeField]
	private Collider exitCollider;

	[SerializeField]
	private UISprite soundSprite;

    [SerializeField]
    private UISprite musicSprite;

	[SerializeField]
	private UIWidget ru;
	[SerializeField]
	private UIWidget en;
	[SerializeField]
	private UIWidget es;
	[SerializeField]
	private UIWidget de;
    [SerializeField]
    private UIWidget zh;
    [SerializeField]
    private UIWidget fr;

	/// <summary>
	/// Set by Init from the saved language code. UpdateButton dims it before moving it to the newly
	/// chosen widget.
	/// </summary>
	private UIWidget lastLanguage;

	/// <summary>
	/// Right border x position recorded on an instant hide and passed to the open animation on the
	/// next Show. It stays 0 until the first Hide(false).
	/// </summary>
	private int absBorderPosition;

    public int Depth { get { return myPanel.depth; } }

	[SerializeField]
	private DataPrivacyButton dataPrivacyButton;

	/// <summary>
	/// Resets all six language widgets to 0.5 alpha, then raises the one matching the saved code
	/// (default "en") to 1. Each checkbox sprite comes from its stored flag, where 1 or a missing
	/// key means enabled.
	/// </summary>
	private void Init()
	{
		ru.alpha=en.alpha=es.alpha=de.alpha=zh.alpha=fr.alpha=0.5f;
		switch(PlayerPrefs.GetString("LANGUAGE","en"))
		{
		case "en":
			lastLanguage=en;
			break;
		case "ru":
			lastLanguage=ru;
			break;
		case "es":
			lastLanguage=es;
			break;
		case "de":
			lastLanguage=de;
			break;
        case "zh":
            lastLanguage = zh;
            break;
        case "fr":
            lastLanguage = fr;
            break;
		}
		lastLanguage.alpha=1;
        musicSprite.spriteName = PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE, 1) == 1 ? "checkbox_active" : "checkbox_inactive";
        soundSprite.spriteName = PlayerPrefs.GetInt(AudioManager.SOUNDPREFS_ENABLE, 1) == 1 ? "checkbox_active" : "checkbox_inactive";
	}

    public void Hide(bool withAnimation = true)
    {
        // An instant hide records where the right border sits, so the next open animation starts
        // from there.
        if(!withAnimation)
        {
            absBorderPosition = (int)rightBorder.transform.localPosition.x;
        }
		
        // The close path receives ActivateSettingsButton, which restores the settings button that
        // Show's open path disabled.
        StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider, ActivateSettingsButton);
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        myPanel.depth = widgetDepth;

        // Init runs before the open animation, so the language highlight and checkboxes already
        // match the saved prefs when the panel appears.
        Init();

		StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider, DeactivateSettingsButton);
    }

    /// <summary>
    /// Matches the Action&lt;float&gt; callback shape that the window shower takes. The value is
    /// ignored.
    /// </summary>
    private void ActivateSettingsButton(float nothing)
    {
        settingsButton.enabled = true;
    }

    private void DeactivateSettingsButton(float nothing)
    {
        settingsButton.enabled = false;
    }

	/// <summary>
	/// Moves the full-alpha highlight. The previous widget is dimmed to 0.5, then wig becomes the
	/// tracked widget at 1.
	/// </summary>
	private void UpdateButton(UIWidget wig)
	{
		lastLanguage.alpha=0.5f;
		lastLanguage=wig;
		lastLanguage.alpha=1;
	}

	public void Subscribe()
	{
		// Opens a prefilled feedback mail through the system's mail handler.
		Application.OpenURL("mailto:feedback@studio.example?subject=Feedback&body=Hi, devs!\n here are my ideas:\n");
	}

	/// <summary>
	/// Toggles by reading the sprite, not the pref: an active checkbox writes 0 and an inactive one
	/// writes 1. The sprite is then re-derived from the pref, and config_update is broadcast so
	/// listeners can pick up the new flag; no listener is required.
	/// </summary>
	public void OnSoundsClick()
	{
        PlayerPrefs.SetInt(AudioManager.SOUNDPREFS_ENABLE, soundSprite.spriteName == "checkbox_active" ? 0 : 1);
        soundSprite.spriteName = PlayerPrefs.GetInt(AudioManager.SOUNDPREFS_ENABLE, 1) == 1 ? "checkbox_active" : "checkbox_inactive";
        Messenger.Broadcast("config_update", MessengerMode.DONT_REQUIRE_LISTENER);
	}

    public void OnMusicClick()
    {
        PlayerPrefs.SetInt(AudioManager.MUSICPREFS_ENABLE, musicSprite.spriteName == "checkbox_active" ? 0 : 1);
        musicSprite.spriteName = PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE, 1) == 1 ? "checkbox_active" : "checkbox_inactive";
        Messenger.Broadcast("config_update", MessengerMode.DONT_REQUIRE_LISTENER);
    }

	public void SetRussianLanguage()
	{
		// The alpha check skips the work when this language is already highlighted. The code is
		// saved first, then read back from PlayerPrefs to set the localization manager; the other
		// language setters follow the same steps.
		if(ru.alpha!=1)
		{
			UpdateButton(ru);
			PlayerPrefs.SetString("LANGUAGE","ru");
			I2.Loc.LocalizationManager.CurrentLanguageCode=PlayerPrefs.GetString("LANGUAGE","en");
		}
	}

	public void SetEnglishLanguage()
	{
		if(en.alpha!=1)
		{
			UpdateButton(en);
			PlayerPrefs.SetString("LANGUAGE","en");
			I2.Loc.LocalizationManager.CurrentLanguageCode=PlayerPrefs.GetString("LANGUAGE","en");
		}
	}

	public void SetSpanishLanguage()
	{
		if(es.alpha!=1)
		{
			UpdateButton(es);
			PlayerPrefs.SetString("LANGUAGE","es");
			I2.Loc.LocalizationManager.CurrentLanguageCode=PlayerPrefs.GetString("LANGUAGE","en");
		}
	}

	public void SetDeutschLanguage()
	{
		if(de.alpha!=1)
		{
			UpdateButton(de);
			PlayerPrefs.SetString("LANGUAGE","de");
			I2.Loc.LocalizationManager.CurrentLanguageCode=PlayerPrefs.GetString("LANGUAGE","de");
		}
	}

    public void SetChineseLanguage()
    {
        if (zh.alpha != 1)
        {
            UpdateButton(zh);
            PlayerPrefs.SetString("LANGUAGE", "zh");
            I2.Loc.LocalizationManager.CurrentLanguageCode = PlayerPrefs.GetString("LANGUAGE", "zh");
        }
    }

    public void SetFrenchLanguage()
    {
        if (fr.alpha != 1)
        {
            UpdateButton(fr);
            PlayerPrefs.SetString("LANGUAGE", "fr");
            I2.Loc.LocalizationManager.CurrentLanguageCode = PlayerPrefs.GetString("LANGUAGE", "fr");
        }
    }

	public void PrivacyPolicyClick()
	{
		Application.OpenURL("https://privacy.example/wiki/Sci-Fi-Tower-Defense.-Module-TD-2---New-Games-2019");
	}

	public void UnityPolicyClick()
	{
		// The data privacy button is optional here; without it the click does nothing.
		if (dataPrivacyButton != null)
		{
			dataPrivacyButton.OpenDataPrivacyUrl();
		}
	}
}
