using UnityEngine;

/// <summary>
/// Starts Google Analytics tracking when this component starts.
/// </summary>
public class AnalyticsTracker : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GoogleAnalytics.StartTracking ();
	}
}
