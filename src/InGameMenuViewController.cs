/*
 * Shows and hides the in-game menu by toggling its own GameObject, and swaps between the main menu
 * panel and one sub-panel at a time. showPanel records the opened panel so that BackToMenu knows
 * which one to hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMenuViewController : MonoBehaviour {


	public GameObject menuPanel;
	public GameObject currentSelectedPanel;

	public GameViewController gameViewController;
	public GameObject ExitPanel;
	public static InGameMenuViewController Instance
	{
		get
		{
			return FindObjectOfType(typeof(InGameMenuViewController)) as InGameMenuViewController;
		}
	}



	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void BackToMenu()
	{
		currentSelectedPanel.SetActive(false);
		menuPanel.SetActive(true);
	}

	public void showPanel(GameObject panel)
	{
		menuPanel.SetActive(false);
		currentSelectedPanel = panel;
		panel.SetActive(true);
	}

}
