/*
 * Receives messages with the sender id, the payload bytes and a reliability flag, and receives
 * disconnect notices by endpoint id.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
    public interface IMessageListener
    {
        void OnMessageReceived (string remoteEndpointId, byte[] data, bool isReliableMessage);
        void OnRemoteEndpointDisconnected (string remoteEndpointId);
    }
}
