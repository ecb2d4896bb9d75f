/*
 * Checks how a mission's battle map is built and played. StartMission2 boots into mission 1, then
 * loads the second entry of GameData.Missions the way the map's mission button does. Tests
 * register Messenger listeners before running the engine, so counters and logs record the events
 * in the order they were broadcast. The asserts cover the built path and drop zones, the soul
 * counts at the core, the loader's event order, path distances, hard-mode scaling and a level with
 * no data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The battle-map loader (MapCreator) builds the mission's level and starts the battle (J4); waves walk it (J7).</summary>
public class LoaderTests
{
    /// <summary>
    /// GetComponentsInChildren without an argument skips inactive objects, so only active units
    /// under UnitsMap are counted.
    /// </summary>
    static UnitBase[] Units() => GameObject.Find("UnitsMap").GetComponentsInChildren<UnitBase>();

    /// <summary>
    /// Passing true includes inactive children, so souls lying inactive at the core still count.
    /// </summary>
    static int SoulsAtCore() => GameObject.Find("Core").GetComponentsInChildren<SoulAI>(true).Length;

    /// <summary>
    /// The first run enters mission 1, whose tutorial and hint hold the battle; mission 2 is then loaded as the
    /// map's mission button does: its battle starts about 3 s later and its first wave 5 s after that.
    /// </summary>
    static void StartMission2()
    {
        TestKit.Start();
        Engine.Run(4);
        // Missions is zero-based: index 0 is the mission 1 that the first run enters, so index 1
        // is mission 2.
        DataHolder.Link.LoadMission(GameData.Missions[1]);
    }

    [Fact]
    public void J4_TheMissionsLevelIsBuiltAndWaveOneSpawns()
    {
        StartMission2();
        // Ten units of run time cover the roughly 3 s until the battle starts, the 5 s until wave
        // one, and a margin.
        Engine.Run(10);

        Assert.Equal(Mission.BattleSceneNameTerran, SceneManager.GetActiveScene().name);
        MyPath path = Object.FindObjectOfType<SpawnManager>().path.Single();
        Assert.Equal(new[] { "PointOfPath_upSpawn", "PointOfPath", "PointOfPath_down" }, path.BasePath.Select(t => t.name));
        // There are four drop areas; only the first two lock a path point, and the
        // null-conditional keeps the other two as null.
        Assert.Equal(new[] { "sP00", "sP01", null, null }, DropZonesController.Link.dropAreaList.Select(d => d.lockPathPoint?.name));
        Assert.Equal(10, SoulsAtCore());
        Assert.Equal(100, EnergyGenerator.Link.Energy);
        Assert.Contains(Resources.FindObjectsOfTypeAll<TowerProtatypeView>(), card => card.Cost > 0);
        Assert.Null(GameObject.Find("LoadingPanelView"));
        Assert.Equal(3, Units().Length);
        // Every spawned unit must move along the same single path that the spawn manager holds.
        Assert.All(Units(), u => Assert.Same(path, u.GetComponent<Movement>().Path));
    }

    [Fact]
    public void J7_UnitsCarrySoulsFromTheCoreToTheExit_AndTheNextWaveComesEarlyOnClick()
    {
        StartMission2();
        int taken = 0, lost = 0;
        var waves = new List<int>();
        Messenger.AddListener("SoulTakenFromCore", () => taken++);
        Messenger<UnitBase, SoulAI>.AddListener("SoulLost", (u, s) => lost++);
        Messenger<int, bool>.AddListener("new_wave_start", (wave, last) => waves.Add(wave));

        // After 20 units of run time, each of the three wave-one units has taken a soul and turned
        // toward the exit.
        Engine.Run(20);
        Assert.Equal(3, taken);
        Assert.Equal(3, Units().Count(u => u.IsExitMove && u.HaveSoul));

        // Ten more units later the three carriers have left and lost their souls, so the core
        // holds 10 - 3 = 7.
        Engine.Run(10);
        Assert.Equal(3, lost);
        Assert.Empty(Units());
        Assert.Equal(7, SoulsAtCore());

        // SendMessage calls the button's OnClick; after one frame, wave 2 has been broadcast right
        // after wave 1, ahead of its timer.
        GameObject.Find("NextWaveButton").SendMessage("OnClick");
        Engine.Frame();
        Assert.Equal(new[] { 1, 2 }, waves);
    }

    [Fact]
    public void TheLoaderTellsThePartsThenTheDataThenStartsAndOpensTheCurtain()
    {
        StartMission2();
        var log = new List<string>();
        Messenger<LOADING_ITEMS>.AddListener("item_is_loaded", item => log.Add(item.ToString()));
        Messenger<List<Prototype>>.AddListener("prototype_ready", list => log.Add("prototypes " + list.Count));
        Messenger<int>.AddListener("set_start_energy", energy => log.Add("energy " + energy));
        Messenger<int>.AddListener("set_max_soul", souls => log.Add("souls " + souls));
        Messenger.AddListener("game_start", () => log.Add("game_start"));
        Messenger.AddListener("hide_loading_view", () => log.Add("hide_loading_view"));

        // The listeners are added after LoadMission, so the log holds only mission 2's loading
        // sequence.
        Engine.Run(5);

        // The five map parts report first, then the five prototypes, start energy 100 and 10
        // souls; the parse marker comes before game_start, and the loading view is hidden last.
        Assert.Equal(new[] { "Map", "Core", "Path", "DopPath", "DropZones", "prototypes 5", "energy 100", "souls 10",
            "GAME_DATA_PARSED", "game_start", "hide_loading_view" }, log);
    }

    [Fact]
    public void DistancesRunAlongTheBuiltPath_BaseThenExit()
    {
        StartMission2();
        Engine.Run(5);
        MyPath path = Object.FindObjectOfType<MyPath>();

        // Worked numbers: the core lies 40 along the path; a point at z = 30 has 30 left on the
        // base route and 10 on the exit route. From that same point back to itself, the base route
        // followed by the exit route still measures 60, because distances run along the path and
        // not in a straight line.
        Assert.Equal(40f, path.GetCoreDistance(), 3);
        Assert.Equal(30f, path.GetRemainingDistance(new Vector3(1, 0, 30), false), 3);
        Assert.Equal(10f, path.GetRemainingDistance(new Vector3(1, 0, 30), true), 3);
        Assert.Equal(60f, path.GetDistance(new Vector3(0, 0, 30), new Vector3(0, 0, 30), false, true), 3);
    }

    [Fact]
    public void HardModeTriplesStartEnergyAndUnitHealth()
    {
        TestKit.Start();
        Engine.Run(4);
        PlayerDataHolder.Link.HardModIsActiv = true;
        DataHolder.Link.LoadMission(GameData.Missions[1]);
        Engine.Run(10);

        // 300 is three times the 100 start energy seen in J4, and every unit spawns with 120 max
        // HP.
        Assert.Equal(300, EnergyGenerator.Link.Energy);
        Assert.NotEmpty(Units());
        Assert.All(Units(), u => Assert.Equal(120f, u.MaxHP));
    }

    [Fact]
    public void AMissionWithoutLevelDataStartsNoBattle()
    {
        TestKit.Start();
        bool started = false;
        Messenger.AddListener("game_start", () => started = true);
        // Mission 1 is the first run's mission; renaming its level to one with no data must stop
        // the loader before any battle begins.
        GameData.Missions[0].LevelName = "Level_none";

        // Twelve units is longer than the other tests need to reach game_start, so a missing
        // broadcast here means the battle never starts.
        Engine.Run(12);

        Assert.False(started);
        Assert.Null(Object.FindObjectOfType<MyPath>());
        Assert.Empty(Units());
    }
}
