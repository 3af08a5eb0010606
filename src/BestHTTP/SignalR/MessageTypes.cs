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

        /// <summary>
        /// KeepAlive is 0, so a default message type reads as keep-alive.
        /// </summary>
        Data,
        Multiple,
        Result,
        Failure,
        MethodCall,
        Progress,
    }
}
