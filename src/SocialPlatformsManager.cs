/*
 * Sends the player's score, kill count and team wins to three leaderboards through Social, and
 * marks every points achievement whose threshold the score meets; each report's result goes to
 * Reported, which only logs failures.
 */
using UnityEngine;

public class SocialPlatformsManager : MonoBehaviour
{
    public static SocialPlatformsManager instance;

    // Points achievements, each completed once a reported score reaches its threshold.
    static readonly (int points, string id)[] pointsAchievements =
    {
        (200, GPGSIds.achievement_200_points),
        (500, GPGSIds.achievement_500_points),
        (1000, GPGSIds.achievement_1000_points),
        (2500, GPGSIds.achievement_2500_points),
        (5000, GPGSIds.achievement_5000_points),
    };

    void Awake()
    {
        instance = this;
    }

    public void SendHighscore(int score)
    {
        Social.ReportScore(score, GPGSIds.leaderboard_score_list, Reported);
        foreach (var achievement in pointsAchievements)
        {
            // Example: a score of 1200 reports 200, 500 and 1000 as complete on each call,
            // already-complete ones included, while 2500 and 5000 are skipped.
            if (score >= achievement.points)
                Social.ReportProgress(achievement.id, 100, Reported);
        }
    }

    public void SendBestKill(int kills)
    {
        Social.ReportScore(kills, GPGSIds.leaderboard_kill_list, Reported);
    }

    public void SendTeamWin(int wins)
    {
        Social.ReportScore(wins, GPGSIds.leaderboard_wins_in_team_mode, Reported);
    }

    public void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }

    void Reported(bool success)
    {
        if (!success)
            Debug.Log("Social: report failed");
    }
}
