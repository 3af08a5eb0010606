/*
 * Builds the game-over screen. Init clears old rows, ranks the players with OrderByPosition, adds
 * one GameOverCell per player, and fills in the points, achievement icons and tint colour for the
 * local player. Show keeps a close callback and shows the screen. Close records whether to go to
 * the lobby before it runs that callback, so the callback can read goToLobby.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameOverViewController : MonoBehaviour
{
	public GameObject PlayerCellPrefab;
	public GameObject Content;
	public Image[] imagesToTint;
	public GameObject mainPanel;
	public ObjectiveAndStats oas;
	private OnGameOverDidClose onGameOverDidClose = null;
	public bool goToLobby = false;
	public Text points;
	public GameObject Plus;
	public GameObject AchievementContainer;
	public GameObject AchievementImagePrefab;
	public GameObject[] disableIfNoAchievements;

	public GameObject lobbyButton;

	private List<GameObject> playerCells = new List<GameObject>();

	public delegate void OnGameOverDidClose();

	/// <summary>
	/// Each read searches the scene again with FindObjectOfType, so nothing is cached.
	/// </summary>
	public static GameOverViewController Instance
	{
		get
		{
			return FindObjectOfType(typeof(GameOverViewController)) as GameOverViewController;
		}
	}

	public void Init()
	{
		Debug.Log ("GameOverViewController INIT");
		// Achievement icons are also kept in playerCells, so one cleanup removes both kinds.
		foreach (GameObject playerCell in playerCells) {
			Destroy (playerCell);
		}
		playerCells.Clear ();

		// Rank goes up only when a player's troop total differs from the one before, so equal
		// neighbours share a rank. Totals 10, 10, 4 give ranks 1, 1, 2.
		List<Player> list = OrderByPosition (Game.Instance.Players);

		int position = 0;
		int lastScore = -1;
		foreach (Player p in list) {
			int currentScore = p.GetTotalNumberOfTroops();
			if (lastScore != currentScore) position++;
			lastScore = currentScore;
			GameObject playerCell = (GameObject)Instantiate (PlayerCellPrefab);
			playerCell.transform.SetParent (Content.transform);
			playerCell.GetComponent<GameOverCell> ().Init (p, position);
			playerCell.transform.localScale = new Vector3 (1, 1, 1);
			playerCells.Add (playerCell);
		}

		Player player = null;
		if (GameViewController.Instance.OnlineGame) {
			// Online, the last local player in Players is picked. Offline, the player with id "0"
			// is used and the lobby button is hidden.
			foreach (Player p in Game.Instance.Players) {
				if (GameViewController.Instance.IsPlayerLocal(p))
				{
					player = p;
				}
			}
		} else {
			player = Game.Instance.GetPlayerWithId("0");
			lobbyButton.SetActive(false);
		}
		points.text = "" + player.points;
		if (player.achievementsThisGame.Count == 0) {
			foreach (var go in disableIfNoAchievements) {
				go.SetActive(false);
			}
		} else {
			// Only the first three achievements get icons. Plus marks that more were earned.
			if (player.achievementsThisGame.Count > 3) {
				Plus.SetActive(true);
			}
			int count = 0;
			foreach (int id in player.achievementsThisGame) {
				if (count < 3) {
					GameObject achievementIcon = (GameObject)Instantiate (AchievementImagePrefab);
					achievementIcon.transform.SetParent (AchievementContainer.transform);
					achievementIcon.transform.localScale = new Vector3 (1, 1, 1);
					achievementIcon.GetComponent<Image>().sprite = AchievementManager.Instance.getAchievementSprite(id);
					playerCells.Add (achievementIcon);
				}
				count++;
			}
		}

		Color color = ColorManager.getColor (player.colorId);
		foreach (Image image in imagesToTint) {
			image.color = color;
		}
	}

	public void Show(OnGameOverDidClose onGameOverDidClose)
	{
		this.onGameOverDidClose = onGameOverDidClose;
		this.gameObject.SetActive (true);
	}

	/// <summary>
	/// The order is the winner first, then players who lost because another player met an
	/// objective, then eliminated players. Rank numbers in Init come from troop totals in this
	/// order, not from a troop sort.
	/// </summary>
	public List<Player> OrderByPosition(List<Player> players)
	{
		List<Player> list = new List<Player>();

		foreach (Player p in players) {
			if (Game.Instance.winner == p)
			{
				list.Add(p);
			}
		}

		List<Player> tempList = new List<Player> ();
		List<Player> eliminated = new List<Player> ();

		foreach (Player p in players) {
			if (Game.Instance.winner != p)
			{
				if (p.LostReason == LostReason.LOST_REASON_OTHER_PLAYER_OBJECTIVE_ACHIEVED)
				{
					tempList.Add(p);
				}
				else 
				{
					eliminated.Add(p);
				}
			}
		}

		// This sorts by nations owned, fewest first. For example, 2 and 5 give 2 - 5 = -3, so the
		// player with 2 comes first.
		tempList.Sort ((Player p1, Player p2) => {
			return (p1.NationsOwned.Count - p2.NationsOwned.Count);
		});
		// Highest killOrder first, so killOrder 4 comes before killOrder 1.
		eliminated.Sort ((Player p1, Player p2) => {
			return (p2.killOrder - p1.killOrder);
		});

		foreach (Player p in tempList) {
			list.Add(p);
		}

		foreach (Player p in eliminated) {
			list.Add(p);
		}

		return list;
	}

	public void Close(bool goToLobby)
	{
		this.goToLobby = goToLobby;

		gameObject.SetActive (false);
		// The screen is already hidden when the callback runs.
		if (onGameOverDidClose != null) {
			onGameOverDidClose ();
		}
	}

	public void ShowObjectiveAndStats(Player p)
	{
		oas.Init(p);
		oas.gameObject.SetActive (true);
	}
}
