/*
 * Handles in-app purchases through Unibill. Show maps a caller's item name to a store id, keeps
 * the callbacks and starts the purchase, logging a Google Analytics click first. The Unibill
 * events subscribed in Start drive the rest. onPurchased records the premium flag or the
 * subscription expiry in PlayerPrefs, registers subscriptions through JDSManager, sends analytics
 * only for new purchases and reports the result. onFail logs the failure and forwards it.
 */
using UnityEngine;
using System.Collections;
using System;
using Unibill;

public class StoreController : MonoBehaviour {

	public const string PREMIUM_ID = "com.bradavio.warstrategy.premium";
	public const string SUBSCRIPTION_MENSUAL_ID = "unused";
	public const string SUBSCRIPTION_TRIMESTRIAL_ID = "unused";
	public const string SUBSCRIPTION_ANNUAL_ID = "unused";
	public const string PACKAGE = "com.bradavio.warstrategy";

	public GameObject paymentMethods;

	public static StoreController Instance {
		get{
			// Searches the scene on every access rather than caching, so it gives null when no
			// StoreController is present.
			return GameObject.FindObjectOfType (typeof(StoreController)) as StoreController;
		}
	}

	/// <summary>
	/// Callbacks from the most recent Show call. They stay set afterwards, so later Unibill events,
	/// restores included, report to them.
	/// </summary>
	private Action<bool> successCallback;
	private Action<PurchaseFailedEvent> failCallback;


	public string itemSelected;

	public const string PREMIUM="Premium";
	public const string SUBSCRIPTION_MENSUAL="Subscripcion_mensual";
	public const string SUBSCRIPTION_TRIMESTRAL="Subscripcion_trimestral";
	public const string SUBSCRIPTION_ANNUAL="Subscripcion_anual";
	void Start(){
		// Handlers are attached here and detached in OnDestroy, so a destroyed controller receives
		// no events.
		Unibiller.onPurchaseCompleteEvent += onPurchased;
		Unibiller.onPurchaseFailed += onFail;
		Unibiller.onTransactionsRestored += onTransactionsRestored;
	}

	void OnDestroy(){
		Unibiller.onPurchaseCompleteEvent -= onPurchased;
		Unibiller.onPurchaseFailed -= onFail;
		Unibiller.onTransactionsRestored -= onTransactionsRestored;
	}

	private void onTransactionsRestored (bool obj) {
		Debug.Log("BILLY RESTORED TRANSACTIONS "+obj);
		MainMenuViewController.Instance.RefreshPremiumUI();
	}

	public void Show(string item,Action<bool> successCallback, Action<PurchaseFailedEvent> failCallback)
	{
		// An unrecognised item name leaves itemSelected at its previous value, so that earlier
		// item is bought.
		if(item =="premium")
		{
			itemSelected = PREMIUM_ID;
		}
		else if(item=="subscription_mensual")
		{
			itemSelected = SUBSCRIPTION_MENSUAL_ID;
		}
		else if(item=="subscription_trimestrial") 
		{
			itemSelected = SUBSCRIPTION_TRIMESTRIAL_ID;
		}
		else if(item=="subscription_annual")
		{
			itemSelected = SUBSCRIPTION_ANNUAL_ID;
		}
		this.successCallback = successCallback;
		this.failCallback = failCallback;
		purchaseItemByStore ();
	}

	public void purchaseItemByCarrier(){
		Application.OpenURL ("http://www.portal.example/personal");

	}

	public void purchaseItemByStore(){

		// The click is logged before the purchase starts, so it counts attempts rather than
		// completions.
		Debug.Log ("Trying to buy "+itemSelected);
		//Store analytics Event Click for this purchase item
		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);
		GoogleAnalytics.Client.SetEventCategory ("Shopping");
		GoogleAnalytics.Client.SetEventAction ("Click");
		GoogleAnalytics.Client.SetEventLabel (GetSimplifiedId(itemSelected));
		GoogleAnalytics.Client.SetUserId ();
		GoogleAnalytics.Client.Send ();

