using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ToolTests
{
    /// <summary>
    /// J23: the map laid out in the editor scene, saved by MapHolder into the first level's LevelData, is built back
    /// by the battle's loader with the same objects, paths, extra paths and plots.
    /// </summary>
    [Fact]
    public void EditedLevelIsBuiltBackByTheLoader()
    {
        TestKit.Start();
        SceneManager.LoadScene(ToolScenes.EditorScene);
        Engine.Frame();
        var finder = Object.FindObjectOfType<FindPrefabRoot>();
        finder.GetAllObject();
        Object.FindObjectOfType<MapHolder>().SaveToLevelObject();
        var edited = Layout(finder.WhenceMap.transform, finder.WhencePath.transform, finder.DopPathTarget.transform, finder.WhenseDropZones.transform);

        SceneManager.LoadScene(Mission.BattleSceneNameTerran);
        Engine.Frame();
        Transform map = GameObject.Find("MapCreator").transform;
        Assert.Equal(edited, Layout(map.GetChild(0), map.GetChild(1), map.GetChild(2), Object.FindObjectOfType<DropZonesController>().transform));
    }

    /// <summary>
    /// J22: the balancer, loaded with mission 40 (its shielded units pass the plain towers), builds and upgrades towers in its
    /// battle from the recorded damage table; when a wave takes more souls than it may, it makes that wave easier and replays
    /// the level with it.
    /// </summary>
    [Fact]
    public void J22_TheBalancerPlaysTheLevelAndReplaysItWithAnEasierWave()
    {
        TestKit.Start();
        Engine.Run(4);
        DataHolder.Link.LoadMission(GameData.Missions[39]);
        SceneManager.LoadScene(ToolScenes.BalancerScene, LoadSceneMode.Additive);
        Engine.Run(6);
        float LevelHp() => Object.FindObjectOfType<SpawnManager>().CurrentLevelData.SelectMany(w => w.SpawnDatas).SelectMany(s => s.Units).Sum(u => u?.MaxHp ?? 0);
        float hp = LevelHp();
        Assert.NotEmpty(Object.FindObjectsOfType<TowerBase>());
        int loads = 0;
        SceneManager.sceneLoaded += (scene, mode) => loads++;

        Engine.Run(100);
        Assert.Equal(1, loads);
        Assert.True(LevelHp() < hp);
    }

    /// <summary>
    /// J22: the wave creator makes packs of the game's units and five waves of them, each about its share of the level's
    /// energy in a series growing by 1.3, and saves them into its wave list.
    /// </summary>
    [Fact]
    public void J22_TheWaveCreatorMakesWavesOfPacksGrowingByItsRatio()
    {
        TestKit.Start();
        SceneManager.LoadScene(ToolScenes.WaveCreatorScene);
        Engine.Frame();
        var creator = Object.FindObjectOfType<WaveCreator>();
        // As its user would: four packs a wave, and a pack of marines for each wave's share (5 energy each) added in turn.
        Set(creator, "maxCountsPack", 4);
        Set(creator, "maxEnergyUnit", 5);
        foreach (int size in new[] { 5, 7, 9, 12, 15 })
        {
            Set(creator, "minNumberOfUnits", size);
            Set(creator, "maxNumberOfUnit", size);
            creator.AddNewPack();
        }
        creator.GenerateLevelData();
        creator.SaveDataToObject();

        var energies = creator.waveScriptableItem.WaveList.Select(w => w.SpawnDatas.Single().Units.Sum(u => u?.Energy ?? 0)).ToList();
        Assert.Equal(5, energies.Count);
        foreach (var (energy, share) in energies.Zip(new[] { 110, 143, 185, 240, 312 }))
            Assert.InRange(energy, share * 0.85, share * 1.1);
    }

    /// <summary>
    /// J24: in the tools' scene the missile flies into the robot, which takes its damage and explodes; the trailer's
    /// P key fades the stealth body in and then gives it back its normal material.
    /// </summary>
    [Fact]
    public void J24_TheMissileBlowsUpTheRobot_AndTheTrailerKeySwitchesTheBody()
    {
        TestKit.Start();
        SceneManager.LoadScene(ToolScenes.ScriptsScene);
        Engine.Run(2);
        Assert.Null(GameObject.Find("Missile"));
        Assert.Equal(0, Object.FindObjectOfType<DestroyRobot>().CurrentPlayerhitpoints);
        Assert.NotNull(GameObject.Find("Explosion"));

        Renderer body = GameObject.Find("StealthBody").GetComponent<Renderer>();
        Input.SetKey(KeyCode.P, true);
        Engine.Frame();
        Input.SetKey(KeyCode.P, false);
        Engine.Run(0.5f);
        Assert.StartsWith("Stealth", body.sharedMaterial.name);
        Engine.Run(2);
        Assert.Equal("Normal", body.sharedMaterial.name);
    }

    /// <summary>Map objects by prefab name, place and scale; path points; the extra path graph; plots with ids and lock points.</summary>
    static List<string> Layout(Transform map, Transform paths, Transform dopPaths, Transform plots)
    {
        string Prefab(Transform t) => t.name.Split(" (")[0] + t.position;
        return Enumerable.Range(0, map.childCount).Select(i => Prefab(map.GetChild(i)) + map.GetChild(i).localScale)
            .Concat(paths.GetComponentsInChildren<MyPath>().SelectMany(p => p.BasePath.Concat(p.ExitPath)).Select(Prefab))
            .Concat(dopPaths.GetComponentsInChildren<PathPoint>().Select(p => p.name + p.Type + p.transform.position + string.Join(",", p.listMovePoints.Select(x => x.name))))
            .Concat(plots.GetComponentsInChildren<DropArea>().Select(d => d.name + d.id + d.transform.position + d.lockPathPoint?.name))
            .OrderBy(x => x).ToList();
    }

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
}
