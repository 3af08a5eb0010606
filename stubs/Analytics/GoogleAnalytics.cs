// Stand-in for the Google Analytics SDK (GoogleAnalytics): only the members the game calls; each hit
// is written to the log.
using System.Text;
using UnityEngine;

/// <summary>
/// The tracker: a hit is built with CreateHit and the Set* calls, and Send writes it to the log.
/// </summary>
public static class GoogleAnalytics
{
	static readonly HitBuilder client = new HitBuilder();

	public static HitBuilder Client
	{
		get { return client; }
	}

	public static void StartTracking()
	{
		Debug.Log("GoogleAnalytics.StartTracking");
	}

	/// <summary>
	/// The hit being built.
	/// </summary>
	public class HitBuilder
	{
		StringBuilder hit = new StringBuilder();

		public void CreateHit(GoogleAnalyticsHitType type)
		{
			hit = new StringBuilder(type.ToString());
		}

		void Set(string field, object value)
		{
			hit.Append(' ').Append(field).Append('=').Append(value);
		}

		public void SetEventCategory(string category) { Set("category", category); }
		public void SetEventAction(string action) { Set("action", action); }
		public void SetEventLabel(string label) { Set("label", label); }
		public void SetEventValue(int value) { Set("value", value); }
		public void SetUserId() { Set("uid", PlayerPrefs.GetString("PlayerID")); }
		public void SetTransactionID(string id) { Set("transaction", id); }
		public void SetTransactionAffiliation(string affiliation) { Set("affiliation", affiliation); }
		public void SetTransactionRevenue(float revenue) { Set("revenue", revenue); }
		public void SetTransactionShipping(float shipping) { Set("shipping", shipping); }
		public void SetTransactionTax(float tax) { Set("tax", tax); }
		public void SetCurrencyCode(string code) { Set("currency", code); }
		public void SetItemName(string name) { Set("item", name); }
		public void SetItemPrice(float price) { Set("price", price); }
		public void SetItemQuantity(int quantity) { Set("quantity", quantity); }
		public void SetItemCode(string code) { Set("code", code); }
		public void SetItemCategory(string category) { Set("itemCategory", category); }

		public void Send()
		{
			Debug.Log("GoogleAnalytics hit: " + hit);
		}
	}
}
