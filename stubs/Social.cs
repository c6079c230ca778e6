// Stand-in for the platform's social services (UnityEngine.Social: leaderboards and achievements,
// Google Play Games on the phone). Not the service; a plain stand-in that keeps each board's best
// score and each achievement's progress in memory and prints what is reported and shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        // The active platform; tests read it (or put a fresh one in place).
        public static Local Active { get; set; } = new Local();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementId, progress, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class Local
    {
        readonly SortedDictionary<string, long> bestScores = new SortedDictionary<string, long>();
        readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        public long BestScore(string board)
        {
            return bestScores.TryGetValue(board, out long best) ? best : 0;
        }

        public double Progress(string achievementId)
        {
            return progress.TryGetValue(achievementId, out double p) ? p : 0;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social: score " + score + " reported to " + board);
            if (!bestScores.TryGetValue(board, out long best) || score > best) bestScores[board] = score;
            callback?.Invoke(true);
        }

        public void ReportProgress(string achievementId, double value, Action<bool> callback)
        {
            Debug.Log("Social: achievement " + achievementId + " progress " + value.ToString(CultureInfo.InvariantCulture));
            progress[achievementId] = Math.Max(value, Progress(achievementId));
            callback?.Invoke(true);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboards");
            foreach (var pair in bestScores) Debug.Log("  " + pair.Key + ": " + pair.Value);
        }
    }
}
