/*
 * Declares a callback receiving a WebSocket and a text message string.
 */
namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
}
