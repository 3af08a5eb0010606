using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.WebSocket;

/// <summary>
/// The connection to the game server: one WebSocket to ServerIP that tells the server the user id.
/// Received messages wait in a queue and are handed over one per GetMessage call; a failed
/// connection queues a "ConnectFailed" message. Lives across scene loads.
/// </summary>
public class Online : MonoBehaviour {

	public static string userId;
	public static string ServerIP;

	private static Online instance;
	/// <summary>
	/// Reuses an Online found in the scene, or creates one that persists across scene loads.
	/// </summary>
	public static Online Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType<Online>();
				if(instance == null) {
					GameObject onlineGO = new GameObject("Online", typeof(Online));
					DontDestroyOnLoad(onlineGO);
					instance = onlineGO.GetComponent<Online>();
				}
			}

			return instance;
		}
	}

	public WebSocket websocket;

	private Queue<string> messages = new Queue<string>();

	public static string GetURL(string path) {
		return "http://" + ServerIP + "/" + path;
	}

	/// <summary>
	/// Opens a new socket to ServerIP (closing the one before, if any); the server answers with
	/// "Connected".
	/// </summary>
	public static void Connect() {
		Disconnect();
		WebSocket ws = new WebSocket(new Uri("ws://" + ServerIP + "/websocket?userId=" + Uri.EscapeDataString(userId)));
		ws.OnMessage += Instance.OnMessage;
		ws.OnError += Instance.OnError;
		Instance.websocket = ws;
		ws.Open();
	}

	public static void Disconnect() {
		if(Instance.websocket != null) {
			Instance.websocket.Close();
			Instance.websocket = null;
		}
	}

	/// <summary>
	/// Writes the message as JSON; nothing is sent while the socket is not open.
	/// </summary>
	public static void Send(Hashtable message) {
		if(Instance.websocket != null && Instance.websocket.IsOpen) {
			Instance.websocket.Send(message.toJson());
		}
	}

	/// <summary>
	/// The oldest received message not handed over yet, or null when there is none.
	/// </summary>
	public static string GetMessage() {
		if(Instance.messages.Count == 0)
			return null;
		return Instance.messages.Dequeue();
	}

	private void OnMessage(WebSocket ws, string message) {
		if(ws == websocket)
			messages.Enqueue(message);
	}

	private void OnError(WebSocket ws, Exception ex) {
		Debug.Log("WebSocket error: " + ex);
		if(ws == websocket)
			messages.Enqueue("{\"Command\":\"ConnectFailed\"}");
	}
}
