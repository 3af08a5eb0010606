/*
 * Shows a player's name, tinting it and the circle in the player's colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlideBannerPlayerChange : MonoBehaviour {
	public Image circle;
	public Text name;

	public void Init(Player p) {
		name.text = p.playerName;
		name.color = ColorManager.getColor (p.colorId);
		circle.color = ColorManager.getColor (p.colorId);
	}

	/// <summary>
	/// Removes the whole banner object, not only this component.
	/// </summary>
	public void Destroy() {
		Destroy (gameObject);
	}
}
