// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): only the members the game
// calls; each event is written to the log.
using UnityEngine;

namespace GameAnalyticsSDK
{
	/// <summary>
	/// Design and business events, written to the log.
	/// </summary>
	public static class GameAnalytics
	{
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Debug.Log("GameAnalytics business event: " + currency + " " + amount + " " + itemType + " " + itemId + " cart=" + cartType);
		}

		public static void SetFacebookId(string facebookId)
		{
			Debug.Log("GameAnalytics.SetFacebookId " + facebookId);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Debug.Log("GameAnalytics design event: " + eventName + " " + eventValue);
		}
	}
}
