using System.Linq;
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
        // The ad singleton lives on through Engine.Reset with the handlers of earlier tests' panels (no OnDestroy).
        foreach (string e in new[] { "OnAdLoaded", "OnAdRewarded" })
            typeof(RewardBasedVideoAd).GetField(e, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(RewardBasedVideoAd.Instance, null);
        TestKit.Start();
        Engine.Run(1);
        before?.Invoke();
        PlayerPrefs.Save();
        TestKit.Restart();
        Engine.Run(3);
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

        bool before = Achieved("ACHIEVEMENT_ID_OBSERVER");
        Click("AdsButton");
        Assert.True(!before && Achieved("ACHIEVEMENT_ID_OBSERVER"));
    }

    [Fact]
    public void J18_Statistics_CountStartsAndWaves_InPlayerPrefs()
    {
        Menu();
        int started = PlayerPrefs.GetInt("APP_STARTED");
        TestKit.Restart();
        Engine.Run(1);
        Assert.Equal(started + 1, StatisticsManager.Link.APP_STARTED);
        Assert.False(string.IsNullOrEmpty(StatisticsManager.Link.ID));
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
}
