using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shows both sides' dice of an attack for a moment while the "showDice" option is on; when it is
/// off nothing is shown.
/// </summary>
public class DiceDeckViewController : MonoBehaviour {

	public GameObject deck;
	public Image[] attackingDice;
	public Image[] defendingDice;
	// One sprite per face: diceFaces[value - 1].
	public Sprite[] diceFaces;
	public float showTime = 1.5f;

	private float timeLeft;

	public void Show (List<int> attacking, List<int> defending) {
		if (PlayerPrefs.GetInt ("showDice", 1) == 0) {
			return;
		}
		ShowDice (attackingDice, attacking);
		ShowDice (defendingDice, defending);
		deck.SetActive (true);
		timeLeft = showTime;
	}

	void ShowDice (Image[] images, List<int> dice) {
		for (int i = 0; i < images.Length; i++) {
			images[i].gameObject.SetActive (i < dice.Count);
			if (i < dice.Count) {
				images[i].sprite = diceFaces[dice[i] - 1];
			}
		}
	}

	void Update () {
		if (timeLeft > 0) {
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0) {
				deck.SetActive (false);
			}
		}
	}
}
