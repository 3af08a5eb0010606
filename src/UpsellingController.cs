/*
 * Shows the premium and subscription offer panels, records each showing as an analytics event, and
 * starts purchases through StoreController. On success it closes the panels, unlocks the offline
 * game options and shows a success alert; on failure it closes them and shows an error alert.
 */
using UnityEngine;

public class UpsellingController : MonoBehaviour {

  public GameObject upselling, subscriptionUpselling, premiumPanel, subscriptionPanel, alertPopup;
  public UnityEngine.UI.Text alertTitle, alertContent;

  public void ShowUpselling() {
    upselling.SetActive(true);
    subscriptionPanel.SetActive(false);
    // Each showing sends one event hit: its category, action, label and user are set between
    // CreateHit and Send.
    GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
    GoogleAnalytics.Client.SetEventCategory("Shopping");
    GoogleAnalytics.Client.SetEventAction("Impresiones");
    GoogleAnalytics.Client.SetEventLabel("TEG Premium");
    GoogleAnalytics.Client.SetUserId();
    GoogleAnalytics.Client.Send();
  }

  public void ShowSubscriptionUpselling() {
    upselling.SetActive(false);
    subscriptionUpselling.SetActive(true);
    GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
    GoogleAnalytics.Client.SetEventCategory("Shopping");
    GoogleAnalytics.Client.SetEventAction("Impresiones");
    GoogleAnalytics.Client.SetEventLabel("Subscripciones");
    GoogleAnalytics.Client.SetUserId();
    GoogleAnalytics.Client.Send();
  }

  /// <summary>
  /// Hides only the two offer panels; premiumPanel and subscriptionPanel are left as they are.
  /// </summary>
  private void CloseUpsellings() {
    Debug.Log("Closing Upsellings");
    upselling.SetActive(false);
    subscriptionUpselling.SetActive(false);
  }

  public void purchase(string item) {
    // The item id is passed through as given, and the result arrives in SuccessCallback or
    // FailCallback.
    StoreController.Instance.Show(item, SuccessCallback, FailCallback);
  }

  public void SuccessCallback(bool firstTimeBuying) {
    CloseUpsellings();
    OfflineGameOptionsViewController.Instance.SetUpUnrestricted();
    alertPopup.SetActive(true);
    alertTitle.text = Localization.Instance.Localize("PurchaseSuccessTitle");
    alertContent.text = Localization.Instance.Localize("PurchaseSuccess");
  }

  public void FailCallback(Unibill.PurchaseFailedEvent failEvent) {
    CloseUpsellings();
    alertPopup.SetActive(true);
    alertTitle.text = Localization.Instance.Localize("PurchaseErrorTitle");
    // An item the player already owns gets its own message; every other failure reason shares the
    // generic one.
    if (failEvent.Reason == Unibill.PurchaseFailureReason.ItemAlreadyOwned)
      alertContent.text = Localization.Instance.Localize("PurchaseErrorAlreadyOwned");
    else
      alertContent.text = Localization.Instance.Localize("PurchaseError");
  }
}
