using BestHTTP.WebSocket.Frames;

namespace BestHTTP.WebSocket
{
    /// <summary>
    /// If fragmented frames comes in the next frame ot switch to the other protocol, and we got an incomplete frame, SwitchTo will call his function to let its user switch to the other protocol, and get the incomplete frame.
    /// </summary>
    /// <param name="webSocket">The source WebSocket</param>
    /// <param name="frame">The incomplete frame part.</param>
    public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, WebSocketFrameReader frame);
}
