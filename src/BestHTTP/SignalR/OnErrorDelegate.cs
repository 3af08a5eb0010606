/*
 * Declares a callback receiving a connection and an error description string.
 */
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR
{
    public delegate void OnErrorDelegate(Connection connection, string error);
}
