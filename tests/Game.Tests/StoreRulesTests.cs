/*
 * Checks that the free chest shows its state from a time server's answer and marks an error when
 * there is none. A local TimeServer stands in for the remote host through the WWW_HOST_MAP
 * variable, and the last chest update is set three hours back. The chest's day, count and
 * countdown are then checked against that time. Once the server and the mapping are removed, a
 * second chest must fall back to day -1, show the connection error and show the empty sprite.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The outside service the free chest rests on: the server time.</summary>
public class StoreRulesTests
{
    [Fact]
    public void FreeChestReadsTheServerTime()
    {
        // Port 0 lets TimeServer pick a free port, which is then put into the host map.
        int port = TimeServer.Start(0);
        Environment.SetEnvironmentVariable("WWW_HOST_MAP", "time100.ru=127.0.0.1:" + port);
        try
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The last update is stored in seconds three hours earlier, before the chest is added,
            // so the chest reads it when it starts.
            TimeChestPresenter chest = LoadChest(() => PlayerPrefs.SetString("LAST_CHESTS_UPDATE", (now - 3 * 3600).ToString()));
            // The day is whole days since the Unix epoch, e.g. 172800 seconds gives day 2.
            Assert.Equal(now / 86400, chest.currentDay);
            Assert.Equal("0/2", RulesScene.Field<UILabel>(chest, "quantityLabel").text);
            // The countdown must read 05:00:00 or a few seconds less, which allows for the time
            // the request took.
            Assert.Matches("^0(4:59:5.|5:00:00)$", RulesScene.Field<UILabel>(chest, "cdLabel").text);
            Assert.False(RulesScene.Field<UISprite>(chest, "connectionError").gameObject.activeSelf);
        }
        finally
        {
            TimeServer.Stop();
            // Clearing the mapping in finally means the offline chest below, and later checks, get
            // no local server even if an assert failed.
            Environment.SetEnvironmentVariable("WWW_HOST_MAP", null);
        }

        TimeChestPresenter offline = LoadChest(() => { });
        Assert.Equal(-1, offline.currentDay);
        Assert.True(RulesScene.Field<UISprite>(offline, "connectionError").gameObject.activeSelf);
        Assert.Equal("chests_empty", RulesScene.Field<UISprite>(offline, "chestSprite").spriteName);
    }

    /// <summary>The chest in a fresh scene, frames run until its time request has been answered.</summary>
    static TimeChestPresenter LoadChest(Action prefs)
    {
        TimeChestPresenter chest = null;
        RulesScene.Load(() =>
        {
            prefs();
            chest = SceneKit.Add<TimeChestPresenter>("TimeChest");
        });
        UILabel quantity = RulesScene.Field<UILabel>(chest, "quantityLabel");
        // Runs up to 200 frames with a 10 ms pause each, about two seconds, until the quantity
        // label gets text; if it never does, the chest is returned anyway and the asserts report
        // it.
        for (int i = 0; i < 200 && string.IsNullOrEmpty(quantity.text); i++)
        {
            Engine.Frame();
            Thread.Sleep(10);
        }
        return chest;
    }
}
