using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoaderTests
{
    [Fact]
    public void Scratch()
    {
        TestKit.Start();
        if (DataHolder.Link == null)
        {
            var dh = new GameObject("DataHolder").AddComponent<DataHolder>();
            dh.mission = ScriptableObject.CreateInstance<Mission>();
            dh.mission.LevelName = "Level_1";
        }
        var log = new List<string>();
        Messenger<LOADING_ITEMS>.AddListener("item_is_loaded", x => log.Add("item " + x));
        Messenger.AddListener("game_start", () => log.Add("game_start"));
        SceneManager.LoadScene(Mission.BattleSceneNameTerran);
        Engine.Run(1);
        foreach (var l in log) System.Console.WriteLine(l);
        foreach (var g in Engine.GameObjects.Where(g => g.transform.parent == null)) System.Console.WriteLine(g.name + " " + g.activeInHierarchy);
        Engine.Run(10);
        System.Console.WriteLine("units: " + GameObject.Find("UnitsMap").transform.childCount);
    }
}
