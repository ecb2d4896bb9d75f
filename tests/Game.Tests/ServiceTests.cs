/*
 * Runs the game through its host-like helpers, from a fresh start or a saved menu, and checks the
 * services around play. These cover achievements, battle statistics, language and sound settings,
 * tutorials and loading hints, ads and rewards, the rate prompt, update bonuses and looping
 * sounds. Each check seeds PlayerPrefs in TestKit.Menu's callback or through clicks, moves time
 * with Engine.Run and taps buttons by name. Results are then read back from PlayerPrefs, the
 * scene's objects, StatisticsManager and Social's achievement list.
 */
using System.Linq;
using Object = UnityEngine.Object;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>J17-J21: achievements, statistics, settings and sound, tutorials and hints, ads and rewards.</summary>
public class ServiceTests
{
    static PlayerDataHolder Player => PlayerDataHolder.Link;

    /// <summary>
    /// Reads done straight after LoadAchievements returns, so it counts on the callback having run
    /// during that call; a later callback would leave the result false.
    /// </summary>
    static bool Achieved(string id)
    {
        bool done = false;
        Social.LoadAchievements(all => done = all.Any(a => a.id == id && a.completed));
        return done;
    }

    /// <summary>
    /// True if any AudioSource on the AudioManager holds a clip of that name and is playing it.
    /// </summary>
    static bool Playing(string clip) =>
        AudioManager.Link.GetComponents<AudioSource>().Any(s => s.clip.name == clip && s.isPlaying);

    [Fact]
    public void J17_SignedIn_VideoUnlocksObserver_EndlessRecordPostedOnce()
    {
        // The endless best of 60 is written before the save and second start, so the sign-in at
        // that start must copy it to the save tag.
        TestKit.Menu(() => PlayerPrefs.SetInt(PlayGamesScript.INFINITY_TAG, 60));
        Assert.Equal(60, PlayerPrefs.GetInt(PlayGamesScript.INFINITY_SAVE_TAG));
        // 60 passes the level-50 threshold but not the level-100 one, so only the first
        // achievement unlocks.
        Assert.True(Achieved("YOUR_ACHIEVEMENT_ID_INFINITY_LEVEL_50"));
        Assert.False(Achieved("YOUR_ACHIEVEMENT_ID_INFINITY_LEVEL_100"));

        Assert.False(Achieved("ACHIEVEMENT_ID_OBSERVER"));
        // Watching the reward video is what unlocks the observer achievement.
        TestKit.Click("AdsButton");
        Assert.True(Achieved("ACHIEVEMENT_ID_OBSERVER"));
    }

    /// <summary>The first run's battle (mission 1) with one tower built, its loading over.</summary>
    static void Battle()
    {
        TestKit.Start();
        // Eight seconds covers the loading; the tower hint is tapped only after that.
        Engine.Run(8);
        TestKit.Click("TowerHint");
        Engine.Run(2);
        // Picking a plot and then a tower type builds exactly one tower, which J18 expects as
        // TOWERS_BUILD 1.
        GameObject.Find("DropArea_3").SendMessage("OnClick");
        Object.FindObjectOfType<TowerCreator>().OnTowerViewClick("Prototype_0");
    }

    [Fact]
    public void J18_BattleCountsTowersEnergyWavesAndWin_EndHeardByAchievements()
    {
        Battle();
        // Three TutorialNext taps page through the battle tutorial and close it, ending its pause
        // so energy and waves can run.
        TestKit.Click("TutorialNext", "TutorialNext", "TutorialNext");
        Engine.Run(20);
        // The win is forced through the host's call command rather than by clearing every wave.
        Program.Execute(new[] { "call", "GameSceneButtons.WinAction" });
        Engine.Run(1);

        StatisticsManager stats = StatisticsManager.Link;
        Assert.Equal(1, stats.TOWERS_BUILD);
        Assert.True(stats.ENERGY_SPENT > 0);
        Assert.True(stats.WAVES_ELEMINATED >= 1);
        Assert.Equal(1, stats.GAMES_WON);
        // A forced win from this battle is expected to rate 3 stars.
        Assert.Equal(3, stats.LAST_GAME_STARS);
        Assert.True(Achieved("ACHIEVEMENT_ID_STRATEGIST"));
    }

    [Fact]
    public void J19_Settings_LanguageAndSoundStoredAndObeyed()
    {
        TestKit.Menu();
        Assert.True(Playing("menu_music"));
        Messenger<string, float>.Broadcast("Play_sound", "Phaser_Game_UI_Tap", 0.2f);
        Assert.True(Playing("Phaser_Game_UI_Tap"));
        // Opens settings, turns off music and sound, then picks Russian, each tap followed by two
        // seconds.
        TestKit.Click("SettingsButton", "MusicButton", "SoundButton", "RuButton");

        Assert.Equal("ru", PlayerPrefs.GetString("LANGUAGE"));
        // The settings title is now localized at once, before any restart.
        Assert.Equal("Настройки", GameObject.Find("Title").GetComponent<UILabel>().text);
        Assert.Equal(0, PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE));
        Assert.False(Playing("menu_music"));
        // With sound off, the same tap request that played before must now stay silent.
        Messenger<string, float>.Broadcast("Play_sound", "Phaser_Game_UI_Tap", 0.2f);
        Assert.False(Playing("Phaser_Game_UI_Tap"));

