using System;

namespace BestHTTP.SignalR
{
    /// <summary>
    /// Different message types that will be sent or received.
    /// </summary>
    public enum MessageTypes
    {
        /// <summary>
        /// No message, keep alive
        /// </summary>
        KeepAlive,
        Data,
        Multiple,
        Result,
        Failure,
        MethodCall,
        Progress,
    }
}
