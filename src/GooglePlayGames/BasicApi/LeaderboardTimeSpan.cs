/*
 * Score time windows numbered from 1: Daily is 1, Weekly 2 and AllTime 3.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly,
        AllTime
    }
}
