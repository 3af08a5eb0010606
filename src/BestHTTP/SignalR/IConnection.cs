using System;

using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.Transports;
using BestHTTP.SignalR.Authentication;

namespace BestHTTP.SignalR
{
    /// <summary>
    /// Members that transports call back into, plus uri and request helpers.
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// Parsed negotiation data.
        /// </summary>
        NegotiationData NegotiationResult { get; }

        /// <summary>
        /// Responsible to encode/decode messages in the connection
        /// </summary>
        IJsonEncoder JsonEncoder { get; set; }

        /// <summary>
        /// Called when a message arrived from the server
        /// </summary>
        void OnMessage(IServerMessage msg);

        /// <summary>
        /// Called when the first transport established its connection
        /// </summary>
        void TransportStarted();

        /// <summary>
        /// Called when a transport reconnected
        /// </summary>
        void TransportReconnected();

        void TransportAborted();

        /// <summary>
        /// Called when something went wrong
        /// </summary>
        void Error(string reason);

        /// <summary>
        /// Create an uri for the given request type
        /// </summary>
        Uri BuildUri(RequestTypes type);
        /// <summary>
        /// Overload taking the transport, for uris that depend on it.
        /// </summary>
        Uri BuildUri(RequestTypes type, TransportBase transport);

        /// <summary>
        /// Returns an HTTPRequest, so callers should use the returned value.
        /// </summary>
        HTTPRequest PrepareRequest(HTTPRequest req, RequestTypes type);

        /// <summary>
        /// Maps a raw response string to another string before further use.
        /// </summary>
        string ParseResponse(string responseStr);
    }
}
