// Stand-in for Unity's Social API: sign-in always succeeds; achievement progress and scores are kept in memory and printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(progress.Select(p => (IAchievement)new Achievement(p.Key, p.Value)).ToArray());
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!localUser.authenticated)
            {
                callback(false);
                return;
            }
            Social.progress.TryGetValue(achievementID, out var old);
            Social.progress[achievementID] = Math.Max(old, progress);
            Debug.Log("Social: achievement " + achievementID + " at " + Social.progress[achievementID] + "%");
            callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!localUser.authenticated)
            {
                callback(false);
                return;
            }
            scores[board] = score;
            Debug.Log("Social: score " + score + " on " + board);
            callback(true);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social: achievements " + string.Join(", ", progress.Select(p => p.Key + " " + p.Value + "%")));
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboards " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)));
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social: signed in");
                callback(true);
            }
        }

        class Achievement : IAchievement
        {
            public Achievement(string id, double percentCompleted)
            {
                this.id = id;
                this.percentCompleted = percentCompleted;
            }

            public string id { get; }
            public double percentCompleted { get; }
            public bool completed => percentCompleted >= 100.0;
        }
    }
}
