using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Keeps this whole GameObject across scene loads once Start has run.
		DontDestroyOnLoad (gameObject);
	}
}
