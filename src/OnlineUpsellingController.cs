/*
 * Shows premium and subscription upsell panels and logs an analytics impression each time one
 * opens. Purchases go through StoreController, whose success and failure callbacks both close the
 * two upsell panels and fill the same alert popup with localized text.
 */
using UnityEngine;
using UnityEngine.UI;
using Unibill;
public class OnlineUpsellingController : MonoBehaviour {

	public GameObject upselling;
	public GameObject subscriptionUpselling;
	public GameObject premiumPanel;
	public GameObject subscriptionPanel;
	public GameObject alertPopup;
	public Text alertTitle;
	public Text alertContent;

	public void ShowUpselling(){
		upselling.SetActive (true);
		// Opening the premium upsell hides the subscription panel, so only one of the two is
		// shown.
		subscriptionPanel.SetActive (false);

		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);		
		GoogleAnalytics.Client.SetEventCategory ("Shopping");
		GoogleAnalytics.Client.SetEventAction ("Impresiones");
		GoogleAnalytics.Client.SetEventLabel ("TEG Premium");
		GoogleAnalytics.Client.SetUserId ();
		GoogleAnalytics.Client.Send ();

	}

	public void ShowSubscriptionUpselling(){
		upselling.SetActive (false);
		
		subscriptionUpselling.SetActive (true);
		
		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);		
		GoogleAnalytics.Client.SetEventCategory ("Shopping");
		GoogleAnalytics.Client.SetEventAction ("Impresiones");
		GoogleAnalytics.Client.SetEventLabel ("Subscripciones");
		GoogleAnalytics.Client.SetUserId ();
		GoogleAnalytics.Client.Send ();
	}

	private void CloseUpsellings() {
		Debug.Log ("Closing Upsellings");
		upselling.SetActive (false);
		subscriptionUpselling.SetActive (false);
	}
	
	public void purchase (string item) {
		// The item string is passed straight through, and the result comes back only through the
		// two callbacks below.
		StoreController.Instance.Show(item, SuccessCallback, FailCallback);
	}

	/// <summary>
	/// The firstTimeBuying flag is not used; every success shows the same message.
	/// </summary>
	public void SuccessCallback (bool firstTimeBuying) {
		CloseUpsellings ();
		alertPopup.SetActive (true);
		alertTitle.text = Localization.Instance.Localize ("PurchaseSuccessTitle");
		alertContent.text = Localization.Instance.Localize ("PurchaseSuccess");
	}
	
	public void FailCallback (PurchaseFailedEvent failEvent) {
		CloseUpsellings ();
		alertPopup.SetActive (true);
		alertTitle.text = Localization.Instance.Localize ("PurchaseErrorTitle");
		// An item the player already owns gets its own message, and every other failure reason
		// shares the generic error text.
		if (failEvent.Reason == PurchaseFailureReason.ItemAlreadyOwned) {
			alertContent.text = Localization.Instance.Localize ("PurchaseErrorAlreadyOwned");
		} else {
			alertContent.text = Localization.Instance.Localize ("PurchaseError");
		}
	}
	
}
