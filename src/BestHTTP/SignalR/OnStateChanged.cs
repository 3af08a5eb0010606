/*
 * Declares a callback receiving a connection with its old and new state.
 */
namespace BestHTTP.SignalR
{
    public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);
}
