namespace BestHTTP.SignalR
{
    /// <summary>
    /// Different SignalR access urls
    /// </summary>
    public enum RequestTypes
    {
        /// <summary>
        /// Negotiate is 0, the value an unset request type holds.
        /// </summary>
        Negotiate,
        Connect,
        Start,
        Poll,
        Send,
        Reconnect,
        Abort,
        Ping
    }
}
