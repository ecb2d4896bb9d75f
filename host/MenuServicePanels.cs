/*
 * Builds the clickable controls of the main menu's service panels onto the panels a
 * MenuPanelManager already holds. Configure reads each panel out of the manager's fields by
 * reflection. It turns new or existing objects into buttons whose SimpleButton click runs a panel
 * or manager method. It then writes the new colliders, arrays and reward numbers back into the
 * panels' fields. Button, Exit and Rename build the controls; Get, Set and Field do the reflection
 * and throw an ArgumentException naming the type and field when a field is absent.
 */
using System;
using System.Reflection;
using I2.Loc;
using UnityEngine;

/// <summary>The main menu's settings, rate, update, first-part reward, video and tutorial panels.</summary>
public static class MenuServicePanels
{
    public static void Configure(MenuPanelManager manager)
    {
        ButtonsPanel buttons = Get<ButtonsPanel>(manager, "buttonsPanel");
        Transform bar = buttons.transform;
        Get<GameObject>(buttons, "AdsButton").AddComponent<SimpleButton>();
        Button("AchivementButton", bar, () => { });

        SettingsPanel settings = Get<SettingsPanel>(manager, "settingsPanel");
        // The settings button is created under the bar, and its collider is stored in the panel's
        // settingsButton field; the lambda captures settings, so a click shows this same panel.
        Set(settings, "settingsButton", Button("SettingsButton", bar, () => manager.ShowPanel(settings)).GetComponent<Collider>());
        Exit(settings, "SettingsClose", () => manager.ClosePanel(settings));
        // Rename reuses the panel's existing sprite object as the button, so the sound toggle
        // stays the widget the panel already draws.
        Rename(Get<UISprite>(settings, "soundSprite"), "SoundButton", settings.OnSoundsClick);
        Rename(Get<UISprite>(settings, "musicSprite"), "MusicButton", settings.OnMusicClick);
        Rename(Get<UIWidget>(settings, "ru"), "RuButton", settings.SetRussianLanguage);
        Rename(Get<UIWidget>(settings, "en"), "EnButton", settings.SetEnglishLanguage);
        Rename(Get<UIWidget>(settings, "es"), "EsButton", settings.SetSpanishLanguage);
        Rename(Get<UIWidget>(settings, "de"), "DeButton", settings.SetDeutschLanguage);
        Rename(Get<UIWidget>(settings, "zh"), "ZhButton", settings.SetChineseLanguage);
        Rename(Get<UIWidget>(settings, "fr"), "FrButton", settings.SetFrenchLanguage);
        SceneKit.Add<UILabel>("Title", settings.transform).gameObject.AddComponent<Localize>().mTerm = "Settings/Title";

        // Unlike the other panels, the options window is created fresh under the manager instead
        // of being read from a field.
        OptionsWindow options = SceneKit.Add<OptionsWindow>("OptionsWindow", manager.transform);
        Button("OptionsButton", bar, options.Show);
        Button("OptionsClose", options.transform, options.Hide);
        foreach (string language in new[] { "EnglishButton", "RussinButton" })
        {
            // go is declared inside the loop and assigned before any click can run, so each
            // language button passes itself to SelectLanguagePublic rather than the last one
            // built.
            GameObject go = null;
            go = Button(language, options.transform, () => options.SelectLanguagePublic(go));
        }

        VotePanel vote = Get<VotePanel>(manager, "votePanel");
        // Passing the vote panel's object makes each of these three clicks send PreHide to it
        // after the vote callback.
        Button("VoteRate", vote.transform, vote.RateButtonClick, vote.gameObject);
        Button("VoteLater", vote.transform, vote.LaterButtonClick, vote.gameObject);
        Button("VoteNever", vote.transform, vote.NeverButtonClick, vote.gameObject);
        Button("VoteTestButton", bar, vote.TestShow);

        AppUpdatePanel update = Get<AppUpdatePanel>(manager, "appUpdatePanel");
        update.Gold = 500;
        update.Crystals = 30;
        // Four reward slots, each a sprite with a child label named Quantity; labels[i] sits under
        // sprites[i], so the two arrays line up by index.
        UISprite[] sprites = new UISprite[4];
        UILabel[] labels = new UILabel[4];
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i] = SceneKit.Add<UISprite>("Reward" + i, update.transform);
            labels[i] = SceneKit.Add<UILabel>("Quantity", sprites[i].transform);
        }
        Set(update, "rewardSprite", sprites);
        Set(update, "rewardQuantityLabel", labels);
        Exit(update, "UpdateClose", () => manager.ClosePanel(update));

        RewardForFirstPartPanel firstPart = Get<RewardForFirstPartPanel>(manager, "rewardForFirstPartPanel");
        // The value is boxed as an int, so FieldInfo.SetValue throws an ArgumentException if the
        // field's type cannot take an int.
        Set(firstPart, "metamaterialsCount", 1000);
        Set(firstPart, "crystalCount", 50);
        Button("RewardGet", firstPart.transform, firstPart.GetReward);
        Exit(firstPart, "RewardClose", () => manager.ClosePanel(firstPart));

        MainMenuTutorialPanel tutorial = Get<MainMenuTutorialPanel>(manager, "tutorialPanel");
        Button("TutorialButton", bar, manager.ShowTutorial);
        Rename(Get<UITexture>(tutorial, "blackBg"), "TutorialClose", tutorial.Hide);

        PlayGamesScript playGames = SceneKit.Add<PlayGamesScript>("PlayGamesScript", manager.transform);
        // Adding the component must leave both button fields holding GameObjects, because they are
        // read right after and given SimpleButtons.
        Get<GameObject>(playGames, "AchivementsButton").AddComponent<SimpleButton>().onClick.Add(new EventDelegate(PlayGamesScript.ShowAchievementsUI));
        Get<GameObject>(playGames, "RecordButton").AddComponent<SimpleButton>().onClick.Add(new EventDelegate(PlayGamesScript.ShowLeaderboardsUI));
    }

    /// <summary>A button: an object with a collider whose click runs <paramref name="click"/>, then sends PreHide to <paramref name="panel"/>.</summary>
    internal static GameObject Button(string name, Transform parent, EventDelegate.Callback click, GameObject panel = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<BoxCollider>();
        Rename(go.AddComponent<UISprite>(), name, click);
        if (panel != null) go.GetComponent<SimpleButton>().onClick.Add(new EventDelegate(() => panel.SendMessage("PreHide")));
        return go;
    }

    /// <summary>Makes a panel's exit collider a button named <paramref name="name"/>.</summary>
    internal static void Exit(Component panel, string name, EventDelegate.Callback click)
    {
        // Builds the close button under the panel and stores its collider in the panel's
        // exitCollider field.
        Set(panel, "exitCollider", Button(name, panel.transform, click).GetComponent<Collider>());
    }

    internal static void Rename(Component c, string name, EventDelegate.Callback click)
    {
        c.gameObject.name = name;
        c.gameObject.AddComponent<SimpleButton>().onClick.Add(new EventDelegate(click));
    }

    /// <summary>
    /// The cast throws an InvalidCastException if the field's value is not a T.
    /// </summary>
    internal static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

    internal static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

    /// <summary>
    /// Only fields visible on the runtime type are searched, so a private field declared on a base
    /// class is not found and causes the ArgumentException.
    /// </summary>
    static FieldInfo Field(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        ?? throw new ArgumentException(target.GetType().Name + " has no field " + field);
}
