using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The event bus's rules that every panel and battle object rest on, and the route distances units are sorted by.</summary>
public class CoreRulesTests
{
    [Fact]
    public void ListenerHearsArgumentsUntilRemoved()
    {
        TestKit.Reset();
        var heard = new List<string>();
        Callback<string, int> listener = (s, i) => heard.Add(s + i);
        Messenger<string, int>.AddListener("ev", listener);
        Messenger<string, int>.Broadcast("ev", "a", 1);
        Messenger<string, int>.RemoveListener("ev", listener);
        Messenger<string, int>.Broadcast("ev", "b", 2);
        Assert.Equal(new[] { "a1" }, heard);
    }

    [Fact]
    public void OtherSignatureIsRefused()
    {
        TestKit.Reset();
        Messenger<int>.AddListener("ev", i => { });
        Assert.Throws<ListenerException>(() => Messenger<string>.AddListener("ev", s => { }));
        Assert.Throws<BroadcastException>(() => Messenger<string>.Broadcast("ev", "x"));
        Assert.Throws<BroadcastException>(() => Messenger.Broadcast("ev"));
    }

    [Fact]
    public void OnlyRequireListenerNeedsAListener()
    {
        TestKit.Reset();
        Assert.Throws<BroadcastException>(() => Messenger<int>.Broadcast("nobody", 1, MessengerMode.REQUIRE_LISTENER));
        Messenger<int>.Broadcast("nobody", 1, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<int>.Broadcast("nobody", 1);
        Callback listener = () => { };
        Messenger.AddListener("gone", listener);
        Messenger.RemoveListener("gone", listener);
        Assert.Throws<BroadcastException>(() => Messenger.Broadcast("gone", MessengerMode.REQUIRE_LISTENER));
    }

    [Fact]
    public void ListenerRemovingItselfDuringBroadcast()
    {
        TestKit.Reset();
        var heard = new List<string>();
        Callback first = null;
        first = () => { heard.Add("first"); Messenger.RemoveListener("ev", first); };
        Messenger.AddListener("ev", first);
        Messenger.AddListener("ev", () => heard.Add("second"));
        Messenger.Broadcast("ev");
        Messenger.Broadcast("ev");
        Assert.Equal(new[] { "first", "second", "second" }, heard);
    }

    [Fact]
    public void PathDistancesAlongThePoints()
    {
        TestKit.Reset();
        MyPath path = new GameObject("Path").AddComponent<MyPath>();
        path.BasePath = Points(new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10));
        path.ExitPath = Points(new Vector3(10, 0, 10), new Vector3(10, 0, 30));
        Vector3 onSecond = new Vector3(12, 0, 5);
        Vector3 onExit = new Vector3(9, 0, 20);

        Assert.Equal(20f, path.GetCoreDistance(), 3);
        Assert.Equal(15f, path.GetCoreDistance(onSecond), 3);
        Assert.Equal(5f, path.GetRemainingDistance(onSecond, false), 3);
        Assert.Equal(10f, path.GetRemainingDistance(onExit, true), 3);
        Assert.Equal(15f, path.GetDistance(onSecond, onExit, false, true), 3);
        Assert.Equal(15f, path.GetDistance(onExit, onSecond, true, false), 3);
    }

    static List<Transform> Points(params Vector3[] positions)
    {
        var points = new List<Transform>();
        foreach (Vector3 p in positions)
        {
            Transform t = new GameObject("Point").transform;
            t.position = p;
            points.Add(t);
        }
        return points;
    }
}

/// <summary>A scene of the objects one test needs, on a fresh engine in English, loaded as the player loads a scene.</summary>
static class RulesScene
{
    public static void Load(Action build)
    {
        TestKit.Reset();
        I2.Loc.LocalizationManager.CurrentLanguageCode = PlayerDataHolder.language_en;
        Engine.AddScene("RulesTest", 90, build);
        SceneManager.LoadScene("RulesTest");
        Engine.Frame();
    }

    /// <summary>A serialized private link of a component, as the editor set it.</summary>
    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
}
