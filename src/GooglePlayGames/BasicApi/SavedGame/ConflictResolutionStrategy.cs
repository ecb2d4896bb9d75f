/*
 * Automatic conflict strategies with explicit values 0 to 5; UseLongestPlaytime is zero and so the
 * default.
 */
namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime = 0,
        UseOriginal = 0x1,
        UseUnmerged = 0x2,
        UseManual = 0x3,
        UseLastKnownGood = 0x4,
        UseMostRecentlySaved = 0x5
    }
}
