namespace BestHTTP.ServerSentEvents
{
    /// <summary>
    /// Called when a unrecoverable error happens
    /// </summary>
    public delegate void OnErrorDelegate(EventSource eventSource, string error);
}
