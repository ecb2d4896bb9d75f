// Stand-in for Google Play Games' PlayGamesPlatform: signs in through UnityEngine.Social (which always succeeds); unlocks go there too, increments are kept here and printed.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        readonly Dictionary<string, int> steps = new Dictionary<string, int>();

        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        /// <summary>
        /// The configuration is ignored; a fresh instance simply replaces the old one.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
        }

        // Social already answers as this platform.
        public static void Activate()
        {
        }

        public ILocalUser localUser => Social.localUser;

        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            Social.localUser.Authenticate(ok => callback(ok, ok ? string.Empty : "sign-in failed"));
        }

        public void UnlockAchievement(string achievementID, Action<bool> callback)
        {
            Social.ReportProgress(achievementID, 100.0, callback);
        }

        /// <summary>
        /// Steps are only summed in this dictionary and logged, never sent on or turned into an
        /// unlock, unlike the real platform.
        /// </summary>
        public void IncrementAchievement(string achievementID, int stepsToIncrement, Action<bool> callback)
        {
            if (!localUser.authenticated)
            {
                callback(false);
                return;
            }
            steps.TryGetValue(achievementID, out var old);
            steps[achievementID] = old + stepsToIncrement;
            Debug.Log("PlayGames: achievement " + achievementID + " at " + steps[achievementID] + " steps");
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            Social.ShowAchievementsUI();
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
