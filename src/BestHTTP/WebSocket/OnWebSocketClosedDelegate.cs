using System;


namespace BestHTTP.WebSocket
{
    /// <summary>
    /// Declares a callback receiving a WebSocket, an unsigned 16-bit code and a message.
    /// </summary>
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
}
