/*
 * Enumerates three transport kinds, WebSocket first and therefore zero and the default.
 */
namespace BestHTTP.SignalR
{
    public enum TransportTypes
    {
        WebSocket,
        ServerSentEvents,
        LongPoll
    }
}
