/*
 * The tests drive the game's scenes with scripted commands and check email registration, login and
 * password reset, Facebook login, the first-win achievement and the profile ranking, all from the
 * printed state of view controllers. Each test builds a fresh harness whose account file lives in
 * that harness's own data folder. RegisterCommands, LoginCommands and WinLocalMatch build command
 * lists. Runs that register go through RunWithServer, which launches run.sh as a child process and
 * feeds it the commands on standard input; other steps use the harness's Run. Accounts, sessions
 * and save files carry between runs only through the data folder and settings, so the order of
 * runs inside a test matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Issue 11: accounts, achievements and the profile, tried as a user would. Every test keeps the
	/// account service's file (APP42_STORE) in its own data folder. Registration asks the balancer, so
	/// those steps go through the start command (run.sh, which starts the server stand-in).
	/// </summary>
	public class AccountTests
	{
		/// <summary>
		/// CallerFilePath is filled in at compile time with this source file's path, so going up
		/// two folders gives the folder that holds the tests folder, where run.sh is looked for.
		/// </summary>
		static string Root([CallerFilePath] string path = "")
		{
			return Path.GetDirectoryName(Path.GetDirectoryName(path));
		}

		static Harness NewHarness()
		{
			Harness h = new Harness();
			// The store path is set before any run, so every Run of this harness and every
			// RunWithServer call, which copies Settings into the environment, read and write the
			// same account file.
			h.Settings["APP42_STORE"] = Path.Combine(h.DataDir, "app42.json");
			return h;
		}

		/// <summary>One start of the program through run.sh (with the server stand-in), in h's data folder and settings.</summary>
		static string RunWithServer(Harness h, string scene, params string[] commands)
		{
			ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(Root(), "run.sh") + " " + scene) {
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			// run.sh runs the server from its default build folder.
			start.Environment.Remove("BUILD_TAG");
			// Settings are copied after BUILD_TAG is removed, so a BUILD_TAG entry in Settings
			// would still reach the script; GAME_DATA_DIR is set last and wins over any entry of
			// that name.
			foreach (KeyValuePair<string, string> s in h.Settings)
				start.Environment[s.Key] = s.Value;
			start.Environment["GAME_DATA_DIR"] = h.DataDir;
			using (Process p = Process.Start(start))
			{
				// Standard error is drained in the background before input is written and output
				// is read, so neither pipe can fill up and stall the child while the other is
				// being read.
				System.Threading.Tasks.Task<string> errors = p.StandardError.ReadToEndAsync();
				// The commands go one per line, with a trailing newline, and closing the input
				// marks the end of the script after the last command.
				p.StandardInput.Write(string.Join("\n", commands) + "\n");
				p.StandardInput.Close();
				string o = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				// Error text is appended after all of standard output, so the relative order of
				// the two streams is lost; the assertions only search for text.
				return o + errors.Result;
			}
		}

		/// <summary>
		/// The profile button opens the login screen, because no one is logged in yet; the final
		/// show lets callers check the success panel.
		/// </summary>
		static string[] RegisterCommands(string email, string password)
		{
			return new[] {
				"click MainMenuViewController.Profile",
				"wait 1",
				"click LoginMethodViewController.OpenRegisterPanel",
				"type LoginMethodViewController.RegMailInput " + email,
				"type LoginMethodViewController.RegPassInput " + password,
				"type LoginMethodViewController.RegRePassinput " + password,
				"click LoginMethodViewController.RegisterWithEmail",
				"wait 2",
				"show LoginMethodViewController" };
		}

		static void Register(Harness h, string email, string password)
		{
			string o = RunWithServer(h, "Menu", RegisterCommands(email, password));
			// Failing here stops a test before its later steps would run against an account that
			// was never created.
			Assert.Equal("active=True", Harness.Field(Harness.After(o, "show LoginMethodViewController"), "successfullRegisterPanel"));
		}

		/// <summary>
		/// Both screens are shown at the end, so callers can check the error panel on the login
		/// screen and the logged state and spinner on the menu.
		/// </summary>
		static string[] LoginCommands(string email, string password)
		{
			return new[] {
				"click LoginMethodViewController.Open",
				"type LoginMethodViewController.mailInput " + email,
				"type LoginMethodViewController.passInput " + password,
				"click LoginMethodViewController.LoginWithEmail",
				"wait 1",
				"show LoginMethodViewController",
				"show MainMenuViewController" };
		}

		static string LoginWithFacebook(Harness h, string id, string name)
		{
			// The Facebook identity reaches the program only through settings; the email is the id
			// followed by a fixed domain, so each id gives a distinct email.
			h.Settings["FB_USER_ID"] = id;
			h.Settings["FB_USER_NAME"] = name;
			h.Settings["FB_USER_EMAIL"] = id + "@example.org";
			return h.Run("Menu", "click LoginMethodViewController.Open", "click LoginMethodViewController.LoginWithFB", "wait 1", "show MainMenuViewController");
		}

		/// <summary>
		/// Starts a local match and turns its save file into the human's attack phase with the computer
		/// left on Uruguay (1 troop) beside Argentina (40 troops); then resumes it from Menu, attacks until
		/// the computer is gone and closes the victory alert.
		/// </summary>
		static string WinLocalMatch(Harness h)
		{
			// Each turn start gives a point; by then the human's first turn has begun whoever started.
			h.Run("GameOptions", "click OfflineGameOptionsViewController.StartGame", "wait 4");
			// The file exists only because the Run above started a match that saved it; the rest
			// of the method edits it in place.
			string file = Path.Combine(h.DataDir, "tegsavegame.teg");
			Hashtable game = MiniJsonExtensions.hashtableFromJson(File.ReadAllText(file));
			game["RoundNumber"] = 5;
			ArrayList players = (ArrayList)game["Players"];
			for (int i = 0; i < players.Count; i++)
			{
				Hashtable p = (Hashtable)players[i];
				ArrayList owned = new ArrayList();
				// The equality puts each nation with exactly one side: for player "1", only n == 5
				// passes (true == true); for every other player, every n except 5 passes (false ==
				// false).
				for (int n = 0; n < 50; n++)
					if ((n == 5) == (p["playerId"].ToString() == "1"))
						owned.Add(n);
				p["nationsOwnedIds"] = owned;
				// Ids are compared through ToString, so the test works whether the parsed id is a
				// number or a string; only player "0" is left in the attack phase.
				p["phase"] = p["playerId"].ToString() == "0" ? (int)PlayerPhase.ATTACK : (int)PlayerPhase.NOTHING;
				p["reinforcements"] = 0;
				// ActivePlayer takes the list index i, not the id, so it is right wherever player
				// "0" sits in the list.
				if (p["playerId"].ToString() == "0")
					game["ActivePlayer"] = i;
			}
			ArrayList troops = new ArrayList();
			// Nation 0 gets 40 troops and every other nation gets 1, including nation 5, the only
			// one held by player "1".
			for (int n = 0; n < 50; n++)
				troops.Add(n == 0 ? 40 : 1);
			game["NationTroops"] = troops;
			File.WriteAllText(file, MiniJsonExtensions.toJson(game));

			// The resumed game is picked through PlayOffline. The two taps choose the attacking
			// nation and then the target. Six attacks are queued whatever their results, each with
			// a pause before the next.
			List<string> commands = new List<string> { "click MainMenuViewController.PlayOffline", "wait 1", "tap 0", "tap 5" };
			for (int i = 0; i < 6; i++)
			{
				commands.Add("click AttackNationTool.doAction");
				commands.Add("wait 2");
			}
			commands.Add("click AlertViewController.Close");
			commands.Add("wait 1");
			commands.Add("show GameOverViewController");
			// Both seats are printed because which block belongs to the human depends on list
			// order; HumanAchievements picks the right one.
			commands.Add("show Player#0");
			commands.Add("show Player#1");
			return h.Run("Menu", commands.ToArray());
		}

		static string HumanAchievements(string o)
		{
			string red = Harness.After(o, "show Player#0");
			// The id prints as a quoted string, so the comparison includes the quotes; any other
			// id falls back to Player#1's block.
			if (Harness.Field(red, "playerId") != "\"0\"")
				red = Harness.After(o, "show Player#1");
			return Harness.Field(red, "achievementsThisGame");
		}

		[Fact]
		public void RegisterStaysDisabledWhileThePasswordsDiffer()
		{
			using (Harness h = NewHarness())
			{
				string o = h.Run("Menu",
					"click LoginMethodViewController.OpenRegisterPanel",
					"type LoginMethodViewController.RegMailInput ana@example.org",
					"type LoginMethodViewController.RegPassInput secret1",
					"type LoginMethodViewController.RegRePassinput secret2",
					"show LoginMethodViewController",
					"click LoginMethodViewController.RegisterWithEmail",
					"type LoginMethodViewController.RegRePassinput secret1",
					"show LoginMethodViewController");
				// The first show comes before the button is clicked, while the passwords still
				// differ.
				Assert.StartsWith("interactable=False", Harness.Field(Harness.After(o, "show LoginMethodViewController"), "registerButton"));
				// A click on the disabled button must print an error right after the echoed
				// command.
				Assert.StartsWith("error:", Harness.After(o, "click LoginMethodViewController.RegisterWithEmail"));
				// Only the second retype has secret1 in the confirmation field, so this finds that
				// echo, and the show after it is the one checked.
				int second = o.IndexOf("> type LoginMethodViewController.RegRePassinput secret1");
				Assert.StartsWith("interactable=True", Harness.Field(Harness.After(o, "show LoginMethodViewController", second), "registerButton"));
			}
		}

		[Fact]
		public void RegistrationThenLoginShowsTheNameInMenuAndSurvivesARestart()
		{
			using (Harness h = NewHarness())
			{
				// Registration and login happen in one process: after the success panel, the login
				// fields are filled directly, and a successful login moves to the Profile scene,
				// which Back leaves.
				List<string> commands = new List<string>(RegisterCommands("ana@example.org", "secret1"));
				commands.AddRange(new[] {
					"type LoginMethodViewController.mailInput ana@example.org",
					"type LoginMethodViewController.passInput secret1",
					"click LoginMethodViewController.LoginWithEmail",
					"wait 1",
					"click ProfileViewController.Back",
					"wait 1",
					"show MainMenuViewController" });
				string o = RunWithServer(h, "Menu", commands.ToArray());
				Assert.Equal("active=True", Harness.Field(Harness.After(o, "show LoginMethodViewController"), "successfullRegisterPanel"));
				Assert.Contains("scene: Profile", o);
				string menu = Harness.After(o, "show MainMenuViewController");
				// The menu shows the part of the email before the at sign as the user name.
				Assert.StartsWith("text=\"ana\"", Harness.Field(menu, "userName"));
				Assert.Equal("active=True", Harness.Field(menu, "logged"));

				// Restart: the remembered session is checked with the service (VerifyPlayerPrefs).
				o = RunWithServer(h, "Menu", "wait 1", "show MainMenuViewController");
				Assert.Contains("Server message=OK", o);
				menu = Harness.After(o, "show MainMenuViewController");
				Assert.StartsWith("text=\"ana\"", Harness.Field(menu, "userName"));
				Assert.Equal("active=True", Harness.Field(menu, "logged"));
				Assert.Equal("active=False", Harness.Field(menu, "spinner"));
			}
		}

		[Fact]
		public void RegisteringATakenEmailShowsTheErrorPanel()
		{
			using (Harness h = NewHarness())
			{
				// The register panel is reopened and submitted without typing, so it sends the
				// email and password still held in its fields from the first registration.
				List<string> commands = new List<string>(RegisterCommands("ana@example.org", "secret1"));
				commands.AddRange(new[] {
					"click LoginMethodViewController.OpenRegisterPanel",
					"click LoginMethodViewController.RegisterWithEmail",
					"wait 2",
					"show LoginMethodViewController",
					"show MainMenuViewController" });
				string o = RunWithServer(h, "Menu", commands.ToArray());
				// The search starts after the first show, so it skips the OpenRegisterPanel click
				// inside RegisterCommands and lands on the second one.
				int second = o.IndexOf("> click LoginMethodViewController.OpenRegisterPanel", o.IndexOf("> show LoginMethodViewController"));
				string login = Harness.After(o, "show LoginMethodViewController", second);
				Assert.Equal("active=True", Harness.Field(login, "errorPanel"));
				Assert.StartsWith("text=\"The email ana@example.org is already registered\"", Harness.Field(login, "errorText"));
				Assert.Equal("active=False", Harness.Field(Harness.After(o, "show MainMenuViewController"), "spinner"));
			}
		}

		[Fact]
		public void AWrongPasswordShowsTheErrorPanel()
		{
			using (Harness h = NewHarness())
			{
				Register(h, "ana@example.org", "secret1");
				// Registration ran with the server, but this login uses the plain Run; the shared
				// store file makes the account visible to it.
				string o = h.Run("Menu", LoginCommands("ana@example.org", "wrong"));
				string login = Harness.After(o, "show LoginMethodViewController");
				Assert.Equal("active=True", Harness.Field(login, "errorPanel"));
				Assert.StartsWith("text=\"Wrong password\"", Harness.Field(login, "errorText"));
				string menu = Harness.After(o, "show MainMenuViewController");
				Assert.Equal("active=False", Harness.Field(menu, "spinner"));
				Assert.Equal("active=False", Harness.Field(menu, "logged"));
			}
		}

		[Fact]
		public void ResettingThePasswordAnswersForUnknownAndKnownEmails()
		{
			using (Harness h = NewHarness())
			{
				// An address is the same account whatever the case of its letters.
				Register(h, "Ana@Example.org", "secret1");
				string o = h.Run("Menu",
					"click LoginMethodViewController.OpenResetPasswordPanel",
					"type LoginMethodViewController.resetPasswordInput nobody@example.org",
					"click LoginMethodViewController.SendResetPassEmail",
					"wait 1",
					"show LoginMethodViewController",
					"click LoginMethodViewController.OpenResetPasswordPanel",
					"type LoginMethodViewController.resetPasswordInput ana@example.org",
					"click LoginMethodViewController.SendResetPassEmail",
					"wait 1");
				Assert.StartsWith("text=\"No account is registered with nobody@example.org\"", Harness.Field(Harness.After(o, "show LoginMethodViewController"), "errorText"));
				// The new password is taken from the printed mail line, which carries the email in
				// the case it was registered with, although the reset asked for it in lower case.
				Match mail = Regex.Match(o, @"mail to Ana@Example.org: your new password is (\w+)");
				Assert.True(mail.Success, o);

				// Logging in with the lower-case email and the mailed password shows both that the
				// address is matched regardless of case and that the password was replaced.
				o = h.Run("Menu", LoginCommands("ana@example.org", mail.Groups[1].Value));
				Assert.Equal("active=True", Harness.Field(Harness.After(o, "show MainMenuViewController"), "logged"));
			}
		}

		[Fact]
		public void FacebookLoginCreatesThenFindsTheAccount()
		{
			using (Harness h = NewHarness())
			{
				string o = LoginWithFacebook(h, "1001", "Bea Ruiz");
				// The first login must record a registration event; after CloseSession, the second
				// must record a sign-in and not register again.
				Assert.Contains("action=Registro label=Facebook", o);
				Assert.StartsWith("text=\"Bea Ruiz\"", Harness.Field(Harness.After(o, "show MainMenuViewController"), "userName"));

				h.Run("Menu", "click MainMenuViewController.CloseSession");
				o = LoginWithFacebook(h, "1001", "Bea Ruiz");
				Assert.DoesNotContain("REGISTER FACEBOOK", o);
				Assert.Contains("action=Ingreso label=Facebook", o);
				Assert.Equal("active=True", Harness.Field(Harness.After(o, "show MainMenuViewController"), "logged"));
			}
		}

		[Fact]
		public void WinningALocalMatchAwardsAchievementZeroOnlyTheFirstTime()
		{
			using (Harness h = NewHarness())
			{
				// The match is played while logged in, so the win is credited to this account.
				LoginWithFacebook(h, "1001", "Bea Ruiz");
				string o = WinLocalMatch(h);
				// The achievement is granted on both wins, but only the first win adds it with the
				// container visible; the second leaves the list at exactly [0] and hides the
				// container.
				Assert.Contains("GIVE ACHIEVEMENT id=0", o);
				Assert.Contains(" 0", HumanAchievements(o));
				Assert.Equal("active=True", Harness.Field(Harness.After(o, "show GameOverViewController"), "AchievementContainer"));

				o = WinLocalMatch(h);
				Assert.Contains("GIVE ACHIEVEMENT id=0", o);
				Assert.Equal("[0]", HumanAchievements(o));
				Assert.Equal("active=False", Harness.Field(Harness.After(o, "show GameOverViewController"), "AchievementContainer"));
			}
		}

		[Fact]
		public void ProfileShowsPointsRankAndUnlockedAchievements()
		{
			using (Harness red = NewHarness())
			using (Harness blue = NewHarness())
			{
				// Both harnesses share red's account file, so both accounts are ranked together,
				// while each keeps its own data folder and saved session.
				blue.Settings["APP42_STORE"] = red.Settings["APP42_STORE"];
				// The human seat is named after the logged-in player, whose account gets the match's points.
				LoginWithFacebook(red, "1001", "Ana Ruiz");
				string won = Harness.Field(Harness.After(WinLocalMatch(red), "show GameOverViewController"), "points");
				Assert.NotNull(won);
				// The points text shown on the game-over screen must be non-zero; it is later
				// compared exactly with the profile's text.
				Assert.DoesNotMatch("text=\"0\"", won);
				LoginWithFacebook(blue, "1002", "Blue");

				string o = blue.Run("Profile", "wait 1", "show ProfileViewController");
				string profile = Harness.After(o, "show ProfileViewController");
				// Blue has no points and is ranked second, behind red, which is first.
				Assert.StartsWith("text=\"0\"", Harness.Field(profile, "points"));
				Assert.StartsWith("text=\"2\"", Harness.Field(profile, "position"));

				o = red.Run("Profile", "wait 1", "show ProfileViewController");
				profile = Harness.After(o, "show ProfileViewController");
				Assert.StartsWith("text=\"Ana Ruiz\"", Harness.Field(profile, "userName"));
				Assert.Equal(won, Harness.Field(profile, "points"));
				Assert.StartsWith("text=\"1\"", Harness.Field(profile, "position"));

				// The grid as it was left: the unlocked icons first, the locked ones dimmed.
				ProfileViewController screen = (ProfileViewController)Host.Components(typeof(ProfileViewController))[0];
				List<Transform> icons = new List<Transform>();
				foreach (Transform icon in screen.grid.transform)
					icons.Add(icon);
				// Thirty icons are expected. The first is achievement0, which red has won, drawn
				// in plain white; the last is achievement29, drawn in another color.
				Assert.Equal(30, icons.Count);
				Assert.Equal("achievement0", icons[0].GetComponent<AchievementIcon>().achievementTag);
				Assert.Equal(Color.white, icons[0].GetComponent<Image>().color);
				Assert.Equal("achievement29", icons[29].GetComponent<AchievementIcon>().achievementTag);
				Assert.NotEqual(Color.white, icons[29].GetComponent<Image>().color);
			}
		}
	}
}
