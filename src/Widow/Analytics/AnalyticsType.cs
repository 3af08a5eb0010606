/*
 * Base class for analytics backends. Every event method is virtual with an empty body, so a
 * backend overrides only the events it reports, and calls for the rest are dropped silently. Each
 * event receives its data as an AnalyticsBuilder, except CustomEvent, which takes a name, a count
 * and optional strings.
 */
namespace Widow.Analytics
{
	/// <summary>
	/// Base of an analytics backend: one method per event that Analytics forwards, each doing nothing
	/// unless the backend overrides it.
	/// </summary>
	public abstract class AnalyticsType
	{
		public virtual void AppInstall(AnalyticsBuilder ab) { }
		public virtual void AppLaunch(AnalyticsBuilder ab) { }
		public virtual void RegistrationCompleted(AnalyticsBuilder ab) { }
		public virtual void RegistrationFail(AnalyticsBuilder ab) { }
		public virtual void TutorialCompleted(AnalyticsBuilder ab) { }

		public virtual void LevelStarted(AnalyticsBuilder ab) { }
		public virtual void LevelRestarted(AnalyticsBuilder ab) { }
		public virtual void LevelExited(AnalyticsBuilder ab) { }
		public virtual void LevelCompleted(AnalyticsBuilder ab) { }
		public virtual void LevelLost(AnalyticsBuilder ab) { }
		public virtual void LevelDuration(AnalyticsBuilder ab) { }

		/// <summary>
		/// Start, success and fail are three separate calls; nothing here ties them to the same
		/// purchase.
		/// </summary>
		public virtual void PurchaseStart(AnalyticsBuilder ab) { }
		public virtual void PurchaseSuccess(AnalyticsBuilder ab) { }
		public virtual void PurchaseFail(AnalyticsBuilder ab) { }

		public virtual void SocialInvite(AnalyticsBuilder ab) { }
		public virtual void SocialRequest(AnalyticsBuilder ab) { }
		public virtual void SessionDuration(AnalyticsBuilder ab) { }
		public virtual void SessionStart(AnalyticsBuilder ab) { }
		public virtual void SessionEnd(AnalyticsBuilder ab) { }
		public virtual void Error(AnalyticsBuilder ab) { }
		public virtual void ButtonClicked(AnalyticsBuilder ab) { }
		public virtual void ItemUsed(AnalyticsBuilder ab) { }
		public virtual void CurrencyChanged(AnalyticsBuilder ab) { }
		public virtual void AdEvent(AnalyticsBuilder ab) { }

		/// <summary>
		/// data defaults to null, so an override must allow for having no strings.
		/// </summary>
		public virtual void CustomEvent(string eventName, int count, string[] data = null) { }
	}
}
