using System;
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR.Hubs
{
    /// <summary>
    /// Calls into a hub come from its parent Connection. The property is settable so the parent can
    /// attach itself, and HasSentMessageId lets it check ids before sending.
    /// </summary>
    public interface IHub
    {
        /// <summary>
        /// Reference to the parent connection.
        /// </summary>
        Connection Connection { get; set; }

        /// <summary>
        /// This function will be called by the parent connection when sending a message. This way the Hub will have a chance to process and send them to the server.
        /// </summary>
        void Call(ClientMessage msg);

        /// <summary>
        /// This function will be called by the parent connection when sending a message, to get sure that invocation ids are unique.
        /// </summary>
        bool HasSentMessageId(UInt64 id);

        /// <summary>
        /// Stop this hub to operate.
        /// </summary>
        void Close();

        /// <summary>
        /// Incoming method call
        /// </summary>
        void OnMethod(MethodCallMessage msg);

        /// <summary>
        /// Incoming data message.
        /// </summary>
        void OnMessage(IServerMessage msg);
    }
}
