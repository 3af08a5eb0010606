/*
 * Drives a collapsible banner with one entry per player: Init builds an entry from a prefab for
 * each player, NextPlayer and UpdateStatus highlight the player whose turn it is, and
 * setPlayerLost and setLastInRound refresh the rank labels. Update plays three frame-based
 * animations, which the other methods start by zeroing a timer: the banner height, an auto-hide
 * countdown and the list's vertical scroll.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayersBanner : MonoBehaviour {
	public GameObject PlayersContainer;
	public GameObject playerInBannerPrefab;
	private bool isDown;
	/// <summary>
	/// 615 is the collapsed height; Hide animates back to it, and show grows from the current
	/// height toward the expanded one.
	/// </summary>
	private int lastCurrentHeight=615, targetHeight=615;
	private int currentPlayerPosition;
	/// <summary>
	/// Starting above displacementTime keeps the height animation idle until show or Hide resets it
	/// to 0.
	/// </summary>
	private float t = 1;
	private float autoHideTime = 6;
	/// <summary>
	/// The countdown runs only while below autoHideTime, so starting at 6 keeps it idle until show
	/// zeroes it.
	/// </summary>
	private float timerForAutoHide = 6;
	private float timerForPlayerDisplacement = .8f;
	private float displacementTime = .8f;
	private float initY;
	private float targetY;
	private PlayerInBanner currentPlayer;
	private List<PlayerInBanner> playersList;

	public Sprite ringOff, ringOn;

	public GameObject displayButton;

	private int lastPosition;

	/// <summary>
	/// Entries are added in the order of players, and each is passed its list index; the scale is
	/// reset to 1 after reparenting.
	/// </summary>
	public void Init (List<Player> players) {
		playersList = new List<PlayerInBanner> ();
		int playerCount = 0;
		foreach (Player p in players) {
			GameObject playerGO = (GameObject)Instantiate (playerInBannerPrefab);
			playerGO.transform.SetParent (PlayersContainer.transform);
			PlayerInBanner pb = playerGO.GetComponent<PlayerInBanner> ();
			playersList.Add (pb);
			pb.Init (p, playerCount++);
			playerGO.transform.localScale = new Vector3 (1, 1, 1);
		}
	}

	/// <summary>
	/// Every entry bound to p is marked dead, and the rank labels are recomputed after each one.
	/// </summary>
	public void setPlayerLost(Player p) {
		foreach (PlayerInBanner pb in playersList) {
			if (pb.player == p) {
				pb.setDead ();
				setPositionOrder ();
			}
		}
	}

	/// <summary>
	/// Clears the previous player's ring and status, then selects the entry whose id matches; if
	/// none matches, the previous player stays selected and is lit again. Zeroing the timer starts
	/// a scroll from the container's current y.
	/// </summary>
	public void NextPlayer (string playerID) {
		if (currentPlayer != null) {
			currentPlayer.ring.sprite = ringOff;
			currentPlayer.playerStatus.text = string.Empty;
		} 
		foreach (PlayerInBanner pb in playersList) {
			if (pb.player.playerId == playerID) {
				currentPlayer = pb;
				currentPlayerPosition = pb.position;
			}
		}
		if (currentPlayer != null) {
			currentPlayer.ring.sprite = ringOn;
		}
		timerForPlayerDisplacement = 0;
		RectTransform rt = (RectTransform)PlayersContainer.transform;
		initY = rt.localPosition.y;
	}

	/// <summary>
	/// Falls back to the last entry before any turn is set, so Init must have added at least one
	/// player.
	/// </summary>
	public void UpdateStatus (string s) {
		if (currentPlayer == null) {
			currentPlayer = playersList [playersList.Count - 1];
		}
		currentPlayer.playerStatus.text = s;
	}

	/// <summary>
	/// Mathf.Lerp clamps its factor, so a timer that overshoots on the final frame lands exactly on
	/// the target.
	/// </summary>
	void Update () {
		if (t < displacementTime) {
			t += Time.deltaTime;
			((RectTransform)transform).sizeDelta = new Vector2 (1024, Mathf.Lerp (lastCurrentHeight, targetHeight, t / displacementTime));
		}
		if (timerForAutoHide < autoHideTime) {
			timerForAutoHide += Time.deltaTime;
			if (timerForAutoHide > autoHideTime) {
				// The countdown only runs after show, where isDown is true, so this click
				// collapses the banner.
				click ();
			}
		}
		if (timerForPlayerDisplacement < displacementTime) {
			timerForPlayerDisplacement += Time.deltaTime;
			RectTransform rt = (RectTransform)PlayersContainer.transform;
			if (isDown) {
				// Expanded, the list scrolls to the last slot; collapsed, to the current player,
				// e.g. position 2 gives 310*2+355 = 975.
				targetY = 310 * (playersList.Count - 1) + 355;
			} else {
				targetY = 310 * currentPlayerPosition + 355;
			}
			rt.localPosition = new Vector3 (rt.localPosition.x, Mathf.Lerp (initY, targetY, timerForPlayerDisplacement / displacementTime), 0);
		} 
	}

	public void click() {
		if (isDown) {
			Hide ();
		} else {
			show ();
		}
	}

	public void show() {
		lastCurrentHeight = (int)((RectTransform)transform).sizeDelta.y;
		// Each player adds 310 to a base of 355, e.g. four players give 1595.
		targetHeight = playersList.Count * 310 + 355;
		t = 0;
		isDown = true;
		displayButton.transform.rotation =Quaternion.Euler(0, 0, 180);
		timerForAutoHide = 0;
		timerForPlayerDisplacement = 0;
		RectTransform rt = (RectTransform)PlayersContainer.transform;
		initY = rt.localPosition.y;
	}

	public void Hide() {
		lastCurrentHeight = (int)((RectTransform)transform).sizeDelta.y;
		targetHeight = 615;
		t = 0;
		isDown = false;
		displayButton.transform.rotation =Quaternion.Euler(0, 0, 0);
		// Setting the timer to its limit stops the auto-hide countdown.
		timerForAutoHide = autoHideTime;
		timerForPlayerDisplacement = 0;
		RectTransform rt = (RectTransform)PlayersContainer.transform;
		initY = rt.localPosition.y;
	}

	public void setLastInRound(int lastPlayerPos) {
		lastPosition = lastPlayerPos;
		setPositionOrder ();
		foreach (PlayerInBanner pb in playersList) {
			if(pb.position == lastPlayerPos) {
				pb.setLast (true);
			} else {
				pb.setLast (false);
			}
		}
	}

	/// <summary>
	/// Numbers living players starting after lastPosition; dead ones get no label and shift later
	/// ranks down. With four players at positions equal to their indices and lastPosition 1, the
	/// loop visits 2, 3, 0, 1 and gives ranks 1, 2, 3 (from -1+4), 4 (from 0+4). When lastPosition
	/// is 7 the list is walked in index order and ranks start at position+1; with two players the
	/// label is simply position+1.
	/// </summary>
	private void setPositionOrder() {
		int rank;
		int DeadsCounter = 0;
		for (int i = 0; i < playersList.Count; i++) {
			int pos = i + lastPosition + 1;
			if (pos > playersList.Count - 1) {
				pos -= playersList.Count;
			}
			PlayerInBanner p;
			if (lastPosition == 7) {
				p = playersList[i];
			} else {
				p = playersList [pos];
			}
			if (p.Dead.activeInHierarchy) {
				p.positionText.text = string.Empty;
				DeadsCounter++;
			} else if (playersList.Count == 2) {
				p.positionText.text = (p.position + 1).ToString ();
			} else {
				if (lastPosition == 7) {
					rank = p.position - DeadsCounter + 1;
				} else {
					rank = p.position - lastPosition - DeadsCounter;
				}
				if (rank < 1) {
					rank += playersList.Count;
				}
				p.positionText.text = rank.ToString ();
			}
		}
	}
}