		// The purchase completes asynchronously, and its result arrives through onPurchased or
		// onFail.
		Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(itemSelected),String.Empty);
		
	}
		
	
	
	private Hashtable GetActiveItemWithMostRecentExpirationDate(Hashtable json){
		ArrayList itemList = json["itemList"] as ArrayList;
		Hashtable bestItem = null;
		long bestExpirationDate=0;
		for(int i=0;i<itemList.Count;i++){
			Hashtable item = (Hashtable)itemList[i];
			long itemExpirationDate = long.Parse( item["expires_date"].ToString() );
			if (itemExpirationDate > DateHelper.DateTimeToUnixTimestamp(DateTime.UtcNow) && itemExpirationDate > bestExpirationDate){
				bestExpirationDate = itemExpirationDate;
				bestItem = item;
			}
		}
		return bestItem;
	}

	void onPurchased(PurchaseEvent e)
	{

		PurchasableItem item = e.PurchasedItem;

		Debug.Log ("Purchase OK: " + item.Id);
		Debug.Log ("Receipt: " + e.Receipt + " receiptLength="+e.Receipt.Length);

		// Ignore empty receipt, happens when purchasing Premium with promo code
		// Promo code gives DLC which appears on restore
		if (e.Receipt.Length == 0) {
			Debug.Log("IGNORING PURCHASE BECAUSE RECEIPT IS EMPTY");
			return;
		}

		Hashtable receiptJson = MiniJsonExtensions.hashtableFromJson( e.Receipt );
		Debug.Log("Json: " + MiniJsonExtensions.toJson(receiptJson));



		// Starts true and becomes false when the premium flag or an active subscription already
		// existed. It gates the analytics and is passed to the success callback.
		bool isNewPremiumPurchase = true;
		JDSManager jds = new JDSManager ();

		// Premium
		if (item.Id == PREMIUM_ID) {
			// Premium restore purchases sends a new onPurchased each time they have a chance
			// but the premium flag is reseted everytime the device is powered on and unibill tries to restore transactions
			// that's why we have to check if it is a new premium purchase or not
			if(PlayerPrefs.HasKey(Premium.PREMIUM_FLAG)){
				isNewPremiumPurchase = false;
			}
			PlayerPrefs.SetInt(Premium.PREMIUM_FLAG,1);

		}
		//Subscription
		else if(item.Id==SUBSCRIPTION_MENSUAL_ID || item.Id==SUBSCRIPTION_TRIMESTRIAL_ID || item.Id==SUBSCRIPTION_ANNUAL_ID){
			if(Premium.HasSubscription()){
				isNewPremiumPurchase = false;	
			}
			Hashtable transactionReceipt = MiniJsonExtensions.hashtableFromJson((string)receiptJson["json"]);
			// purchaseTime is in milliseconds, so dividing by 1000.0 gives seconds; for example,
			// 90061000 gives 90061.0. The expiry is the purchase date plus GetItemMonthDuration
			// months, stored as a Unix timestamp string.
			double unixTimestamp = long.Parse (transactionReceipt ["purchaseTime"].ToString()) / 1000.0;
			DateTime purchaseDate = DateHelper.UnixTimeStampToDateTime(unixTimestamp);
			DateTime expirationDateTime = purchaseDate.AddMonths (GetItemMonthDuration(item.Id));
			string token = transactionReceipt ["purchaseToken"].ToString();
			PlayerPrefs.SetString(Premium.EXPIRATION_DATE, DateHelper.DateTimeToUnixTimestamp(expirationDateTime).ToString());
			PlayerPrefs.SetString("PurchaseDate", unixTimestamp.ToString());
			PlayerPrefs.SetString("SubscriptionId",item.Id);
			PlayerPrefs.SetString("Token",token);
			// The server is notified only when a PlayerID is stored. Otherwise the subscription is
			// kept only in PlayerPrefs.
			if(PlayerPrefs.HasKey("PlayerID")){
				jds.Suscribe ("GooglePlay", purchaseDate, true, expirationDateTime, PlayerPrefs.GetString("PlayerID"), PACKAGE, item.Id, token, PurchaseResultCallback);
			}
		}
		PlayerPrefs.Save();
		if (isNewPremiumPurchase) {
			SendAnalytics (item, e.TransactionId);
		}
		// A callback from Show takes precedence. Without one, the main menu premium UI is
		// refreshed if that menu exists.
		if (successCallback != null) {
			successCallback (isNewPremiumPurchase);
		} else if (MainMenuViewController.Instance != null) {
			MainMenuViewController.Instance.RefreshPremiumUI ();
		}
	}

	/// <summary>
	/// Number of months for each subscription id, and 0 for anything else, which makes the expiry
	/// equal the purchase date.
	/// </summary>
	private int GetItemMonthDuration(string itemId){
		if (itemId == SUBSCRIPTION_MENSUAL_ID) {
			return 1;
		}
		else if(itemId == SUBSCRIPTION_TRIMESTRIAL_ID){
			return 3;
		}
		else if(itemId == SUBSCRIPTION_ANNUAL_ID){
			return 12;
		}
		return 0;
	}

	/// <summary>
	/// Sends three hits (event, transaction and item) plus a business event whose price is
	/// truncated to int, so 4.99 becomes 4.
	/// </summary>
	private void SendAnalytics(PurchasableItem item, string transactionId) {
		//Store analytics Event Purchase for this purchase item
		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);
		GoogleAnalytics.Client.SetEventCategory ("Shopping");
		GoogleAnalytics.Client.SetEventAction ("Compra");
		GoogleAnalytics.Client.SetEventLabel (GetSimplifiedId(item.Id));
		GoogleAnalytics.Client.SetUserId ();
		GoogleAnalytics.Client.Send ();

		//Store analytics Transaction Hit
		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.TRANSACTION);
		GoogleAnalytics.Client.SetTransactionID (transactionId);
		GoogleAnalytics.Client.SetTransactionAffiliation (item.description);
		GoogleAnalytics.Client.SetTransactionRevenue ((float)(item.priceInLocalCurrency));
		GoogleAnalytics.Client.SetTransactionShipping (0.0f);
		GoogleAnalytics.Client.SetTransactionTax (0.0f);
		GoogleAnalytics.Client.SetCurrencyCode (item.isoCurrencySymbol);
		GoogleAnalytics.Client.Send ();

		//Store analytics Item Hit for this purchase item
		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.ITEM);
		GoogleAnalytics.Client.SetTransactionID (transactionId);
		GoogleAnalytics.Client.SetItemName (item.name);
		GoogleAnalytics.Client.SetItemPrice ((float)(item.priceInLocalCurrency));
		GoogleAnalytics.Client.SetItemQuantity (1);
		GoogleAnalytics.Client.SetItemCode (item.Id);
		GoogleAnalytics.Client.SetItemCategory (item.PurchaseType.ToString ());
		GoogleAnalytics.Client.SetCurrencyCode (item.isoCurrencySymbol);
		GoogleAnalytics.Client.Send ();

		AnalyticsManager.instance.SendBusinessEvent(item.isoCurrencySymbol,
		                                            (int)(item.priceInLocalCurrency),
		                                            item.PurchaseType.ToString (),
		                                            item.Id,
		                                            item.receipt);
	}

	/// <summary>
	/// Maps a store id back to its short analytics label. Any unknown id gives "Error".
	/// </summary>
	private string GetSimplifiedId(string itemId){
		if (itemId == PREMIUM_ID) {
			return PREMIUM;
		}
		if(itemId==SUBSCRIPTION_MENSUAL_ID){
			return SUBSCRIPTION_MENSUAL;
		}
		if(itemId==SUBSCRIPTION_TRIMESTRIAL_ID){
			return SUBSCRIPTION_TRIMESTRAL;
		}
		if(itemId==SUBSCRIPTION_ANNUAL_ID){
			return SUBSCRIPTION_ANNUAL;
		}

		return "Error";
	}

	private void PurchaseResultCallback(string message){
		Debug.Log ("StoreController: update server premium callback message=" + message);
	}

	void onFail(PurchaseFailedEvent e)
	{
		Debug.Log ("BILLY ON FAIL reason=" + e.Reason);
		
		GoogleAnalytics.Client.CreateHit (GoogleAnalyticsHitType.EVENT);
		GoogleAnalytics.Client.SetEventCategory ("Shopping");
		GoogleAnalytics.Client.SetEventAction ("Error");
		GoogleAnalytics.Client.SetEventLabel (GetSimplifiedId(e.PurchasedItem.Id));
		GoogleAnalytics.Client.SetUserId ();
		GoogleAnalytics.Client.Send ();

		// The failure is logged and sent to analytics in every case, but the callback runs only if
		// Show set one.
		if (failCallback != null) {
			failCallback (e);
		}

	}
}
