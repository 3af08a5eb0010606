/*
 * Shows a turn banner with the player's name and color for two seconds, then hides it. Init plays
 * a sound and restarts the display coroutine, stopping any one still running, so calls in quick
 * succession show only the latest player. CloseEarly hides the panel at once and cancels the
 * pending hide.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TurnChange : MonoBehaviour {

	public Text playerName;
	public Image InnerCircle;
	public GameObject panel;

	private Coroutine showAndCloseCoroutine;

	public void Init(Player player)
	{
		AudioManager.instance.PlaySfx("snd_jugar");
		if (showAndCloseCoroutine != null) {
			Debug.Log ("ERROR!!!!");
			StopCoroutine (showAndCloseCoroutine);
		}
		showAndCloseCoroutine = StartCoroutine (ShowAndClose(player));
	}

	IEnumerator ShowAndClose(Player player)
	{
		panel.SetActive (true);
		playerName.text = player.playerName;
		playerName.color = ColorManager.getColor (player.colorId);
		InnerCircle.color = ColorManager.getColor (player.colorId);
		yield return new WaitForSeconds (2f);
		panel.SetActive (false);
		// Clearing the handle lets Init and CloseEarly tell that no display is running.
		showAndCloseCoroutine = null;
	}

	public void CloseEarly()
	{
		panel.SetActive (false);
		if (showAndCloseCoroutine != null) {
			StopCoroutine(showAndCloseCoroutine);
			showAndCloseCoroutine = null;
		}
	}
}
