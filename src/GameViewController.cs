/*
 * Runs one match screen. At start it builds a new offline Game, or restores a saved or online one,
 * from the settings Hashtable in Data.Instance. It then subscribes to every player's turn, action
 * and loss events. From then on it turns those events into UI updates and picks which
 * LocalPlayerTool is enabled for the active local player. Button presses become PlayerActions that
 * are queued on the player and, online, also sent to the server. Online play runs through Update,
 * which reads socket messages, pings every 3 seconds and drives a reconnect-then-resynch cycle;
 * offline matches are saved to a file on pause, quit or request, and erased when finished.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using App42PushNotificationUnity;
using Facebook.MiniJSON;

public class GameViewController : MonoBehaviour {

	/// <summary>
	/// Copied from Data.Instance.online in Start. It selects the IsPlayerLocal rule and decides
	/// whether actions are also sent to the server and whether the match is saved to disk.
	/// </summary>
	private bool online;
	public bool OnlineGame {
		get {
			return online;
		}
		set {
			online = value;
		}
	}

	public Transform mapParent;
	public Text StatusLabel;
	public Button StatusButton;
	public GameObject SlideBannerContainer;
	public GameObject countryNames;
	public InGameMenuViewController igmvc;
	public GameObject incorporacion;
	public Text AddToCountry;
	public Button Plus;
	public Button Minus;
	public Text AvailableUnits;
	public Image countryBanner;
	public Image continentBanner;
	public Text continentBannerText;
	public GameObject okButton;
	/// <summary>
	/// Repeat rates for holding the plus and minus buttons: Update fires one step every 1/rate
	/// seconds, so 5 gives a step each 0.2 s. A rate of 0 makes the float division infinite, so
	/// holding then never repeats.
	/// </summary>
	public int troopsAddedPerSecond;
	public int troopsSubtractedPerSecond;
	private bool holdingPlus;
	private bool holdingMinus;
	/// <summary>
	/// Seconds gathered while a button is held. The value is -1 after a release, so the first
	/// repeat of a new press waits one extra second before the normal interval.
	/// </summary>
	private float actualTimeHoldingPlus;
	private float actualTimeHoldingMinus;

	public GameObject ataque;
	public GameObject ataquePopUp;
	public Text AttackFromCountry;
	public Text AttackFromCountryTroops;
	public Image[] AttackFromCountryColorImgs;
	public GameObject AttackFromCountryGO;
	public string ToContinent;
	public Text AttackToCountry;
	public Text AttackToCountryTroops;
	public Image AttackToCountryRing;
	public Image[] AttackToCountryColorImgs;
	public GameObject AttackToCountryGO;
    
	public GameObject reagrupe;
	public GameObject reagrupePopUp;
	public Text RegroupPopUpContinentText;
	public Text RegroupAvailableUnits;
	public Button RegroupPlus;
	public Button RegroupMinus;
	public Image[] RegroupConectors;
	public GameObject RegroupOk;
	public Text RegroupFromCountry;
	public Text RegroupFromCountryTroops;
	public Image[] RegroupFromCountryColorImgs;
	public GameObject RegroupFromCountryGO;
	public Text RegroupToCountry;
	public Text RegroupToCountryTroops;
	public Image RegroupToCountryRing;
	public Image[] RegroupToCountryColorImgs;
	public GameObject RegroupToCountryGO;

	public GameObject conquistedCountryBanner;
	public GameObject imageConquistedCountryBanner;
	public Image colorCircleConquistedBanner;
	public Text textConquistedCountryBanner;
	/// <summary>
	/// Full width read from the banner just before it is collapsed to zero; it is the target the
	/// WidenEffect grows back to.
	/// </summary>
	private float widthBanner;
	

	/// <summary>
	/// Searches the scene on every access and keeps no cached reference, so it returns null
	/// whenever no GameViewController is loaded.
	/// </summary>
	public static GameViewController Instance {
		get {
			return (GameViewController)FindObjectOfType(typeof(GameViewController));
		}
	}

	public Text attackButtonText;
	public Button attackButton;
	public Button cancelButton;

	public PlayersBanner playersBanner;
	public Image[] currentPlayerAddTroopImages;
	public Text currentPlayerSelectedNationTroopsToAdd;

	private Game game;
	public Game Game {
		get {
			return game;
		}
	}


	public Button cardsButton;
	public GameObject CardExchangeButton;
	public GameObject SecretObjectiveBanner;
	public GameObject SecretObjectivePanel;
	public Image objectiveIcon;
	public Text objectiveDescription;
	public Button secretObjectiveButton;
	public Text commonObjectiveText;
	public Sprite baloon;
	public Sprite cannon;
	public Sprite ship;

	/// <summary>
	/// Pending message lines per playerId, with one list added for each player by the Init methods.
	/// A non-empty list for the active local player makes UpdatePlayerTool choose the message tool
	/// over the tool for the current phase.
	/// </summary>
	private Dictionary<string, List<string>> messages;
	public Dictionary<string, List<string>> Messages {
		get{
			return messages;
		}
	}
	/// <summary>
	/// The tool currently enabled for the local player, or null while the active player is not
	/// local. Change it only through ActivatePlayerTool, which disables the previous tool so that
	/// at most one stays enabled.
	/// </summary>
	public LocalPlayerTool playerTool;

	public Text timerText;
	public Image timerImg;
	public GameObject timerObj;
	/// <summary>
	/// Remaining turn seconds. Each TimerTick message sets it, and Update counts it down locally
	/// between ticks.
	/// </summary>
	private float onlineTurnTimer;
	private bool onlineTimerRunning;

	public GameObject ExitPanel;
	public GameObject ExitSavePanel;
	public CardsViewController cardsViewController;
	
	public GameOverViewController gameOverViewController;
	public DiceDeckViewController diceDeckViewController;

	public Toggle showDiceToggle;
	public Toggle showNewGUIToggle;
	public Toggle dontShowNewGUIPopUpToggle;
	public TurnChange turnChange;

	public GameObject SlideBannerPlayerChangeObj;
	public GameObject explosion;
	public GameObject NewGUIPopUp;

	private bool receivingMessages;
	/// <summary>
	/// Number of Reconnect calls in the current cycle, shown in the reconnect label. It is reset to
	/// 0 only when SendPing starts a new cycle.
	/// </summary>
	private int reconnectAttempts;
	/// <summary>
	/// Seconds left before Update calls Reconnect again while the socket stays closed; Reconnect
	/// sets it to 5.
	/// </summary>
	private float reconnectAgainDelay;
	public GameObject reconnectPanel;
	public Text reconnectLabel;
	private string matchId;
	public string MatchId {
		get {
			return matchId;
		}
	}
	/// <summary>
	/// Seconds until the next ping; Update sets it back to 3 after each send.
	/// </summary>
	private float pingTimer = 3;
	/// <summary>
	/// Pings sent since the last Pong. A Pong in the connected state clears it, and SendPing starts
	/// a reconnect once it exceeds 3.
	/// </summary>
	private int unansweredPings = 0;
	/// <summary>
	/// Routes incoming messages. CONNECTED handles every command, RECONNECTING only waits for
	/// Connected (or JoinRoomSuccess while leaving), and SYNCHING only waits for Resynch; any other
	/// message in those two states is dropped.
	/// </summary>
	private ConnectionState connectionState;
	/// <summary>
	/// Set by LeaveMatch so that the next JoinRoomSuccess loads another scene; before that,
	/// JoinRoomSuccess is ignored.
	/// </summary>
	private bool leavingMatch;

	/// <summary>
	/// The Game is found and its finish event hooked before any Init method runs, so a match that
	/// finishes during setup is still reported here.
	/// </summary>
	void Start() {
		holdingMinus = false;
		holdingPlus = false;
		actualTimeHoldingMinus = -1;
		actualTimeHoldingPlus = -1;

		Hashtable ht = Data.Instance.ht;
		online = Data.Instance.online;
		bool savedGame = Data.Instance.savedGame;

		game = GameObject.Find("Game").GetComponent<Game>();
		game.OnGameDidFinishEvent += HandleGameOnGameDidFinishEvent;

		// Six is only the starting capacity. Dictionary.Add throws if two players share a
		// playerId.
		messages = new Dictionary<string, List<string>>(6);

		// showDice defaults to 1 on first run. The toggle is only switched off when a stored 0 is
		// found, so its scene default must be on.
		if(PlayerPrefs.HasKey("showDice")){
			if(PlayerPrefs.GetInt("showDice") == 0){
				showDiceToggle.isOn = false;
			}
		} else {
			PlayerPrefs.SetInt("showDice",1);
		}


		// Online always loads the server's state; the savedGame flag is only looked at offline.
		if (online) {
			matchId = Data.Instance.matchId;
			InitOnline(ht);
		} else {
			if(savedGame){
				InitSaveGame(ht);
			} else {
				InitOffline(ht);
			}
		}

		// Send Google Analytics EVENT: Partida iniciada
		GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
		if (online) GoogleAnalytics.Client.SetEventCategory("Partidas_Online");
		else GoogleAnalytics.Client.SetEventCategory("Partidas_Offline");
		
		if (game.GameType == GameType.OBJECTIVE_GAME_TYPE)
			GoogleAnalytics.Client.SetEventAction("Comienzo_Objetivos_secretos");
		else GoogleAnalytics.Client.SetEventAction("Comienzo_Dominacion_mundial");
		// The offline label counts human seats, so 1 gives "1_Player" and 3 gives "3_Players".
		// Online, the match id is the label and the player count is the value.
		if (online) GoogleAnalytics.Client.SetEventLabel(matchId);
		else GoogleAnalytics.Client.SetEventLabel(game.humanPlayersOnGame + "_Player" + (game.humanPlayersOnGame == 1 ? string.Empty : "s"));
		if (online) GoogleAnalytics.Client.SetEventValue(game.Players.Count);
		
		GoogleAnalytics.Client.SetUserId();
		GoogleAnalytics.Client.Send();
	}

	/// <summary>
	/// The saved table rebuilds the players inside Game. This method only re-links each player to
	/// the game, registers its message list and the four event handlers, and points any CPU
	/// controller back at this view. It then restores the banner, the tool and the labels for the
	/// saved turn without calling StartGame.
	/// </summary>
	void InitSaveGame(Hashtable gameSettings){
		game.UpdateState(gameSettings);

		foreach (Player player in game.Players){
			player.game = game;

			messages.Add (player.playerId, new List<string>());

			player.OnPlayerDidStartTurnEvent += HandlePlayerOnPlayerDidStartTurnEvent;
			player.OnActionDidExecuteEvent += HandlePlayerOnActionDidExecuteEvent;
			player.OnPlayerDidEndTurnEvent += HandlePlayerOnPlayerDidEndTurnEvent;
			player.OnPlayerDidLoseEvent += HandlePlayerOnPlayerDidLoseEvent;

			CPUPlayerController cpuController = player.GetComponent<CPUPlayerController>();
			if(cpuController != null)
				cpuController.gameViewController = this;
		}
		playersBanner.Init (game.Players);
		game.ShowLastInRound ();
		UpdatePlayerTool ();
		UpdatePlayersTurnLabel();
		UpdateStatusLabel(game.GetActivePlayer());
	}

	/// <summary>
	/// Creates one Player GameObject per non-empty seat of the PlayerTypes list. Names and colors
	/// are read by seat index, so the three ArrayLists must line up, and their type and color
	/// elements must be boxed ints for the foreach and the cast to succeed.
	/// </summary>
	void InitOffline(Hashtable gameSettings){
		ArrayList playerTypes = gameSettings["PlayerTypes"] as ArrayList;
		ArrayList playerNamesArrayList = gameSettings["PlayerNames"] as ArrayList;
		ArrayList playerColors = gameSettings["PlayerColors"] as ArrayList;

		List<Player> playersAux = new List<Player>();

		// x counts every seat, including empty ones, so playerId and the PlayerPrefs keys keep the
		// seat number. For example, types [human, none, CPU] give players "0" and "2", and the CPU
		// in seat 2 gets aggressiveness 1.1.
		int x = 0;
		foreach (int typeInt in playerTypes) {
			PlayerType type = (PlayerType)typeInt;
			if(type != PlayerType.NONE_PLAYER_TYPE){

				GameObject gameObjectPlayer = new GameObject("Player " + x);
				Player player = gameObjectPlayer.AddComponent<Player>();

				if(type == PlayerType.CPU_PLAYER_TYPE){
					CPUPlayerController cpuController = gameObjectPlayer.AddComponent<HardCPUPlayerController>();
					cpuController.Player = player;

					cpuController.game = game;
					cpuController.gameViewController = this;

					float agressiveness = 1;
					// Aggressiveness is fixed by seat, not by player; a seat of 6 or above keeps
					// the default of 1.
					switch(x){
					case 0:
						agressiveness = 1;
						break;
					case 1:
						agressiveness = 0.85f;
						break;
					case 2:
						agressiveness = 1.1f;
						break;
					case 3:
						agressiveness = 0.9f;
						break;
					case 4:
						agressiveness = 1.2f;
						break;
					case 5:
						agressiveness = 0.8f;
						break;
					default:
						break;
					}
					player.Agressiveness = agressiveness;
				}else if(type == PlayerType.HUMAN_PLAYER_TYPE){
					// Counts human seats. IsPlayerLocal treats every one of them as local, so with
					// more than one the match is played hot-seat on this device.
					game.humanPlayersOnGame++;
				}

				player.playerType = type;
				player.playerName = playerNamesArrayList[x] as string;
				player.game = game;
				playersAux.Add (player);

				player.colorId = (int)playerColors[x];

				player.playerId = ""+x;
				// A new match starts each seat's offline totals at 0; a resumed one reads them back.
				PlayerPrefs.SetInt("Player"+x+"ExchangesMadeOffline", 0);
				PlayerPrefs.SetInt("Player"+x+"PointsOffline", 0);
				
				messages.Add (player.playerId, new List<string>());
				
				player.OnPlayerDidStartTurnEvent += HandlePlayerOnPlayerDidStartTurnEvent;
				player.OnActionDidExecuteEvent += HandlePlayerOnActionDidExecuteEvent;
				player.OnPlayerDidEndTurnEvent += HandlePlayerOnPlayerDidEndTurnEvent;
				player.OnPlayerDidLoseEvent += HandlePlayerOnPlayerDidLoseEvent;
			}
			x++;
		}

		// The setting must be a boxed int: the inner cast unboxes it and the outer one converts it
		// to the enum, and any other boxed type throws InvalidCastException.
		game.GameType = (GameType)(int)gameSettings["GameType"];

		game.InitialTroopCountPerNation = 1;

		// Moves a randomly chosen remaining player to the new list until none are left, which
		// gives a random turn order. For example, with 3 players left and a draw of 7, 7 % 3 = 1
		// picks the second one.
		List<Player> shuffledPlayers = new List<Player>();
		while(playersAux.Count > 0){
			int i = Mathf.Abs(Arc4RandomNumberGenerator.CryptographicallyRandomNumber())%playersAux.Count;
			Player pa = playersAux[i];
			shuffledPlayers.Add(pa);
			playersAux.Remove(pa);
		}

		game.Players = shuffledPlayers;

		// Objectives are picked after the shuffle, so they are given out in final turn order. The
		// objective banner is shown only in objective games.
		if(game.GameType == GameType.OBJECTIVE_GAME_TYPE){
			ObjectiveManager.Instance.Init(game.Players.Count);
			foreach(Player player in game.Players){
				player.objectiveId = ObjectiveManager.Instance.PickObjective(player);
			}
			SecretObjectiveBanner.SetActive(true);
		}

		// Nations and cards are dealt before StartGame, and the banner is built from the shuffled
		// order.
		game.GiveOutNationsToPlayers();
		game.CreateCards();
		
		playersBanner.Init (game.Players);
		game.StartGame();
	}

	/// <summary>
	/// The server's table supplies players and state. Player linking matches the saved-game path,
	/// except that every CPU controller is disabled. A bot runs here only after a HandleBot message
	/// names this user as its controller.
	/// </summary>
	void InitOnline(Hashtable gameSettings) {
		Debug.Log("initOnline "+Json.Serialize(gameSettings));

		game.UpdateState(gameSettings);
		receivingMessages = true;
		
		timerObj.SetActive(true);

		foreach (Player player in game.Players){
			player.game = game;

			messages.Add (player.playerId, new List<string>());
			
			player.OnPlayerDidStartTurnEvent += HandlePlayerOnPlayerDidStartTurnEvent;
			player.OnActionDidExecuteEvent += HandlePlayerOnActionDidExecuteEvent;
			player.OnPlayerDidEndTurnEvent += HandlePlayerOnPlayerDidEndTurnEvent;
			player.OnPlayerDidLoseEvent += HandlePlayerOnPlayerDidLoseEvent;
			
			CPUPlayerController cpuController = player.GetComponent<CPUPlayerController>();
			if(cpuController != null) {
				cpuController.gameViewController = this;
				cpuController.enabled = false;
			}
		}
		playersBanner.Init (game.Players);
		game.ShowLastInRound ();
		// Runs after the players are linked, because it has to find the local player's objective.
		Instance.ShowObjective();
		UpdatePlayerTool ();
		UpdatePlayersTurnLabel();
		// UpdatePlayerTool runs before UpdateUserInterface, so the final refresh reaches the tool
		// for the current phase.
		UpdateUserInterface();
	}

	void Update(){
		//Online
		if ( online ) {
			// GetMessage is called once per frame, so at most one message is handled each frame.
			string message = Online.GetMessage();
			
			if (message != null) {
				OnWebsocketMessageReceived(message);
			}

			pingTimer -= Time.deltaTime;
			if(pingTimer <= 0) {
				SendPing();
				pingTimer = 3;
			}

			// The countdown starts only after the first TimerTick and stops once the game is
			// finished. For example, 75.4 s rounds to 75 and shows 1:15; 43 s gives a fill of
			// 43/60, about 0.72.
			if (onlineTimerRunning && !Game.Finished) {
				onlineTurnTimer -= Time.deltaTime;
				if(onlineTurnTimer < 0)
					onlineTurnTimer = 0;
				int m = (int)Mathf.Round(onlineTurnTimer);
				timerText.text = string.Format("{0}:{1:00}",m/60,m%60);
				timerImg.fillAmount = m/60f;
			}
			
			// Retries only while a socket object exists and is still closed. Once it opens, the
			// server's Connected message moves the state on, so the retries stop.
			if(connectionState == ConnectionState.RECONNECTING && Online.Instance.websocket != null && !Online.Instance.websocket.IsOpen) { //Socket cerrado
				reconnectAgainDelay -= Time.deltaTime;
				if(reconnectAgainDelay <= 0) {
					Reconnect();
				}
			}
		}

		//Incorpacion
		if(holdingPlus){
			// Example at 5 troops per second: a press after a release starts at -1, reaches 0.2
			// after 1.2 s and adds a troop, then resets to 0 and adds one every 0.2 s.
			actualTimeHoldingPlus += Time.deltaTime;
			if ((1.0f/troopsAddedPerSecond) <= actualTimeHoldingPlus){
				AddTroop();
				actualTimeHoldingPlus = 0;
			}
		}
		if(holdingMinus){
			actualTimeHoldingMinus += Time.deltaTime;
			if ((1.0f/troopsSubtractedPerSecond) <= actualTimeHoldingMinus){
				SubtractTroop();
				actualTimeHoldingMinus=0;
			}
		}
	}

	/// <summary>
	/// Works as a toggle: a second call hides the names again.
	/// </summary>
	public void ShowCountryNames() {
		if(countryNames.activeSelf) {
			HideCountryNames();
		} else {
			countryNames.SetActive(true);
		}
	}
	
	public void HideCountryNames() {
		countryNames.SetActive(false);
	}

	/// <summary>
	/// In online or single-human games it shows the objective of the player at this device. In
	/// hot-seat games every human counts as local, so it shows the active player's objective
	/// instead. World-domination games show a fixed localized text with the cannon icon and hide
	/// the common objective text.
	/// </summary>
	public void ShowObjective(){
		if(game.GameType == GameType.OBJECTIVE_GAME_TYPE){
			Player player = null;

			if(online || (!online && game.humanPlayersOnGame==1)){
				foreach(Player p in game.Players){
					if(IsPlayerLocal(p)){
						player = p;
					}
				}
			}else{
				player = game.GetActivePlayer();
			}

			objectiveDescription.text = ObjectiveManager.getDescription(player.objectiveId);
			
			CardType objectiveType = ObjectiveManager.getType(player.objectiveId);
			
			switch(objectiveType){
			case CardType.BALOON:
				objectiveIcon.sprite = baloon;
				break;
			case CardType.CANNON:
				objectiveIcon.sprite = cannon;
				break;
			case CardType.SHIP:
				objectiveIcon.sprite = ship;
				break;
			}
		}else{
			objectiveDescription.text = Localization.Instance.Localize("GlobalDom");
			objectiveIcon.sprite = cannon;
			commonObjectiveText.gameObject.SetActive(false);
		}
		SecretObjectivePanel.SetActive(true);
	}

	/// <summary>
	/// Reports the toggle as 1 or 0 through Convert.ToSingle, then stores it under showDice, which
	/// Start reads in the next match.
	/// </summary>
	public void ChangeDiceAnimation (){
		string screen = "";
		if(Data.Instance.online){
			screen = DesignEventsSender.instance.IN_GAME_ONLINE_MAP_SCREEN;
		}else{
			screen = DesignEventsSender.instance.IN_GAME_LOCAL_MAP_SCREEN;
		}
		DesignEventsSender.instance.SendDesignEvent(screen, 
		                                            DesignEventsSender.instance.OPTIONS_POPUP, 
		                                            DesignEventsSender.instance.DICE_ANIMATION_CHECKBOX, 
		                                            Convert.ToSingle(showDiceToggle.isOn));
		
		if(showDiceToggle.isOn){
			PlayerPrefs.SetInt("showDice",1);
		} else {
			PlayerPrefs.SetInt("showDice",0);
		}
	}

	/// <summary>
	/// The stored key is the inverse of the toggle: on writes showOldGUI 0 and switches to the new
	/// GUI, and off writes 1 and switches back.
	/// </summary>
	public void ChangeNewGui (){
		string screen = "";
		if(Data.Instance.online){
			screen = DesignEventsSender.instance.IN_GAME_ONLINE_MAP_SCREEN;
		}else{
			screen = DesignEventsSender.instance.IN_GAME_LOCAL_MAP_SCREEN;
		}
		DesignEventsSender.instance.SendDesignEvent(screen, 
		                                            DesignEventsSender.instance.OPTIONS_POPUP, 
		                                            DesignEventsSender.instance.NEW_GUI_CHECKBOX, 
		                                            Convert.ToSingle(showNewGUIToggle.isOn));
		
		if(showNewGUIToggle.isOn){
			PlayerPrefs.SetInt("showOldGUI",0);
			GUIController.Instance.SwitchOldToNew();
		} else {
			PlayerPrefs.SetInt("showOldGUI",1);
			GUIController.Instance.SwitchNewToOld();
		}
	}

	/// <summary>
	/// Reports the checkbox as 1 or 0, then stores it under dontShowNewGUIPopUp.
	/// </summary>
	public void DontShowAgainGUIPopUp (){
		string screen = "";
		if(Data.Instance.online){
			screen = DesignEventsSender.instance.IN_GAME_ONLINE_MAP_SCREEN;
		}else{
			screen = DesignEventsSender.instance.IN_GAME_LOCAL_MAP_SCREEN;
		}
		DesignEventsSender.instance.SendDesignEvent(screen, 
		                                            DesignEventsSender.instance.NOTICE_NEW_GUI_POPUP, 
		                                            DesignEventsSender.instance.DONT_SHOW_AGAIN_CHECKBOX, 
		                                            Convert.ToSingle(dontShowNewGUIPopUpToggle.isOn));
		if(dontShowNewGUIPopUpToggle.isOn){
			PlayerPrefs.SetInt("dontShowNewGUIPopUp",1);
		} else {
			PlayerPrefs.SetInt("dontShowNewGUIPopUp",0);
		}
	}

	/// <summary>
	/// Forwards to the enabled tool and expects one to be active.
	/// </summary>
	public void doAction(){
		playerTool.doAction();
	}

	public void Ok(){
		playerTool.Ok();
	}

	//Colocacion
	public void SubtractTroop(){

		// Acts only when the matching button is interactable and its panel (placement or regroup)
		// is active in the hierarchy. Disabling the button or hiding the panel therefore also
		// stops the hold-repeat in Update from changing troops.
		if ((Minus.interactable && incorporacion.activeInHierarchy) || (RegroupMinus.interactable && reagrupe.activeInHierarchy)) {
			playerTool.SubtractTroop();
		}
	}
	public void AddTroop(){
		if ((Plus.interactable && incorporacion.activeInHierarchy) || (RegroupPlus.interactable && reagrupe.activeInHierarchy)) {
			playerTool.AddTroop();
		}
	}

	/// <summary>
	/// Meant for pointer down (true) and up (false). A release resets the timer to -1, so the next
	/// press gets the longer first delay.
	/// </summary>
	public void OnPointerOnPlus(bool holding){
		if (!holding) {
			actualTimeHoldingPlus=-1;
		}
		holdingPlus=holding;
	}

	public void OnPointerOnMinus(bool holding){
		if (!holding) {
			actualTimeHoldingMinus=-1;
		}
		holdingMinus=holding;
	}

	/// <summary>
	/// Unhooks every handler added in Start and the Init methods, so players and the game no longer
	/// call into a destroyed view.
	/// </summary>
	void OnDestroy(){
		receivingMessages = false;

		foreach (Player player in game.Players){
			player.OnPlayerDidStartTurnEvent -= HandlePlayerOnPlayerDidStartTurnEvent;
			player.OnActionDidExecuteEvent -= HandlePlayerOnActionDidExecuteEvent;
			player.OnPlayerDidEndTurnEvent -= HandlePlayerOnPlayerDidEndTurnEvent;
			player.OnPlayerDidLoseEvent -= HandlePlayerOnPlayerDidLoseEvent;
		}

		game.OnGameDidFinishEvent -= HandleGameOnGameDidFinishEvent;
	}

	/// <summary>
	/// If this loss ended the match, end-of-turn achievements are checked for local players and
	/// then the game-over alert is shown. Otherwise only the loss is announced and the banner marks
	/// the player.
	/// </summary>
	void HandlePlayerOnPlayerDidLoseEvent (Player player)
	{
		if(game.Finished){
			foreach(Player p in game.Players){
				if(IsPlayerLocal(p)){
					p.CheckEndTurnAchievements();
				}
			}
			DisplayGameOverAlert(game.winner);
		}else{
			DisplayPlayerLost(player);
			playersBanner.setPlayerLost(player);
		}
	}

	/// <summary>
	/// The wording depends on whether the loser plays at this device.
	/// </summary>
	void DisplayPlayerLost(Player loser){
		if(IsPlayerLocal(loser)){
			DisplayHumanPlayerLostPopup(loser);
		}else{
			DisplayRemotePlayerLostPopup(loser);
		}
	}

	/// <summary>
	/// The explosion ends at the position of the nation's last child; if the nation has no
	/// children, it keeps the prefab's position.
	/// </summary>
	public void createExplosionForNation(Nation n){
		GameObject ex = Instantiate(explosion) as GameObject;
		foreach(Transform t in n.gameObject.transform){
			ex.transform.position = t.position;
		}
	}

	/// <summary>
	/// Only a disconnect loss gives the alert a callback, LeaveMatch, so closing it takes this
	/// player out of the match. Killed, invalid and any other reason share the defeated text.
	/// </summary>
	void DisplayHumanPlayerLostPopup(Player loser){
		if(loser.LostReason == LostReason.LOST_REASON_KILLED || loser.LostReason == LostReason.LOST_REASON_INVALID){
			AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("DefeatedArmies"),ColorManager.getHexColor(loser.colorId),loser.playerName), null, 2);
		}else if(loser.LostReason == LostReason.LOST_REASON_DISCONNECT){
			AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("ExpelledFailConnection"),ColorManager.getHexColor(loser.colorId),loser.playerName), LeaveMatch, 2);
		}else{
			AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("DefeatedArmies"),ColorManager.getHexColor(loser.colorId),loser.playerName), null, 2);
		}
	}

	/// <summary>
	/// Disconnect and invalid reasons both use the "left" text, and every other reason uses the
	/// defeated text; none of these alerts has a callback.
	/// </summary>
	void DisplayRemotePlayerLostPopup(Player loser){
		if(loser.LostReason == LostReason.LOST_REASON_DISCONNECT || loser.LostReason == LostReason.LOST_REASON_INVALID){
			AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("GeneralLeft"),ColorManager.getHexColor(loser.colorId),loser.playerName), null, 2);
		}else if(loser.LostReason == LostReason.LOST_REASON_KILLED){
			AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("GeneralArmiesDefeated"),ColorManager.getHexColor(loser.colorId),loser.playerName), null, 2);
		}else{
			AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("GeneralArmiesDefeated"),ColorManager.getHexColor(loser.colorId),loser.playerName), null, 2);
		}
	}

	/// <summary>
	/// Offline it pauses the game with timeScale 0, and HandleGameOverDidClose resumes it. The
	/// stats only open when the game is finished and has a winner.
	/// </summary>
	public void ShowGameOverStats(){
		if (!online) {
			Time.timeScale=0;
		}
		if (game.Finished && game.winner != null) {
			gameOverViewController.Init();
			gameOverViewController.Show(HandleGameOverDidClose);
		}
	}

	/// <summary>
	/// Without a winner, only offline play resumes time. With a winner, time resumes and the player
	/// leaves: online through LeaveMatch, offline straight to the Menu scene.
	/// </summary>
	void HandleGameOverDidClose(){
		if (game.winner == null) {
			if (!online) {
				Time.timeScale=1;
			}
		} else {
			Time.timeScale=1;
			if(online){
				LeaveMatch();
			}else{
				Application.LoadLevel("Menu");
			}
		}
	}

	/// <summary>
	/// The text depends on whether the winner is local and on why lastPlayerThatLost lost.
	/// Achievement 0 is set for every local winner, 1 is added online, and 29 only in a six-player
	/// game where the winner owns every nation on the map. Every alert chains to ShowGameOverStats.
	/// </summary>
	void DisplayGameOverAlert(Player winner){
		if(IsPlayerLocal(winner)){
			AchievementManager aManager = AchievementManager.Instance;
			
			aManager.setAchievement(0,winner);
			if(online){
				aManager.setAchievement(1,winner);
			}
			if(game.Players.Count==6 && winner.NationsOwned.Count==game.map.nations.Length){
				aManager.setAchievement(29,winner);
			}
			
			AudioManager.instance.PlaySfx("snd_gana");
			Player other = game.lastPlayerThatLost;
			LostReason reason = game.lastPlayerThatLost.LostReason;
			if(reason == LostReason.LOST_REASON_KILLED || reason == LostReason.LOST_REASON_INVALID){
				AlertViewController.Instance.Show(Localization.Instance.Localize("EnemiesDefeated"), ShowGameOverStats, 1);
			}else if(other.LostReason == LostReason.LOST_REASON_DISCONNECT){
				AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("GeneralLeftYouWon"),ColorManager.getHexColor(other.colorId),other.playerName), ShowGameOverStats, 1);
			}else{
				AlertViewController.Instance.Show(Localization.Instance.Localize("EnemiesDefeated"), ShowGameOverStats, 1);
			}
		}else{
			AudioManager.instance.PlaySfx("snd_pierde");
			Player other = game.lastPlayerThatLost;
			LostReason reason = game.lastPlayerThatLost.LostReason;
			if(reason == LostReason.LOST_REASON_KILLED || reason == LostReason.LOST_REASON_INVALID){
				AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("YouLostGeneralWon"),ColorManager.getHexColor(other.colorId),other.playerName, ColorManager.getHexColor(winner.colorId),winner.playerName), ShowGameOverStats, 2);
			}else if(reason == LostReason.LOST_REASON_DISCONNECT){
				AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("ExpelledForInactivity"),ColorManager.getHexColor(other.colorId),other.playerName, ColorManager.getHexColor(winner.colorId),winner.playerName), ShowGameOverStats, 2);
			}else{
				AlertViewController.Instance.Show(string.Format(Localization.Instance.Localize("YouLostGeneralWon"),ColorManager.getHexColor(other.colorId),other.playerName, ColorManager.getHexColor(winner.colorId),winner.playerName), ShowGameOverStats, 2);
			}
		}
	}

	void HandleGameOnGameDidFinishEvent (Game game)
	{
		if (!online) {
			// Erasing the save here means a finished offline match cannot be resumed from the
			// menu.
			EraseSaveFile();
		}

		// Send Google Analytics EVENT: Partida terminada
		GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
		if (online) GoogleAnalytics.Client.SetEventCategory("Partidas_Online");
		else GoogleAnalytics.Client.SetEventCategory("Partidas_Offline");
		
		if (game.GameType == GameType.OBJECTIVE_GAME_TYPE)
			GoogleAnalytics.Client.SetEventAction("Fin_Objetivos_secretos");
		else GoogleAnalytics.Client.SetEventAction("Fin_Dominacion_mundial");
		if (online) GoogleAnalytics.Client.SetEventLabel(matchId);
		else GoogleAnalytics.Client.SetEventLabel(game.humanPlayersOnGame + "_Player" + (game.humanPlayersOnGame == 1 ? string.Empty : "s"));
		if (online) GoogleAnalytics.Client.SetEventValue(game.Players.Count);
		
		GoogleAnalytics.Client.SetUserId();
		GoogleAnalytics.Client.Send();


		JDSManager jds = new JDSManager();

		if (online) {
			bool isExec = false;
			int totalPlayers = 0;
			int totalPlayersAlive = 0;
			int totalBots = 0;
			string userId = string.Empty;
			int userPoints = 0;
			string matchUID = string.Empty;
			bool didUserWin = false;
			string appName = string.Empty;
			
			if (IsPlayerLocal(Game.Players[0]))
				isExec = true;
			
			foreach (Player player in Game.Players) {
				if (player.playerType == PlayerType.HUMAN_PLAYER_TYPE) {
					totalPlayers++;
					if (!player.Lost)
						totalPlayersAlive++;
					
					if (IsPlayerLocal(player))
						userPoints = player.points;
				} else {
					totalBots++;
				}
			}
			
			userId = PlayerPrefs.GetString("PlayerID");
			matchUID = this.MatchId;
			
			if (IsPlayerLocal(Game.winner))
				didUserWin = true;
			
			appName = "tegmovil-android";
		}

		// Points are only given offline and only when a PlayerName is stored. Every player whose
		// name equals it is credited with their points.
		if(online || !PlayerPrefs.HasKey("PlayerName")){
			return;
		}

		foreach (Player player in game.Players) {
			if(player.playerName == PlayerPrefs.GetString("PlayerName")){
				jds.giveUserPoints(player.points);
			}
		}
	}

	void SetGameResutCallback(IList<com.shephertz.app42.paas.sdk.csharp.storage.Storage.JSONDocument> data, string message) {
		Debug.Log (message);
	}

	void HandlePlayerOnPlayerDidEndTurnEvent (Player player)
	{
		UpdateUserInterface();
	}

	/// <summary>
	/// Online, only the seat whose id equals Online.userId is local. Offline, every non-CPU player
	/// counts as local, including several humans sharing the device.
	/// </summary>
	public bool IsPlayerLocal(Player player) {
		if (online) {
			return player.playerId == Online.userId;
		} else {
			if(player.playerType == PlayerType.CPU_PLAYER_TYPE)
				return false;
			return true;
		}
	}

	private void OnWebsocketMessageReceived(string message) {
		if(!message.Contains("Pong") && !message.Contains("Ping"))
			Debug.Log(">>>>>> "+message);
		// Every message must carry a Command field. Because routing depends on connectionState,
		// game messages that arrive while reconnecting or synching are not applied; the later
		// Resynch reloads the state instead.
		Hashtable ht = MiniJsonExtensions.hashtableFromJson(message);
		string command = ht["Command"].ToString();

		if(connectionState == ConnectionState.CONNECTED) { //Conectado normalmente
			HandleMessageInConnectedState(command, ht);
		} else if(connectionState == ConnectionState.RECONNECTING) { //Socket abierto nuevamente pero estado en "Reconnecting"
			HandleMessageInReconnectingState(command, ht);
		} else if(connectionState == ConnectionState.SYNCHING) { //Sincronizando
			HandleMessageInSynchingState(command, ht);
		}
	}

	private void HandleMessageInConnectedState(string command, Hashtable ht) {
		if(command.Equals("Ping")) { //Ping recibido, responder Pong
			Online.Send( new Hashtable() {
				{"Command", "Pong"},
				{"RoomId", matchId}
			});
		} else if(command.Equals("Pong")) { //Pong recibido, reseteo unansweredPings
			unansweredPings = 0;
		} else if(command.Equals("GameMessage")) { //Mensaje de juego, procesar
			HandleGameMessage(ht);
		} else if(command.Equals("TimerTick")) { //Tick de timer
			// Each tick replaces the local countdown with the server's remaining seconds and
			// starts the display.
			onlineTurnTimer = float.Parse(ht["Seconds"].ToString());
			onlineTimerRunning = true;
		} else if(command.Equals("JoinRoomSuccess")){ //Esperando por volver al lobby...
			// Acts only after LeaveMatch; goToLobby on the game-over screen chooses between
			// OnlineOptions and Menu.
			if(leavingMatch) {
				if(gameOverViewController.goToLobby) {
					Application.LoadLevel("OnlineOptions");
				} else {
					Application.LoadLevel("Menu");
				}
			}
		} else if(command.Equals("Resynch")) { //Resincronizar estado del juego
			ApplyResynch((Hashtable)ht["Game"]);
		} else if(command.Equals("GameOver")) { //Fin de la partida
			// Points are copied for each listed player. Then winner, loser and loss reason are set
			// before DisplayGameOverAlert, which reads winner and lastPlayerThatLost to pick its
			// text.
			ArrayList pointsPlayers = (((Hashtable)ht["GameOverPoints"]))["PlayerPointsArray"] as ArrayList;
			foreach(Hashtable player in pointsPlayers) {
				string playerId = player["playerId"].ToString();
				game.GetPlayerWithId(playerId).points = int.Parse(player["pointsGained"].ToString());
				if(!Data.Instance.online){
					PlayerPrefs.SetInt("Player"+playerId+"PointsOffline",game.GetPlayerWithId(playerId).points);
				}
			}
			game.Finished = true;
			game.winner = game.GetPlayerWithId(ht["Winner"].ToString());
			game.lastPlayerThatLost = game.GetPlayerWithId(ht["Loser"].ToString());
			game.lastPlayerThatLost.SetPlayerLost((LostReason)int.Parse(ht["LostReason"].ToString()), true);
			DisplayGameOverAlert(game.winner);

			foreach(Player player in game.Players) {
				if(IsPlayerLocal(player))
					player.CheckEndTurnAchievements();
			}
		} else if(command.Equals("PlayerQuit")) { //Un jugador abandona la partida
			string playerThatQuitId = ht["Player"].ToString();
			Player playerThatQuit = game.GetPlayerWithId(playerThatQuitId);
			// The quitter is marked lost by disconnect and announced, but the game is not ended
			// here.
			playerThatQuit.SetPlayerLost(LostReason.LOST_REASON_DISCONNECT, true);
			DisplayPlayerLost(playerThatQuit);
		} else if(command.Equals("HandleBot")) { //Maneja el bot
			string nextControllerId = ht["ControllerId"].ToString();
			string nextBotId = ht["BotId"].ToString();

			// On the chosen controller's client, only the bot named by BotId is enabled and every
			// other CPU controller is disabled; all other clients disable every CPU controller.
			// Only the chosen controller answers HandleBotOk.
			foreach(Player player in game.Players){
				CPUPlayerController cpuController = player.GetComponent<CPUPlayerController>();
				if(cpuController != null){
					if(Online.userId == nextControllerId && player.playerId == nextBotId){
						cpuController.enabled = true;
					} else {
						cpuController.enabled = false;
					}
				}
			}

			if(Online.userId == nextControllerId){
				Online.Send( new Hashtable() {
					{"Command", "HandleBotOk"}
				});
			}
		}
	}
	
	private void HandleMessageInReconnectingState(string command, Hashtable ht) {
		if(command.Equals("Connected")) { //Reconectado, ver si el matchID sigue ok
			// The same RoomId means the match is still running, so a full resynch follows. A
			// different one means the match is gone, and the alert's callback leaves it.
			if(ht["RoomId"].ToString().Equals(matchId)) { //matchId igual, resync
				Resynch();
			} else { //matchId no igual, juego no sigue
				reconnectPanel.SetActive(false);
				AlertViewController.Instance.Show(Localization.Instance.Localize("GameAlreadyOver"), LeaveMatch, 0);
			}
		} else if(command.Equals("JoinRoomSuccess") && leavingMatch){ //Esperando por volver al lobby...
			// While reconnecting, leaving always goes to OnlineOptions, whatever goToLobby says.
			Application.LoadLevel("OnlineOptions");
		}
	}
	
	private void HandleMessageInSynchingState(string command, Hashtable ht) {
		if(command.Equals("Resynch")) { //Resincronizar estado del juego
			// Only a Resynch ends the synching state: it restores CONNECTED, clears the ping
			// counter, applies the server state and removes the blocking panel.
			connectionState = ConnectionState.CONNECTED;
			unansweredPings = 0;
			ApplyResynch((Hashtable)ht["Game"]);
			reconnectPanel.SetActive(false); //Sacar modal de reconexión
		}
	}

	private void HandleGameMessage(Hashtable ht) {
		Hashtable actionData = (Hashtable) ht["ActionData"];
		// A message is applied only when its ActionId equals ActionFactory.Instance.lastActionId.
		// Any other id means the local state is out of step, so the message is dropped and a full
		// resynch is requested.
		if(ActionFactory.Instance.lastActionId != int.Parse(actionData["ActionId"].ToString())) { //El mensaje está mal o está fuera de órden
			Resynch();
			return;
		}

		// The action is rebuilt from its JSON fields and queued on the sending player, so it runs
		// through the same player queue as locally created actions.
		Player fromPlayer = game.GetPlayerWithId(actionData["FromUserId"].ToString());
		PlayerActionType actionType = (PlayerActionType) Enum.Parse(typeof(PlayerActionType), actionData["ActionType"].ToString());
		PlayerAction playerAction = null;

		if(actionType == PlayerActionType.PLACE_TROOP_ACTION) {
			Dictionary<Nation,int> troopsToAdd = new Dictionary<Nation, int>();
			// NationIds and Troops are parallel arrays matched by index. A repeated nation id
			// makes Dictionary.Add throw.
			ArrayList ids = actionData["NationIds"] as ArrayList;
			ArrayList troops = actionData["Troops"] as ArrayList;
			for(int i = 0; i < ids.Count; i++) {
				troopsToAdd.Add(game.map.GetNationWithId(int.Parse(ids[i].ToString())), int.Parse(troops[i].ToString()));
			}
			playerAction = ActionFactory.Instance.CreatePlaceTroopAction(fromPlayer, troopsToAdd);
		} else if(actionType == PlayerActionType.SET_PLAYER_PHASE_ACTION) {
			playerAction = ActionFactory.Instance.CreateSetPlayerPhaseAction(fromPlayer, (PlayerPhase) int.Parse(actionData["Phase"].ToString()));
		} else if(actionType == PlayerActionType.END_TURN_ACTION) {
			playerAction = ActionFactory.Instance.CreateEndTurnAction(fromPlayer);
		} else if(actionType == PlayerActionType.ATTACK_ACTION) {
			Nation attackingNation = game.map.GetNationWithId(int.Parse(actionData["AttackingNationId"].ToString()));
			Nation defendingNation = game.map.GetNationWithId(int.Parse(actionData["DefendingNationId"].ToString()));
			int attackingLosses = int.Parse(actionData["AttackingLosses"].ToString());
			int defendingLosses = int.Parse(actionData["DefendingLosses"].ToString());

			// Dice values arrive as JSON numbers and are re-parsed as ints from their string form.
			ArrayList aDiceTmp = actionData["AttackingDice"] as ArrayList;
			List<int> aDice = new List<int>();
			for(int i = 0; i < aDiceTmp.Count; i++) {
				aDice.Add(int.Parse(aDiceTmp[i].ToString()));
			}

			ArrayList dDiceTmp = actionData["DefendingDice"] as ArrayList;
			List<int> dDice = new List<int>();
			for(int i = 0; i < dDiceTmp.Count; i++) {
				dDice.Add(int.Parse(dDiceTmp[i].ToString()));
			}

			playerAction = ActionFactory.Instance.CreateAttackActionWithOutcome(fromPlayer, attackingNation, defendingNation, attackingLosses, defendingLosses, aDice, dDice);
		} else if(actionType == PlayerActionType.MOVE_TROOPS_ACTION) {
			Nation fromNation = game.map.GetNationWithId(int.Parse(actionData["FromNationId"].ToString()));
			Nation toNation = game.map.GetNationWithId(int.Parse(actionData["ToNationId"].ToString()));
			int troops = int.Parse(actionData["Troops"].ToString());
			playerAction = ActionFactory.Instance.CreateMoveTroopAction(fromPlayer, fromNation, toNation, troops);
		} else if(actionType == PlayerActionType.GIVE_CARD_ACTION) {
			// Carries the card drawn, the deck index and the list of card nation ids, which match
			// the arguments EndPhase uses when it creates this action locally.
			Card forfeitCard = game.GetCardForNation(int.Parse(actionData["CardNationId"].ToString()));
			int deckIndex = int.Parse(actionData["DeckIndex"].ToString());

			ArrayList cards = actionData["CardNationIds"] as ArrayList;
			List<Card> forfeitCards = new List<Card>();
			for(int i = 0; i < cards.Count; i++) {
				forfeitCards.Add(game.GetCardForNation(int.Parse(cards[i].ToString())));
			}
			playerAction = ActionFactory.Instance.CreateGiveCardAction(fromPlayer, forfeitCard, deckIndex, forfeitCards);
		} else if(actionType == PlayerActionType.REINFORCE_AND_DELETE_CARDS_ACTION) {
			ArrayList cards = actionData["CardNationIds"] as ArrayList;
			List<Card> forfeitCards = new List<Card>();
			for(int i = 0; i < cards.Count; i++) {
				forfeitCards.Add(game.GetCardForNation(int.Parse(cards[i].ToString())));
			}
			int troopsToGive = int.Parse(actionData["Troops"].ToString());
			playerAction = ActionFactory.Instance.CreateReinforceAndDeleteCardsAction(fromPlayer, troopsToGive, forfeitCards);
		} else if(actionType == PlayerActionType.SINGLE_NATION_REINFORCEMENT_ACTION) {
			Card conqueredCard = game.GetCardForNation(int.Parse(actionData["CardNationId"].ToString()));
			playerAction = ActionFactory.Instance.CreateSingleNationReinforcementAction(fromPlayer, conqueredCard);
		}

		// Action types not handled above leave playerAction null, and nothing is queued.
		if(playerAction != null)
			fromPlayer.AddActionToQueue(playerAction);
	}

	private void SendPing() {
		// Pings stop while not connected, after the game ends, or once the local player has lost.
		if(connectionState != ConnectionState.CONNECTED || Game.Finished || Game.GetPlayerWithId(Online.userId).Lost) return;
		Online.Send( new Hashtable() {
			{"Command", "Ping"}
		});
		// The check runs before the increment. With no Pong, sends 1 to 4 raise the counter to 4,
		// and send 5 sees 4 > 3 and reconnects, about 12 s after the first unanswered ping.
		if(unansweredPings > 3) {
			//Reintentar conexion
			reconnectAttempts = 0;
			Reconnect();
		}
		unansweredPings++;
	}

	/// <summary>
	/// Replaces the game state, then refreshes the tool before the UI, so UpdateUserInterface
	/// reaches the tool for the new phase.
	/// </summary>
	private void ApplyResynch(Hashtable gameHt) {
		game.UpdateState(gameHt);
		UpdatePlayerTool();
		UpdatePlayersTurnLabel();
		UpdateUserInterface();
		UpdateStatusLabel(game.GetActivePlayer());
	}

	/// <summary>
	/// Closes and reopens the socket, then waits 5 s before Update may retry. It also enters
	/// RECONNECTING, which stops pings and game messages, and shows the blocking panel with the
	/// attempt count.
	/// </summary>
	private void Reconnect() {
		//Cerrar conexión anterior y conectar nuevamente
		Online.Disconnect();
		Online.Connect();
		reconnectAttempts++;
		reconnectAgainDelay = 5;
		Debug.Log("Reconnecting... ("+reconnectAttempts+" attempts)");
		//Modal bloqueante
		connectionState = ConnectionState.RECONNECTING;
		reconnectPanel.SetActive(true);
		reconnectLabel.text = Localization.Instance.Localize("Reconnecting")+" ("+reconnectAttempts+")";
	}

	private void Resynch() {
		//Pedir resync
		connectionState = ConnectionState.SYNCHING;
		Online.Send( new Hashtable() {
			{"Command", "Resynch"},
			{"MatchId", matchId}
		});
	}

	void HandlePlayerOnPlayerDidStartTurnEvent (Player player)
	{
		if (online) {
			CPUPlayerController cpuController = player.GetComponent<CPUPlayerController>();
			if(cpuController != null){
			}
		}
		// Every turn start refreshes the exchange button, the tool, the turn banner and the
		// status, in that order.
		UpdateCardExchangeButton();
		UpdatePlayerTool ();
		UpdatePlayersTurnLabel();
		UpdateUserInterface();
	}

	public void ShowExitPanel() {
		igmvc.Open ();
		igmvc.showPanel(igmvc.ExitPanel);
	}

	/// <summary>
	/// Hidden first, and shown only for a local human player with a possible exchange.
	/// </summary>
	void UpdateCardExchangeButton() {
		CardExchangeButton.SetActive(false);
		Player activePlayer = game.GetActivePlayer();
		if (!IsPlayerLocal(activePlayer))
			return;
		if (activePlayer.playerType != PlayerType.HUMAN_PLAYER_TYPE)
			return;
		
		int totalNumberOfCards = activePlayer.Cards.Count;
		
		switch (totalNumberOfCards) {
		case 0:// No cards, do nothing.
			break;
		case 1:// No exchage possible, do nothing.
			break;
		case 2:// No exchage possible, do nothing.
			break;
		case 3:// Only one exchange possible
			if(CardsViewController.Instance.checkForExchange(activePlayer.Cards,true)){
				CardExchangeButton.SetActive(true);
			}
			break;
		// For example, cards A, B, C and D are tested as BCD, ACD, ABD and ABC, stopping at the
		// first subset that allows an exchange.
		case 4:// Two exchanges possible, take one out and test again.
			foreach(Card forfeit in activePlayer.Cards){
				List<Card> nCards = new List<Card>(activePlayer.Cards);
				nCards.Remove(forfeit);
				if(CardsViewController.Instance.checkForExchange(nCards,true)){
					CardExchangeButton.SetActive(true);
					break;
				}
			}
			break;
		case 5:// Three exchanges possible, always at least one is possible with 4 or more cards
			CardExchangeButton.SetActive(true);
			break;
		// Counts above five keep the button hidden.
		default:
			CardExchangeButton.SetActive(false);
			break;
		}
	}

	void HandlePlayerOnActionDidExecuteEvent (PlayerAction action)
	{
		// Only actions from players at this device change the tools here; remote actions are
		// reflected through the turn and end events.
		if (IsPlayerLocal(action.ActionOrigin)) {
			// set modal states
			switch (action.ActionType) {
				
			case PlayerActionType.ATTACK_ACTION:
				AttackActionExecuted(action as AttackAction);
				break;
				
			case PlayerActionType.MOVE_TROOPS_ACTION:
				MoveTroopActionExecuted(action as MoveTroopAction);
				break;
				
			case PlayerActionType.PLACE_TROOP_ACTION:
				AddReinforcementsActionExecuted(action as PlaceTroopAction);
				break;
				
			case PlayerActionType.END_TURN_ACTION:
				break;

			case PlayerActionType.SET_PLAYER_PHASE_ACTION:
				UpdatePlayerTool();
				break;
				
			default:
				break;
			}
		}
	}

	/// <summary>
	/// After a conquest, the move tool is offered with min(troops - 1, 2) troops, never below 0.
	/// For example, 4 troops allow 2, 2 troops allow 1, and 1 troop allows none, which clears the
	/// attack selection instead. The casts assume AttackNationTool is the current tool.
	/// </summary>
	void AttackActionExecuted(AttackAction action) {
		if (action.ConqueredNation) {
			
			int maxTroopsToMove = 0;
			maxTroopsToMove = Math.Max(0, Math.Min(action.AttackingNation.Troops-1,2));
			
			if (maxTroopsToMove > 0) {
				MoveTroopTool tool = GetPlayerTool(PlayerTools.MOVE_TROOP_TOOL) as MoveTroopTool;
				tool.Init(action.AttackingNation, action.DefendingNation, maxTroopsToMove);
				ActivatePlayerTool(tool);
			}
			else {
				AttackNationTool attackTool = playerTool as AttackNationTool;
				attackTool.SelectedNation = null;
				attackTool.nationToAttack = null;
				attackTool.UpdateUserInterface();
			}
		}else{
			AttackNationTool attackTool = playerTool as AttackNationTool;
			// Without a conquest, the selection is cleared once the attacking nation is down to
			// one troop.
			if (action.AttackingNation.Troops <= 1){
				attackTool.SelectedNation = null;
				attackTool.nationToAttack = null;
			}
		}
	}

	void AddReinforcementsActionExecuted(PlaceTroopAction action) {

	}

	void MoveTroopActionExecuted(MoveTroopAction action) {

	}

	/// <summary>
	/// Queues the end of turn for whoever is active, with no check that the player is local.
	/// </summary>
	public void EndLocalPlayerTurn() {

		Player player = game.GetActivePlayer();
		EndTurnAction action = ActionFactory.Instance.CreateEndTurnAction(player);
		player.AddActionToQueue(action);

		if (online) {
			SendAction(action);
		}
	}

	public void onCancel(){
		playerTool.onCancel();
	}

	/// <summary>
	/// Darkens every nation except the active player's nations in the reinforced continent, so
	/// those stand out. Continents are compared by contName.
	/// </summary>
	public void AddHighlightReinforcementContinentNation(Player actualPlayer, Continent continentReinforced){
		foreach(Player p in game.Players){
			foreach(Nation n in p.NationsOwned){
				if(p.playerId!=actualPlayer.playerId || (p.playerId==actualPlayer.playerId && !n.continent.contName.Equals(continentReinforced.contName))){
					EffectManager.instance.AddEffect(new ChangeColorEffect(1,ColorManager.GetDarkenColor(p.colorId),n.gameObject,null));
				}
			}
		}
	}
	/// <summary>
	/// Restores every owned nation to its owner's normal color and undoes the highlight above.
	/// </summary>
	public void RemoveHighlightReinforcementContinentNation(){
		foreach(Player p in game.Players){
			foreach(Nation n in p.NationsOwned){
				EffectManager.instance.AddEffect(new ChangeColorEffect(1,ColorManager.getColor(p.colorId),n.gameObject,null));
			}
		}
	}

	/// <summary>
	/// Advances the local active player one phase: reinforcements, optional continent
	/// reinforcements, attack, fortify, cards, then end of turn. Each step queues an action on the
	/// player and, online, sends the same action.
	/// </summary>
	public void EndPhase() {
		Player activePlayer = game.GetActivePlayer();
		if (IsPlayerLocal(activePlayer)) {

			// The placement tool confirms its troops before any phase or turn action is queued.
			if (activePlayer.phase == PlayerPhase.REINFORCEMENTS) {
				// Confirm and deactivate Place Tool
				(playerTool as PlaceTroopTool).doAction();




				// If in initial config rounds, inmediately end turn

				if (game.RoundNumber < (int)RoundType.FIRST_ATTACK_ROUND) {

					// During the setup rounds before the first attack round, a turn ends right
					// after placing troops.
					EndTurnAction endTurnAction = ActionFactory.Instance.CreateEndTurnAction(activePlayer);
					activePlayer.AddActionToQueue(endTurnAction);

					if (online) {
						SendAction(endTurnAction);
					}
				}
				else {
					// Continent reinforcements are skipped when the player owns no whole
					// continent.
					if (activePlayer.GetOwnedContinents().Count == 0) {
						activePlayer.attackedThisTurn = false;
						SetPlayerPhaseAction setPhaseAction = ActionFactory.Instance.CreateSetPlayerPhaseAction(activePlayer, PlayerPhase.ATTACK);
						activePlayer.AddActionToQueue(setPhaseAction);
						
						if (online) {
							SendAction(setPhaseAction);
						}

						CardExchangeButton.SetActive(false);

					}else{
						SetPlayerPhaseAction setPhaseAction = ActionFactory.Instance.CreateSetPlayerPhaseAction(activePlayer, PlayerPhase.CONTINENT_REINFORCEMENTS);
						activePlayer.AddActionToQueue(setPhaseAction);
						
						if (online) {
							SendAction(setPhaseAction);
						}
					}
				}
			}
			else if(activePlayer.phase == PlayerPhase.CONTINENT_REINFORCEMENTS){
				RemoveHighlightReinforcementContinentNation();
				(playerTool as ContinentReinforcementTool).doAction();
				activePlayer.attackedThisTurn = false;
				SetPlayerPhaseAction setPhaseAction = ActionFactory.Instance.CreateSetPlayerPhaseAction(activePlayer, PlayerPhase.ATTACK);
				activePlayer.AddActionToQueue(setPhaseAction);
				
				if (online) {
					SendAction(setPhaseAction);
				}

				CardExchangeButton.SetActive(false);
			}
			else if (activePlayer.phase == PlayerPhase.ATTACK) {

				// The first press in the attack phase only opens the confirmation popup and sets
				// the flag. A second press leaves a pending post-conquest move by returning to the
				// attack tool, or otherwise moves on to fortify.
				if (activePlayer.attackedThisTurn) {
					if (playerTool.GetType() == typeof(MoveTroopTool)) {

						ActivatePlayerTool(GetPlayerTool(PlayerTools.ATTACK_NATION_TOOL));

					} else {

						SetPlayerPhaseAction setPhaseAction = ActionFactory.Instance.CreateSetPlayerPhaseAction(activePlayer, PlayerPhase.FORTIFY);
						activePlayer.AddActionToQueue(setPhaseAction);
						
						if (online) {
							SendAction(setPhaseAction);
						}
					}
				} else {
					ataquePopUp.SetActive(true);
					activePlayer.attackedThisTurn = true;
				}

			}
			else if(activePlayer.phase == PlayerPhase.FORTIFY){

				#region Check for card

				// No card is given while holding 5. Two conquests always earn a card, and one
				// conquest earns a card only while fewer than 3 exchanges are made. For example,
				// with 3 exchanges made, 1 conquest gives nothing and 2 give a card.
				if(activePlayer.Cards.Count != 5){
					if(activePlayer.NumberOfConqueredNationsInTurn >= 2 || (activePlayer.NumberOfConqueredNationsInTurn==1 && activePlayer.exchangesMade<3)){
						Card newCard = game.PickCard();
						GiveCardAction giveCardAction = ActionFactory.Instance.CreateGiveCardAction(activePlayer,newCard,game.currentCardIndex,game.cardsList);
						activePlayer.AddActionToQueue(giveCardAction);
						activePlayer.hasReceivedCardThisTurn = true;
						if (online) {
							SendAction(giveCardAction);
						}
					}
				}

				#endregion

				SetPlayerPhaseAction setPhaseAction = ActionFactory.Instance.CreateSetPlayerPhaseAction(activePlayer, PlayerPhase.CARDS);
				activePlayer.AddActionToQueue(setPhaseAction);
				
				if (online) {
					SendAction(setPhaseAction);
				}

			}
			else if(activePlayer.phase == PlayerPhase.CARDS){

				EndTurnAction endTurnAction = ActionFactory.Instance.CreateEndTurnAction(activePlayer);
				activePlayer.AddActionToQueue(endTurnAction);

				if (online) {
					SendAction(endTurnAction);
				}
				
			}
			
		}
	}

	/// <summary>
	/// Clears the flag so the next EndPhase in the attack phase asks again.
	/// </summary>
	public void AttackPopUpCancelled() {
		ataquePopUp.SetActive(false);
		game.GetActivePlayer().attackedThisTurn = false;
	}

	/// <summary>
	/// Pending messages win over the phase tool. Both reinforcement rounds always use the placement
	/// tool; normal rounds pick the tool from the player's phase. A non-local active player gets no
	/// tool, which disables the previous one.
	/// </summary>
	public void UpdatePlayerTool() {
		Player activePlayer = game.GetActivePlayer();
		if (IsPlayerLocal(activePlayer)) {
			List<string> m = messages[activePlayer.playerId];
			if (m.Count == 0) {

				if (game.RoundType == RoundType.FIRST_REINFORCEMENTS_ROUND) {

					ActivatePlayerTool(GetPlayerTool(PlayerTools.PLACE_TROOP_TOOL));

				} else if (game.RoundType == RoundType.SECOND_REINFORCEMENTS_ROUND) {

					ActivatePlayerTool(GetPlayerTool(PlayerTools.PLACE_TROOP_TOOL));

				} else {

					if (game.RoundType == RoundType.NORMAL_ROUND && activePlayer.PlayerPhase == PlayerPhase.REINFORCEMENTS) {

						ActivatePlayerTool(GetPlayerTool(PlayerTools.PLACE_TROOP_TOOL));

					} else if(activePlayer.PlayerPhase == PlayerPhase.CONTINENT_REINFORCEMENTS){

						ActivatePlayerTool(GetPlayerTool(PlayerTools.CONTINENT_REINFORCEMENTS_TOOL));

					}else if (activePlayer.PlayerPhase == PlayerPhase.ATTACK) {

						ActivatePlayerTool(GetPlayerTool(PlayerTools.ATTACK_NATION_TOOL));

					} else if (activePlayer.PlayerPhase == PlayerPhase.FORTIFY) {

						ActivatePlayerTool(GetPlayerTool(PlayerTools.FORTIFY_TROOP_TOOL));

					}else if(activePlayer.PlayerPhase == PlayerPhase.CARDS){

						ActivatePlayerTool(GetPlayerTool(PlayerTools.CARDS_TOOL));

					}
				}

			} else {

				ActivatePlayerTool(GetPlayerTool(PlayerTools.MESSAGE_TOOL));

			}
		}else{
			ActivatePlayerTool(null);
		}
	}

	/// <summary>
	/// Both reinforcement phases share the placing title, and any other phase clears the status.
	/// </summary>
	public void UpdateStatusLabel(Player player) {
		if (player.phase == PlayerPhase.REINFORCEMENTS) {
			playersBanner.UpdateStatus(Localization.Instance.Localize("PlacingTitle"));
		}else if(player.phase == PlayerPhase.CONTINENT_REINFORCEMENTS){
			playersBanner.UpdateStatus(Localization.Instance.Localize("PlacingTitle"));
		} else if (player.phase == PlayerPhase.ATTACK) {
			playersBanner.UpdateStatus(Localization.Instance.Localize("AttackingTitle"));
		} else if (player.phase == PlayerPhase.FORTIFY) {
			playersBanner.UpdateStatus(Localization.Instance.Localize("FortifyTitle"));
		}else if (player.phase == PlayerPhase.CARDS) {
			playersBanner.UpdateStatus(Localization.Instance.Localize("CardTitle"));
		}
		else {
			playersBanner.UpdateStatus(string.Empty);
		}
	}

	void UpdatePlayersTurnLabel() {
		Player activePlayer = game.GetActivePlayer();
		if (activePlayer != null) {

			if (!IsPlayerLocal(activePlayer)) {
				StatusButton.gameObject.SetActive(false);
				// In hot-seat games, the objective and cards buttons are locked during CPU turns;
				// in single-human games they stay usable.
				if(!online && game.humanPlayersOnGame!=1){
					secretObjectiveButton.interactable = false;
				}
				if(!online && game.humanPlayersOnGame!=1){
					cardsButton.interactable = false;
				}
				ataque.SetActive(false);
				incorporacion.SetActive(false);
			}else{
				if(!online && game.humanPlayersOnGame!=1){
					secretObjectiveButton.interactable = true;
				}
				if(!online){
					cardsButton.interactable = true;
				}
				
			}
				
			// The active player's color is copied to the add-troop and attack-from images;
			// ShowConquistedCountryBanner later reads it from the first add-troop image.
			Color playerColor = ColorManager.getColor(activePlayer.colorId);
			
			playersBanner.NextPlayer(activePlayer.playerId);

			currentPlayerSelectedNationTroopsToAdd.text = "";

			foreach (Image image in currentPlayerAddTroopImages) {
				image.color = playerColor;
			}

			
			foreach (Image image in AttackFromCountryColorImgs) {
				image.color = playerColor;
			}
			
			// The attack target is fully transparent until a target is picked.
			AttackToCountryRing.color = new Color (0,0,0,0);
			foreach (Image image in AttackToCountryColorImgs) {
				image.color = new Color (0,0,0,0);
			}

			// No turn banner is shown for CPU turns in round 0.
			if (game.roundNumber == 0 && activePlayer.playerType == PlayerType.CPU_PLAYER_TYPE)
				return;
			
			if (IsPlayerLocal(activePlayer)) {
				turnChange.Init(activePlayer);
			} else {
				// SetParent keeps the world transform, so the local scale and anchored position
				// are reset to place the banner at the container's anchor.
				GameObject banner = Instantiate(SlideBannerPlayerChangeObj) as GameObject;
				banner.GetComponent<SlideBannerPlayerChange>().Init(activePlayer);
				banner.transform.SetParent(SlideBannerContainer.transform);
				banner.transform.localScale = new Vector3(1f,1f,1f);
				RectTransform rt = (RectTransform)banner.transform;
				rt.anchoredPosition = new Vector2(0,0);
			}
			
		}
	}

	/// <summary>
	/// Only the tool of a local active player is refreshed; the status always follows the active
	/// player.
	/// </summary>
	void UpdateUserInterface() {
		Player activePlayer = game.GetActivePlayer ();
		
		if (IsPlayerLocal(activePlayer)) {
			if(playerTool != null){
				playerTool.UpdateUserInterface ();
			}
		}
		
		UpdateStatusLabel (activePlayer);
	}

	/// <summary>
	/// Each call searches the scene for the matching tool. A tool type that is not listed returns
	/// null, which ActivatePlayerTool treats as no tool.
	/// </summary>
	public LocalPlayerTool GetPlayerTool(PlayerTools toolType) {

		LocalPlayerTool tool = null;
		
		switch (toolType) {
		case PlayerTools.ATTACK_NATION_TOOL:
			tool = FindObjectOfType (typeof(AttackNationTool)) as AttackNationTool;
			break;
			
		case PlayerTools.MOVE_TROOP_TOOL:
			tool = FindObjectOfType (typeof(MoveTroopTool)) as MoveTroopTool;
			break;
			
		case PlayerTools.FORTIFY_TROOP_TOOL:
			tool = FindObjectOfType (typeof(FortifyTroopTool)) as FortifyTroopTool;
			break;
			
		case PlayerTools.MESSAGE_TOOL:
			tool = FindObjectOfType (typeof(MessageTool)) as MessageTool;
			break;
			
		case PlayerTools.PLACE_TROOP_TOOL:
			tool = FindObjectOfType (typeof(PlaceTroopTool)) as PlaceTroopTool;
			break;
			
		case PlayerTools.CARDS_TOOL:
			tool = FindObjectOfType (typeof(CardsTool)) as CardsTool;
			break;

		case PlayerTools.CONTINENT_REINFORCEMENTS_TOOL:
			tool = FindObjectOfType (typeof(ContinentReinforcementTool)) as ContinentReinforcementTool;
			break;
		}
		
		return tool;
	}

	/// <summary>
	/// Disables the old tool before enabling the new one; passing the current tool disables and
	/// then re-enables it. The new tool's UI is refreshed after it is stored.
	/// </summary>
	public void ActivatePlayerTool(LocalPlayerTool tool) {
		if (playerTool != null) {
			playerTool.enabled = false;
		}
		
		if (tool != null) {
			tool.enabled = true;
		}
		
		playerTool = tool;
		
		if (playerTool != null) {
			playerTool.UpdateUserInterface();
		}
	}

	/// <summary>
	/// Online and in single-human games it shows the local player's cards; in hot-seat games it
	/// shows the active player's.
	/// </summary>
	public void ShowCards() {
		if (online){
			foreach (Player player in game.Players) {
				if (IsPlayerLocal(player)) cardsViewController.ShowCardsForPlayer(player);
			}
		}else{
			if(game.humanPlayersOnGame!=1){
				cardsViewController.ShowCardsForPlayer (game.GetActivePlayer());
			}else{
				foreach(Player player in game.Players){
					if(IsPlayerLocal(player)){
						cardsViewController.ShowCardsForPlayer(player);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Jumps straight to fortify, but only when the active player is local.
	/// </summary>
	public void Fortify() {
		Player activePlayer = game.GetActivePlayer();
		if(IsPlayerLocal(activePlayer)){
			SetPlayerPhaseAction setPhaseAction = ActionFactory.Instance.CreateSetPlayerPhaseAction(activePlayer, PlayerPhase.FORTIFY);
			activePlayer.AddActionToQueue(setPhaseAction);
			
			if (online) {
				SendAction (setPhaseAction);
			}
		}
	}

	/// <summary>
	/// Leaving also sends the match-end analytics event. Offline, the save prompt opens; online,
	/// the player leaves the match directly.
	/// </summary>
	public void Quit() {
		// Send Google Analytics EVENT: Partida terminada (cuando se abandona)
		GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
		if (online) GoogleAnalytics.Client.SetEventCategory("Partidas_Online");
		else GoogleAnalytics.Client.SetEventCategory("Partidas_Offline");
		
		if (game.GameType == GameType.OBJECTIVE_GAME_TYPE)
			GoogleAnalytics.Client.SetEventAction("Fin_Objetivos_secretos");
		else GoogleAnalytics.Client.SetEventAction("Fin_Dominacion_mundial");
		if (online) GoogleAnalytics.Client.SetEventLabel(matchId);
		else GoogleAnalytics.Client.SetEventLabel(game.humanPlayersOnGame + "_Player" + (game.humanPlayersOnGame == 1 ? string.Empty : "s"));
		if (online) GoogleAnalytics.Client.SetEventValue(game.Players.Count);
		
		GoogleAnalytics.Client.SetUserId();
		GoogleAnalytics.Client.Send();



		if (!online) {
			ExitPanel.SetActive(false);
			ExitSavePanel.SetActive(true);
		} else {
			LeaveMatch();
		}
	}

	public void QuitSaving() {
		SaveGame ();
		
		Application.LoadLevel ("Menu");
	}

	public void QuitWithoutSaving() {
		EraseSaveFile ();
		Application.LoadLevel ("Menu");
	}

	/// <summary>
	/// Offline matches are saved on quit and whenever the app is paused, so they can be resumed
	/// later.
	/// </summary>
	void OnApplicationQuit() {
		if (!online) {
			SaveGame();
		}
	}

	void OnApplicationPause (bool pause)
	{
		Debug.Log("PAUSE: FILE SAVED");
		if (!online && pause) {
			SaveGame ();
		}
	}

	void EraseSaveFile() {
		// File.Delete does not throw when the file is already missing.
		File.Delete(Application.persistentDataPath+"/tegsavegame.teg");
	}

	/// <summary>
	/// The Game writes its state into the table, which is stored as JSON; InitSaveGame reads this
	/// format back.
	/// </summary>
	void SaveGame() {
		Hashtable gameHt = new Hashtable ();
		game.SaveState (gameHt);
		
		SaveContents (MiniJsonExtensions.toJson (gameHt));
	}

	void SaveContents(string text){
		// Opened with append false, so each save replaces the whole file.
		using (TextWriter writer = new StreamWriter (Application.persistentDataPath+"/tegsavegame.teg", false)) {
			writer.Write (text);
			writer.Flush();
			writer.Close();
		}
		
	}

	/// <summary>
	/// Leaving means joining the "nomansland" room. The scene changes later, when JoinRoomSuccess
	/// arrives and leavingMatch is set.
	/// </summary>
	void LeaveMatch() {
		leavingMatch = true;
		Online.Send( new Hashtable() {
			{"Command", "JoinRoom"},
			{"RoomId", "nomansland"}
		});
	}

	/// <summary>
	/// Wraps the action's saved state with the match and sender ids. Other clients rebuild it in
	/// HandleGameMessage.
	/// </summary>
	public void SendAction(PlayerAction action) {
		Online.Send ( new Hashtable() {
			{"Command", "GameMessage"},
			{"MatchId", matchId},
			{"SenderId", Online.userId},
			{"ActionData", action.SaveState()}
		});
	}
	
	/// <summary>
	/// Gives up on reconnecting: closes the socket and returns to the menu.
	/// </summary>
	public void QuitReconnecting() {
		Online.Disconnect();
		Application.LoadLevel("Menu");
	}

	/// <summary>
	/// Uses the active player's color and shows "country, continent". The banner is collapsed to
	/// zero width, given full alpha and widened back over 0.5 s, then its content fades in; it is
	/// hidden 1.5 s after the call.
	/// </summary>
	public void ShowConquistedCountryBanner(){
		colorCircleConquistedBanner.color = currentPlayerAddTroopImages[0].color;
		textConquistedCountryBanner.color = currentPlayerAddTroopImages[0].color;
		textConquistedCountryBanner.text = AttackToCountry.text;
		textConquistedCountryBanner.text += ", " + ToContinent;
		imageConquistedCountryBanner.SetActive(true);
		widthBanner = imageConquistedCountryBanner.GetComponent<RectTransform>().sizeDelta.x;
		imageConquistedCountryBanner.GetComponent<RectTransform>().sizeDelta = new Vector2(0, imageConquistedCountryBanner.GetComponent<RectTransform>().sizeDelta.y);
		Image im = imageConquistedCountryBanner.GetComponent<Image>();
		
		im.color = new Color(im.color.r,im.color.g,im.color.b,1);
		EffectManager.instance.AddEffect(new WidenEffect(widthBanner,0.5f,imageConquistedCountryBanner.GetComponent<RectTransform>(), () => {
			changeAlpha(1f,conquistedCountryBanner);
		}));
		
		Invoke("HideConquistedCountryBanner", 1.5f);
	}
	
	public void changeAlpha(float maxAlpha,GameObject objetive){
		addAlphaToChild(objetive.transform,maxAlpha);
		
	}
	
	/// <summary>
	/// Walks the whole hierarchy. Fading in (1) activates each object first; fading out (0)
	/// deactivates it only after its fade ends. An object with both an Image and a Text gets two
	/// fades.
	/// </summary>
	void addAlphaToChild(Transform aChild,float maxAlpha){
		if(maxAlpha==1f)aChild.gameObject.SetActive(true);
		Image im = aChild.gameObject.GetComponent<Image>();
		if(im)
			EffectManager.instance.AddEffect(new FadeEffect(maxAlpha,0.5f,im, () => {
				if(maxAlpha==0f)aChild.gameObject.SetActive(false);
			}));
		
		Text tex = aChild.gameObject.GetComponent<Text>();
		if(tex)
			EffectManager.instance.AddEffect(new FadeEffect(maxAlpha,0.5f,tex, () => {
				if(maxAlpha==0f)aChild.gameObject.SetActive(false);
			}));
		
		foreach(Transform children in aChild.transform){
			addAlphaToChild(children,maxAlpha);
		}
	}
	
	/// <summary>
	/// Fades out both banner parts, so their objects end inactive.
	/// </summary>
	public void HideConquistedCountryBanner(){
		changeAlpha(0f,conquistedCountryBanner);
		changeAlpha(0f,imageConquistedCountryBanner);
	}
}
