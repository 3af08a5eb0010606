/*
 * Switches a rules screen between a main page and one scrollable detail panel at a time, tracked
 * in current, and toggles the accept, back and scroll-accept buttons to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class Rules : MonoBehaviour {
	public GameObject current;
	public GameObject main;
	public InGameMenuViewController igmvc;
	public ScrollRect scroll;
	public GameObject Scrollbar;
	public GameObject acceptButton, backButton, acceptScrollButton;

	public void changePanel(GameObject panel) {
		if (current != null) {
			current.SetActive (false);
		}
		Scrollbar.SetActive (true);
		current = panel;
		// The new panel becomes the ScrollRect content and is moved to y 0 before it is shown.
		scroll.content = (RectTransform)current.transform;
		current.transform.position = new Vector2 (current.transform.position.x, 0);
		main.SetActive (false);
		current.SetActive (true);
		acceptButton.SetActive (false);
		backButton.SetActive (true);
		acceptScrollButton.SetActive (true);
	}

	/// <summary>
	/// With no panel open Back leaves to the menu; otherwise it returns to the main page.
	/// </summary>
	public void Back() {
		if (current == null) {
			igmvc.BackToMenu ();		
		} else {
			Scrollbar.SetActive (false);
			main.SetActive (true);
			current.SetActive (false);
			current = null;
			acceptButton.SetActive (true);
			backButton.SetActive (false);
			acceptScrollButton.SetActive (false);
		}
	}
		
	/// <summary>
	/// Needs a panel open, since current is used without a null check.
	/// </summary>
	public void Accept() {
		Scrollbar.SetActive (false);
		main.SetActive (true);
		current.SetActive (false);
		current = null;
		acceptButton.SetActive (true);
		backButton.SetActive (false);
		acceptScrollButton.SetActive (false);
		igmvc.BackToMenu ();		
	}		
}
