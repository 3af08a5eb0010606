/*
 * Declares a callback receiving a connection and an untyped data object.
 */
namespace BestHTTP.SignalR
{
    public delegate void OnNonHubMessageDelegate(Connection connection, object data);
}
