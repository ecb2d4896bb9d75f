using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The event bus's error path: a listener or broadcast of another signature than the event's is refused.</summary>
public class CoreRulesTests
{
    [Fact]
    public void OtherSignatureIsRefused()
    {
        TestKit.Reset();
        Messenger<int>.AddListener("ev", i => { });
        Assert.Throws<ListenerException>(() => Messenger<string>.AddListener("ev", s => { }));
        Assert.Throws<BroadcastException>(() => Messenger<string>.Broadcast("ev", "x"));
        Assert.Throws<BroadcastException>(() => Messenger.Broadcast("ev"));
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
