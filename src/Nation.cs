/*
 * The Owner and Troops setters redraw on every assignment, so changes should go through them
 * rather than through the public troops field, which would leave the text stale.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One nation of the board: its borders, its continent, its owner (shown as the sprite's tint) and
/// its troops (shown by the child TextMesh). Mouse presses on it start GameInputViewController.OnPress.
/// </summary>
public class Nation : MonoBehaviour {

	public int nationId;
	public string localizationKey;
	public List<Nation> connections;
	public Continent continent;
	public bool island;

	private Player owner;
	public Player Owner {
		get { return owner; }
		set {
			owner = value;
			// A null owner is shown in white.
			GetComponent<SpriteRenderer>().color = (owner != null) ? ColorManager.getColor(owner.colorId) : Color.white;
		}
	}

	public int troops;
	public int Troops {
		get { return troops; }
		set {
			troops = value;
			GetComponentInChildren<TextMesh>().text = troops.ToString();
		}
	}

	public int numberOfTroopsReceivedThisRound;
	public int NumberOfTroopsReceivedThisRound {
		get { return numberOfTroopsReceivedThisRound; }
		set { numberOfTroopsReceivedThisRound = value; }
	}

	/// <summary>
	/// Press and release both go to OnPress, told apart by the flag.
	/// </summary>
	void OnMouseDown () {
		GameInputViewController.Instance.OnPress(true, this);
	}

	void OnMouseUp () {
		GameInputViewController.Instance.OnPress(false, this);
	}

	/// <summary>
	/// These queries compare owners, so an unowned neighbour counts as an enemy while this nation
	/// has an owner; with no connections, both queries return false.
	/// </summary>
	public bool HasEnemyConnection () {
		foreach (Nation n in connections) {
			if (n.Owner != owner) {
				return true;
			}
		}
		return false;
	}

	public bool HasFriendlyConnection () {
		foreach (Nation n in connections) {
			if (n.Owner == owner) {
				return true;
			}
		}
		return false;
	}

	public bool HasIntercontinentalConnection () {
		foreach (Nation n in connections) {
			if (IsConnectionIntercontinental(this, n)) {
				return true;
			}
		}
		return false;
	}

	public bool IsConnectedTo (Nation nation) {
		return connections.Contains(nation);
	}

	public static bool IsConnectionIntercontinental (Nation from, Nation to) {
		return from.continent != to.continent;
	}
}
