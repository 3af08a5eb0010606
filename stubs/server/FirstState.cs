// Stand-in server (shared/SERVER.md): the first state of a match, made with the game's own code
// (Game, Map, Player, ObjectiveManager from the game's assembly, the board from Resources/MapData)
// and written by Game.SaveState, so it is exactly what Game.UpdateState reads.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace StandInServer
{
	/// <summary>
	/// Seats the players, deals the nations (and the secret objectives) and shuffles the deck as a
	/// local match does, and returns the saved state.
	/// </summary>
	public static class FirstState
	{
		public class Seat
		{
			public int Position;
			public bool Human;
			public string Id;
			public string Name;
		}

		// The CPU aggressiveness a local match gives each seat (GameViewController.InitOffline).
		static readonly float[] AGRESSIVENESS = { 1f, 0.85f, 1.1f, 0.9f, 1.2f, 0.8f };

		public static Hashtable Build(int gameType, List<Seat> seats)
		{
			GameObject gameObject = new GameObject("Game");
			gameObject.AddComponent<Map>();
			Game game = gameObject.AddComponent<Game>();

			List<Player> seated = new List<Player>();
			foreach (Seat seat in seats)
			{
				GameObject playerObject = new GameObject("Player " + seat.Position);
				playerObject.transform.SetParent(gameObject.transform);
				Player player = playerObject.AddComponent<Player>();
				player.playerType = seat.Human ? PlayerType.HUMAN_PLAYER_TYPE : PlayerType.CPU_PLAYER_TYPE;
				player.playerId = seat.Id;
				player.playerName = seat.Name;
				player.colorId = seat.Position;
				player.game = game;
				if (seat.Human)
					game.humanPlayersOnGame++;
				else
					player.Agressiveness = AGRESSIVENESS[seat.Position % AGRESSIVENESS.Length];
				seated.Add(player);
			}

			List<Player> shuffled = new List<Player>();
			while (seated.Count > 0)
			{
				Player player = seated[Mathf.Abs(Arc4RandomNumberGenerator.CryptographicallyRandomNumber()) % seated.Count];
				shuffled.Add(player);
				seated.Remove(player);
			}
			game.Players = shuffled;
			game.GameType = (GameType)gameType;
			game.InitialTroopCountPerNation = 1;
			// A match counts its actions from 0, as Game.StartGame does (an earlier replay moved the count).
			ActionFactory.Instance.lastActionId = 0;

			if (game.GameType == GameType.OBJECTIVE_GAME_TYPE)
			{
				ObjectiveManager.Instance.Init(game.Players.Count);
				foreach (Player player in game.Players)
					player.objectiveId = ObjectiveManager.Instance.PickObjective(player);
			}
			game.GiveOutNationsToPlayers();
			game.CreateCards();
			// An online client starts no turn itself (GameViewController.InitOnline only reads this
			// state), so the first seat's turn has begun here as Player.StartTurn begins round 0.
			game.Players[0].PlayerPhase = PlayerPhase.REINFORCEMENTS;
			game.Players[0].Reinforcements = game.map.initialReinforcementCount;

			Hashtable state = new Hashtable();
			game.SaveState(state);
			gameObject.SetActive(false);
			Object.Destroy(gameObject);
			return state;
		}
	}
}
