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
        var log = new List<string>();
        TestKit.Start();
        Messenger<LOADING_ITEMS>.AddListener("item_is_loaded", x => log.Add("item " + x));
        Messenger.AddListener("game_start", () => log.Add("game_start"));
        for (int i = 0; i < 10; i++)
        {
            Engine.Run(1);
            System.Console.WriteLine("t=" + Time.time + " scene=" + SceneManager.GetActiveScene().name);
        }
        foreach (var l in log) System.Console.WriteLine(l);
        foreach (var g in Engine.GameObjects.Where(g => g.transform.parent == null)) System.Console.WriteLine(g.name + " " + g.activeInHierarchy);
        Engine.Run(10);
        System.Console.WriteLine("units: " + GameObject.Find("UnitsMap")?.transform.childCount);
    }
}
