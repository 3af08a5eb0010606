/*
 * Declares a void callback that receives only the WebSocket it concerns.
 */
namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
}
