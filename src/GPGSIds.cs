/// <summary>
/// Holds compile-time string constants naming achievements by point thresholds and leaderboards for
/// kills, scores and team-mode wins, so callers can refer to each one by member name.
/// </summary>
public static class GPGSIds
{
    public const string achievement_200_points = "ACHIEVEMENT_200_POINTS_ID";
    /// <summary>
    /// Order carries no meaning, since each member is an independent constant.
    /// </summary>
    public const string leaderboard_kill_list = "LEADERBOARD_KILL_LIST_ID";
    public const string achievement_5000_points = "ACHIEVEMENT_5000_POINTS_ID";
    public const string leaderboard_score_list = "LEADERBOARD_SCORE_LIST_ID";
    public const string achievement_1000_points = "ACHIEVEMENT_1000_POINTS_ID";
    public const string leaderboard_wins_in_team_mode = "LEADERBOARD_WINS_IN_TEAM_MODE_ID";
    public const string achievement_2500_points = "ACHIEVEMENT_2500_POINTS_ID";
    public const string achievement_500_points = "ACHIEVEMENT_500_POINTS_ID";
}
