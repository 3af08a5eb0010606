/*
 * Declares a frame writer exposing its frame type and a method returning its bytes.
 */
using System;

namespace BestHTTP.WebSocket.Frames
{
    public interface IWebSocketFrameWriter
    {
        WebSocketFrameTypes Type { get; }
        byte[] Get();
    }
}
