/*
 * Enumerates supported protocols, with Unknown as zero and therefore the default.
 */
namespace BestHTTP
{
    public enum SupportedProtocols
    {
        Unknown,

        HTTP,
        WebSocket,
        ServerSentEvents
    }
}
