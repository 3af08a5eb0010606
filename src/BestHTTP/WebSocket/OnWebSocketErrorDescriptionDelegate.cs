/*
 * Declares a callback receiving a WebSocket and a textual reason string.
 */
namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);
}
