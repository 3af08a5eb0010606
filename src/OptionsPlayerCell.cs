using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One seat of the local match options. Its position is its colour. ChangeType cycles it
/// closed, human, computer, closed, keeping OfflineGameOptionsViewController's counts right.
/// </summary>
public class OptionsPlayerCell : MonoBehaviour {

	public int position;
	public bool human;
	public bool cpu;
	public InputField playerName;

	void Start () {
		// A human seat is named after the logged-in player, so the match's points reach the account.
		if (playerName.text == string.Empty) {
			playerName.text = human && PlayerPrefs.HasKey("PlayerName") ? PlayerPrefs.GetString("PlayerName") : ColorManager.getName(position);
		}

		// A seat set open in the scene counts from the start.
		OfflineGameOptionsViewController controller = OfflineGameOptionsViewController.Instance;
		if (human || cpu) {
			controller.playerAmount++;
		}
		if (human) {
			controller.addHuman();
		}
	}

	public void ChangeType () {
		OfflineGameOptionsViewController controller = OfflineGameOptionsViewController.Instance;
		if (human) {
			human = false;
			cpu = true;
			controller.removeHuman();
		} else if (cpu) {
			cpu = false;
			controller.playerAmount--;
		} else {
			human = true;
			controller.playerAmount++;
			controller.addHuman();
		}
	}
}
