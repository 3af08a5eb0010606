/*
 * Fills the game-over panel for one player: the name in the player's colour, the objective text
 * and icon, then the match counters, each written as plain text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game-over panel with one player's objective and the stats Player keeps for the match.
/// </summary>
public class ObjectiveAndStats : MonoBehaviour {
	public Text playerName;
	public Image objectiveIcon;
	public Text objectiveDescription;
	public Sprite baloon;
	public Sprite cannon;
	public Sprite ship;

	public Text nationsOwned;
	public Text conqueredNations;
	public Text nationsLost;
	public Text troopsKilled;
	public Text troopsLost;
	public Text cardExchanges;
	public Text points;

	public void Init(Player player){
		playerName.text = player.playerName;
		playerName.color = ColorManager.getColor (player.colorId);

		// As GameViewController.ShowObjective: world domination has no secret objective.
		if (Game.Instance.GameType == GameType.OBJECTIVE_GAME_TYPE) {
			objectiveDescription.text = ObjectiveManager.getDescription (player.objectiveId);
			// An objective type that matches none of these three cases leaves the icon as it was.
			switch (ObjectiveManager.getType (player.objectiveId)) {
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
		} else {
			objectiveDescription.text = Localization.Instance.Localize ("GlobalDom");
			// The cannon sprite serves as the icon for world domination.
			objectiveIcon.sprite = cannon;
		}

		// Nations owned is the count at the moment Init runs, not a running total like the other
		// counters.
		nationsOwned.text = player.NationsOwned.Count.ToString ();
		conqueredNations.text = player.NumberOfConqueredNationsInGame.ToString ();
		nationsLost.text = player.NumberOfNationsLostInGame.ToString ();
		troopsKilled.text = player.NumberOfTroopsKilledInGame.ToString ();
		troopsLost.text = player.NumberOfTroopsLostInGame.ToString ();
		cardExchanges.text = player.exchangesMade.ToString ();
		points.text = player.points.ToString ();
	}

	/// <summary>
	/// Only hides the panel; another Init call can fill it again.
	/// </summary>
	public void Close(){
		gameObject.SetActive (false);
	}
}
