namespace BestHTTP.ServerSentEvents
{
    /// <summary>
    /// Called when a recoverable error happens, and the EventSource try to recover from it. Must return true to allow automatic retry.
    /// </summary>
    public delegate bool OnRetryDelegate(EventSource eventSource);
}
