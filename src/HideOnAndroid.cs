using UnityEngine;

public class HideOnAndroid : MonoBehaviour {
		
	void Start () {
		#if UNITY_ANDROID
		gameObject.SetActive(false);
		#endif
	}
}
