using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The match, on the object named "Game" beside its Map: the players in seat order, whose turn and
/// which round it is, the card deck, and the end. SaveState/UpdateState carry all of it.
/// </summary>
public class Game : MonoBehaviour {

	public delegate void OnGameDidFinish(Game game);
	public event OnGameDidFinish OnGameDidFinishEvent;

	public static Game Instance {
		get {
			return (Game)FindObjectOfType(typeof(Game));
		}
	}

	public Map map;

	private List<Player> players = new List<Player> ();
	public List<Player> Players { get { return players; } set { players = value; } }

	private GameType gameType;
	public GameType GameType { get { return gameType; } set { gameType = value; } }

	// Round 0 and 1 are the reinforcement rounds, 2 the first attack round, then normal rounds.
	public int roundNumber;
	public int RoundNumber { get { return roundNumber; } }

	public RoundType RoundType {
		get { return roundNumber < (int)RoundType.NORMAL_ROUND ? (RoundType)roundNumber : RoundType.NORMAL_ROUND; }
	}

	public int humanPlayersOnGame;

	private int initialTroopCountPerNation;
	public int InitialTroopCountPerNation { get { return initialTroopCountPerNation; } set { initialTroopCountPerNation = value; } }

	public List<Card> cardsList = new List<Card> ();
	public int currentCardIndex;

	private bool finished;
	public bool Finished { get { return finished; } set { finished = value; } }

	public Player winner;
	public Player lastPlayerThatLost;

	// Seats (indexes in Players) of the player whose turn it is and of the one who opened the round.
	private int activePlayerIndex;
	private int roundFirstPlayerIndex;

	void Awake () {
		if (map == null) {
			map = GetComponent<Map> ();
		}
	}

	public Player GetActivePlayer () {
		if (players.Count == 0) {
			return null;
		}
		return players[activePlayerIndex];
	}

	public Player GetPlayerWithId (string playerId) {
		foreach (Player p in players) {
			if (p.playerId == playerId) {
				return p;
			}
		}
		return null;
	}

	public int GetPlayerLostCount () {
		int count = 0;
		foreach (Player p in players) {
			if (p.Lost) {
				count ++;
			}
		}
		return count;
	}

	/// <summary>
	/// Deals the shuffled nations one by one in turn order, each with InitialTroopCountPerNation troops.
	/// </summary>
	public void GiveOutNationsToPlayers () {
		List<Nation> nations = Shuffled (new List<Nation> (map.nations));
		for (int i = 0; i < nations.Count; i++) {
			Player player = players[i % players.Count];
			Nation nation = nations[i];
			nation.Owner = player;
			nation.Troops = InitialTroopCountPerNation;
			player.NationsOwned.Add (nation);
		}
	}

	/// <summary>
	/// One card per nation, types in turn (ship, cannon, balloon) with a joker every 25th, shuffled.
	/// </summary>
	public void CreateCards () {
		List<Card> cards = new List<Card> ();
		foreach (Nation nation in map.nations) {
			Card card = new Card ();
			card.game = this;
			card.Nation = nation;
			card.CardType = (nation.nationId % 25 == 0) ? CardType.JOKER : (CardType)(nation.nationId % 3);
			cards.Add (card);
		}
		cardsList = Shuffled (cards);
		currentCardIndex = 0;
	}

	/// <summary>
	/// The next card in the deck that no player holds; currentCardIndex moves past it.
	/// </summary>
	public Card PickCard () {
		for (int i = 0; i < cardsList.Count; i++) {
			Card card = cardsList[currentCardIndex];
			currentCardIndex = (currentCardIndex + 1) % cardsList.Count;
			if (!card.HeldByPlayer) {
				return card;
			}
		}
		return null;
	}

	public Card GetCardForNation (int nationId) {
		foreach (Card card in cardsList) {
			if (card.Nation.nationId == nationId) {
				return card;
			}
		}
		return null;
	}

	public void PrintCards () {
		string text = "Cards (next " + currentCardIndex + "):";
		foreach (Card card in cardsList) {
			text += " " + card.Nation.nationId + "/" + card.CardType + (card.HeldByPlayer ? "*" : "");
		}
		Debug.Log (text);
	}

	/// <summary>
	/// Starts round 0 with the first seat.
	/// </summary>
	public void StartGame () {
		ActionFactory.Instance.lastActionId = 0;
		finished = false;
		roundNumber = 0;
		roundFirstPlayerIndex = 0;
		activePlayerIndex = 0;
		ShowLastInRound ();
		players[activePlayerIndex].StartTurn ();
	}

	/// <summary>
	/// Starts the turn of the next seat that has not lost. Past the round's last seat a new round
	/// starts, one seat later than the one before.
	/// </summary>
	public void NextTurn () {
		int seat = (activePlayerIndex + 1) % players.Count;
		while (seat != roundFirstPlayerIndex && players[seat].Lost) {
			seat = (seat + 1) % players.Count;
		}
		if (seat == roundFirstPlayerIndex) {
			roundNumber ++;
			roundFirstPlayerIndex = NextSeat (roundFirstPlayerIndex);
			seat = roundFirstPlayerIndex;
			ShowLastInRound ();
		}
		activePlayerIndex = seat;
		players[activePlayerIndex].StartTurn ();
	}

	/// <summary>
	/// Marks on the players banner the seat that closes the round.
	/// </summary>
	public void ShowLastInRound () {
		GameViewController.Instance.playersBanner.setLastInRound (PreviousSeat (roundFirstPlayerIndex));
	}

