using UnityEngine;

namespace Widow.Analytics
{
	/// <summary>
	/// Analytics type.google analytics
	/// </summary>
	public class AnalyticsTypeGoogleAnalytics : AnalyticsType
	{
		/// <summary>
		/// Overrides nothing, so every call does only what the base class does.
		/// </summary>
		public AnalyticsTypeGoogleAnalytics():base()
		{
			
		}
	}
}
