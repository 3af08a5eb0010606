/*
 * Declares a message contract exposing an unsigned 64-bit invocation identifier.
 */
using System;

namespace BestHTTP.SignalR.Messages
{
    public interface IHubMessage
    {
        UInt64 InvocationId { get; }
    }
}
