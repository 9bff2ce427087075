/*
 * Web socket contract whose owner fires its open, close, error and message events and polls
 * Update.
 */
namespace GameSparks.Platforms
{
    public interface IControlledWebSocket : IGameSparksWebSocket
    {
        void TriggerOnClose();
        void TriggerOnOpen();
        void TriggerOnError(string message);
        void TriggerOnMessage(string message);
        bool Update();
        int SocketId {get;}
    }
}
