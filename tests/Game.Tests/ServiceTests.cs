using System.Linq;
using Object = UnityEngine.Object;
using System.Reflection;
using GoogleMobileAds.Api;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>J17-J21: achievements, statistics, settings and sound, tutorials and hints, ads and rewards.</summary>
public class ServiceTests
{
    static PlayerDataHolder Player => PlayerDataHolder.Link;

    /// <summary>A saved game (first run, then a second start) in the main menu; <paramref name="before"/> edits the save first.</summary>
    static void Menu(System.Action before = null)
    {
        Fresh();
        TestKit.Start();
        Engine.Run(1);
        before?.Invoke();
        PlayerPrefs.Save();
        TestKit.Restart();
        Engine.Run(3);
    }

    /// <summary>
    /// The ad and sign-in singletons live on through Engine.Reset (no OnDestroy): earlier tests' panels stay
    /// subscribed to the ad and their achievements stay reported. A new run of the game starts without both.
    /// </summary>
    static void Fresh()
    {
        foreach (string e in new[] { "OnAdLoaded", "OnAdRewarded" })
            typeof(RewardBasedVideoAd).GetField(e, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(RewardBasedVideoAd.Instance, null);
        ((System.Collections.IDictionary)typeof(Social).GetField("progress", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
    }

    static void Click(params string[] names)
    {
        foreach (string name in names)
        {
            Program.Execute(new[] { "click", name });
            Engine.Run(2);
        }
    }

    static bool Achieved(string id)
    {
        bool done = false;
        Social.LoadAchievements(all => done = all.Any(a => a.id == id && a.completed));
        return done;
    }

    static bool Playing(string clip) =>
        AudioManager.Link.GetComponents<AudioSource>().Any(s => s.clip.name == clip && s.isPlaying);

    [Fact]
    public void J17_SignedIn_VideoUnlocksObserver_EndlessRecordPostedOnce()
    {
        Menu(() => PlayerPrefs.SetInt(PlayGamesScript.INFINITY_TAG, 60));
        Assert.Equal(60, PlayerPrefs.GetInt(PlayGamesScript.INFINITY_SAVE_TAG));
        Assert.True(Achieved("YOUR_ACHIEVEMENT_ID_INFINITY_LEVEL_50"));
        Assert.False(Achieved("YOUR_ACHIEVEMENT_ID_INFINITY_LEVEL_100"));

        Assert.False(Achieved("ACHIEVEMENT_ID_OBSERVER"));
        Click("AdsButton");
        Assert.True(Achieved("ACHIEVEMENT_ID_OBSERVER"));
    }

    /// <summary>The first run's battle (mission 1) with one tower built, its loading over.</summary>
    static void Battle()
    {
        Fresh();
        TestKit.Start();
        Engine.Run(8);
        Click("TowerHint");
        Engine.Run(2);
        GameObject.Find("DropArea_3").SendMessage("OnClick");
        Object.FindObjectOfType<TowerCreator>().OnTowerViewClick("Prototype_0");
    }

    [Fact]
    public void J18_BattleCountsTowersEnergyWavesAndWin_EndHeardByAchievements()
    {
        Battle();
        Click("TutorialNext", "TutorialNext", "TutorialNext");
        Engine.Run(20);
        Program.Execute(new[] { "call", "GameSceneButtons.WinAction" });
        Engine.Run(1);

        StatisticsManager stats = StatisticsManager.Link;
        Assert.Equal(1, stats.TOWERS_BUILD);
        Assert.True(stats.ENERGY_SPENT > 0);
        Assert.True(stats.WAVES_ELEMINATED >= 1);
        Assert.Equal(1, stats.GAMES_WON);
        Assert.Equal(3, stats.LAST_GAME_STARS);
        Assert.True(Achieved("ACHIEVEMENT_ID_STRATEGIST"));
    }

    [Fact]
    public void J19_Settings_LanguageAndSoundStoredAndObeyed()
    {
        Menu();
        Assert.True(Playing("menu_music"));
        Click("SettingsButton", "MusicButton", "SoundButton", "RuButton");

        Assert.Equal("ru", PlayerPrefs.GetString("LANGUAGE"));
        Assert.Equal("Настройки", GameObject.Find("Title").GetComponent<UILabel>().text);
        Assert.Equal(0, PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE));
        Assert.False(Playing("menu_music"));
        Messenger<string, float>.Broadcast("Play_sound", "reward01", 1f);
        Assert.False(Playing("reward01"));

        TestKit.Restart();
        Engine.Run(3);
        Assert.Equal("ru", LocalizationManager.CurrentLanguageCode);
        Assert.False(Playing("menu_music"));
        Click("SettingsButton");
        Assert.Equal("checkbox_inactive", GameObject.Find("SoundButton").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void J20_MenuTutorialShownOnce_HintWhileLoading()
    {
        TestKit.Start();
        Engine.Run(1.5f);
        Assert.StartsWith("[78fff7]Tip[-]\n", GameObject.Find("hintLabel").GetComponent<UILabel>().text);

        PlayerPrefs.Save();
        TestKit.Restart();
        Engine.Run(3);
        Click("ShopButton");
        Assert.NotNull(GameObject.Find("shopTutorial"));
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_SHOP"));
        Click("TutorialClose", "ShopPanelClose", "ShopButton");
        Assert.Null(GameObject.Find("shopTutorial"));
    }

    [Fact]
    public void J21_VideoPaysOncePerCooldown()
    {
        Menu();
        Click("AdsButton");
        Assert.Equal(GameData.StartCrystals + Player.ADSRewarCrystals, Player.Crystals);
        Assert.Null(GameObject.Find("AdsButton"));

        TestKit.Restart();
        Engine.Run(3);
        Assert.Null(GameObject.Find("AdsButton"));
        Assert.Equal(1, PlayerPrefs.GetInt("show_reward_video"));
    }

    [Fact]
    public void J21_RatePrompt_ThreeAnswers()
    {
        Menu();
        Click("VoteTestButton", "VoteLater");
        Assert.True(long.Parse(PlayerPrefs.GetString(PlayerDataHolder.VOTE_TIME)) > System.DateTime.Now.Ticks);
        Assert.Null(GameObject.Find("votePanel"));
        Click("VoteTestButton", "VoteRate");
        Assert.Equal("0", PlayerPrefs.GetString(PlayerDataHolder.VOTE_TIME));
        Click("VoteTestButton", "VoteNever");
        Assert.Equal("-1", PlayerPrefs.GetString(PlayerDataHolder.VOTE_TIME));
        Assert.False(Player.CanVote());
    }

    [Fact]
    public void J21_UpdateBonus_OncePerVersion_FirstPartRewardRefusedWithoutThatApp()
    {
        Menu(() =>
        {
            PlayerPrefs.DeleteKey(AppUpdatePanel.APPLICATION_VERSION);
            PlayerPrefs.SetString(PlayerDataHolder.KEY_MISSIONS, JsonHelper.ToJson(new[] { 1, 2, 3 }, new[] { 3, 2, 0 }));
        });
        Click("UpdateClose");
        Assert.Equal(GameData.StartGold + 500, Player.Gold);
        Assert.Equal(GameData.StartCrystals + 30, Player.Crystals);

        TestKit.Restart();
        Engine.Run(3);
        Assert.Null(GameObject.Find("UpdateClose"));
        Assert.Null(GameObject.Find("RewardGet"));
        Assert.Equal(GameData.StartGold + 500, Player.Gold);
        Assert.Equal(0, PlayerPrefs.GetInt(MenuPanelManager.RewardIsGet));
    }

    [Fact]
    public void J21_DoubleGoldVideo_AfterAWinFromMissionThree()
    {
        Menu(() => PlayerPrefs.SetString(PlayerDataHolder.KEY_MISSIONS, JsonHelper.ToJson(new[] { 1, 2, 3 }, new[] { 3, 3, 0 })));
        Click("Planet0", "Mission3", "StartMissionButton");
        Engine.Run(8);
        Click("NextWaveButton", "NextWaveButton", "NextWaveButton");
        Engine.Run(60);
        Program.Execute(new[] { "call", "GameSceneButtons.WinAction" });
        Engine.Run(2);
        int gold = Player.Gold;
        Click("DoubleGoldButton");

        Assert.Equal(gold + 120, Player.Gold);
        Assert.Null(GameObject.Find("DoubleGoldButton"));
    }

    [Fact]
    public void LoopSound_PlaysWhileAnySenderHoldsIt_SoundOffStopsIt_OnResumesIt()
    {
        TestKit.Start();
        foreach (bool hold in new[] { true, true, false })
            Messenger<string, float, bool>.Broadcast("PlayLoopSound", "fireloop", 1f, hold);
        Assert.True(Playing("fireloop"));

        PlayerPrefs.SetInt(AudioManager.SOUNDPREFS_ENABLE, 0);
        Messenger.Broadcast("config_update");
        Assert.False(Playing("fireloop"));
        PlayerPrefs.SetInt(AudioManager.SOUNDPREFS_ENABLE, 1);
        Messenger.Broadcast("config_update");
        Assert.True(Playing("fireloop"));

        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "fireloop", 1f, false);
        Assert.False(Playing("fireloop"));
    }

    [Fact]
    public void InGameSettings_PauseOnlyWhileOpen_KeepThePlayersPause_SoundToggleSwitchesBoth()
    {
        Battle();
        GameSceneButtons buttons = Object.FindObjectOfType<GameSceneButtons>();
        Click("TutorialNext", "TutorialNext", "TutorialNext", "GameSettingsButton");
        Assert.True(buttons.IsGamePaused);
        Click("GameSettingsClose");
        Assert.False(buttons.IsGamePaused);
        Click("PauseButton", "GameSettingsButton", "GameSettingsClose");
        Assert.True(buttons.IsGamePaused);

        Click("SoundToggle");
        Assert.Equal(0, PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE));
        Assert.Equal(0, PlayerPrefs.GetInt(AudioManager.SOUNDPREFS_ENABLE));
        Assert.Equal("sound_off", GameObject.Find("SoundToggle").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void BattleHints_EarlyTapIgnored_TutorialPagesThenCloseAndResume()
    {
        TestKit.Start();
        Engine.Run(4.5f);
        Click("TowerHint");
        Assert.NotNull(GameObject.Find("TowerHint"));
        Click("TowerHint");
        Assert.Null(GameObject.Find("TowerHint"));

        Engine.Run(2);
        Assert.True(Object.FindObjectOfType<GameSceneButtons>().IsGamePaused);
        Click("TutorialNext");
        Assert.NotNull(GameObject.Find("towerTutorial"));
        Click("TutorialNext", "TutorialNext");
        Assert.Null(GameObject.Find("BattleTutorial"));
        Assert.False(Object.FindObjectOfType<GameSceneButtons>().IsGamePaused);
    }

    [Fact]
    public void OptionsWindow_LanguageFromTheButtonsName_KeptForTheNextStart_NewPlayerGetsNoUpdateBonus()
    {
        Menu();
        Assert.Null(GameObject.Find("UpdateClose"));
        Assert.Equal(GameData.StartGold, Player.Gold);

        Click("OptionsButton", "RussinButton");
        Assert.Equal("ru", LocalizationManager.CurrentLanguageCode);
        TestKit.Restart();
        Engine.Run(3);
        Assert.Equal("ru", LocalizationManager.CurrentLanguageCode);
        Click("OptionsButton", "EnglishButton");
        Assert.Equal("en", PlayerPrefs.GetString("LANGUAGE"));
    }
}
