/*
 * Keeps one Heyzap ad controller alive across scene loads: Awake destroys any later copy and marks
 * the first as persistent. Ads are started in Awake and shown in ShowVideoAd only when UseAds
 * returns true, which it never does here. The display listener reacts only to "failed", by showing
 * a video ad instead.
 */
using UnityEngine;
using Heyzap;

public class PublicityController : MonoBehaviour {
	
	public const string HEYZAP_PUBLISHER_ID = "YOUR_HEYZAP_PUBLISHER_ID";
	private static PublicityController instance;

	/// <summary>
	/// Every state except "failed" has an empty branch.
	/// </summary>
	HZInterstitialAd.AdDisplayListener listener = delegate(string adState, string adTag) {
		if( adState.Equals("show") ){
		}
		if( adState.Equals("hide") ) {
		}
		if( adState.Equals("click") ) {
		}
		if( adState.Equals("failed") ) {
			HZVideoAd.Show();
		}
		if( adState.Equals("available") ) {
		}
		if( adState.Equals("fetch_failed") ) {
		}
		if( adState.Equals("audio_starting") ) {
		}
		if( adState.Equals("audio_finished") ) {
		}
	};

	public static PublicityController Instance{
		get {
			// Looks up the scene object and does not use the static instance field set in Awake.
			return FindObjectOfType(typeof(PublicityController)) as PublicityController;
		}
	}

	void Awake(){
		// Any later copy, for example one loaded with another scene, destroys itself so only the
		// first survives.
		if (instance != null) {
			Destroy (gameObject);
			return;
		}
		instance = this;

		DontDestroyOnLoad (gameObject);

		if (!UseAds())
			return;
		
		InitVideoAd ();
	}

	void Start () {
		HZInterstitialAd.SetDisplayListener( listener );
	}

	public void InitVideoAd(){
		// Starts the SDK with the publisher ID and then fetches a video ad ahead of use.
		HeyzapAds.Start( HEYZAP_PUBLISHER_ID, HeyzapAds.FLAG_NO_OPTIONS );
		HZVideoAd.Fetch ();
	}

	private bool UseAds () {
		return false;
	}

	public void ShowVideoAd() {
		if (!UseAds ())
			return;
		
		Debug.Log ("SHOW VIDEO AD");
		Debug.Log("Play HeyZap Video");
		HZInterstitialAd.Show();
	}

	public void LaunchTestSuite() {
		HeyzapAds.ShowMediationTestSuite();
	}
	
}
