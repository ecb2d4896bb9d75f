/*
 * Visibility numbered from 1: Hidden is 1 and Revealed is 2, so zero names no member.
 */
namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed
    }
}
