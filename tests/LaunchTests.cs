/*
 * Checks start-up, menu and in-match options by running the program from a named scene, or from
 * the splash when the scene is null, with scripted commands, and then reading what it printed.
 * Harness.RunOnce serves single runs; a Harness instance is used when a second run must see the
 * prefs or data left by the first.
 */
using Xunit;

namespace Tests
{
	/// <summary>Issue 2's own jobs, tried as a user would through the program's commands.</summary>
	public class LaunchTests
	{
		/// <summary>
		/// Asks for instance #expected and expects an error naming the count: "show AudioManager#1"
		/// answered "there are 1" means exactly one AudioManager survived the scene change.
		/// </summary>
		static void Count(string output, string type, int expected)
		{
			string shown = Harness.After(output, "show " + type + "#" + expected);
			Assert.NotNull(shown);
			Assert.Contains("error: " + type + "#" + expected + ": there are " + expected, shown);
		}

		[Fact]
		public void SplashLoadsMenuWithTheManagersKeptOnce()
		{
			// A null scene starts at the splash, so the printed output holds both scene changes.
			string o = Harness.RunOnce(null,
				"click LoadMainMenuAfterSplash.load",
				"wait 0.5",
				"show MainMenuViewController",
				"show AudioManager#1",
				"show AchievementManager#1",
				"show AnalyticsManager#1",
				"show DesignEventsSender#1",
				"show EffectManager#1",
				"show FocusController#1",
				"show LoadMainMenuAfterSplash");
			Assert.Contains("scene: Splash", o);
			Assert.Contains("scene: Menu", o);
			Assert.Contains("MainMenuViewController 'MainMenuViewController' active=True", Harness.After(o, "show MainMenuViewController"));
			Count(o, "AudioManager", 1);
			Count(o, "AchievementManager", 1);
			Count(o, "AnalyticsManager", 1);
			Count(o, "DesignEventsSender", 1);
			Count(o, "EffectManager", 1);
			Count(o, "FocusController", 1);
			// The splash loader is gone once the menu has loaded.
			Assert.Contains("error: no LoadMainMenuAfterSplash in the scene", Harness.After(o, "show LoadMainMenuAfterSplash"));
		}

		[Fact]
		public void MenuShowsTheLoggedInName()
		{
			using (Harness h = new Harness())
			{
				// The first run has no stored player, so the logged-in marker is hidden.
				string o = h.Run(null, "click LoadMainMenuAfterSplash.load", "wait 0.5", "show MainMenuViewController");
				Assert.Equal("active=False", Harness.Field(Harness.After(o, "show MainMenuViewController"), "logged"));
				// The prefs are written between runs, so only the second run sees a stored player.
				h.SetPrefs(() => {
					UnityEngine.PlayerPrefs.SetString("PlayerID", "ana@example.com");
					UnityEngine.PlayerPrefs.SetString("PlayerName", "Ana");
				});
				o = h.Run(null, "click LoadMainMenuAfterSplash.load", "wait 0.5", "show MainMenuViewController");
				string shown = Harness.After(o, "show MainMenuViewController");
				Assert.Equal("active=True", Harness.Field(shown, "logged"));
				Assert.StartsWith("text=\"Ana\"", Harness.Field(shown, "userName"));
			}
		}

		[Fact]
		public void AChineseSystemLooksForItsImagesUnderTheChinesePrefix()
		{
			using (Harness h = new Harness())
			{
				// Set before Run, so the program starts with that system language.
				h.Settings["GAME_LANGUAGE"] = "ChineseSimplified";
				string o = h.Run("GameOptions", "show Localization");
				Assert.Equal("\"CH\"", Harness.Field(Harness.After(o, "show Localization"), "languagePrefix"));
			}
		}

		[Fact]
		public void PlayOpensTheModePopup()
		{
			// A single click on Play shows both the popup and its dark backdrop.
			string o = Harness.RunOnce("Menu", "click MainMenuViewController.Play", "show MainMenuViewController");
			string shown = Harness.After(o, "show MainMenuViewController");
			Assert.Equal("active=True", Harness.Field(shown, "popUp"));
			Assert.Equal("active=True", Harness.Field(shown, "darkBG"));
		}

