/*
 * Declares a callback receiving a WebSocket and an Exception object.
 */
using System;


namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
}
