/*
 * Holds one player's state for a match: owned nations, cards, reinforcements, phase, lost status
 * and game tallies. StartTurn clears per-turn lists and sets reinforcements and phase by round
 * type; it and EndTurn each raise their event last. Update runs queued PlayerActions one at a
 * time. SaveState and UpdateState round-trip the same Hashtable keys so a player can be rebuilt
 * from a saved or received table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour {

	public delegate void OnActionDidExecute(PlayerAction action);
	public delegate void OnPlayerDidStartTurn(Player player);
	public delegate void OnPlayerDidEndTurn(Player player);
	public delegate void OnPlayerDidLose(Player player);

	public event OnActionDidExecute OnActionDidExecuteEvent;
	public event OnPlayerDidStartTurn OnPlayerDidStartTurnEvent;
	public event OnPlayerDidEndTurn OnPlayerDidEndTurnEvent;
	public event OnPlayerDidLose OnPlayerDidLoseEvent;

	public string playerId;

	public int exchangesMade;

	public int colorId;

	public Player killer;

	//position in which the killer killed the player
	public int killOrder;

	/*--  Player Stats  --*/

	public int points;

	/*-----------------------*/

	public string playerName;

	public bool hasAttacked;
	public bool hasBeenAttacked;

	public PlayerType playerType;

	/*  Players that attacked this player this turn */
	public List<Player> attackedByInTurn;

	/// <summary>
	/// NationsOwned returns this same list, so callers change it in place; UpdateState clears and
	/// refills it and sets each nation's Owner.
	/// </summary>
	private List<Nation> nationsOwned;

	public List<Nation> NationsOwned { get { return nationsOwned; } }

	public List<int> achievementsThisGame;

	public int objectiveId;

	public Game game;

	private int reinforcements;

	public bool attackedThisTurn;

	public int Reinforcements { get { return reinforcements; } set { reinforcements = value; } }

	public PlayerPhase PlayerPhase { get { return phase; } set { phase = value; } }

	public PlayerPhase phase;

	public List<Nation> conqueredNationsInTurn;

	private int numberOfConqueredNationsInTurn;
	private int numberOfConqueredNationsInGame;
	private int numberOfNationsLostInGame;
	private int numberOfTroopsLostInGame;
	private int numberOfTroopsKilledInGame;

	public int NumberOfConqueredNationsInTurn { get { return numberOfConqueredNationsInTurn; } 
		set { numberOfConqueredNationsInTurn = value; } }

	public int NumberOfConqueredNationsInGame { get { return numberOfConqueredNationsInGame; } 
		set { numberOfConqueredNationsInGame = value; } }
	
	public int NumberOfNationsLostInGame { get { return numberOfNationsLostInGame; } 
		set { numberOfNationsLostInGame = value; } }

	public int NumberOfTroopsLostInGame { get { return numberOfTroopsLostInGame; } 
		set { numberOfTroopsLostInGame = value; } }

	public int NumberOfTroopsKilledInGame { get { return numberOfTroopsKilledInGame; } 
		set { numberOfTroopsKilledInGame = value; } }

	/// <summary>
	/// Cards are saved as the nation id of each card and rebuilt through game.GetCardForNation; a
	/// loss clears them.
	/// </summary>
	private List<Card> cards;

	public List<Card> Cards { get { return cards; } }

	public bool hasReceivedCardThisTurn;
	private bool pickedCard;

	/*
	 * Indicates whether the player has finished picking the
	 * card associated to the conquered nation.
	 */
	public bool PickedCard { get { return pickedCard; } set { pickedCard = value; } }

	private bool lost;
	private LostReason lostReason;

	public bool Lost { get { return lost; } }

	public LostReason LostReason { get { return lostReason; } }

	private Nation lastConqueredNation;
	private Nation lastAttackingNation;

	public Nation LastConqueredNation { get { return lastConqueredNation; } set { lastConqueredNation = value; } }

	public Nation LastAttackingNation { get { return lastAttackingNation; } set { lastAttackingNation = value; } }

	private float agressiveness;

	public float Agressiveness { get { return agressiveness; } set { agressiveness = value; } }

	/// <summary>
	/// Update only starts the head entry and moves on once it reports FullyExecuted.
	/// </summary>
	public List<PlayerAction> actionQueue;

	public List<PlayerAction> ActionQueue { get { return actionQueue; } }

	/// <summary>
	/// Lists are made in Awake, which runs as the component is created, so StartTurn or UpdateState
	/// called before Start still find them.
	/// </summary>
	void Awake () {
		achievementsThisGame = new List<int> ();
		conqueredNationsInTurn = new List<Nation> ();
		attackedByInTurn = new List<Player> ();
		nationsOwned = new List<Nation> ();
		actionQueue = new List<PlayerAction> ();
		cards = new List<Card> ();
		phase = PlayerPhase.NOTHING;
		lostReason = LostReason.NO_REASON;
		attackedThisTurn = false;
	}

	// Use this for initialization
	void Start () {
		// Offline counters come from PlayerPrefs keys built from playerId, e.g.
		// "Player2PointsOffline" for id "2"; a missing key yields 0, so playerId must be set
		// before Start runs.
		if (!Data.Instance.online) {
			exchangesMade = PlayerPrefs.GetInt ("Player"+playerId+"ExchangesMadeOffline");
			points = PlayerPrefs.GetInt ("Player"+playerId+"PointsOffline");
		}
	}

	public void StartTurn () {
		conqueredNationsInTurn.Clear ();
		attackedByInTurn.Clear ();
		hasReceivedCardThisTurn = false;
		// Each turn start adds one point. Offline, the new total is written at once so a resumed
		// match reads it back; a new match starts it at 0.
		points ++;
		if (!Data.Instance.online) {
			PlayerPrefs.SetInt ("Player"+playerId+"PointsOffline", points);
		}
		
		// Zeroed first so the normal-round addition below starts from nothing and a first-attack
		// round grants none.
		Reinforcements = 0;

		if (game.RoundType == RoundType.FIRST_REINFORCEMENTS_ROUND) {

			// The objective popup opens only for an offline objective game, a human player, and a
			// human player count other than one.
			if (game.GameType == GameType.OBJECTIVE_GAME_TYPE &&
			    !GameViewController.Instance.OnlineGame &&
			    playerType == PlayerType.HUMAN_PLAYER_TYPE &&
			    game.humanPlayersOnGame != 1) {
				GameViewController.Instance.ShowObjective ();
			}
			
			Reinforcements = game.map.initialReinforcementCount;
			phase = PlayerPhase.REINFORCEMENTS;
		} else if (game.RoundType == RoundType.SECOND_REINFORCEMENTS_ROUND) {
			Reinforcements = game.map.minRoundReinforcementCount;
			phase = PlayerPhase.REINFORCEMENTS;
		} else if (game.RoundType == RoundType.NORMAL_ROUND) {
			// Half the owned nations, rounded down, but never under the map minimum: with a
			// minimum of 3, 13 nations give 6 and 5 nations give 3.
			Reinforcements += Mathf.Max (nationsOwned.Count / 2,
			                             game.map.minRoundReinforcementCount);
			phase = PlayerPhase.REINFORCEMENTS;
			
			if (GameViewController.Instance.IsPlayerLocal (this)) {
				AchievementManager achievementManager = AchievementManager.Instance;
				// Only the local player is reported: 14 when the total equals the minimum, 15 when
				// it reaches 21, e.g. from 42 owned nations.
				if (Reinforcements == game.map.minRoundReinforcementCount) {
					//Mandar uno
					achievementManager.setAchievement (14, this);
				}
				if (Reinforcements >= 21) {
					//Mandar uno
					achievementManager.setAchievement (15, this);
				}
			}
		} else if (game.RoundType == RoundType.FIRST_ATTACK_ROUND) {
			phase = PlayerPhase.ATTACK;
		}

		// Per-turn counters are reset before the start event so listeners see a fresh turn.
		NumberOfConqueredNationsInTurn = 0;
		
		ResetNumberOfTroopsReceivedInOwnedNations ();
		
		if (OnPlayerDidStartTurnEvent != null)OnPlayerDidStartTurnEvent (this);
	}
	
	public void EndTurn () {
		// Achievements are checked before listeners hear that the turn ended.
		CheckEndTurnAchievements ();
		if (OnPlayerDidEndTurnEvent != null)OnPlayerDidEndTurnEvent (this);
	}

	public void CheckEndTurnAchievements () {

		if (GameViewController.Instance.IsPlayerLocal (this)) {
			AchievementManager achievementManager = AchievementManager.Instance;
			
			int playersInGame = game.Players.Count;
			bool asia=false, europa=false, amnorte=false, amsur=false;


			// Achievement 5 needs as many entries as other players, e.g. 5 in a 6-player game; the
			// list is cleared at each StartTurn.
			if(attackedByInTurn.Count == game.Players.Count -1){
				//Mandar uno
				achievementManager.setAchievement(5, this);
			}
			
			if(game.map.islandsOwner(this)){
				//Mandar uno
				achievementManager.setAchievement(18, this);
			}
			
			//Comprobar el 19
			List<Continent> myContinents = new List<Continent>();
			
			// Collects the distinct continents of nations taken this turn; achievement 19 fires
			// when they number as many as the map's continents.
			foreach(Nation myConqueredNation in conqueredNationsInTurn){
				if(!myContinents.Contains(myConqueredNation.continent)){
					myContinents.Add(myConqueredNation.continent);
				}
			}
			
			if(myContinents.Count == game.map.continents.Length){
				//Mandar uno
				achievementManager.setAchievement(19,this);
			}
			
			
			//Comprobar el 20, 21, 22, 23, 24, 25, 26, 27 y 28
			if(playersInGame==6){
				// Achievements 20 to 28 are checked only in six-player games; the flags keep
				// earlier results so 26 (ASIA and EUROPA) and 27 (AMESUR and AMENORTE) need no
				// second map query.
				if(game.map.getContinentByContName(contName.AMENORTE).IsOwnedBy(this)){
					//Mandar uno
					amnorte=true;
					achievementManager.setAchievement(20, this);
					
				}
				
				if(game.map.getContinentByContName(contName.EUROPA).IsOwnedBy(this)){
					europa=true;
					//Mandar uno
					achievementManager.setAchievement(21, this);
					
				}
				
				if(game.map.getContinentByContName(contName.AMESUR).IsOwnedBy(this)){
					amsur=true;
					//Mandar uno
					achievementManager.setAchievement(22, this);
					
				}
				
				if(game.map.getContinentByContName(contName.AFRICA).IsOwnedBy(this)){
					//Mandar uno
					achievementManager.setAchievement(23, this);
				}
				
				if(game.map.getContinentByContName(contName.ASIA).IsOwnedBy(this)){
					//Mandar uno
					asia=true;
					achievementManager.setAchievement(24, this);

				}
				
				if(game.map.getContinentByContName(contName.OCEANIA).IsOwnedBy(this)){
					//Mandar uno
					achievementManager.setAchievement(25, this);
				}
				
				if(asia&&europa){
					//Mandar uno
					achievementManager.setAchievement(26, this);
				}
				
				if(amsur&&amnorte){
					//Mandar uno
					achievementManager.setAchievement(27, this);
				}
				
				// Integer division: with 25 nations, owning 12 is enough.
				if(nationsOwned.Count>=(game.map.nations.Length/2)){
					//Mandar uno
					achievementManager.setAchievement(28, this);
				}
			}
		}
	}

	/// <summary>
	/// Appended at the end, so it starts only after every earlier action has finished and been
	/// removed.
	/// </summary>
	public void AddActionToQueue (PlayerAction action) {
		actionQueue.Add (action);
	}
	
	// Update is called once per frame
	void Update () {
	
		// Started guards Run so it is called once per action; one that finishes inside Run is
		// removed the same frame, and the event fires before Destroy is requested.
		if (actionQueue.Count > 0) {

			PlayerAction action = actionQueue[0];
			
			if (!action.Started) {
				action.Run ();
			}

			if (action.FullyExecuted) {
				actionQueue.RemoveAt(0);
				if (OnActionDidExecuteEvent != null)OnActionDidExecuteEvent (action);
				Destroy(action.gameObject);
			}
		}
	}

	/// <summary>
	/// killOrder takes the lost count before lost is set here. With nationsRemain false, every
	/// owned nation is left ownerless with 0 troops; cards are dropped either way.
	/// lastPlayerThatLost is assigned before CheckIfFinished, and the lose event fires last.
	/// </summary>
	public void SetPlayerLost (LostReason reason, bool nationsRemain) {

		this.killOrder = game.GetPlayerLostCount ();

		lost = true;
		lostReason = reason;

		if (!nationsRemain) {
			foreach (Nation n in nationsOwned) {
				n.Owner = null;
				n.Troops = 0;
			}

			nationsOwned.Clear ();
		}

		cards.Clear ();

		game.lastPlayerThatLost = this;
		
		game.CheckIfFinished ();
		if ( OnPlayerDidLoseEvent != null ) OnPlayerDidLoseEvent (this);
	}

	public void ResetNumberOfTroopsReceivedInOwnedNations () {

		foreach (Nation n in NationsOwned) {
			n.NumberOfTroopsReceivedThisRound = 0;
		}
	}

	/// <summary>
	/// Sum over owned nations; 0 when none are owned.
	/// </summary>
	public int GetTotalNumberOfTroops () {

		int count = 0;
		foreach (Nation n in nationsOwned) {
			count += n.Troops;
		}

		return count;
	}

	public List<Continent> GetOwnedContinents () {

		List<Continent> list = new List<Continent> ();
		foreach (Continent c in game.map.continents) {
			if (c.IsOwnedBy (this)) {
				list.Add (c);
			}
		}

		return list;
	}
	
	/// <summary>
	/// Numbers go through ToString and Parse, so boxed ints, longs or strings all work; a missing
	/// required key gives null and ToString throws.
	/// </summary>
	public void UpdateState (Hashtable playerHt) {
		colorId = int.Parse (playerHt ["colorId"].ToString ());
		phase = (PlayerPhase)int.Parse (playerHt ["phase"].ToString ());
		playerId = playerHt ["playerId"].ToString ();
		playerName = playerHt ["name"] as string;

		// type is optional; without it the current playerType is kept.
		if (playerHt.ContainsKey ("type")) {
			playerType = (PlayerType)int.Parse (playerHt ["type"].ToString ());
		}

		nationsOwned.Clear ();
		// The foreach unboxes each id as long, so the list must hold long values; each id is then
		// used directly as an index into map.nations.
		ArrayList nationIds = playerHt ["nationsOwnedIds"] as ArrayList;
		foreach (long nationId in nationIds) {
			Nation n = game.map.nations[(int)nationId];
			nationsOwned.Add (n);
			n.Owner = this;
		}

		objectiveId = int.Parse (playerHt ["objectiveId"].ToString ());
		
		cards.Clear ();
		ArrayList cardNationsIds = playerHt ["cardIds"] as ArrayList;
		for (int i=0; i<cardNationsIds.Count; i++) {
			int cardNationId = int.Parse(cardNationsIds[i].ToString ());
			Card card = game.GetCardForNation (cardNationId);
			cards.Add (card);
		}
		
		reinforcements = int.Parse(playerHt ["reinforcements"].ToString ());

		numberOfConqueredNationsInTurn = int.Parse (playerHt ["numberOfConqueredNations"].ToString ());
		numberOfConqueredNationsInGame = int.Parse (playerHt ["numberOfConqueredNationsInGame"].ToString ());
		numberOfNationsLostInGame = int.Parse (playerHt["numberOfNationsLostInGame"].ToString ());
		numberOfTroopsKilledInGame = int.Parse (playerHt["numberOfTroopsKilledInGame"].ToString ());
		numberOfTroopsLostInGame = int.Parse (playerHt ["numberOfTroopsLostInGame"].ToString ());

		// lost must be a boxed bool.
		lost = (bool)playerHt ["lost"];
		lostReason = (LostReason)int.Parse (playerHt ["lostReason"].ToString ());
		// Both last-nation keys are optional; when absent the previous references stay.
		if (playerHt.Contains ("lastConqueredNation")) {
			lastConqueredNation = game.map.GetNationWithId (int.Parse (playerHt["lastConqueredNation"].ToString ()));
		}
		if (playerHt.Contains ("lastAttackingNation")) {
			lastAttackingNation = game.map.GetNationWithId (int.Parse (playerHt["lastAttackingNation"].ToString ()));
		}

		agressiveness = float.Parse (playerHt ["agressiveness"].ToString ());

		// A HardCPUPlayerController is added only if none exists, so repeated updates never stack
		// controllers and an existing one keeps its game and Player.
		if (playerType == PlayerType.CPU_PLAYER_TYPE) {
			CPUPlayerController controller = gameObject.GetComponent<HardCPUPlayerController> ();
			if (controller == null) {
				controller = gameObject.AddComponent<HardCPUPlayerController> ();
				controller.game = game;
				controller.Player = this;
			}
		}

		// Pending actions are dropped from the queue without being destroyed here.
		actionQueue.Clear ();
	}
	
	/// <summary>
	/// Writes the fields UpdateState reads into the caller's table, overwriting existing keys; the
	/// last-nation keys are written only when set, matching UpdateState's Contains checks. points,
	/// exchangesMade and killOrder are left out.
	/// </summary>
	public void SaveState (Hashtable playerHt) {
		playerHt ["colorId"] = colorId;
		playerHt ["playerId"] = playerId;
		playerHt["type"] = (int)playerType;
		playerHt ["name"] = playerName;
		playerHt ["phase"] = (int)phase;
		playerHt ["objectiveId"] = objectiveId;
		
		ArrayList nationIds = new ArrayList ();
		foreach (Nation n in nationsOwned) {
			nationIds.Add (n.nationId);
		}
		playerHt ["nationsOwnedIds"] = nationIds;
		
		ArrayList cardNationsIds = new ArrayList ();
		foreach (Card card in cards) {
			cardNationsIds.Add (card.Nation.nationId);
		}
		playerHt ["cardIds"] = cardNationsIds;
		
		playerHt ["reinforcements"] = Reinforcements;
		playerHt ["numberOfConqueredNations"] = numberOfConqueredNationsInTurn;
		playerHt ["numberOfConqueredNationsInGame"] = numberOfConqueredNationsInGame;
		playerHt ["numberOfNationsLostInGame"] = numberOfNationsLostInGame;
		playerHt ["numberOfTroopsKilledInGame"] = numberOfTroopsKilledInGame;
		playerHt ["numberOfTroopsLostInGame"] = numberOfTroopsLostInGame;
		playerHt ["lost"] = lost;
		playerHt ["lostReason"] = (int)lostReason;
		if (lastConqueredNation != null) {
			playerHt ["lastConqueredNation"] = lastConqueredNation.nationId;
		}
		if (lastAttackingNation != null) {
			playerHt ["lastAttackingNation"] = lastAttackingNation.nationId;
		}
		playerHt ["agressiveness"] = agressiveness;
	}
}
