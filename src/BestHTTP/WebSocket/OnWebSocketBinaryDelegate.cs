/*
 * Declares a callback receiving a WebSocket and a byte array of data.
 */
namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
}
