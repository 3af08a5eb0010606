using UnityEngine;

namespace Example
{
	/// <summary>Splash: the managers that stay for the whole run, and LoadMainMenuAfterSplash.</summary>
	public static class SplashScene
	{
		public static void Build()
		{
			Managers.Tagged();
			Managers.Others();
			Kit.New<AnalyticsTracker>("AnalyticsTracker");
			Kit.New<LoadMainMenuAfterSplash>("Splash");
		}
	}
}