        // Restart keeps the PlayerPrefs file, so language and both sound switches must be read
        // back from it.
        TestKit.Restart();
        Engine.Run(3);
        Assert.Equal("ru", LocalizationManager.CurrentLanguageCode);
        Assert.False(Playing("menu_music"));
        TestKit.Click("SettingsButton");
        // The sound checkbox shows its inactive sprite, so the stored off state also drives the
        // UI.
        Assert.Equal("checkbox_inactive", GameObject.Find("SoundButton").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void J20_MenuTutorialShownOnce_HintWhileLoading()
    {
        TestKit.Start();
        // 1.5 seconds into the first start's loading, the hint label already shows a tip.
        Engine.Run(1.5f);
        Assert.StartsWith("[78fff7]Tip[-]\n", GameObject.Find("hintLabel").GetComponent<UILabel>().text);

        // Saved so the second start reads the same prefs.
        PlayerPrefs.Save();
        TestKit.Restart();
        Engine.Run(3);
        TestKit.Click("ShopButton");
        Assert.NotNull(GameObject.Find("shopTutorial"));
        // The shop tutorial marks itself seen as it opens, not when it closes.
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_SHOP"));
        // Closing the tutorial and the shop, then reopening it, must not bring the tutorial back.
        TestKit.Click("TutorialClose", "ShopPanelClose", "ShopButton");
        Assert.Null(GameObject.Find("shopTutorial"));
    }

    [Fact]
    public void J21_VideoPaysOncePerCooldown()
    {
        TestKit.Menu();
        TestKit.Click("AdsButton");
        // One video pays the ad reward once, and its button is removed straight away.
        Assert.Equal(GameData.StartCrystals + Player.ADSRewarCrystals, Player.Crystals);
        Assert.Null(GameObject.Find("AdsButton"));

        TestKit.Restart();
        Engine.Run(3);
        Assert.Null(GameObject.Find("AdsButton"));
        // The cooldown flag survives a restart, so the button stays hidden on the next start.
        Assert.Equal(1, PlayerPrefs.GetInt("show_reward_video"));
    }

    [Fact]
    public void J21_RatePrompt_ThreeAnswers()
    {
        TestKit.Menu();
        // Each answer reopens the prompt through VoteTestButton first; Later stores a future tick
        // count as the next time to ask.
        TestKit.Click("VoteTestButton", "VoteLater");
        Assert.True(long.Parse(PlayerPrefs.GetString(PlayerDataHolder.VOTE_TIME)) > System.DateTime.Now.Ticks);
        Assert.Null(GameObject.Find("votePanel"));
        TestKit.Click("VoteTestButton", "VoteRate");
        // Rate stores "0" and Never stores "-1"; after Never, CanVote answers false.
        Assert.Equal("0", PlayerPrefs.GetString(PlayerDataHolder.VOTE_TIME));
        TestKit.Click("VoteTestButton", "VoteNever");
        Assert.Equal("-1", PlayerPrefs.GetString(PlayerDataHolder.VOTE_TIME));
        Assert.False(Player.CanVote());
    }

    [Fact]
    public void J21_UpdateBonus_OncePerVersion_FirstPartRewardRefusedWithoutThatApp()
    {
        TestKit.Menu(() =>
        {
            // Deleting the stored version makes this start look like a new version, which brings
            // up the update panel.
            PlayerPrefs.DeleteKey(AppUpdatePanel.APPLICATION_VERSION);
            // Missions 1 to 3 with stars 3, 2 and 0 form the saved progress for this player.
            PlayerPrefs.SetString(PlayerDataHolder.KEY_MISSIONS, JsonHelper.ToJson(new[] { 1, 2, 3 }, new[] { 3, 2, 0 }));
        });
        TestKit.Click("UpdateClose");
        // Closing the panel pays 500 gold and 30 crystals on top of the starting amounts.
        Assert.Equal(GameData.StartGold + 500, Player.Gold);
        Assert.Equal(GameData.StartCrystals + 30, Player.Crystals);

        TestKit.Restart();
        Engine.Run(3);
        // On the next start, with the version now stored, neither the update panel nor the reward
        // panel appears and gold stays the same.
        Assert.Null(GameObject.Find("UpdateClose"));
        Assert.Null(GameObject.Find("RewardGet"));
        Assert.Equal(GameData.StartGold + 500, Player.Gold);
        Assert.Equal(0, PlayerPrefs.GetInt(MenuPanelManager.RewardIsGet));
    }

    [Fact]
    public void J21_DoubleGoldVideo_AfterAWinFromMissionThree()
    {
        // Missions 1 and 2 at three stars make mission 3 playable.
        TestKit.Menu(() => PlayerPrefs.SetString(PlayerDataHolder.KEY_MISSIONS, JsonHelper.ToJson(new[] { 1, 2, 3 }, new[] { 3, 3, 0 })));
        TestKit.Click("Planet0", "Mission3", "StartMissionButton");
        Engine.Run(8);
        // Calling three waves early and then running 60 seconds gets the level far enough for a
        // forced win.
        TestKit.Click("NextWaveButton", "NextWaveButton", "NextWaveButton");
        Engine.Run(60);
        Program.Execute(new[] { "call", "GameSceneButtons.WinAction" });
        Engine.Run(2);
        int gold = Player.Gold;
        TestKit.Click("DoubleGoldButton");

        // The double-gold video adds 120 gold to the total after the win, and then its button goes
        // away.
        Assert.Equal(gold + 120, Player.Gold);
        Assert.Null(GameObject.Find("DoubleGoldButton"));
    }

    [Fact]
    public void LoopSound_PlaysWhileAnySenderHoldsIt_SoundOffStopsIt_OnResumesIt()
    {
        TestKit.Start();
        // Two senders hold the loop and one lets go, so one hold remains and the loop keeps
        // playing.
        foreach (bool hold in new[] { true, true, false })
            Messenger<string, float, bool>.Broadcast("PlayLoopSound", "fireloop", 1f, hold);
        Assert.True(Playing("fireloop"));

        PlayerPrefs.SetInt(AudioManager.SOUNDPREFS_ENABLE, 0);
        // The manager only rereads the sound setting when config_update is broadcast; switching it
        // back on resumes the held loop.
        Messenger.Broadcast("config_update");
        Assert.False(Playing("fireloop"));
        PlayerPrefs.SetInt(AudioManager.SOUNDPREFS_ENABLE, 1);
        Messenger.Broadcast("config_update");
        Assert.True(Playing("fireloop"));

        // This releases the last hold, so the count reaches zero and the loop stops.
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "fireloop", 1f, false);
        Assert.False(Playing("fireloop"));
    }

