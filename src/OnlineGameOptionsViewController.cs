/*
 * Drives the online lobby screen. Start fills the user labels and starts a coroutine that asks the
 * server for the match lobby list every second. Update handles at most one server message per
 * frame, parses it from JSON into a Hashtable and branches on its "Command" value. Outgoing
 * requests first set flags such as waitingForMainLobby or waitingForAutoMatchLobbyCreation, and
 * the next "JoinRoomSuccess" reads those flags to decide which panel to show. QuickMatch works
 * from the latest cached roomList, and sending "JoinRoom" with "nomansland" is how the screen
 * leaves any lobby or queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;


public class OnlineGameOptionsViewController : MonoBehaviour {

	public GameObject searchingAutoMatch;
	public GameObject autoMatchFound;
	public GameObject mainPanel;
	public GameObject lobbyRooms;
	public GameObject createRoomPanel;
	public GameObject roomCreatedPanel;
	public GameObject darkBackground;
	public GameObject youDontHavePermissionPanel;
	public GameObject roomsContainer;
	public List<LobbyRoom> RoomsList;
	public GameObject lobbyRoomPrefab;
	public Button seeRooms;
	public Text roomsAvailable;
	public Text roomsPlaying;
	public Text userName;
	public Text userRank;

	/// <summary>
	/// Last "List" received in a "MatchLobbyList" message; stays null until the first reply
	/// arrives, and QuickMatch does nothing while it is null.
	/// </summary>
	private ArrayList roomList;

	public bool waitingForLobbyCreation;
	public bool waitingForMainLobby;
	private bool leavingAutomatchQueue;
	public bool leavingAutomatchLobby;
	private bool waitingForAutoMatchLobbyCreation;

	private bool showedOnlineAd;


	/// <summary>
	/// Searches the scene on every access rather than caching, so it returns null when no such
	/// component is loaded.
	/// </summary>
	public static OnlineGameOptionsViewController Instance {
		get {
			return FindObjectOfType (typeof(OnlineGameOptionsViewController)) as OnlineGameOptionsViewController;
		}
	}

	void Start () {
		RoomsList = new List<LobbyRoom> ();
		JDSManager jdsManager = new JDSManager ();
		jdsManager.getUserRank (userRank, true);

		userName.text = PlayerPrefs.GetString ("PlayerName");

		// Replies arrive as "MatchLobbyList" messages and are handled in Update.
		StartCoroutine (PollMatchLobbyList ());
	}

	/// <summary>
	/// Loops for as long as the component runs its coroutines, sending one request per second
	/// without waiting for the previous reply.
	/// </summary>
	IEnumerator PollMatchLobbyList () {
		while(true) {
			Online.Send (new Hashtable () {
				{
					"Command",
					"GetMatchLobbyList"
				}
			});
			yield return new WaitForSeconds (1f);
		}
	}

	public void Back() {
		// The leave request is sent on every press, whichever panel is showing.
		Online.Send (new Hashtable () {
			{
				"Command",
				"JoinRoom"
			},
			{
				"RoomId",
				"nomansland"
			}
		});

		// From the main panel Back leaves the scene; from any sub panel it only returns to the
		// main panel.
		if (mainPanel.activeInHierarchy) {
			Application.LoadLevel ("Menu");
		} else {
			mainPanel.SetActive (true);
			lobbyRooms.SetActive (false);
			createRoomPanel.SetActive (false);
			roomCreatedPanel.SetActive (false);
			waitingForMainLobby = false;
		}
	}

	public void QuickMatch () {
		Debug.Log ("QuickMatch");

		// Without a received lobby list there is nothing to search, so the press is ignored.
		if (roomList == null) {
			return;
		}

		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);	
		GoogleAnalytics.Client.SetEventCategory ("Mesas");
		GoogleAnalytics.Client.SetEventAction ("Automatica");
		GoogleAnalytics.Client.SetEventLabel ("Conexion");
		GoogleAnalytics.Client.SetUserId ();
		GoogleAnalytics.Client.Send ();

		// Joins the first open slot found, scanning rooms in list order and slots by index; for
		// example, if the first room's slots are [taken, open], it joins that room with Slot 1.
		foreach (Hashtable roomHt in roomList) {
			string roomId = roomHt ["RoomId"].ToString ();
			ArrayList slots = roomHt ["Slots"] as ArrayList;

			// Position of the slot within the room's Slots list, sent as the slot to occupy.
			int i = 0;
			foreach (Hashtable slot in slots) {
				
				int s = int.Parse (slot ["SlotState"].ToString());
				if (s == (int)SlotState.OPEN) {
					//Open slot
					Online.Send (new Hashtable () {
						{
							"Command",
							"JoinRoom"
						},
						{
							"RoomId",
							roomId
						},
						{
							"Data",
							new Hashtable() {
								{ "Slot", i},
								{ "Username", PlayerPrefs.GetString("PlayerName")},
								{ "UserId", PlayerPrefs.GetString("PlayerID")}
							}
						}
					});

					// Sets waitingForMainLobby, so the "JoinRoomSuccess" reply for this join shows
					// the lobby panel.
					SeeRooms ();

					ShowOnlineAd ();

					return;
				}
				i++;
			}
		}

		// With no open slot, premium users get the create-room screen instead of an automatic
		// lobby.
		if (Premium.HasPremium ()) {
			CreateRoomViewController.Instance.Show ();
			return;
		}

		// Builds six slots: indices 3 and 5 get SlotState 3 when HasPremium is false, and every
		// other slot gets 0.
		Hashtable[] slotsHt = new Hashtable[6];
		for (int i = 0; i < 6; ++i) {
			if(i==3 || i==5){
				if(!Premium.HasPremium()){
					slotsHt[i] = new Hashtable () {
						{
							"SlotState", 3
						}
					};
					continue;
				}
			}
			slotsHt[i] = new Hashtable () {
				{
					"SlotState", 0
				}
			};
		}

		Online.Send (new Hashtable () {
			{
				"Command",
				"CreateMatchLobby"
			},
			{
				"GameType",
				(int)GameType.OBJECTIVE_GAME_TYPE
			},{
				"Slots", slotsHt
			},
			{
				"Data",
				new Hashtable() {
					{ "Slot", 0},
					{ "Username", PlayerPrefs.GetString("PlayerName")},
					{ "UserId", PlayerPrefs.GetString("PlayerID")}
				}
			}
		});

		// Makes the next "JoinRoomSuccess" show the room-created panel.
		waitingForAutoMatchLobbyCreation = true;

		ShowOnlineAd ();
	}

	public void CancelAutoMatchSearch() {
		// Sets leavingAutomatchQueue, so the reply hides the searching panel.
		LeaveAutomatchQueue ();

		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);	
		GoogleAnalytics.Client.SetEventCategory ("Mesas");
		GoogleAnalytics.Client.SetEventAction ("Automatica");
		GoogleAnalytics.Client.SetEventLabel ("Cancelacion");
		GoogleAnalytics.Client.SetUserId ();
		GoogleAnalytics.Client.Send ();
	}

	public void CancelAutoMatchAlreadyFound() {
	}

	public void ConfirmAutoMatch() {
		// After this the server answers with either "StartMatch" or "AutomatchCanceled", both
		// handled in Update.
		Online.Send (new Hashtable () {
			{
				"Command",
				"ConfirmAutomatch"
			}
		});

		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);	
		GoogleAnalytics.Client.SetEventCategory ("Mesas");
		GoogleAnalytics.Client.SetEventAction ("Automatica");
		GoogleAnalytics.Client.SetEventLabel ("Confirmacion");
		GoogleAnalytics.Client.SetUserId ();
		GoogleAnalytics.Client.Send ();
	}

	public void SeeRooms() {
		// When "JoinRoomSuccess" arrives, this flag makes the lobby panel show again.
		waitingForMainLobby = true;
		mainPanel.SetActive (false);
		lobbyRooms.SetActive (true);
	}

	public void CloseRooms() {
		waitingForMainLobby = false;
		mainPanel.SetActive (true);
		lobbyRooms.SetActive (false);
	}

	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Back ();
		}

		// Returns null when no message is waiting; only one message is read per frame.
		string rawMessage = Online.GetMessage ();

		if (rawMessage != null) {
			Hashtable hashtable = MiniJsonExtensions.hashtableFromJson(rawMessage);

			string Command = hashtable ["Command"] as string;

			// The check is a substring test on the raw JSON, so any message that contains "Ping"
			// or "Pong" anywhere is left out of the log.
			if (!rawMessage.Contains ("Pong") && !rawMessage.Contains("Ping")) {
				Debug.Log (">>>>>> "+rawMessage);
			}

			if("Ping" == Command){
				Online.Send(new Hashtable(){
					{
						"Command",
						"Pong"
					}
				});
			}else if(Command.Equals( "JoinRoomSuccess")){
				// Only the first matching flag in this chain is acted on and cleared, so the order
				// sets the priority when several flags are set.
				if (leavingAutomatchQueue) {
					leavingAutomatchQueue = false;
					searchingAutoMatch.SetActive(false);
				} else if (waitingForMainLobby) {
					waitingForMainLobby = false;
					mainPanel.SetActive (false);
					lobbyRooms.SetActive (true);
				} else if (waitingForLobbyCreation) {
					waitingForLobbyCreation = false;
					CreateRoomViewController.Instance.MatchCreated();
				} else if (waitingForAutoMatchLobbyCreation){
					waitingForAutoMatchLobbyCreation = false;
					mainPanel.SetActive (false);
					CreateRoomViewController.Instance.RoomCreated.SetActive(true);
				}else if(leavingAutomatchLobby){
					Debug.Log("leavingAutomatchLobby");
					CreateRoomViewController.Instance.RoomCreated.SetActive(false);
					mainPanel.SetActive(true);
				}
			} else if ("AutomatchFound" == Command) {
				searchingAutoMatch.SetActive (false);
				autoMatchFound.SetActive (true);
			} else if ("StartMatch" == Command) {
				// The found panel is only visible during automatic matching, so only those starts
				// are counted in analytics.
				if (autoMatchFound.activeSelf) {
					GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);	
					GoogleAnalytics.Client.SetEventCategory ("Mesas");
					GoogleAnalytics.Client.SetEventAction ("Automatica");
					GoogleAnalytics.Client.SetEventLabel ("Comienzo");
					GoogleAnalytics.Client.SetUserId ();
					GoogleAnalytics.Client.Send ();
				}
				Data.Instance.SetOnlineAndStart (hashtable ["MatchId"].ToString (), hashtable ["Game"] as Hashtable);
			} else if (Command.Equals("AutomatchCanceled")) {
				// Parses the value's text with bool.Parse, so it must read "True" or "False"
				// (case-insensitive).
				bool keepSearching = bool.Parse (hashtable ["KeepSearching"].ToString());
				if (keepSearching) {
					searchingAutoMatch.SetActive (true);
					autoMatchFound.SetActive (false);
					MiniAlertViewController.Instance.Show(Localization.Instance.Localize("CancelledDueToUnconfirmedPlayers"));
				} else {
					autoMatchFound.SetActive (false);
					// The alert's callback sends the leave request once the player dismisses it.
					AlertViewController.Instance.Show (Localization.Instance.Localize("RemovedDueToUnconfirmation"), LeaveAutomatchQueue);
				}
			} else if("UpdateMatchState" == Command){
				Hashtable matchState = hashtable ["MatchState"] as Hashtable;
				//Update matchState
				CreateRoomViewController.Instance.singleRoom.UpdateMatchState(matchState);
				ArrayList slots = matchState["Slots"] as ArrayList;
				// Only slot 0, where the lobby creator sits, is checked.
				Hashtable slot = slots[0] as Hashtable;
				int s = int.Parse(slot["SlotState"].ToString());

				if(s==(int)SlotState.OPEN){
					//Disconnected while creating match
					Online.Send (new Hashtable () {
						{
							"Command",
							"JoinRoom"
						},
						{
							"RoomId",
							"nomansland"
						}
					});
					CloseRooms();
					AlertViewController.Instance.Show (Localization.Instance.Localize("MatchClosed"));
				}

			} else if ("MatchLobbyList" == Command) {
				// Cached for QuickMatch whichever panel is visible.
				roomList = (ArrayList) hashtable ["List"];

				// Full room rows are rebuilt only while the lobby panel is open; otherwise only
				// the counters change.
				if(lobbyRooms.activeSelf){
					UpdateRooms (roomList);
				} else {
					if(roomsAvailable != null && roomsAvailable.gameObject.activeSelf) {
						if (roomList != null) {
							int available = roomList.Count;
							roomsAvailable.text = available.ToString ();
							if (available == 0) {
								// The rooms button is disabled when the list is empty, so an empty
								// lobby cannot be opened from here.
								seeRooms.interactable = false;
							} else {
								seeRooms.interactable = true;
							}
						}
						roomsPlaying.text = hashtable ["OpenMatchesCount"].ToString ();
					}
				}
			}
		}
	}

	private void LeaveAutomatchQueue() {
		// Set before sending, so the matching "JoinRoomSuccess" hides the searching panel instead
		// of being taken by a later branch.
		leavingAutomatchQueue = true;
		Online.Send (new Hashtable () {
			{
				"Command",
				"JoinRoom"
			},{
				"RoomId",
				"nomansland"
			}
		});
	}

	/// <summary>
	/// Mark-and-sweep over the row components: rows matched by room number are updated and marked,
	/// new numbers get rows, and unmarked rows are destroyed. For example, with rows 3 and 7 and a
	/// list holding 7 and 9, row 7 is updated, row 9 is created and row 3 is destroyed.
	/// </summary>
	private void UpdateRooms(ArrayList htList){
		//Update rooms
		foreach (Hashtable matchState in htList) {
			// A RoomId of "matchLobby_12" gives the room number 12.
			string roomNumberString = matchState["RoomId"].ToString().Replace("matchLobby_", string.Empty);

			int roomNumber = int.Parse(roomNumberString);
			bool found = false;
			foreach(LobbyRoom existingRoom in roomsContainer.GetComponentsInChildren<LobbyRoom>()){
				// The found test and the mark stop one list entry from updating two rows, or two
				// entries from updating the same row.
				if(!existingRoom.alreadyChecked && existingRoom.roomNumber == roomNumber && !found){
					existingRoom.alreadyChecked = true;
					existingRoom.UpdateMatchState (matchState);
					found = true;
				}
			}

			if (!found && roomNumberString != string.Empty) {
				GameObject newRoomGO = Instantiate(lobbyRoomPrefab) as GameObject;
				LobbyRoom newRoom = newRoomGO.GetComponent<LobbyRoom>();
				newRoom.roomNumber = roomNumber;
				newRoom.UpdateMatchState(matchState);
				newRoom.alreadyChecked = true;
				// Setting parent keeps the world transform, so the local scale is then reset to 1.
				newRoomGO.transform.parent  = roomsContainer.transform;
				newRoomGO.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}	
		//Remove old rooms
		foreach(LobbyRoom existingRoom in roomsContainer.GetComponentsInChildren<LobbyRoom>()){
			if(!existingRoom.alreadyChecked){
				Destroy(existingRoom.gameObject);
			}else{
				existingRoom.alreadyChecked = false;
			}
		}
	}

	public void OpenHelp(){
		FindObjectOfType<HelpShiftController> ().onShowFAQsClick ();
	}

	public void ShowOnlineAd() {
		// Runs at most once per controller instance and never for premium users.
		if (!Premium.HasPremium () && !showedOnlineAd) {
			showedOnlineAd = true;
			// PublicityController.ShowVideoAd returns early while its UseAds returns false, but
			// the events below are sent either way.
			PublicityController.Instance.ShowVideoAd();

			DesignEventsSender.instance.SendDesignEvent(
				DesignEventsSender.instance.ONLINE_MATCH_CONFIG_SCREEN, 
				DesignEventsSender.instance.WITHOUT_POPUP, 
				DesignEventsSender.instance.SHOW_VIDEO_AD, 
				0);

			Widow.Analytics.Analytics.AdEvent(new Widow.Analytics.AnalyticsBuilder()
				.Add(Widow.Analytics.DataType.AdType, "Video")
				.Add(Widow.Analytics.DataType.AdConclusion, "Mostrar"));
		}
	}

	public void OpenLink(string url){
		Application.OpenURL(url);
	}

}
