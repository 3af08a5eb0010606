// Stand-in for the Unibill SDK: only the members the game calls. A plain billing stand-in: every
// purchase answers unpaid; only a test's own call (CompletePurchaseForTest) completes one.
using System;
using System.Collections;
using System.Collections.Generic;
using Unibill;
using UnityEngine;

/// <summary>
/// The biller: ready at once, purchases fail as unpaid, restoring restores nothing.
/// </summary>
public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();
	static int transactions;

	public static void Initialise()
	{
		Debug.Log("Unibiller.Initialise: ready (no store: purchases answer unpaid)");
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		PurchasableItem item;
		if (!items.TryGetValue(id, out item))
		{
			item = new PurchasableItem(id);
			items[id] = item;
		}
		return item;
	}

	public static void initiatePurchase(PurchasableItem item, string developerPayload)
	{
		Debug.Log("Unibiller.initiatePurchase " + item.Id + ": unpaid");
		if (onPurchaseFailed != null)
			onPurchaseFailed(new PurchaseFailedEvent(item, PurchaseFailureReason.BillingUnavailable));
	}

	public static void restoreTransactions()
	{
		Debug.Log("Unibiller.restoreTransactions: nothing to restore");
		if (onTransactionsRestored != null)
			onTransactionsRestored(true);
	}

	/// <summary>
	/// For tests only: completes a purchase of the item, with a receipt as a store would give.
	/// </summary>
	public static void CompletePurchaseForTest(string id)
	{
		PurchasableItem item = GetPurchasableItemById(id);
		transactions++;
		string transactionId = "test-" + transactions;
		string json = MiniJsonExtensions.toJson(new Hashtable {
			{ "orderId", transactionId },
			{ "productId", id },
			{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
			{ "purchaseToken", "token-" + transactionId } });
		item.receipt = MiniJsonExtensions.toJson(new Hashtable { { "json", json } });
		Debug.Log("Unibiller.CompletePurchaseForTest " + id + " " + transactionId);
		if (onPurchaseCompleteEvent != null)
			onPurchaseCompleteEvent(new PurchaseEvent(item, item.receipt, transactionId));
	}
}

/// <summary>
/// The biller's state when it gets ready.
/// </summary>
public enum UnibillState
{
	SUCCESS,
	SUCCESS_WITH_ERRORS
}