    [Fact]
    public void InGameSettings_PauseOnlyWhileOpen_KeepThePlayersPause_SoundToggleSwitchesBoth()
    {
        Battle();
        GameSceneButtons buttons = Object.FindObjectOfType<GameSceneButtons>();
        TestKit.Click("TutorialNext", "TutorialNext", "TutorialNext", "GameSettingsButton");
        Assert.True(buttons.IsGamePaused);
        TestKit.Click("GameSettingsClose");
        Assert.False(buttons.IsGamePaused);
        // Pausing by hand before opening settings means closing them leaves the game paused.
        TestKit.Click("PauseButton", "GameSettingsButton", "GameSettingsClose");
        Assert.True(buttons.IsGamePaused);

        // The in-game toggle switches off music and sound together and shows the off sprite.
        TestKit.Click("SoundToggle");
        Assert.Equal(0, PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE));
        Assert.Equal(0, PlayerPrefs.GetInt(AudioManager.SOUNDPREFS_ENABLE));
        Assert.Equal("sound_off", GameObject.Find("SoundToggle").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void BattleHints_EarlyTapIgnored_TutorialPagesThenCloseAndResume()
    {
        TestKit.Start();
        // At 4.5 s the hint ignores a tap; the second tap comes two seconds later and removes it.
        Engine.Run(4.5f);
        TestKit.Click("TowerHint");
        Assert.NotNull(GameObject.Find("TowerHint"));
        TestKit.Click("TowerHint");
        Assert.Null(GameObject.Find("TowerHint"));

        Engine.Run(2);
        // Two seconds after that the battle tutorial is up and the game is paused until its third
        // page is passed.
        Assert.True(Object.FindObjectOfType<GameSceneButtons>().IsGamePaused);
        TestKit.Click("TutorialNext");
        Assert.NotNull(GameObject.Find("towerTutorial"));
        TestKit.Click("TutorialNext", "TutorialNext");
        Assert.Null(GameObject.Find("BattleTutorial"));
        Assert.False(Object.FindObjectOfType<GameSceneButtons>().IsGamePaused);
    }

    [Fact]
    public void OptionsWindow_LanguageFromTheButtonsName_KeptForTheNextStart_NewPlayerGetsNoUpdateBonus()
    {
        TestKit.Menu();
        // A first-time player has no stored version to compare against, so no update panel and no
        // bonus gold.
        Assert.Null(GameObject.Find("UpdateClose"));
        Assert.Equal(GameData.StartGold, Player.Gold);

        // The language is taken from the button that was tapped; the choice survives a restart,
        // and English is stored as "en".
        TestKit.Click("OptionsButton", "RussinButton");
        Assert.Equal("ru", LocalizationManager.CurrentLanguageCode);
        TestKit.Restart();
        Engine.Run(3);
        Assert.Equal("ru", LocalizationManager.CurrentLanguageCode);
        TestKit.Click("OptionsButton", "EnglishButton");
        Assert.Equal("en", PlayerPrefs.GetString("LANGUAGE"));
    }
}
