namespace BestHTTP.ServerSentEvents
{
    /// <summary>
    /// The delegate of the server events
    /// </summary>
    public delegate void OnEventDelegate(EventSource eventSource, Message message);
}
