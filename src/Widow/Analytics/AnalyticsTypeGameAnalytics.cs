using UnityEngine;

namespace Widow.Analytics
{
	/// <summary>
	/// Analytics type. Game Analytics.
	/// </summary>
	public class AnalyticsTypeGameAnalytics : AnalyticsType
	{
		/// <summary>
		/// Overrides nothing, so every call does only what the base class does.
		/// </summary>
		public AnalyticsTypeGameAnalytics() : base()
		{
			
		}
	}
}
