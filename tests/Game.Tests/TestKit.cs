using System;
using System.Collections;
using System.IO;
using System.Reflection;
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

    static void ClearMessenger()
    {
        Type table = typeof(Messenger).Assembly.GetType("MessengerInternal");
        ((IDictionary)table.GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }
}
