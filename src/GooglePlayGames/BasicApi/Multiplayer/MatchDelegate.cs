/*
 * Handler signature for a turn-based match plus an auto-launch flag.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public delegate void MatchDelegate (TurnBasedMatch match, bool shouldAutoLaunch);
}
