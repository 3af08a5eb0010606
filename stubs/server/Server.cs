// Stand-in for the game's balancer, game server, ad server and the internet check (shared/SERVER.md):
// it answers what the client code sends, in the plainest way that lets it run. Not the real server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace StandInServer
{
	/// <summary>
	/// One HTTP/WebSocket listener on a loopback port. HTTP requests are routed by path whatever host
	/// they name (they come through the http_proxy setting); the WebSocket carries the game's rooms.
	/// All room state is kept under one lock.
	/// </summary>
	public class Server
	{
		public int Port { get; private set; }
		public string ClientVersion;

		TcpListener listener;
		readonly object gate = new object();
		readonly Room mainRoom = new Room("nomansland", RoomKind.Main);
		readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		int lobbyCount;
		int matchCount;
		// The house ad's version on this server: a client holding an older one downloads AD_IMAGE.
		const int AD_VERSION = 2;
		const string AD_IMAGE = "/ads/house-ad.png";

		public Server(string clientVersion)
		{
			ClientVersion = clientVersion;
			rooms[mainRoom.Id] = mainRoom;
		}

		/// <summary>
		/// Listens on 127.0.0.1:port (0 picks a free one) and returns the port.
		/// </summary>
		public int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Task.Run(AcceptLoop);
			return Port;
		}

		public void Stop()
		{
			listener.Stop();
		}

		async Task AcceptLoop()
		{
			while (true)
			{
				TcpClient tcp;
				try
				{
					tcp = await listener.AcceptTcpClientAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(tcp));
			}
		}

		async Task Serve(TcpClient tcp)
		{
			using (tcp)
			{
				try
				{
					NetworkStream stream = tcp.GetStream();
					string head = await ReadHead(stream);
					if (head == null)
						return;
					string[] lines = head.Split("\r\n");
					string[] requestLine = lines[0].Split(' ');
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (int i = 1; i < lines.Length; i++)
					{
						int colon = lines[i].IndexOf(':');
						if (colon > 0)
							headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
					}
					string target = requestLine.Length > 1 ? requestLine[1] : "/";
					// A request through the proxy names the whole URL; only its path and query matter.
					if (target.StartsWith("http://") || target.StartsWith("https://") || target.StartsWith("ws://"))
						target = new Uri(target).PathAndQuery;

					string upgrade;
					if (headers.TryGetValue("Upgrade", out upgrade) && upgrade.Equals("websocket", StringComparison.OrdinalIgnoreCase))
					{
						await ServeWebSocket(stream, headers, target);
						return;
					}
					string length;
					if (headers.TryGetValue("Content-Length", out length))
						await ReadExactly(stream, int.Parse(length));
					await WriteResponse(stream, requestLine[0], target);
				}
				catch (Exception ex)
				{
					Console.WriteLine("server: " + ex.Message);
				}
			}
		}

		static async Task<string> ReadHead(Stream stream)
		{
			MemoryStream head = new MemoryStream();
			byte[] one = new byte[1];
			while (true)
			{
				int n = await stream.ReadAsync(one, 0, 1);
				if (n == 0)
					return null;
				head.WriteByte(one[0]);
				long len = head.Length;
				if (len >= 4)
				{
					byte[] b = head.GetBuffer();
					if (b[len - 4] == '\r' && b[len - 3] == '\n' && b[len - 2] == '\r' && b[len - 1] == '\n')
						return Encoding.ASCII.GetString(b, 0, (int)len - 4);
				}
			}
		}

		static async Task ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = await stream.ReadAsync(buffer, read, count - read);
				if (n == 0)
					return;
				read += n;
			}
		}

		// ---- HTTP ----

		async Task WriteResponse(Stream stream, string method, string target)
		{
			string path = target;
			string query = string.Empty;
			int q = target.IndexOf('?');
			if (q >= 0)
			{
				path = target.Substring(0, q);
				query = target.Substring(q + 1);
			}
			string contentType = "text/plain";
			string body;
			if (method == "CONNECT")
			{
				await WriteRaw(stream, 502, "text/plain", Encoding.UTF8.GetBytes("no tunnel"));
				return;
			}
			if (path == "/serverIP")
				body = "127.0.0.1:" + Port;
			else if (path == "/realtime/verifyClientVersion")
				body = QueryValue(query, "clientVersion") == ClientVersion ? "OK" : "NeedsToUpdate";
			else if (path == "/api/Resources/HasToUpdate")
			{
				contentType = "application/json";
				int version;
				body = int.TryParse(QueryValue(query, "currentversion"), out version) && version < AD_VERSION
					? "{\"ServerResponse\":{\"result\":true,\"version\":" + AD_VERSION + ",\"imageUrl\":\"http://127.0.0.1:" + Port + AD_IMAGE + "\"}}"
					: "{\"ServerResponse\":{\"result\":false}}";
			}
			else if (path == AD_IMAGE)
			{
				await WriteRaw(stream, 200, "image/png", new UnityEngine.Texture2D(640, 360).EncodeToPNG());
				return;
			}
			else if (path == "/api/Resources/GetRedirect")
			{
				contentType = "application/json";
				body = "{\"ServerResponse\":{\"redirectUrl\":\"http://127.0.0.1:" + Port + "/more-games\"}}";
			}
			else
			{
				contentType = "text/html";
				body = "<html itemscope itemtype=\"http://schema.org/WebPage\"><head><title>Stand-in</title></head><body>Stand-in page.</body></html>";
			}
			await WriteRaw(stream, 200, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(body));
		}

		static async Task WriteRaw(Stream stream, int status, string contentType, byte[] bytes)
		{
			string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Bad Gateway") + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
			byte[] headBytes = Encoding.ASCII.GetBytes(head);
			await stream.WriteAsync(headBytes, 0, headBytes.Length);
			await stream.WriteAsync(bytes, 0, bytes.Length);
			await stream.FlushAsync();
		}

		static string QueryValue(string query, string name)
		{
			foreach (string pair in query.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && pair.Substring(0, eq) == name)
					return Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
			return null;
		}

		// ---- WebSocket ----

		async Task ServeWebSocket(NetworkStream stream, Dictionary<string, string> headers, string target)
		{
			string key = headers["Sec-WebSocket-Key"];
			string accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
			byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
			await stream.WriteAsync(response, 0, response.Length);

			WebSocket ws = WebSocket.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true, KeepAliveInterval = TimeSpan.Zero });
			int q = target.IndexOf('?');
			Client client = new Client(ws, q >= 0 ? QueryValue(target.Substring(q + 1), "userId") : null);
			Task writer = client.WriteLoop();

			lock (gate)
				OnConnected(client);

			byte[] buffer = new byte[8192];
			MemoryStream message = new MemoryStream();
			try
			{
				while (true)
				{
					WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close)
						break;
					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
						continue;
					string text = Encoding.UTF8.GetString(message.ToArray());
					message.SetLength(0);
					try
					{
						lock (gate)
							OnMessage(client, text);
					}
					catch (Exception ex)
					{
						Console.WriteLine("server: " + client.UserId + " sent what this stand-in cannot read (" + ex.Message + "): " + text);
					}
				}
			}
			catch (Exception)
			{
			}
			lock (gate)
				Leave(client, true);
			client.Outbox.Writer.TryComplete();
			await writer;
			try
			{
				if (ws.State == WebSocketState.CloseReceived)
					await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
			}
			catch (Exception)
			{
			}
		}

		// ---- Rooms (every method below runs under the lock) ----

		void OnConnected(Client client)
		{
			Room match = RunningMatchOf(client.UserId);
			Join(client, match != null ? match : mainRoom);
			client.Send(new Hashtable { { "Command", "Connected" }, { "RoomId", client.Room.Id } });
		}

		/// <summary>
		/// The running match where this user holds a seat that was not given up.
		/// </summary>
		Room RunningMatchOf(string userId)
		{
			foreach (Room room in rooms.Values)
			{
				if (room.Kind == RoomKind.Match && room.Seated.Contains(userId))
					return room;
			}
			return null;
		}

		void OnMessage(Client client, string text)
		{
			Hashtable ht = text.hashtableFromJson();
			if (ht == null || !(ht["Command"] is string))
				return;
			string command = (string)ht["Command"];
			if (command != "Ping" && command != "Pong" && command != "GetMatchLobbyList")
				Console.WriteLine("server: " + client.UserId + " > " + text);

			switch (command)
			{
				case "Ping":
					client.Send(new Hashtable { { "Command", "Pong" } });
					break;
				case "JoinRoom":
					JoinRoom(client, ht);
					break;
				case "GetMatchLobbyList":
					SendLobbyList(client);
					break;
				case "CreateMatchLobby":
					CreateMatchLobby(client, ht);
					break;
				case "ChangeSlotType":
					ChangeSlotType(client, ht);
					break;
				case "StartMatch":
					StartMatch(client);
					break;
				case "GameMessage":
					GameMessage(client, ht, text);
					break;
				case "Resynch":
					Resynch(client, ht);
					break;
			}
		}

		void JoinRoom(Client client, Hashtable ht)
		{
			string roomId = ht["RoomId"] as string;
			Hashtable data = ht["Data"] as Hashtable;
			Room room;
			if (roomId == null || !rooms.TryGetValue(roomId, out room))
			{
				client.Send(new Hashtable { { "Command", "JoinRoomFailed" } });
				return;
			}
			int slot = -1;
			if (room.Kind == RoomKind.Lobby)
			{
				slot = data != null && data["Slot"] != null ? Convert.ToInt32(data["Slot"]) : -1;
				if (slot < 0 || slot >= room.Slots.Count || SlotState(room.Slots[slot]) != 0)
				{
					client.Send(new Hashtable { { "Command", "JoinRoomFailed" } });
					return;
				}
			}
			else if (room.Kind == RoomKind.Match && !room.Seated.Contains(client.UserId))
			{
				client.Send(new Hashtable { { "Command", "JoinRoomFailed" } });
				return;
			}
			Leave(client, false);
			if (slot >= 0)
				TakeSlot(room, slot, data);
			Join(client, room);
			client.Send(new Hashtable { { "Command", "JoinRoomSuccess" } });
			if (room.Kind == RoomKind.Lobby)
				SendMatchState(room);
		}

		static void TakeSlot(Room lobby, int slot, Hashtable data)
		{
			lobby.Slots[slot] = new Hashtable { { "SlotState", 1 }, { "Username", data["Username"] }, { "UserId", data["UserId"] } };
		}

		static int SlotState(Hashtable slot)
		{
			return Convert.ToInt32(slot["SlotState"]);
		}

		void Join(Client client, Room room)
		{
			client.Room = room;
			room.Members.Add(client);
		}

		/// <summary>
		/// Takes the client out of its room. Leaving a lobby frees its seat (and closes the lobby when
		/// it was the creator's or nobody is left); leaving a running match gives the seat up and tells
		/// the others (logged, as the match's copy must know it too), unless the socket only closed,
		/// which keeps the seat for a rejoin. The one player left wins; else the quitter's turn ends.
		/// </summary>
		void Leave(Client client, bool socketClosed)
		{
			Room room = client.Room;
			if (room == null)
				return;
			client.Room = null;
			room.Members.Remove(client);

			if (room.Kind == RoomKind.Lobby)
			{
				if (room.MemberOf(client.UserId))
					return;
				for (int i = 0; i < room.Slots.Count; i++)
				{
					if (SlotState(room.Slots[i]) == 1 && (room.Slots[i]["UserId"] as string) == client.UserId)
						room.Slots[i] = new Hashtable { { "SlotState", 0 } };
				}
				if (client.UserId == room.CreatorId || room.Members.Count == 0)
					rooms.Remove(room.Id);
				SendMatchState(room);
			}
			else if (room.Kind == RoomKind.Match && !socketClosed)
			{
				if (!room.Seated.Remove(client.UserId))
					return;
				string quit = new Hashtable { { "Command", "PlayerQuit" }, { "Player", client.UserId } }.toJson();
				room.Log.Add(quit);
				foreach (Client other in room.Members)
					other.SendText(quit);
				if (room.Seated.Count == 0)
					rooms.Remove(room.Id);
				else if (room.Seated.Count + room.Bots.Count == 1)
				{
					foreach (Client other in room.Members)
						other.Send(new Hashtable { { "Command", "GameOver" }, { "Winner", room.Seated[0] }, { "Loser", client.UserId }, { "LostReason", (int)LostReason.LOST_REASON_DISCONNECT }, { "GameOverPoints", new Hashtable { { "PlayerPointsArray", new ArrayList() } } } });
				}
				else
				{
					if (client.UserId == room.ControllerId)
						HandBotsTo(room, room.Seated[0]);
					if (room.Order[room.Active] == client.UserId)
					{
						Hashtable end = new Hashtable { { "Command", "GameMessage" }, { "MatchId", room.Id }, { "SenderId", client.UserId },
							{ "ActionData", new Hashtable { { "ActionId", room.NextActionId }, { "FromUserId", client.UserId }, { "ActionType", "END_TURN_ACTION" } } } };
						GameMessage(null, end, end.toJson());
					}
				}
			}
		}

		void SendMatchState(Room lobby)
		{
			Hashtable message = new Hashtable { { "Command", "UpdateMatchState" }, { "MatchState", lobby.MatchState() } };
			foreach (Client member in lobby.Members)
				member.Send(message);
		}

		void SendLobbyList(Client client)
		{
			ArrayList list = new ArrayList();
			int matches = 0;
			foreach (Room room in rooms.Values)
			{
				if (room.Kind == RoomKind.Lobby)
					list.Add(room.MatchState());
				else if (room.Kind == RoomKind.Match)
					matches++;
			}
			client.Send(new Hashtable { { "Command", "MatchLobbyList" }, { "List", list }, { "OpenMatchesCount", matches } });
		}

		void CreateMatchLobby(Client client, Hashtable ht)
		{
			Hashtable data = ht["Data"] as Hashtable;
			Room lobby = new Room("matchLobby_" + (++lobbyCount), RoomKind.Lobby);
			lobby.GameType = Convert.ToInt32(ht["GameType"]);
			foreach (Hashtable slot in (ArrayList)ht["Slots"])
				lobby.Slots.Add(new Hashtable { { "SlotState", SlotState(slot) } });
			lobby.CreatorId = client.UserId;
			Leave(client, false);
			TakeSlot(lobby, Convert.ToInt32(data["Slot"]), data);
			rooms[lobby.Id] = lobby;
			Join(client, lobby);
			client.Send(new Hashtable { { "Command", "JoinRoomSuccess" } });
			SendMatchState(lobby);
		}

		void ChangeSlotType(Client client, Hashtable ht)
		{
			Room lobby = client.Room;
			if (lobby == null || lobby.Kind != RoomKind.Lobby)
				return;
			int idx = Convert.ToInt32(ht["SlotIdx"]);
			string kicked = SlotState(lobby.Slots[idx]) == 1 ? lobby.Slots[idx]["UserId"] as string : null;
			lobby.Slots[idx] = new Hashtable { { "SlotState", Convert.ToInt32(ht["SlotType"]) } };
			SendMatchState(lobby);
			// A kicked player is moved back to the main room.
			foreach (Client member in lobby.Members.ToArray())
			{
				if (kicked != null && member.UserId == kicked)
				{
					lobby.Members.Remove(member);
					Join(member, mainRoom);
				}
			}
		}

		void StartMatch(Client client)
		{
			Room lobby = client.Room;
			if (lobby == null || lobby.Kind != RoomKind.Lobby)
				return;
			Room match = new Room("match_" + (++matchCount), RoomKind.Match);
			match.ControllerId = client.UserId;
			List<FirstState.Seat> seats = new List<FirstState.Seat>();
			for (int i = 0; i < lobby.Slots.Count; i++)
			{
				Hashtable slot = lobby.Slots[i];
				int state = SlotState(slot);
				if (state == 1)
				{
					seats.Add(new FirstState.Seat { Position = i, Human = true, Id = slot["UserId"] as string, Name = slot["Username"] as string });
					match.Seated.Add(slot["UserId"] as string);
				}
				else if (state == 2)
				{
					string botId = "bot_" + i;
					seats.Add(new FirstState.Seat { Position = i, Human = false, Id = botId, Name = "CPU " + (i + 1) });
					match.Bots.Add(botId);
				}
			}
			match.Game = FirstState.Build(lobby.GameType, seats);
			foreach (Hashtable player in (ArrayList)match.Game["Players"])
				match.Order.Add(player["playerId"] as string);
			match.Active = Convert.ToInt32(match.Game["ActivePlayer"]);
			match.RoundFirst = Convert.ToInt32(match.Game["RoundFirstPlayer"]);
			match.NextActionId = Convert.ToInt32(match.Game["LastActionId"]);
			rooms.Remove(lobby.Id);
			rooms[match.Id] = match;
			foreach (Client member in lobby.Members.ToArray())
			{
				member.Room = null;
				Join(member, match);
			}
			lobby.Members.Clear();
			foreach (Client member in match.Members)
				member.Send(new Hashtable { { "Command", "StartMatch" }, { "MatchId", match.Id }, { "Game", match.Game } });
			HandBotsTo(match, match.ControllerId);
		}

		/// <summary>
		/// The client runs only the bot named in the last HandleBot, so it is sent when a bot's turn
		/// starts (and when the controller changes), to every member.
		/// </summary>
		void HandBotsTo(Room match, string controllerId)
		{
			match.ControllerId = controllerId;
			string active = match.Order[match.Active];
			if (!match.Bots.Contains(active))
				return;
			foreach (Client member in match.Members)
				member.Send(new Hashtable { { "Command", "HandleBot" }, { "ControllerId", controllerId }, { "BotId", active } });
		}

		void GameMessage(Client client, Hashtable ht, string text)
		{
			Room match;
			Hashtable action = ht["ActionData"] as Hashtable;
			if (!rooms.TryGetValue(ht["MatchId"] as string ?? string.Empty, out match) || match.Kind != RoomKind.Match || action == null || Convert.ToInt32(action["ActionId"]) != match.NextActionId)
				return;
			match.NextActionId++;
			match.Log.Add(text);
			foreach (Client member in match.Members)
			{
				if (member != client)
					member.SendText(text);
			}
			if (match.Order.Contains(action["FromUserId"] as string))
			{
				match.Active = match.Order.IndexOf(action["FromUserId"] as string);
				if ((action["ActionType"] as string) == "END_TURN_ACTION")
				{
					match.NextTurn();
					HandBotsTo(match, match.ControllerId);
				}
			}
		}

		void Resynch(Client client, Hashtable ht)
		{
			Room match;
			if (!rooms.TryGetValue(ht["MatchId"] as string ?? string.Empty, out match) || match.Kind != RoomKind.Match || !match.Seated.Contains(client.UserId))
			{
				client.Send(new Hashtable { { "Command", "JoinRoomFailed" } });
				return;
			}
			if (client.Room != match)
			{
				Leave(client, false);
				Join(client, match);
			}
			client.Send(new Hashtable { { "Command", "Resynch" }, { "MatchId", match.Id }, { "Game", PresentState.Replay(match.Id, match.Game, match.Log) } });
			HandBotsTo(match, match.ControllerId);
		}
	}

	public enum RoomKind
	{
		Main,
		Lobby,
		Match
	}

	/// <summary>
	/// The main room, a match lobby (its slots) or a running match (its seats, first state and log).
	/// </summary>
	public class Room
	{
		public readonly string Id;
		public readonly RoomKind Kind;
		public readonly List<Client> Members = new List<Client>();

		public int GameType;
		public readonly List<Hashtable> Slots = new List<Hashtable>();
		public string CreatorId;

		public Hashtable Game;
		public readonly List<string> Seated = new List<string>();
		public readonly List<string> Bots = new List<string>();
		public string ControllerId;
		// The GameMessages relayed (each with the ActionId after the one before, from the first
		// state's LastActionId) and the PlayerQuits, in order.
		public readonly List<string> Log = new List<string>();
		public int NextActionId;
		// The seats in turn order, whose turn it is and who opened the round, followed from the
		// END_TURN_ACTIONs relayed as Game.NextTurn moves them; a seat given up counts as lost.
		public readonly List<string> Order = new List<string>();
		public int Active;
		public int RoundFirst;

		public Room(string id, RoomKind kind)
		{
			Id = id;
			Kind = kind;
		}

		public void NextTurn()
		{
			int seat = (Active + 1) % Order.Count;
			while (seat != RoundFirst && Lost(seat))
				seat = (seat + 1) % Order.Count;
			if (seat == RoundFirst)
			{
				do
					RoundFirst = (RoundFirst + 1) % Order.Count;
				while (Lost(RoundFirst));
				seat = RoundFirst;
			}
			Active = seat;
		}

		bool Lost(int seat)
		{
			return !Bots.Contains(Order[seat]) && !Seated.Contains(Order[seat]);
		}

		public bool MemberOf(string userId)
		{
			foreach (Client member in Members)
			{
				if (member.UserId == userId)
					return true;
			}
			return false;
		}

		public Hashtable MatchState()
		{
			return new Hashtable { { "RoomId", Id }, { "GameType", GameType }, { "Slots", new ArrayList(Slots) } };
		}
	}

	/// <summary>
	/// One socket: the user id it named, its room, and its outgoing messages written in order.
	/// </summary>
	public class Client
	{
		public readonly WebSocket Socket;
		public readonly string UserId;
		public Room Room;
		public readonly Channel<string> Outbox = Channel.CreateUnbounded<string>();

		public Client(WebSocket socket, string userId)
		{
			Socket = socket;
			UserId = userId;
		}

		public void Send(Hashtable message)
		{
			SendText(message.toJson());
		}

		public void SendText(string text)
		{
			Outbox.Writer.TryWrite(text);
		}

		public async Task WriteLoop()
		{
			await foreach (string text in Outbox.Reader.ReadAllAsync())
			{
				try
				{
					await Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
