namespace BestHTTP.ServerSentEvents
{
    /// <summary>
    /// The delegate of the server open events
    /// </summary>
    public delegate void OnGeneralEventDelegate(EventSource eventSource);
}
