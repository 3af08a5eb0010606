/*
 * Shows the premium and subscription upsell panels, starts store purchases and reacts to their
 * outcome. Each panel that is shown logs an impression event. A purchase goes through
 * StoreController, and its success or failure callback closes both upsell panels, hides the login
 * panel and reports through the login controller's error panel.
 */
using UnityEngine;
using Unibill;
using com.shephertz.app42.paas.sdk.csharp.user;
 
 
public class MainMenuUpsellingController: MonoBehaviour {
	public GameObject upselling;
	public GameObject subscriptionUpselling;
	public GameObject premiumPanel;
	public GameObject subscriptionPanel;

	public void ShowUpselling(){
		Debug.Log ("Showing Upselling");
		upselling.SetActive (true);

		subscriptionPanel.SetActive(false);
		
		GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
		GoogleAnalytics.Client.SetEventCategory("Shopping");
		GoogleAnalytics.Client.SetEventAction("Impresiones");
		GoogleAnalytics.Client.SetEventLabel("TEG Premium");
		GoogleAnalytics.Client.SetUserId();
		GoogleAnalytics.Client.Send();
	}

	public void ShowSubscriptionUpselling(){
		Debug.Log ("Showing Subscription Upselling");
		upselling.SetActive (false);
		subscriptionUpselling.SetActive (true);
		
		GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
		GoogleAnalytics.Client.SetEventCategory("Shopping");
		GoogleAnalytics.Client.SetEventAction("Impresiones");
		GoogleAnalytics.Client.SetEventLabel("Subscripciones");
		GoogleAnalytics.Client.SetUserId();
		GoogleAnalytics.Client.Send();
	}
 
	public void purchase (string s)
	{
		StoreController.Instance.Show(s, SuccessCallback , FailCallback);
	}		
	
	/// <summary>
	/// Hides both upsell panels, whichever one was open.
	/// </summary>
	private void CloseUpsellings(){		
		Debug.Log ("Closing Upsellings");
		upselling.SetActive (false);
		subscriptionUpselling.SetActive (false);
	}
	
	/// <summary>
	/// The dark background is always hidden after the refresh and shown again only on a first
	/// purchase, where it sits behind the success message shown in the reused error panel.
	/// </summary>
	public void SuccessCallback(bool firstTimeBuying)
	{
		CloseUpsellings ();
		MainMenuViewController mmvc = MainMenuViewController.Instance;
		mmvc.RefreshPremiumUI ();
		mmvc.darkBG.SetActive (false);
		LoginMethodViewController lmvc = LoginMethodViewController.Instance;
		lmvc.Close ();
		if (firstTimeBuying) {
			mmvc.darkBG.SetActive (true);
			lmvc.errorPanel.SetActive (true);
			lmvc.errorPanelTitle.text = Localization.Instance.Localize ("PurchaseSuccessTitle");
			lmvc.errorText.text = Localization.Instance.Localize ("PurchaseSuccess");
		}
	}

	/// <summary>
	/// Every failure shows the error panel; an already owned item gets its own text, and all other
	/// reasons get a generic one.
	/// </summary>
	public void FailCallback(PurchaseFailedEvent failEvent)
	{
		CloseUpsellings ();
		
		LoginMethodViewController lmvc = LoginMethodViewController.Instance;
		lmvc.Close ();
		
		lmvc.errorPanel.SetActive (true);
		lmvc.errorPanelTitle.text = Localization.Instance.Localize ("PurchaseErrorTitle");
		if (failEvent.Reason == PurchaseFailureReason.ItemAlreadyOwned) {
			lmvc.errorText.text = Localization.Instance.Localize ("PurchaseErrorAlreadyOwned");
		} else {
			lmvc.errorText.text = Localization.Instance.Localize ("PurchaseError");
		}
	}
}
