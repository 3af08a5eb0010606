/*
 * Declares a void callback that receives only the connection it concerns.
 */
namespace BestHTTP.SignalR
{
    public delegate void OnConnectedDelegate(Connection connection);
}
