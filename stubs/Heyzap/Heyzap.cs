// Stand-in for the Heyzap ads SDK: only the members the game calls. A plain ad stand-in: no ad is
// shown; every call is written to the log.
using UnityEngine;

namespace Heyzap
{
	/// <summary>
	/// The ad network's start-up and test suite.
	/// </summary>
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static void Start(string publisherId, int options)
		{
			Debug.Log("HeyzapAds.Start " + publisherId + " options=" + options);
		}

		public static void ShowMediationTestSuite()
		{
			Debug.Log("HeyzapAds.ShowMediationTestSuite");
		}
	}

	/// <summary>
	/// Video ads.
	/// </summary>
	public static class HZVideoAd
	{
		public static void Show()
		{
			Debug.Log("HZVideoAd.Show");
		}

		public static void Fetch()
		{
			Debug.Log("HZVideoAd.Fetch");
		}
	}

	/// <summary>
	/// Interstitial ads and their display listener.
	/// </summary>
	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			Debug.Log("HZInterstitialAd.SetDisplayListener");
		}

		public static void Show()
		{
			Debug.Log("HZInterstitialAd.Show");
		}
	}
}
