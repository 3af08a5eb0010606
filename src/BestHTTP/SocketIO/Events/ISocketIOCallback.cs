namespace BestHTTP.SocketIO.Events
{
    using BestHTTP.SocketIO;
    using BestHTTP.SocketIO.Transports;

    /// <remarks>
    /// socket.on('news', function(data) {
    ///  console.log(data);
    ///  socket.emit('my other event', { my: 'data' });
    /// });
    /// </remarks>
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

    /// <remarks>
    /// socket.on('news', function(data, callback) {
    ///  console.log(data);
    ///  callback(content);
    /// });
    /// </remarks>
    public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);  
}
