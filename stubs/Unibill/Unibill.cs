// Stand-in for the Unibill SDK's purchase types: only the members the game calls.
namespace Unibill
{
	/// <summary>
	/// An item of the store; the stand-in knows no prices.
	/// </summary>
	public class PurchasableItem
	{
		public string Id { get; private set; }
		public string name { get; private set; }
		public string description { get; private set; }
		public decimal priceInLocalCurrency { get; private set; }
		public string isoCurrencySymbol { get; private set; }
		public PurchaseType PurchaseType { get; private set; }
		public string receipt { get; internal set; }

		public PurchasableItem(string id)
		{
			Id = id;
			name = id;
			description = id;
			isoCurrencySymbol = "USD";
			PurchaseType = PurchaseType.NonConsumable;
			receipt = string.Empty;
		}
	}

	/// <summary>
	/// How an item is bought.
	/// </summary>
	public enum PurchaseType
	{
		NonConsumable
	}

	/// <summary>
	/// A completed purchase with its store receipt.
	/// </summary>
	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public string Receipt { get; private set; }
		public string TransactionId { get; private set; }

		public PurchaseEvent(PurchasableItem item, string receipt, string transactionId)
		{
			PurchasedItem = item;
			Receipt = receipt;
			TransactionId = transactionId;
		}
	}

	/// <summary>
	/// A failed purchase and why.
	/// </summary>
	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }

		public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason)
		{
			PurchasedItem = item;
			Reason = reason;
		}
	}

	/// <summary>
	/// Why a purchase failed.
	/// </summary>
	public enum PurchaseFailureReason
	{
		ItemAlreadyOwned,
		BillingUnavailable
	}
}
