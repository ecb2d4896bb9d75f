/*
 * Drives the game's boot and checks where it ends up. Each test uses TestKit and Engine to start,
 * restart or reset the game, then lets frames run. It then reads the active scene, the raw
 * PlayerPrefs entries and the static Link objects of PlayerDataHolder and DataHolder. Values
 * written before a TestKit.Restart only pass the later asserts if they were saved to PlayerPrefs
 * and read back on the next boot.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J1 and J2: the boot on empty and on saved PlayerPrefs, and the start-data rules they rest on.</summary>
public class BootTests
{
    /// <summary>
    /// Resolves the label by its object name through GameObject.Find, so it only works while the
    /// scene holding that object is active.
    /// </summary>
    static UILabel Label(string name) => GameObject.Find(name).GetComponent<UILabel>();

    [Fact]
    public void FirstRun_SavesStartData_AndStartsMissionOneThroughLoading()
    {
        TestKit.Start();
        // A single frame is enough to reach the loading scene, show the hint and write the start
        // data; the battle scene only follows after Engine.Run(4).
        Engine.Frame();

        Assert.Equal(Mission.TestLoadingScene, SceneManager.GetActiveScene().name);
        Assert.Contains("Build your first towers next to the path\nand start the wave.", Label("hintLabel").text);
        Assert.Equal(GameData.StartGold, PlayerPrefs.GetInt(PlayerDataHolder.KEY_GOLD));
        Assert.Equal(GameData.StartCrystals, PlayerPrefs.GetInt(PlayerDataHolder.KEY_VIP_GOLD));
        Assert.Contains("\"DamageUp_1\"", PlayerPrefs.GetString(PlayerDataHolder.KEY_MODULES));
        Assert.Contains("\"AOEBurn_1\"", PlayerPrefs.GetString(PlayerDataHolder.KEY_PROTOTYPES));
        // The skills entry is two parallel arrays: keys 0, 2 and 1 pair with levels 1, 0 and 0, so
        // only the first-listed skill starts at level 1.
        Assert.Equal("{\"Keys\":[0,2,1],\"Values\":[1,0,0]}", PlayerPrefs.GetString(PlayerDataHolder.KEY_SKILLS));
        Assert.Equal("en", PlayerPrefs.GetString("LANGUAGE"));

        Engine.Run(4);
        Assert.Equal(Mission.BattleSceneNameTerran, SceneManager.GetActiveScene().name);
        Assert.Equal("Level_1", DataHolder.Link.mission.LevelName);
    }

    [Fact]
    public void SavedGame_ReadsProgressBack_AndOpensMainMenu()
    {
        TestKit.Start();
        Engine.Run(1);
        // Gold and a three-star result for mission 1 are changed after the first boot.
        PlayerDataHolder.Link.AddGoLd(250);
        PlayerDataHolder.Link.MissionComlite(1, 3);

        TestKit.Restart();
        Engine.Run(2);

        Assert.Equal(Mission.MainMenuScene, SceneManager.GetActiveScene().name);
        Assert.True(PlayerDataHolder.Link.IsLoaded);
        // Worked number: the restarted player holds the start gold plus the 250 added before the
        // restart.
        Assert.Equal(GameData.StartGold + 250, PlayerDataHolder.Link.Gold);
        Assert.Equal(3, PlayerDataHolder.Link.GetMissionStarsByLevel(1));
        Assert.Equal(GameData.StartConsumables, PlayerDataHolder.Link.ConsumableItems);
        // The planet's progress label counts stars earned on its missions; mission 1's three stars
        // give the "3" here.
        Assert.Equal("3/30", GameObject.Find("Planet0").GetComponentsInChildren<UILabel>().Single(l => l.name == "progress").text);
        Assert.Equal((GameData.StartGold + 250).ToString(), Label("goldLabel").text);
        Assert.Equal(GameData.StartCrystals.ToString(), Label("crystalLabel").text);
    }

    /// <summary>CLEAR_START picks the branch: missing, old keys are wiped and start data written; 0, missing keys fall back to start data.</summary>
    [Fact]
    public void ClearStart_DecidesBetweenWipeAndLoad()
    {
        // With no CLEAR_START key, a restart must drop both the saved gold of 999 and the unknown
        // key, so the wipe branch clears every old entry.
        TestKit.Reset();
        PlayerPrefs.SetInt(PlayerDataHolder.KEY_GOLD, 999);
        PlayerPrefs.SetInt("stale_key", 1);
        PlayerPrefs.Save();
        TestKit.Restart();
        Assert.Equal(GameData.StartGold, PlayerDataHolder.Link.Gold);
        Assert.False(PlayerPrefs.HasKey("stale_key"));

        TestKit.Reset();
        // With CLEAR_START at 0 and nothing else saved, the load branch opens the menu with gold
        // and mission 1's stars at 0, while prototype 0 still comes unlocked.
        PlayerPrefs.SetInt(PlayerDataHolder.KEY_CLEAR_START, 0);
        PlayerPrefs.Save();
        TestKit.Restart();
        Engine.Run(1);
        Assert.Equal(Mission.MainMenuScene, SceneManager.GetActiveScene().name);
        Assert.Equal(0, PlayerDataHolder.Link.Gold);
        Assert.Equal(0, PlayerDataHolder.Link.Missions[1]);
        Assert.False(PlayerDataHolder.Link.Prototypes[0].isLock);
    }

    /// <summary>Back in the menu after a battle, the menu's second data object removes itself; the first keeps the progress.</summary>
    [Fact]
    public void LaterMenu_KeepsTheFirstDataObject()
    {
        TestKit.Start();
        Engine.Run(4);
        DataHolder first = DataHolder.Link;
        PlayerDataHolder.Link.AddCrystals(7);

        // Loading the menu scene again brings a second DataHolder; after one frame the first
        // instance is still Link and it is the only one left.
        SceneManager.LoadScene(Mission.MainMenuScene);
        Engine.Run(1);

        Assert.Equal(Mission.MainMenuScene, SceneManager.GetActiveScene().name);
        Assert.Same(first, DataHolder.Link);
        Assert.Single(Object.FindObjectsOfType<DataHolder>());
        Assert.Equal(1, PlayerPrefs.GetInt("new_game"));
        // Crystals added during the battle survive the scene change because the kept object holds
        // them.
        Assert.Equal(GameData.StartCrystals + 7, PlayerDataHolder.Link.Crystals);
    }
}
