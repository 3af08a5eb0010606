using UnityEngine;

namespace Example
{
	/// <summary>The six scenes the code loads by name, in build order (the order gives each its index).</summary>
	public static class Scenes
	{
		public static readonly string[] Names = { "Splash", "Menu", "GameOptions", "OnlineOptions", "Map", "Profile" };

		public static void Register()
		{
			Host.RegisterScene("Splash", () => Kit.Build(SplashScene.Build));
			Host.RegisterScene("Menu", () => Kit.Build(MenuScene.Build));
			Host.RegisterScene("GameOptions", () => Kit.Build(GameOptionsScene.Build));
			Host.RegisterScene("OnlineOptions", () => Kit.Build(OnlineOptionsScene.Build));
			Host.RegisterScene("Map", () => Kit.Build(MapScene.Build));
			Host.RegisterScene("Profile", () => Kit.Build(ProfileScene.Build));
		}
	}
}
