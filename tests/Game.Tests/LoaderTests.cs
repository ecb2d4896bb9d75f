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
        foreach (var e in new[] { "game_start", "hide_loading_view", "SoulTakenFromCore", "soul_die" }) { var n = e; Messenger.AddListener(n, () => log.Add(Time.time + " " + n)); }
        Messenger<LOADING_ITEMS>.AddListener("item_is_loaded", x => log.Add("item " + x));
        Messenger<int, bool>.AddListener("new_wave_start", (x, y) => log.Add(Time.time + " new_wave_start " + x + " " + y));
        Messenger<UnitBase, SoulAI>.AddListener("SoulLost", (x, y) => log.Add(Time.time + " SoulLost"));
        Messenger<UnitBase>.AddListener("UnspawnStart", x => log.Add(Time.time + " UnspawnStart"));
        Messenger<IBaseInfo>.AddListener("Object_Spawn_Start", x => log.Add(Time.time + " spawn " + ((Component)x).transform.position));
        Messenger<int, int>.AddListener("end_game_event", (x, y) => log.Add(Time.time + " end_game " + x + " " + y));
        Engine.Run(5);
        var units = GameObject.Find("UnitsMap");
        for (int i = 0; i < 30; i++)
        {
            Engine.Run(2);
            foreach (var u in units.GetComponentsInChildren<UnitBase>().Take(1)) { var a = u.GetComponent<UnityEngine.AI.NavMeshAgent>(); var ai = u.GetComponent<FSMAI>(); System.Console.WriteLine("agent en=" + a.enabled + " stop=" + a.isStopped + " has=" + a.hasPath + " sp=" + a.speed + " ai=" + ai?.CurrentState + " path=" + u.GetComponent<Movement>().Path); }
            System.Console.WriteLine("t=" + Time.time + " " + string.Join(" ", units.GetComponentsInChildren<UnitBase>().Select(u => u.transform.position.z.ToString("0.0") + (u.IsExitMove ? "x" : ""))));
        }
        foreach (var l in log) System.Console.WriteLine(l);
    }
}
