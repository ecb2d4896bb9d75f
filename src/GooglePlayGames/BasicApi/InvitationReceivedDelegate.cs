/*
 * Handler signature for an incoming invitation plus an auto-accept flag.
 */
using GooglePlayGames.BasicApi.Multiplayer;
namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate (Invitation invitation, bool shouldAutoAccept);
}
