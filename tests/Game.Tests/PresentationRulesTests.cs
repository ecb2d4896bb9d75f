/*
 * Checks, inside a bare scene built by RulesScene.Load, two things the player perceives: the
 * planet description panel and the sound on/off switch. The first check sets the panel's text from
 * a race and index, then times its slide in and out against the engine's clock. The second check
 * puts a single clip into the AudioManager's private list and plays it through the Play_sound
 * message. It then shows that the SoundController's click both stops the playing source and blocks
 * later requests until it is clicked again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>What the player sees and hears: a panel's texts and tweens, and the sound setting.</summary>
public class PresentationRulesTests
{
    [Fact]
    public void PlanetDescriptionTextsAndSlide()
    {
        PlanetDescription panel = null;
        // The panel is added inside the load callback, so the local is only set once Load has run
        // it.
        RulesScene.Load(() => panel = SceneKit.Add<PlanetDescription>("PlanetDescription"));
        // The slide is measured on mainWidget's transform and the fade on transparentWidget's
        // alpha, both read from the panel's private fields by name.
        Transform main = RulesScene.Field<UIWidget>(panel, "mainWidget").transform;
        UIWidget shade = RulesScene.Field<UIWidget>(panel, "transparentWidget");

        // Terran race with index 0 gives the title "First planet" and the terran description text.
        panel.Init(Race.TERRAN, 0);
        Assert.Equal("Planet: First planet\nRace: Terrans", RulesScene.Field<UILabel>(panel, "titleLabel").text);
        Assert.Equal("The terran army walks the roads of this planet.", RulesScene.Field<UILabel>(panel, "descriptionLabel").text);

        panel.Show(true, 0.5f);
        // A quarter second into a half-second slide, x must lie strictly between the ends 0 and
        // -100, so a jump straight to the end would fail.
        Engine.Run(0.25f);
        Assert.InRange(main.localPosition.x, -99f, -1f);
        // After a further second the tween is past its 0.5 s, so x has settled at -100 within
        // three decimals and the shade is fully opaque.
        Engine.Run(1f);
        Assert.Equal(-100f, main.localPosition.x, 3);
        Assert.Equal(1f, shade.alpha, 3);

        panel.Show(false, 0.5f);
        // Hiding slides back to x 0, clears the shade and also deactivates the panel's GameObject.
        Engine.Run(0.6f);
        Assert.Equal(0f, main.localPosition.x, 3);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(0f, shade.alpha, 3);
    }

    [Fact]
    public void SoundPlaysOnlyWhileTheSettingAllows()
    {
        AudioManager audio = null;
        SoundController toggle = null;
        RulesScene.Load(() =>
        {
            audio = SceneKit.Add<AudioManager>("AudioManager");
            // The clip list is written by reflection before SoundController is added, so "shot"
            // can be found by name once the toggle exists: a one-second mono clip of 44100
            // samples.
            typeof(AudioManager).GetField("clips", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(audio, new List<AudioClip> { AudioClip.Create("shot", 44100, 1, 44100, false) });
            toggle = SceneKit.Add<SoundController>("SoundController");
        });

        Messenger<string, float>.Broadcast("Play_sound", "shot", 1f);
        AudioSource source = audio.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);

        // A single click both stops the source that is already playing and mutes what comes after.
        toggle.Click();
        Assert.False(source.isPlaying);
        Messenger<string, float>.Broadcast("Play_sound", "shot", 1f);
        Assert.False(source.isPlaying);

        // A second click turns sound back on, so the next request plays again.
        toggle.Click();
        Messenger<string, float>.Broadcast("Play_sound", "shot", 1f);
        Assert.True(source.isPlaying);
    }
}
