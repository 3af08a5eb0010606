/*
 * Unity singleton component that forwards purchase, design-event and user-id calls to
 * GameAnalytics, and opens an Analytics session from Start with an empty builder. The first
 * instance to run Awake claims the static slot, survives scene loads and raises
 * onAnalyticsManagerInstanceCreated, while later copies destroy their game object. A button label
 * stored through buttonClick is sent with every later business event.
 */
using UnityEngine;
using GameAnalyticsSDK;
using Widow.Analytics;

public class AnalyticsManager : MonoBehaviour {
	
	private static AnalyticsManager _instance;
	
	public delegate void OnAnalyticsManagerInstanceCreatedAction();
	public static event OnAnalyticsManagerInstanceCreatedAction onAnalyticsManagerInstanceCreated;

	public static AnalyticsManager instance {
		get {
			// When Awake has not yet run, this falls back to a scene search, and this path does
			// not raise the creation event.
			if( _instance == null ) {
				_instance = (AnalyticsManager)GameObject.FindObjectOfType(typeof(AnalyticsManager));
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	[HideInInspector]
	public string buttonClick {
		// Writes into the singleton rather than this object, so a value set on any instance
		// reaches SendBusinessEvent.
		set { instance.internalButtonClick = value; }
	}
	private string internalButtonClick;

	void Awake() {
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad(this);
			Debug.Log("Analytics manager instance created.");
			OnAnalyticsManagerInstanceCreatedInternalEvent();
			
		} else {
			if (this != _instance) {
				Destroy(this.gameObject);
				Debug.Log("There is already another instance of analytics manager.");
			}
		}
	}
	
	void Start () {
		Analytics.SessionStart(new AnalyticsBuilder());
	}

	private void OnAnalyticsManagerInstanceCreatedInternalEvent () {
		if (onAnalyticsManagerInstanceCreated != null)
			onAnalyticsManagerInstanceCreated();
	}

    public void SendBusinessEvent(string currency, int amount, string itemType, string itemId) {
        SendBusinessEvent(currency, amount, itemType, itemId, null);
    }

	public void SendBusinessEvent(string currency, int amount, string itemType, string itemId, string receipt) {
		SendBusinessEvent(currency, amount, itemType, itemId, receipt, null);
    }

    public void SendBusinessEvent(string currency, int amount, string itemType, string itemId, string receipt, string signature) {
        GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, internalButtonClick, receipt, signature);
    }

    public void SetUserId(string userId) {
		GameAnalytics.SetFacebookId(userId);
	}
	
	public void SendDesignEvents( string screen, string popUp, string button, float value = 0 )	{
		// For example, "Shop", "Popup" and "Buy" become "Shop:Popup:Buy".
		string eventName = screen + ":" + popUp + ":" + button;
		
		GameAnalytics.NewDesignEvent(eventName, value);
	}
}
