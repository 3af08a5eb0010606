// Stand-in for the BestHTTP SDK's other types: declared only, as the leftover BestHTTP files name
// them in signatures and nothing in the game uses them.

namespace BestHTTP.SignalR
{
	/// <summary>A SignalR connection (named only).</summary>
	public class Connection { }

	/// <summary>The SignalR negotiation result (named only).</summary>
	public class NegotiationData { }
}

namespace BestHTTP.SignalR.Messages
{
	/// <summary>A message sent to a hub (named only).</summary>
	public class ClientMessage { }

	/// <summary>A hub method call from the server (named only).</summary>
	public class MethodCallMessage { }

	/// <summary>A hub method result (named only).</summary>
	public class ResultMessage { }

	/// <summary>A hub method failure (named only).</summary>
	public class FailureMessage { }

	/// <summary>A hub method progress report (named only).</summary>
	public class ProgressMessage { }
}

namespace BestHTTP.SignalR.Hubs
{
	/// <summary>A SignalR hub (named only).</summary>
	public class Hub { }
}

namespace BestHTTP.SignalR.Transports
{
	/// <summary>A SignalR transport (named only).</summary>
	public class TransportBase { }

	/// <summary>The states of a SignalR transport (named only).</summary>
	public enum TransportStates { }
}

namespace BestHTTP.ServerSentEvents
{
	/// <summary>A server-sent events source (named only).</summary>
	public class EventSource { }

	/// <summary>A server-sent event (named only).</summary>
	public class Message { }
}

namespace BestHTTP.SocketIO
{
	/// <summary>A Socket.IO socket (named only).</summary>
	public class Socket { }

	/// <summary>A Socket.IO packet (named only).</summary>
	public class Packet { }
}

namespace BestHTTP.WebSocket.Frames
{
	/// <summary>A received WebSocket frame (named only).</summary>
	public class WebSocketFrameReader { }

	/// <summary>The WebSocket frame types (named only).</summary>
	public enum WebSocketFrameTypes { }
}
