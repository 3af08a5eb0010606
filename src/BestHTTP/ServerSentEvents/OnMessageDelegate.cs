namespace BestHTTP.ServerSentEvents
{
    /// <summary>
    /// The delegate of the server message events
    /// </summary>
    public delegate void OnMessageDelegate(EventSource eventSource, Message message);
}
