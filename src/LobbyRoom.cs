/*
 * Renders one lobby room from a server state table: the game type label, the room number and one
 * participant widget per slot. Each slot's state decides how its widget is shown and whether it
 * counts as taken, and the taken count decides whether the begin button on the room creation
 * screen is enabled.
 */
using UnityEngine;
using System.Collections;
using com.ootii.Messages;
using UnityEngine.UI;

public class LobbyRoom : MonoBehaviour {

	public Text RoomNumberText;
	public Text GameTypeDescription;
	public int roomNumber;
	public bool alreadyChecked;

	public RoomParticipant[] participants;

	/// <summary>
	/// Slots are matched to participants by position, so the Slots list must not be longer than the
	/// participants array.
	/// </summary>
	public void UpdateMatchState(Hashtable data){

		GameTypeDescription.text = int.Parse(data["GameType"].ToString()) == (int)GameType.OBJECTIVE_GAME_TYPE ? Localization.Instance.Localize("SecObj") : Localization.Instance.Localize("GlobalDom");
		// A RoomId of matchLobby_12 is shown as 12.
		RoomNumberText.text = data ["RoomId"].ToString().Replace("matchLobby_", string.Empty);
		ArrayList slots = data ["Slots"] as ArrayList;

		int posInSlots = 0;
		int countOfTakenSlots = 0;
		foreach (Hashtable h in slots) {
			int slotState = int.Parse (h ["SlotState"].ToString());

			switch ((SlotState)slotState) {
			case SlotState.OPEN: // Open fot this match
				participants[posInSlots].unsetPlayerLocal();
				participants[posInSlots].setOpen();
				break;
			case SlotState.HUMAN: // taken by person
				string participantUsername = h["Username"].ToString();
				// The local player is found by comparing the slot's username with the name stored
				// in PlayerPrefs at login.
				if(participantUsername == PlayerPrefs.GetString("PlayerName")){
					participants[posInSlots].setPlayerLocal();
				}
				else{
					participants[posInSlots].unsetPlayerLocal();
				}
				countOfTakenSlots++;
				participants[posInSlots].setHuman(participantUsername);
				break;
			case SlotState.CPU: // taken by CPU
				participants[posInSlots].setCPU();
				participants[posInSlots].unsetPlayerLocal();
				countOfTakenSlots++;
				break;
			case SlotState.CLOSED: // closed for this match
				participants[posInSlots].unsetPlayerLocal();
				participants[posInSlots].setClosed();
				break;
			default:
				participants[posInSlots].unsetPlayerLocal();
				participants[posInSlots].setClosed();
				break;
			}

			posInSlots++;
		}

		// Objective games need four taken slots and other games need two; for example, three
		// humans in an objective game leave the button disabled.
		int minPlayersCount = (int.Parse (data ["GameType"].ToString()) == (int)GameType.OBJECTIVE_GAME_TYPE) ? 4 : 2;

		if (countOfTakenSlots >= minPlayersCount) {
			CreateRoomViewController.Instance.beginButton.interactable = true;
		} else {
			CreateRoomViewController.Instance.beginButton.interactable = false;
		}


	}
}
