using UnityEngine;

/// <summary>
/// Holds the old and the new in-game bars and shows one of them; PlayerPrefs "showOldGUI" 1
/// names the old one.
/// </summary>
public class GUIController : MonoBehaviour {

	public static GUIController Instance {
		get { return FindObjectOfType<GUIController>(); }
	}

	public GameObject oldGUI;
	public GameObject newGUI;

	void Start () {
		bool showOld = PlayerPrefs.GetInt("showOldGUI") == 1;
		GameViewController.Instance.showNewGUIToggle.isOn = !showOld;
		if (showOld) {
			SwitchNewToOld();
		} else {
			SwitchOldToNew();
		}
	}

	public void SwitchOldToNew () {
		oldGUI.SetActive(false);
		newGUI.SetActive(true);
	}

	public void SwitchNewToOld () {
		newGUI.SetActive(false);
		oldGUI.SetActive(true);
	}
}
