/*
 * Lazily created singleton that fans each static analytics call out to every registered
 * AnalyticsType in list order. The first call to Get, made directly or through Init or any static
 * forwarder, runs the private constructor. The constructor calls FB.ActivateApp at once if
 * FB.IsInitialized is true, and otherwise from inside the FB.Init callback. It then registers a
 * single AnalyticsTypeFacebookDeprecated and raises onAnalyticsInstanceCreated. Each forwarder
 * passes its builder through unchanged, so callers build the data and each type reads the fields
 * it needs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Widow.Analytics {
	public class Analytics {
		
		public delegate void OnAnalyticsInstanceCreatedAction ();
		public static event OnAnalyticsInstanceCreatedAction onAnalyticsInstanceCreated;

		/// <summary>
		/// Sinks that receive every forwarded event; the list is filled once in the constructor and
		/// read by each static method.
		/// </summary>
		private List<AnalyticsType>	AnaliticsTypes;

		private static Analytics instance;
		
		private Analytics () {
			AnaliticsTypes = new List<AnalyticsType>();

			// Activation happens now when already initialized; otherwise it waits for the Init
			// callback and may run after the constructor returns.
			if (FB.IsInitialized) {
				FB.ActivateApp();
			} else {
				//Handle FB.Init
				FB.Init(() => {
					FB.ActivateApp();
				});
			}

			AnalyticsType facebook = new AnalyticsTypeFacebookDeprecated();
			AnaliticsTypes.Add(facebook);
			// The event fires before Get assigns the static field, so a handler that calls Get at
			// that point still finds it null and constructs another instance.
			OnAnalyticsInstanceCreatedInternalEvent();
		}

		/// <summary>
		/// Only forces construction, so FB activation and the creation event happen at a chosen
		/// moment rather than on the first tracked event.
		/// </summary>
		public static void Init()	{
			Analytics.Get();
		}
		
		/// <summary>
		/// Returns the one shared instance, constructing it on the first call.
		/// </summary>
		public static Analytics Get ()	{
			if (instance == null)
				instance = new Analytics ();
			
			return instance;
		}
		
		private void OnAnalyticsInstanceCreatedInternalEvent () {
			if (onAnalyticsInstanceCreated != null)
				onAnalyticsInstanceCreated();
		}

		public void SendIdentificationEvent()  {
		}

		public void ExampleEvent()  {
			
			Debug.LogError( "Analytics - Iniciando el envio de example event." );
			Debug.LogError( "Analytics - Seteo el customer ID in FacebookId." );
			Debug.LogError( "Analytics - seteo el birth year." );
			Debug.LogError( "Analytics - seteo el gender." );
			Debug.LogError( "Analytics - envio el design event." );
		}
		
		public void SetUserId( string userId ) {
		}

		/// <summary>
		/// The builder defaults to null and is passed to each type as is, so types receive null
		/// when callers omit it for install and launch events.
		/// </summary>
		public static void AppInstall (AnalyticsBuilder ab = null)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.AppInstall (ab);
		}
		public static void AppLaunch (AnalyticsBuilder ab = null)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.AppLaunch (ab);
		}
		public static void RegistrationCompleted (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.RegistrationCompleted(ab);
		}
		public static void RegistrationFail (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.RegistrationFail(ab);
		}
		public static void TutorialCompleted (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.TutorialCompleted(ab);
		}

		/// <summary>
		/// This and the level, purchase, social and session forwarders below make one call per
		/// registered type, in registration order, all with the same builder object.
		/// </summary>
		public static void LevelStarted (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.LevelStarted(ab);
		}
		public static void LevelRestarted (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.LevelRestarted(ab);
		}
		public static void LevelExited (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.LevelExited(ab);
		}
		public static void LevelCompleted (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.LevelCompleted(ab);
		}
		public static void LevelLost (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.LevelLost(ab);
		}
		public static void LevelDuration(AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.LevelDuration(ab);
		}

		public static void PurchaseStart(AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.PurchaseStart(ab);
		}
		public static void PurchaseSuccess (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.PurchaseSuccess(ab);
		}
		public static void PurchaseFail (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.PurchaseFail(ab);
		}

		public static void SocialInvite (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.SocialInvite(ab);
		}
		public static void SocialRequest (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.SocialRequest(ab);
		}
		public static void SessionDuration (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.SessionDuration(ab);
		}

		/// <summary>
		/// AnalyticsManager.Start calls this with an empty builder, so a session-start handler gets
		/// no data fields from that call.
		/// </summary>
		public static void SessionStart (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.SessionStart(ab);
		}
		public static void SessionEnd (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.SessionEnd(ab);
		}
		/// <summary>
		/// An exception thrown by one type stops the loop, so later types in the list miss that
		/// event.
		/// </summary>
		public static void Error (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.Error(ab);
		}
		public static void ButtonClicked (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.ButtonClicked(ab);
		}

		public static void ItemUsed (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.ItemUsed(ab);
		}

		public static void CurrencyChanged (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.CurrencyChanged(ab);
		}

		public static void AdEvent (AnalyticsBuilder ab)	{
			foreach (AnalyticsType t in Analytics.Get().AnaliticsTypes) 
				t.AdEvent(ab);
		}

		public static void CustomEvent(string eventName, int count, string[] data = null)	{
		}
	}
}
