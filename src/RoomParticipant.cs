/*
 * Represents one seat on a room screen and switches its look between open, CPU, closed and human
 * through the set methods. A click either joins an open seat when the lobby room list is shown, or
 * else asks the server to cycle the seat's type, with limits for players without premium. Sprites
 * come from a CreateRoomViewController that Start and the set methods look up when unassigned, and
 * colours come from ColorManager by seat position.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RoomParticipant : MonoBehaviour {
	public Text playerName;
	public Image backgroundToTint;
	public GameObject localPlayerImg;
	public SlotState ss;
	public Image mainImg;
	public LobbyRoom lobbyRoom;
	public CreateRoomViewController crvc;
	public int position;
	public GameObject open, available, textBackground;
	public Image bg, icon;

	/// <summary>
	/// Tints both images by seat colour; seat 0 is marked local unless the options screen is
	/// waiting for the main lobby.
	/// </summary>
	void Start() {
		if (crvc == null) {
			crvc = CreateRoomViewController.Instance;
		}
		backgroundToTint.color = ColorManager.getColor(position);
		bg.color = ColorManager.getColor(position);
		if (!OnlineGameOptionsViewController.Instance.waitingForMainLobby && position == 0) {
			setPlayerLocal ();
		}
	}

	/// <summary>
	/// OPEN has no case, so hovering an open seat leaves its sprite unchanged.
	/// </summary>
	public void onHover() {
		switch (ss) {
		case SlotState.HUMAN:
			mainImg.sprite = crvc.joinPr;
			break;
		case SlotState.CPU:
			mainImg.sprite = crvc.PcPr;
			break;
		case SlotState.CLOSED:
			mainImg.sprite = crvc.closedPr;
			break;
		}
	}

	/// <summary>
	/// Restores the unpressed sprite for each state onHover changes.
	/// </summary>
	public void offHover() {
		switch (ss) {
		case SlotState.HUMAN:
			mainImg.sprite = crvc.join;
			break;
		case SlotState.CPU:
			mainImg.sprite = crvc.Pc;
			break;
		case SlotState.CLOSED:
			mainImg.sprite = crvc.closed;
			break;
		}
	}

	/// <summary>
	/// With the lobby room list active only open seats react: a JoinRoom message names the room as
	/// "matchLobby_" plus its number and carries the seat, name and id from PlayerPrefs, then an ad
	/// and an analytics event follow.
	/// </summary>
	public void click() {
		if (OnlineGameOptionsViewController.Instance.lobbyRooms.activeInHierarchy) {
			if (ss == SlotState.OPEN) {
				Online.Send (new Hashtable() { {
						"Command",
						"JoinRoom"
					}, {
						"RoomId",
						"matchLobby_" + lobbyRoom.roomNumber
					}, { 
						"Data", 
						new Hashtable() {
							{ "Slot", position },
							{ "Username", PlayerPrefs.GetString("PlayerName") },
							{ "UserId", PlayerPrefs.GetString("PlayerID") }
						}
					}});
				OnlineGameOptionsViewController.Instance.ShowOnlineAd();
				GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);
				GoogleAnalytics.Client.SetEventCategory ("Mesas");
				GoogleAnalytics.Client.SetEventAction ("Personalizada");
				GoogleAnalytics.Client.SetEventLabel ("Conexion");
				GoogleAnalytics.Client.Send ();
			}
		} else {
			// Cycles OPEN to CPU to CLOSED to OPEN; a HUMAN seat keeps the CLOSED default.
			SlotState change = SlotState.CLOSED;
			switch (ss) {
			case SlotState.OPEN:
				change = SlotState.CPU;
				break;
			case SlotState.CPU:
				change = SlotState.CLOSED;
				break;
			case SlotState.CLOSED:
				change = SlotState.OPEN;
				break;
			}
			// Without premium, seats 3 and 5 and human seats can't be changed, and a close is sent
			// as OPEN after an alert, e.g. a CPU seat at position 1 is sent as OPEN instead of
			// CLOSED.
			if (!Premium.HasPremium()) {
				if(position == 3 || position == 5) {
					MiniAlertViewController.Instance.Show(Localization.Instance.Localize("OnlyVIPCanUnlock"));
					return;
				} else if (ss == SlotState.HUMAN) {
					MiniAlertViewController.Instance.Show(Localization.Instance.Localize("OnlyVIPCanKick"));
					return;
				} else if (change == SlotState.CLOSED) {
					MiniAlertViewController.Instance.Show(Localization.Instance.Localize("OnlyVIPCanClose"));
					change = SlotState.OPEN;
				}
			} 
			// The slot type is sent as the enum's integer value.
			Online.Send (new Hashtable () { { 
					"Command",  
					"ChangeSlotType" 
				}, {
					"SlotType", (int)change
				}, { 
					"SlotIdx", position 
				}
			});
		}
	}

	/// <summary>
	/// Hides the seat's images and trims 50 units from the right of the text background; setOpen
	/// restores that offset to 0.
	/// </summary>
	public void setClosed () {
		if (crvc == null) {
			crvc = CreateRoomViewController.Instance;
		}
		ss = SlotState.CLOSED;
		bg.gameObject.SetActive (false);
		icon.gameObject.SetActive (false);
		mainImg.sprite = crvc.closed;
		playerName.text = Localization.Instance.Localize ("Closed");
		playerName.color = new Color (.73f, .39f, .25f, 1f);
		available.SetActive (false);
		open.SetActive (false);
		RectTransform rt = (RectTransform)textBackground.transform;
		rt.offsetMax = new Vector2 (-50, rt.offsetMax.y);
	}

	public void setOpen () {
		if (crvc == null) {
			crvc = CreateRoomViewController.Instance;
		}
		ss = SlotState.OPEN;
		RectTransform rt = (RectTransform)textBackground.transform;
		rt.offsetMax = new Vector2 (0, rt.offsetMax.y);
		bg.gameObject.SetActive (true);
		icon.gameObject.SetActive (true);
		icon.sprite = crvc.PlusIcon;
		playerName.color = new Color (.96f, .88f, .78f, 1f);
		playerName.text = string.Empty;

		// In the lobby room list the seat shows as available to join, otherwise as open.
		if (OnlineGameOptionsViewController.Instance.lobbyRooms.activeSelf) {
			available.SetActive (true);
		} else {
			open.SetActive (true);
		}
	}

	public void setCPU () {
		if (crvc == null) {
			crvc = CreateRoomViewController.Instance;
		}
		ss = SlotState.CPU;
		playerName.color = new Color (.96f, .87f, .78f);
		bg.gameObject.SetActive (false);
		icon.gameObject.SetActive (false);
		mainImg.sprite = crvc.Pc;
		// getText gives a per-seat bot name and returns null for positions outside 0 to 5.
		playerName.text = getText ();
		available.SetActive (false);
		open.SetActive (false);
	}

	public void setHuman (string name) {
		if (crvc == null) {
			crvc = CreateRoomViewController.Instance;
		}
		mainImg.sprite = crvc.join;
		ss = SlotState.HUMAN;
		bg.gameObject.SetActive (true);
		icon.gameObject.SetActive (true);
		icon.sprite = crvc.SwordsIcon;
		playerName.text = name;
		available.SetActive (false);
		open.SetActive (false);
	}

	private string getText() {
		switch (position) {
		case 0:
			return Localization.Instance.Localize ("BotName0");
		case 1:
			return Localization.Instance.Localize ("BotName1");
		case 2:
			return Localization.Instance.Localize ("BotName2");
		case 3:
			return Localization.Instance.Localize ("BotName3");
		case 4:
			return Localization.Instance.Localize ("BotName4");
		case 5:
			return Localization.Instance.Localize ("BotName5");
		}	
		return null;
	}

	/// <summary>
	/// Shows the local-player marker in the seat colour and hides the open marker.
	/// </summary>
	public void setPlayerLocal() {
		localPlayerImg.SetActive (true);
		localPlayerImg.GetComponent<Image> ().color = ColorManager.getColor (position);
		open.SetActive (false);
		playerName.color = new Color (.96f, .87f, .78f);
	}

	public void unsetPlayerLocal() {
		localPlayerImg.SetActive (false);
		playerName.color = new Color (.81f, .6f, .27f);
	}
}
