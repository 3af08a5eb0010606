/*
 * Declares a void callback that receives only the connection it concerns.
 */
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR
{
    public delegate void OnClosedDelegate(Connection connection);
}
