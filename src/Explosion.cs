/*
 * Removes the GameObject carrying this component whenever Destroy is called on it.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

	public void Destroy () {
		Destroy (gameObject);
	}
}
