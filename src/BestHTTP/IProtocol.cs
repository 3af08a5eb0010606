/*
 * Declares a protocol contract exposing a closed flag and an event-handling method.
 */
using BestHTTP.Extensions;

namespace BestHTTP
{
    public interface IProtocol
    {
        bool IsClosed { get; }
        void HandleEvents();
    }
}
