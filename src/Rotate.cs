using UnityEngine;

public class Rotate : MonoBehaviour {

	// Use this for initialization
	Vector3 angle;
	void Start () {
		angle = transform.eulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
		// Adds 100 degrees per second around Y, whatever the frame rate.
		angle.y += Time.deltaTime*100;
		transform.eulerAngles = angle;
	}
}
