// Stand-in for the BestHTTP SDK's WebSocket: only the members the game calls.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
	/// <summary>
	/// A text WebSocket client over ClientWebSocket; open, message, closed and error are delivered on
	/// the main thread (through Host.Post), as the real one does.
	/// </summary>
	public class WebSocket
	{
		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;
		public OnWebSocketClosedDelegate OnClosed;
		public OnWebSocketErrorDelegate OnError;

		readonly Uri uri;
		readonly ClientWebSocket socket = new ClientWebSocket();
		readonly object sendLock = new object();
		Task sending = Task.CompletedTask;
		volatile bool closeRequested;

		public WebSocket(Uri uri)
		{
			this.uri = uri;
		}

		public bool IsOpen
		{
			get { return socket.State == WebSocketState.Open; }
		}

		public void Open()
		{
			Task.Run(Run);
		}

		/// <summary>
		/// Sends are queued one after another, as ClientWebSocket takes one at a time.
		/// </summary>
		public void Send(string message)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(message);
			lock (sendLock)
			{
				sending = sending.ContinueWith(_ => socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
				sending.ContinueWith(t => Fail(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
			}
		}

		/// <summary>
		/// A socket still connecting closes as soon as it opens.
		/// </summary>
		public void Close()
		{
			closeRequested = true;
			if (socket.State != WebSocketState.Open)
				return;
			lock (sendLock)
			{
				sending = sending.ContinueWith(_ => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None)).Unwrap();
			}
		}

		async Task Run()
		{
			try
			{
				await socket.ConnectAsync(uri, CancellationToken.None);
			}
			catch (Exception ex)
			{
				Fail(ex);
				return;
			}
			if (closeRequested)
				Close();
			else
				Host.Post(() => { if (OnOpen != null) OnOpen(this); });

			byte[] buffer = new byte[8192];
			MemoryStream message = new MemoryStream();
			try
			{
				while (true)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						if (socket.State == WebSocketState.CloseReceived)
							await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						ushort code = (ushort)(result.CloseStatus.HasValue ? (int)result.CloseStatus.Value : 1005);
						string reason = result.CloseStatusDescription;
						Host.Post(() => { if (OnClosed != null) OnClosed(this, code, reason); });
						return;
					}
					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
						continue;
					if (result.MessageType == WebSocketMessageType.Text)
					{
						string text = Encoding.UTF8.GetString(message.ToArray());
						Host.Post(() => { if (OnMessage != null) OnMessage(this, text); });
					}
					message.SetLength(0);
				}
			}
			catch (Exception ex)
			{
				Fail(ex);
			}
		}

		void Fail(Exception ex)
		{
			Host.Post(() => { if (OnError != null) OnError(this, ex); });
		}
	}
}