	int NextSeat (int seat) {
		do {
			seat = (seat + 1) % players.Count;
		} while (players[seat].Lost);
		return seat;
	}

	int PreviousSeat (int seat) {
		do {
			seat = (seat + players.Count - 1) % players.Count;
		} while (players[seat].Lost);
		return seat;
	}

	/// <summary>
	/// Once a single player has not lost, that player wins and the match ends, once.
	/// </summary>
	public void CheckIfFinished () {
		if (finished) {
			return;
		}
		Player alive = null;
		int aliveCount = 0;
		foreach (Player p in players) {
			if (!p.Lost) {
				alive = p;
				aliveCount ++;
			}
		}
		if (aliveCount == 1) {
			winner = alive;
			finished = true;
			if (OnGameDidFinishEvent != null) OnGameDidFinishEvent (this);
		}
	}

	/// <summary>
	/// In a secret-objectives match, a player that meets its objective (or the common one) wins:
	/// every other player loses, and the last of them ends the match.
	/// </summary>
	public void CheckObjective (Player player) {
		if (gameType != GameType.OBJECTIVE_GAME_TYPE || finished || player.Lost) {
			return;
		}
		if (ObjectiveManager.Instance.IsObjectiveAchieved (player)) {
			foreach (Player p in players) {
				if (p != player && !p.Lost) {
					p.SetPlayerLost (LostReason.LOST_REASON_OTHER_PLAYER_OBJECTIVE_ACHIEVED, true);
				}
			}
		}
	}

	/// <summary>
	/// Writes the whole match: players (Player.SaveState), each nation's troops by nationId, the
	/// deck (Card.SaveState) and its index, the round, the seats, the game type, humanPlayersOnGame
	/// and lastActionId. Nation owners travel in the players' nationsOwnedIds.
	/// </summary>
	public void SaveState (Hashtable gameHt) {
		gameHt["GameType"] = (int)gameType;
		gameHt["RoundNumber"] = roundNumber;
		gameHt["RoundFirstPlayer"] = roundFirstPlayerIndex;
		gameHt["ActivePlayer"] = activePlayerIndex;
		gameHt["HumanPlayersOnGame"] = humanPlayersOnGame;
		gameHt["LastActionId"] = ActionFactory.Instance.lastActionId;

		ArrayList playersData = new ArrayList ();
		foreach (Player p in players) {
			Hashtable playerHt = new Hashtable ();
			p.SaveState (playerHt);
			playersData.Add (playerHt);
		}
		gameHt["Players"] = playersData;

		ArrayList nationTroops = new ArrayList ();
		foreach (Nation n in map.nations) {
			nationTroops.Add (n.Troops);
		}
		gameHt["NationTroops"] = nationTroops;

		ArrayList cardsData = new ArrayList ();
		foreach (Card card in cardsList) {
			Hashtable cardHt = new Hashtable ();
			card.SaveState (cardHt);
			cardsData.Add (cardHt);
		}
		gameHt["Cards"] = cardsData;
		gameHt["CurrentCardIndex"] = currentCardIndex;
	}

	/// <summary>
	/// Reads what SaveState writes. With no players yet (a resumed or online match) it creates one
	/// object per saved player (the banner is built and told the round's last seat after it);
	/// otherwise (a resynch) it updates the players it has, in order, and tells the banner.
	/// </summary>
	public void UpdateState (Hashtable gameHt) {
		bool resynch = players.Count > 0;
		gameType = (GameType)int.Parse (gameHt["GameType"].ToString ());
		roundNumber = int.Parse (gameHt["RoundNumber"].ToString ());
		roundFirstPlayerIndex = int.Parse (gameHt["RoundFirstPlayer"].ToString ());
		activePlayerIndex = int.Parse (gameHt["ActivePlayer"].ToString ());
		humanPlayersOnGame = int.Parse (gameHt["HumanPlayersOnGame"].ToString ());
		ActionFactory.Instance.lastActionId = int.Parse (gameHt["LastActionId"].ToString ());

		// The deck comes first: players look their cards up in it.
		cardsList = new List<Card> ();
		foreach (Hashtable cardHt in gameHt["Cards"] as ArrayList) {
			Card card = new Card ();
			card.game = this;
			card.UpdateState (cardHt);
			cardsList.Add (card);
		}
		currentCardIndex = int.Parse (gameHt["CurrentCardIndex"].ToString ());

		// Owners are set again by the players; a nation no player lists stays without one.
		ArrayList nationTroops = gameHt["NationTroops"] as ArrayList;
		foreach (Nation n in map.nations) {
			n.Owner = null;
			n.Troops = int.Parse (nationTroops[n.nationId].ToString ());
		}

		ArrayList playersData = gameHt["Players"] as ArrayList;
		if (players.Count == 0) {
			for (int i = 0; i < playersData.Count; i++) {
				GameObject playerObject = new GameObject ("Player " + (playersData[i] as Hashtable)["playerId"]);
				players.Add (playerObject.AddComponent<Player> ());
			}
		}
		for (int i = 0; i < playersData.Count; i++) {
			players[i].game = this;
			players[i].UpdateState (playersData[i] as Hashtable);
		}
		if (resynch) {
			ShowLastInRound ();
		}
	}

	List<T> Shuffled<T> (List<T> list) {
		List<T> shuffled = new List<T> ();
		while (list.Count > 0) {
			int i = Arc4RandomNumberGenerator.CryptographicallyRandomNumber () % list.Count;
			shuffled.Add (list[i]);
			list.RemoveAt (i);
		}
		return shuffled;
	}
}
