/*
 * Keeps the device screen from sleeping from startup on; load switches to the Menu scene.
 */
using UnityEngine;

public class LoadMainMenuAfterSplash : MonoBehaviour {

	void Awake() 
	{
		// Impide que la pantalla del device se bloquee
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public void load()
	{
		Application.LoadLevel("Menu");
	}
}
