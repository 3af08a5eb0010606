/*
 * Forwards the game's analytics calls to Facebook App Events. Most overrides return early unless
 * ab.assert accepts the builder keys they need. They then copy those values into a parameter
 * dictionary under fb_ keys and log either a standard fb_mobile_ event or a name from
 * ParticularEvents. Level timing is shared state: LevelStarted stamps the current time per level
 * name in levelsDurations, and the restart, exit, completed and lost handlers call
 * LogLevelDuration, which logs the elapsed time and removes the entry. Session timing works the
 * same way through sessionStart, which SessionStart sets and SessionDuration measures from.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Widow.Analytics
{
	/// <summary>
	/// Analytics type facebook.
	/// 
	/// A few things to keep in mind for Facebook -
	/// Registration: We are going to capture Facebook and Email
	/// Level/Game Start: We will capture the name and relish
	/// 
	/// Levels: When reached, lost, exited, we will capture this
	/// 
	/// Purchases: First, custom currency purchased/not purched, and finally a failed purchase
	/// 
	/// Ad events: admob, etc.. etc..
	/// </summary>
	public class AnalyticsTypeFacebookDeprecated : AnalyticsType
	{
		/// <summary>
		/// Custom event names for cases logged outside the standard fb_mobile_ names; each string
		/// is sent as the event name exactly as written.
		/// </summary>
		struct ParticularEvents
		{
			public const string	RegistrationFailedEvent = "Registration Failed";

			public const string	LevelStartedEvent = "Level Started";
			public const string	LevelRestartedEvent = "Level Restarted";
			public const string	LevelExitedEvent = "Level Exited";

			public const string	LevelLostEvent = "Level Lost";
			
			public const string	LevelDurationEvent = "Level Duration";

			public const string	PurchaseFailedEvent = "Purchase Failed";

			public const string	SessionStartEvent = "Session Start";
			public const string	SessionDurationEvent = "Session Duration";
			public const string	SessionEndEvent = "Session End";

			public const string GainCredits = "Gain Credits";

			public const string Ad = "Ad";
		}
		
		/// <summary>
		/// Maps a level name (the ToString of the builder's LevelName value) to the time that level
		/// was last started. It stays null until the first LevelStarted, and an entry lasts only
		/// until LogLevelDuration consumes it.
		/// </summary>
		public Dictionary<string, System.DateTime> levelsDurations;
		/// <summary>
		/// Holds DateTime's default value until SessionStart runs, so SessionDuration only gives a
		/// meaningful span after SessionStart has been called.
		/// </summary>
		System.DateTime sessionStart;

		public AnalyticsTypeFacebookDeprecated():base()
		{

		}

		public override void AppLaunch (AnalyticsBuilder ab)
		{
			// Logs the standard activation event by name; the builder is not read.
			FB.AppEvents.LogEvent("fb_mobile_activate_app");
		}

		public override void RegistrationCompleted (AnalyticsBuilder ab)
		{
			if(!ab.assert(DataType.RegisteringTo))
				return;

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_registration_method"] = ab[DataType.RegisteringTo];
			
			// The 0 is the value-to-sum argument, since registration carries no numeric amount.
			FB.AppEvents.LogEvent("fb_mobile_complete_registration", 0, parameters);
		}
		
		public override void RegistrationFail (AnalyticsBuilder ab)
		{
			if(!ab.assert(DataType.RegisteringTo))
				return;
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_registration_method"] = ab[DataType.RegisteringTo];
			
			// Same parameters as RegistrationCompleted, but under the custom failure name.
			FB.AppEvents.LogEvent(ParticularEvents.RegistrationFailedEvent, 0, parameters);
		}
		
		public override void LevelStarted (AnalyticsBuilder ab)
		{
			if(!ab.assert(DataType.LevelName))
				return;
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_level"] = ab[DataType.LevelName];
			
			// Created on first use because the field starts out null.
			if(levelsDurations==null)
				levelsDurations = new Dictionary<string, DateTime>();

			// A repeated start for the same level overwrites the earlier timestamp, so the next
			// duration measures from the latest start; calling Add alone would throw on the
			// duplicate key.
			if(levelsDurations.ContainsKey(ab[DataType.LevelName].ToString()))
			{
				levelsDurations[ab[DataType.LevelName].ToString()] = System.DateTime.Now;
			}
			else
			{
				levelsDurations.Add(ab[DataType.LevelName].ToString(), System.DateTime.Now);
			}
			
			FB.AppEvents.LogEvent(ParticularEvents.LevelStartedEvent, 0, parameters);
		}
		
		public override void LevelRestarted (AnalyticsBuilder ab)
		{
			if(!ab.assert(DataType.LevelName))
				return;
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_level"] = ab[DataType.LevelName];

			FB.AppEvents.LogEvent(ParticularEvents.LevelRestartedEvent, 0, parameters);
			// Logging the duration removes this level's start time, so a restart that is not
			// followed by LevelStarted leaves nothing for the next exit to measure.
			LogLevelDuration(ab[DataType.LevelName].ToString());
		}
		
		public override void LevelExited (AnalyticsBuilder ab)
		{
			if(!ab.assert(DataType.LevelName))
				return;
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_level"] = ab[DataType.LevelName];
			
			FB.AppEvents.LogEvent(ParticularEvents.LevelExitedEvent, 0, parameters);
			LogLevelDuration(ab[DataType.LevelName].ToString());
		}

		public override void LevelCompleted (AnalyticsBuilder ab)
		{
			if(!ab.assert(DataType.LevelName))
				return;

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_level"] = ab[DataType.LevelName];
			parameters["fb_success"] = true;
			
			// fb_success true marks this standard event as a win; LevelLost sends the same
			// parameters with false under a custom name.
			FB.AppEvents.LogEvent("fb_mobile_level_achieved", 0, parameters);
			LogLevelDuration(ab[DataType.LevelName].ToString());
		}
		
		public override void LevelLost (AnalyticsBuilder ab)
		{
			if(!ab.assert(DataType.LevelName))
				return;
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_level"] = ab[DataType.LevelName];
			parameters["fb_success"] = false;
			
			FB.AppEvents.LogEvent(ParticularEvents.LevelLostEvent, 0, parameters);
			LogLevelDuration(ab[DataType.LevelName].ToString());
		}
		
		public override void LevelDuration (AnalyticsBuilder ab)
		{
			// Unlike the timed path through LogLevelDuration, here the caller supplies the
			// duration and it is passed through unchanged in fb_description.
			if(!ab.assert(DataType.LevelName, DataType.DurationSeconds))
				return;

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_level"] = ab[DataType.LevelName];
			parameters["fb_description"] = ab[DataType.DurationSeconds];
			
			FB.AppEvents.LogEvent(ParticularEvents.LevelDurationEvent, 0, parameters);
		}

		void LogLevelDuration(string levelName)
		{
			// With no recorded start (never started, or already consumed) no duration event is
			// sent.
			if(levelsDurations==null || !levelsDurations.ContainsKey(levelName))
				return;
			
			DateTime start = levelsDurations[levelName];
			// Example: a start at 10:00:00 and a call at 10:01:30 give a TimeSpan whose string
			// begins 00:01:30, sent as text in fb_description.
			TimeSpan diff = System.DateTime.Now - start;
			
			// Removing the entry means each start yields at most one duration event.
			levelsDurations.Remove(levelName);
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_level"] = levelName;
			parameters["fb_description"] = diff.ToString();
			
			FB.AppEvents.LogEvent(ParticularEvents.LevelDurationEvent, 0, parameters);
		}

		public override void PurchaseStart (AnalyticsBuilder ab)
		{
			//Continue Rule: we want to try to collect all of the possible data here
			if(!ab.assert(DataType.ItemName, DataType.ItemID, DataType.Currency, DataType.ItemAmount))
				return;
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_content_type"] = ab[DataType.ItemName];
			parameters["fb_content_id"] = ab[DataType.ItemID];
			parameters["fb_currency"] = ab[DataType.Currency];
			parameters["fb_num_items"] = ab[DataType.ItemAmount];
			
			FB.AppEvents.LogEvent("fb_mobile_initiated_checkout", 0, parameters);
		}
		
		public override void PurchaseSuccess (AnalyticsBuilder ab)
		{
			//Continue Rule: we want to try to collect all of the possible data here
			if(!ab.assert(DataType.ItemName, DataType.ItemID, DataType.Currency, DataType.ItemAmount))
				return;
			
			float amount = 0;
			// If the amount does not parse as a float, it stays 0 and the purchase is logged with
			// value 0.
			float.TryParse(ab[DataType.ItemAmount].ToString(), out amount);
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_content_type"] = ab[DataType.ItemName];
			parameters["fb_content_id"] = ab[DataType.ItemID];
			parameters["fb_currency"] = ab[DataType.Currency];
			parameters["fb_num_items"] = ab[DataType.ItemAmount];

			// LogPurchase takes the parsed amount as the purchase value and the currency's string
			// form; the raw amount also stays in fb_num_items.
			FB.AppEvents.LogPurchase(amount, ab[DataType.Currency].ToString(), parameters);
		}
		
		public override void PurchaseFail (AnalyticsBuilder ab)
		{
			//Continue Rule: we want to try to collect all of the possible data here
			if(!ab.assert(DataType.ItemName, DataType.ItemID, DataType.Currency, DataType.ItemAmount))
				return;

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_content_type"] = ab[DataType.ItemName];
			parameters["fb_content_id"] = ab[DataType.ItemID];
			parameters["fb_currency"] = ab[DataType.Currency];
			parameters["fb_num_items"] = ab[DataType.ItemAmount];
			
			// Uses the custom failure name with the same parameter set as PurchaseStart.
			FB.AppEvents.LogEvent(ParticularEvents.PurchaseFailedEvent, 0, parameters);
		}
		
		public override void SessionStart (AnalyticsBuilder ab)
		{
			// Stored for SessionDuration and also sent as text in fb_description.
			sessionStart = System.DateTime.Now;
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_description"] = sessionStart.ToString();
			
			FB.AppEvents.LogEvent(ParticularEvents.SessionStartEvent, 0, parameters);
		}
		
		public override void SessionDuration (AnalyticsBuilder ab)
		{
			// Measures from the last SessionStart and sends the span's string in fb_num_items;
			// repeated calls share that start, so they report growing totals.
			TimeSpan diff = System.DateTime.Now - sessionStart;
			
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_num_items"] = diff.ToString();
			
			FB.AppEvents.LogEvent(ParticularEvents.SessionDurationEvent, 0, parameters);
		}
		
		/// <summary>
		/// Logs nothing.
		/// </summary>
		public override void SessionEnd (AnalyticsBuilder ab)
		{

		}

		public override void CurrencyChanged (AnalyticsBuilder ab)
		{
			if(!ab.assert(DataType.CurrencyChangeAmount))
				return;

			// Example: "25" parses to 25 and is logged as Gain Credits; "-50" goes to
			// fb_mobile_spent_credits with -50 as the value to sum; text that does not parse
			// leaves 0 and takes the early return below.
			float val = 0;
			float.TryParse(ab[DataType.CurrencyChangeAmount].ToString(), out val);

			if(val == 0)
			{
				//Just return - it means we did not add any coins or subtract any coins
				Debug.LogWarning(String.Format(
					"Logging CurrencyChanged as 0, D'oh!"
				));
				return;
			}

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_num_items"] = val;
			
			// SpentReason and ItemID are optional: each is added only when GetVal returns
			// non-null, with the reason keyed by the enum member's name.
			if(ab.GetVal(DataType.SpentReason)!=null)
				parameters[DataType.SpentReason.ToString()] = ab[DataType.SpentReason];

			if(ab.GetVal(DataType.ItemID)!=null)
				parameters["fb_content_id"] = ab[DataType.ItemID];

			if(val>0) //Gain Credits won, fb_mobile_spent_credits lost
				FB.AppEvents.LogEvent(ParticularEvents.GainCredits, 0, parameters);
			else
				FB.AppEvents.LogEvent("fb_mobile_spent_credits", val, parameters);
		}

		public override void AdEvent (AnalyticsBuilder ab)
		{
			if(!ab.assert(DataType.AdType, DataType.AdConclusion))
				return;

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["fb_description"] = ab[DataType.AdConclusion];
			
			// The ad type is appended to the event name, so each type becomes its own event; an
			// AdType of Rewarded, for example, gives "Ad Rewarded", with the conclusion in
			// fb_description.
			FB.AppEvents.LogEvent(ParticularEvents.Ad+" "+ab[DataType.AdType], 0, parameters);
		}

		public override void CustomEvent (string eventName, int count, string[] data = null)
		{
			// Each data string becomes both key and value, so duplicates collapse into one entry,
			// and a null array sends an empty dictionary; count is passed as the value to sum.
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			if(data!=null)
			{
				foreach(string s in data)
				  parameters[s] = s;
			}
			
			FB.AppEvents.LogEvent(eventName, count, parameters);
		}
	}
}
