using UnityEngine;

public class ClearPlayerPrefs : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Deletes every PlayerPrefs key, including the offline points and exchange counts Player
		// reads.
		PlayerPrefs.DeleteAll ();
	}
}