		[Fact]
		public void SoundSlidersKeepTheirValuesAcrossARestart()
		{
			using (Harness h = new Harness())
			{
				// The first run only moves and applies the sliders; it asserts nothing.
				h.Run(null,
					"click LoadMainMenuAfterSplash.load",
					"click MainMenuViewController.ShowSoundPanel",
					"type VolumeManager.BgSlider 0.3",
					"click VolumeManager.ChangeBGVolume",
					"type VolumeManager.EffectsSlider 0.6",
					"click VolumeManager.ChangeEffectsVolume");
				// A second run on the same harness reads the values kept from the first.
				string o = h.Run(null,
					"click LoadMainMenuAfterSplash.load",
					"click MainMenuViewController.ShowSoundPanel",
					"show VolumeManager");
				string shown = Harness.After(o, "show VolumeManager");
				// The trailing space keeps a value such as 0.35 from passing.
				Assert.StartsWith("value=0.3 ", Harness.Field(shown, "BgSlider"));
				Assert.StartsWith("value=0.6 ", Harness.Field(shown, "EffectsSlider"));
			}
		}

		[Fact]
		public void EscapeClosesTheTutorialThenLeavesGameOptions()
		{
			string o = Harness.RunOnce(null,
				"click LoadMainMenuAfterSplash.load",
				"click MainMenuViewController.OnTutorialButtonClick",
				"show Tutorial",
				"key Escape",
				"show Tutorial",
				"show MainMenuViewController",
				"click MainMenuViewController.PlayOffline",
				"key Escape",
				"wait 0.3");
			Assert.Contains("Tutorial 'Tutorial' active=True", Harness.After(o, "show Tutorial"));
			// The first Escape; the Tutorial shown after it must be inactive.
			int closed = o.IndexOf("> key Escape");
			Assert.Contains("Tutorial 'Tutorial' active=False", Harness.After(o, "show Tutorial", closed));
			Assert.Contains("MainMenuViewController 'MainMenuViewController' active=True", Harness.After(o, "show MainMenuViewController"));
			// GameOptions must be reached, and a later Menu scene shows that the second Escape
			// went back.
			int options = o.IndexOf("scene: GameOptions");
			Assert.True(options > 0, o);
			Assert.True(o.IndexOf("scene: Menu", options) > 0, o);
			// Escape from GameOptions must not quit the app.
			Assert.DoesNotContain("Quit app", o);
		}

		/// <summary>
		/// Starts a local match straight from GameOptions.
		/// </summary>
		const string START_LOCAL = "click OfflineGameOptionsViewController.StartGame";

		[Fact]
		public void MapMenuRulesAndCountryNames()
		{
			string o = Harness.RunOnce("GameOptions",
				START_LOCAL,
				"wait 0.5",
				"click InGameMenuViewController.Open",
				"click InGameMenuViewController.showPanel Rules",
				"click Rules.changePanel Intro",
				"show Rules",
				"click Rules.Back",
				"click Rules.changePanel Begin",
				"click Rules.Accept",
				"show InGameMenuViewController",
				"click GameViewController.ShowCountryNames",
				"show GameViewController");
			Assert.Contains("scene: Map", o);
			string rules = Harness.After(o, "show Rules");
			// In the Rules, the scrollbar shows and the main panel hides once a panel is opened.
			Assert.Equal("active=True", Harness.Field(rules, "Scrollbar"));
			Assert.Equal("active=False", Harness.Field(rules, "main"));
			string menu = Harness.After(o, "show InGameMenuViewController");
			Assert.Equal("active=True", Harness.Field(menu, "menuPanel"));
			Assert.Equal("active=True", Harness.Field(Harness.After(o, "show GameViewController"), "countryNames"));
			Assert.DoesNotContain("exception:", o);
		}

		[Fact]
		public void MapOptionsAreKeptInPlayerPrefs()
		{
			using (Harness h = new Harness())
			{
				// The first run turns both toggles off and applies them, so the prefs store the
				// choices.
				h.Run("GameOptions",
					START_LOCAL,
					"wait 0.5",
					"type GameViewController.showDiceToggle false",
					"click GameViewController.ChangeDiceAnimation",
					"type GameViewController.showNewGUIToggle false",
					"click GameViewController.ChangeNewGui",
					"show GUIController");
				// A new match in a second run reads the choices back from the prefs.
				string o = h.Run("GameOptions", START_LOCAL, "wait 0.5", "show GameViewController", "show GUIController");
				string view = Harness.After(o, "show GameViewController");
				Assert.StartsWith("isOn=False", Harness.Field(view, "showDiceToggle"));
				Assert.StartsWith("isOn=False", Harness.Field(view, "showNewGUIToggle"));
				string gui = Harness.After(o, "show GUIController");
				// With the new GUI off, the old GUI object is active and the new one inactive.
				Assert.Equal("active=True", Harness.Field(gui, "oldGUI"));
				Assert.Equal("active=False", Harness.Field(gui, "newGUI"));
			}
		}
	}
}
