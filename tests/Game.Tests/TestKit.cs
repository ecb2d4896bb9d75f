using System;
using System.Collections;
using System.IO;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the host does, on its own empty PlayerPrefs file and Messenger table.</summary>
public static class TestKit
{
    /// <summary>A fresh engine with no scene: for tests that build their own objects.</summary>
    public static void Reset()
    {
        PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
        ClearMessenger();
        Engine.Reset();
        I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
        // The ad and sign-in services live on through Engine.Reset (no OnDestroy): earlier tests' panels would stay
        // subscribed to the ad and their achievements reported. A new run of the game starts without both.
        foreach (string e in new[] { "OnAdLoaded", "OnAdRewarded" })
            typeof(RewardBasedVideoAd).GetField(e, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(RewardBasedVideoAd.Instance, null);
        ((IDictionary)typeof(Social).GetField("progress", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
    }

    /// <summary>The host's start (boot scene) on empty PlayerPrefs.</summary>
    public static void Start()
    {
        Reset();
        Scenes.Start();
    }

    /// <summary>The host's start again on the same PlayerPrefs (a second run of the game).</summary>
    public static void Restart()
    {
        ClearMessenger();
        Scenes.Start();
    }

    /// <summary>A saved game (first run, then a second start) in the main menu; <paramref name="before"/> edits the save first.</summary>
    public static void Menu(Action before = null)
    {
        Start();
        Engine.Run(1);
        before?.Invoke();
        PlayerPrefs.Save();
        Restart();
        Engine.Run(3);
    }

    /// <summary>Taps each named button in turn, as the host's click does, with two seconds after each.</summary>
    public static void Click(params string[] names)
    {
        foreach (string name in names)
        {
            Program.Execute(new[] { "click", name });
            Engine.Run(2);
        }
    }

    /// <summary>Presses the named button, holds it for <paramref name="seconds"/> and lets go, as the host's press and release do.</summary>
    public static void Hold(string name, float seconds)
    {
        Program.Execute(new[] { "press", name });
        Engine.Run(seconds);
        Program.Execute(new[] { "release", name });
    }

    static void ClearMessenger()
    {
        Type table = typeof(Messenger).Assembly.GetType("MessengerInternal");
        ((IDictionary)table.GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }
}
