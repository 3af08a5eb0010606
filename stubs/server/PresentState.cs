// Stand-in server (shared/SERVER.md): a running match's present state, made with the game's own code.
// A copy of the match (the Map scene as the host example builds it, online, with no local player and
// every bot off) reads the first state and is handed the logged messages one a frame, as its socket
// would hand them; its Game.SaveState is the answer, and then the copy goes. (With no local player,
// a secret-objectives match's objective panel throws in GameViewController.Start: logged, harmless.)
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace StandInServer
{
	public static class PresentState
	{
		// Game time per frame: short, so the copy's pings (every 3 s of game time) never start.
		const float FRAME = 0.001f;

		public static Hashtable Replay(string matchId, Hashtable first, List<string> log)
		{
			string data = Directory.CreateTempSubdirectory("standin-server-").FullName;
			System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
			Host.Reset();
			Example.Scenes.Register();
			Data.Instance.online = true;
			Data.Instance.matchId = matchId;
			Data.Instance.ht = first.toJson().hashtableFromJson();
			Host.Start("Map");
			Queue<string> messages = (Queue<string>)typeof(Online).GetField("messages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Online.Instance);
			foreach (string message in log)
			{
				messages.Enqueue(message);
				Host.RunFrame(FRAME);
			}
			// A player runs the head of its action queue a frame: the last ones run in the frames after.
			for (int i = 0; i < 10; i++)
				Host.RunFrame(FRAME);
			Hashtable state = new Hashtable();
			Object.FindObjectOfType<Game>().SaveState(state);
			Host.Reset();
			Directory.Delete(data, true);
			return state;
		}
	}
}
