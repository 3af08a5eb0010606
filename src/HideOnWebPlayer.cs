/*
 * A component with an empty Start that leaves its object untouched.
 */
using UnityEngine;

public class HideOnWebPlayer : MonoBehaviour {
		
	void Start () {
	}
}
