/*
 * Drives the program through Harness command scripts and checks the logged output and the fields
 * that "show" commands report, for purchase, restore, analytics and balancer-connection flows.
 * Unpaid purchases must leave premium locked. OnMainThreadWhen lets a test finish a purchase
 * itself: a background thread keeps posting a check to the program's main thread. Once
 * PurchaseAnswered sees an upsell alert, the purchase is completed there, while the script's
 * "wait" keeps the program running.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Issues 3 and 13: the store, analytics and ad flows and the outside-SDK stand-ins, tried through the
	/// program's commands.
	/// </summary>
	public class StoreAndSdkTests
	{
		/// <summary>
		/// From another thread, keeps asking the running program (on its main thread) whether condition
		/// holds, and then runs action there once: how a test's own call reaches the program mid-run.
		/// </summary>
		static void OnMainThreadWhen(Func<bool> condition, Action action)
		{
			// One lock guards done for both threads. Polls are posted every 20 ms, so several can
			// be queued at once, and only the first whose condition holds runs action.
			object gate = new object();
			bool done = false;
			Thread poster = new Thread(() => {
				// 600 tries, 20 ms apart, give about 12 seconds. After that the thread quits and
				// action never runs.
				for (int i = 0; i < 600; i++)
				{
					lock (gate)
						if (done)
							return;
					Host.Post(() => {
						lock (gate)
						{
							// The condition is checked and done is set under the same lock, so two
							// queued posts cannot both pass.
							if (done || !condition())
								return;
							done = true;
						}
						// action runs outside the lock, so the poster thread never waits on it.
						action();
					});
					Thread.Sleep(20);
				}
			});
			// As a background thread it cannot keep the test process alive if the condition never
			// holds.
			poster.IsBackground = true;
			poster.Start();
		}

		/// <summary>
		/// This is the trigger for test-completed purchases: any UpsellingController with its
		/// alertPopup showing means the purchase request was answered.
		/// </summary>
		static bool PurchaseAnswered()
		{
			foreach (Component c in Host.Components(typeof(UpsellingController)))
				if (((UpsellingController)c).alertPopup.activeSelf)
					return true;
			return false;
		}

		[Fact]
		public void MenuPremiumPurchaseEndsInTheErrorPanelWithoutPremium()
		{
			using (Harness h = new Harness())
			{
				// No test completion is scheduled here, so the purchase stays unpaid. The error is
				// expected in the login view, and the menu should still offer premium.
				string o = h.Run("Menu",
					"click MainMenuUpsellingController.ShowUpselling",
					"click MainMenuUpsellingController.purchase premium",
					"show LoginMethodViewController",
					"show MainMenuViewController");
				Assert.Contains("Unibiller.initiatePurchase " + StoreController.PREMIUM_ID + ": unpaid", o);
				string login = Harness.After(o, "show LoginMethodViewController");
				Assert.Equal("active=True", Harness.Field(login, "errorPanel"));
				Assert.StartsWith("text=\"PurchaseErrorTitle\"", Harness.Field(login, "errorPanelTitle"));
				Assert.StartsWith("text=\"PurchaseError\"", Harness.Field(login, "errorText"));
				string menu = Harness.After(o, "show MainMenuViewController");
				Assert.Equal("active=True", Harness.Field(menu, "PremiumButton"));
				Assert.Equal("active=False", Harness.Field(menu, "PremiumLogo"));

				// Running again on the same Harness keeps its data, so seat 3 staying covered by
				// Restriction3 shows premium was not granted.
				string again = h.Run("GameOptions", "click OptionsPlayerCell#3.ChangeType");
				Assert.Contains("is covered by 'Restriction3' (active)", again);
			}
		}

		[Fact]
		public void GameOptionsUpsellPurchaseShowsThePurchaseError()
		{
			string o = Harness.RunOnce("GameOptions",
				"click UpsellingController.ShowUpselling",
				"click UpsellingController.purchase premium",
				"show UpsellingController");
			string shown = Harness.After(o, "show UpsellingController");
			Assert.Equal("active=False", Harness.Field(shown, "upselling"));
			Assert.Equal("active=True", Harness.Field(shown, "alertPopup"));
			Assert.StartsWith("text=\"PurchaseErrorTitle\"", Harness.Field(shown, "alertTitle"));
			Assert.StartsWith("text=\"PurchaseError\"", Harness.Field(shown, "alertContent"));
		}

		[Fact]
		public void RestorePurchasesRestoresNothing()
		{
			string o = Harness.RunOnce("Menu", "click MainMenuViewController.RestorePurchases", "show MainMenuViewController");
			// A restore succeeds here yet owns nothing, so the menu still shows the premium
			// button.
			Assert.Contains("BILLY RESTORED TRANSACTIONS True", o);
			string menu = Harness.After(o, "show MainMenuViewController");
			Assert.Equal("active=True", Harness.Field(menu, "PremiumButton"));
			Assert.Equal("active=True", Harness.Field(menu, "restorePurchasesButton"));
			Assert.Equal("active=False", Harness.Field(menu, "PremiumLogo"));
		}

		/// <summary>A data folder where the premium purchase was completed by the test's own call.</summary>
		internal static Harness Purchased()
		{
			// The caller owns the returned Harness and must dispose it.
			Harness h = new Harness();
			// This is scheduled before Run so polling is already under way. "wait 1" keeps the
			// program alive long enough for the posted completion to land.
			OnMainThreadWhen(PurchaseAnswered, () => Unibiller.CompletePurchaseForTest(StoreController.PREMIUM_ID));
			h.Run("GameOptions", "click UpsellingController.ShowUpselling", "click UpsellingController.purchase premium", "wait 1");
			return h;
		}

		[Fact]
		public void APurchaseCompletedByTheTestGivesPremiumOpensTheSeatsAndShowsInTheMenu()
		{
			using (Harness h = new Harness())
			{
				OnMainThreadWhen(PurchaseAnswered, () => Unibiller.CompletePurchaseForTest(StoreController.PREMIUM_ID));
				string o = h.Run("GameOptions",
					"click UpsellingController.ShowUpselling",
					"click UpsellingController.purchase premium",
					"wait 1",
					"show UpsellingController",
					"click OptionsPlayerCell#3.ChangeType");
				string upsell = Harness.After(o, "show UpsellingController");
				Assert.StartsWith("text=\"PurchaseSuccessTitle\"", Harness.Field(upsell, "alertTitle"));
				// Unlike the unpaid case, seat 3's ChangeType is no longer covered by a
				// restriction.
				Assert.DoesNotContain("is covered by", Harness.After(o, "click OptionsPlayerCell#3.ChangeType"));

				// A separate run on the same data folder shows that premium persisted into the
				// menu.
				string menu = Harness.After(h.Run("Menu", "show MainMenuViewController"), "show MainMenuViewController");
				Assert.Equal("active=False", Harness.Field(menu, "PremiumButton"));
				Assert.Equal("active=True", Harness.Field(menu, "PremiumLogo"));
			}
		}

		[Fact]
		public void DesignAndAnalyticsEventsAppearInTheLog()
		{
			string o = Harness.RunOnce("GameOptions",
				"click DesignEventsSender.SendDesignEvent 1,0,15",
				"click OfflineGameOptionsViewController.StartGame");
			// One config event and one StartGame click must reach Facebook, GameAnalytics and
			// Google Analytics.
			Assert.Contains("FB.AppEvents.LogEvent Session Start", o);
			Assert.Contains("GameAnalytics design event: local_match_config_screen:without_popup:local_game_button", o);
			Assert.Contains("GameAnalytics design event: local_match_config_screen:without_popup:show_video_ad", o);
			Assert.Contains("FB.AppEvents.LogEvent Ad Video value=0 {\"fb_description\":\"Mostrar\"}", o);
			Assert.Contains("GoogleAnalytics hit: EVENT category=Partidas_Offline action=Comienzo_Dominacion_mundial", o);
			// PublicityController uses no ads: no video ad is fetched or shown.
			Assert.DoesNotContain("HZVideoAd", o);
			Assert.DoesNotContain("HZInterstitialAd.Show", o);
		}

		[Fact]
		public void BalancerUnreachableEndsInConnectionFailed()
		{
			// A user id is set first so that the balancer connection is attempted. "wait 3" gives
			// it time to fail before the alert is shown.
			string o = Harness.RunOnce("Menu",
				"click MainMenuViewController.SetUserIdFromBrowser 42",
				"click LoginMethodViewController.ConnectToBalancer",
				"wait 3",
				"show AlertViewController");
			Assert.Contains("GoogleAnalytics hit: EVENT category=Ingreso al servidor action=Error label=LoadBalancer not reached", o);
			string alert = Harness.After(o, "show AlertViewController");
			Assert.Equal("active=True", Harness.Field(alert, "alertObject"));
			Assert.StartsWith("text=\"ConnectionFailed\"", Harness.Field(alert, "label"));
		}
	}
}
