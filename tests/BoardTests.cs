/*
 * Runs the program through Harness with scripted command lists, then checks either the echoed
 * output or, while a Harness instance stays open, the live scene components found through
 * Host.Components. Each test builds its commands and runs them. It then finds a command's output
 * with Harness.After and reads named fields from it with Harness.Field, using an offset into the
 * output to pick among repeated commands. The board checks cover the dealt owners, the selection
 * rules, border symmetry and continent membership. The options checks trace seat and human counts,
 * the Start button, refused commands, and a bar choice that has to survive two runs of one
 * harness.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Issue 4 (the board) and issue 10 (local match screens), tried through the program's commands,
	/// and the rules they rest on: the board's borders and continents, the seat counts.
	/// </summary>
	public class BoardTests
	{
		// Seat 0 is Red and human, seat 1 Green and computer (GameOptions' defaults).
		const string HUMAN = "Red";

		/// <summary>
		/// Finds the output that follows command, searching from the offset from, and fails the
		/// test at once when there is none, so callers never read fields from null.
		/// </summary>
		static string Shown(string output, string command, int from = 0)
		{
			string shown = Harness.After(output, command, from);
			Assert.NotNull(shown);
			return shown;
		}

		/// <summary>nationId -> (key, owner name) from the output of `map`.</summary>
		static Dictionary<int, string[]> ParseMap(string shown)
		{
			Dictionary<int, string[]> nations = new Dictionary<int, string[]>();
			// Each match is one `map` line: group 2 is the key up to " owner=", group 3 the owner
			// name up to the first space, and `.*` skips the parenthesised id and colour before
			// troops=. \r? lets CRLF output match. The entry also keeps the troop count as a third
			// string, and a repeated id keeps its last line.
			foreach (Match m in Regex.Matches(shown, @"^(\d+) (.+) owner=(\S+) .*troops=(\d+)\r?$", RegexOptions.Multiline))
				nations[int.Parse(m.Groups[1].Value)] = new[] { m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value };
			return nations;
		}

		[Fact]
		public void DuringPlacementATapSelectsOnlyTheLocalPlayersNations()
		{
			// Twelve taps, each followed by two shows, so each tap's effect on the tool and on the
			// view can be read back in order.
			List<string> commands = new List<string> { "click OfflineGameOptionsViewController.StartGame", "wait 6", "show PlaceTroopTool" };
			for (int id = 0; id < 12; id++)
			{
				commands.Add("tap " + id);
				commands.Add("show PlaceTroopTool");
				commands.Add("show GameViewController");
			}
			commands.Add("map");
			string o = Harness.RunOnce("GameOptions", commands.ToArray());

			Assert.Contains("scene: Map", o);
			// Placement must begin with the tool enabled, read from the first line of its output.
			Assert.Contains("enabled=True", Shown(o, "show PlaceTroopTool").Split('\n')[0]);
			Dictionary<int, string[]> map = ParseMap(Shown(o, "map"));
			// All 50 nations are dealt; "-" would mark a nation without an owner.
			Assert.Equal(50, map.Count);
			foreach (string[] nation in map.Values)
				Assert.NotEqual("-", nation[1]);

			string selected = null;
			int enemyTaps = 0;
			int at = 0;
			// Replays the taps in order. selected follows the last tapped nation the human owns,
			// so a tap on an enemy nation must leave the previous key in place, and before the
			// first human nation it stays null. For example, a Green nation at 0 and a Red one at
			// 1 expect null after the first tap and the Red key after the second.
			for (int id = 0; id < 12; id++)
			{
				// Searching from the previous tap's position finds this tap's echo, and the
				// newline keeps "> tap 1" from matching "> tap 10". The shows read next are then
				// the ones after this tap.
				at = o.IndexOf("> tap " + id + "\n", at);
				// A tap on another player's nation plays the error sound and leaves the selection as it was.
				if (map[id][1] == HUMAN)
					selected = map[id][0];
				else
					enemyTaps++;
				string tool = Shown(o, "show PlaceTroopTool", at);
				string view = Shown(o, "show GameViewController", at);
				if (selected == null)
					Assert.Equal("null", Harness.Field(tool, "selectedNation"));
				else
				{
					// The tool holds the nation, and the view's AddToCountry label shows the same
					// key.
					Assert.StartsWith("Nation '" + selected + "'", Harness.Field(tool, "selectedNation"));
					Assert.StartsWith("text=\"" + selected + "\"", Harness.Field(view, "AddToCountry"));
				}
			}
			// Twelve nations dealt between two players include some of each.
			Assert.NotNull(selected);
			Assert.NotEqual(0, enemyTaps);
		}

		[Fact]
		public void TheBoardHasFiftyNationsInSixContinentsWithBordersBothWays()
		{
			using (Harness h = new Harness())
			{
				// The Harness instance stays open so the scene's components can be inspected after
				// the run.
				string o = h.Run("GameOptions", "click OfflineGameOptionsViewController.StartGame", "wait 1");
				Assert.Contains("scene: Map", o);
				// The first Map component in the loaded scene holds the board data.
				Map map = (Map)Host.Components(typeof(Map))[0];

				Assert.Equal(50, map.nations.Length);
				Assert.Equal(6, map.continents.Length);
				Assert.Equal(5, map.initialReinforcementCount);
				Assert.Equal(3, map.minRoundReinforcementCount);
				int inContinents = 0;
				for (int i = 0; i < map.continents.Length; i++)
				{
					Continent continent = map.continents[i];
					Assert.Equal((contName)i, continent.contName);
					inContinents += continent.nations.Count;
					// CPUPlayerController spreads a continent's bonus over its nations with a border
					// to another continent, and loops until it finds one.
					Assert.Contains(continent.nations, n => n.HasIntercontinentalConnection());
				}
				// Each nation must also appear in its own continent's list, so a total of exactly
				// 50 means no nation sits in two continents.
				Assert.Equal(50, inContinents);

				bool anyIsland = false;
				for (int i = 0; i < map.nations.Length; i++)
				{
					Nation nation = map.nations[i];
					Assert.Equal(i, nation.nationId);
					// GetNationWithId must return the very instance in that array slot, so ids and
					// array order agree.
					Assert.Same(nation, map.GetNationWithId(i));
					Assert.Contains(nation, nation.continent.nations);
					Assert.NotEmpty(nation.connections);
					foreach (Nation neighbour in nation.connections)
						Assert.True(neighbour.IsConnectedTo(nation), neighbour.localizationKey + " lacks its border with " + nation.localizationKey);
					anyIsland |= nation.island;
				}
				// At least one nation is flagged as an island.
				Assert.True(anyIsland);
			}
		}

		[Fact]
		public void AMatchOfOneHumanAndTwoComputersShowsThemInTheBanner()
		{
			using (Harness h = new Harness())
			{
				// Clicking seat 2 twice takes it from closed to human to computer, giving one
				// human and two computers.
				string o = h.Run("GameOptions",
					"click OptionsPlayerCell#2.ChangeType",
					"click OptionsPlayerCell#2.ChangeType",
					"show OfflineGameOptionsViewController",
					"click OfflineGameOptionsViewController.StartGame",
					"wait 2",
					"show PlayerInBanner#0",
					"show PlayerInBanner#1",
					"show PlayerInBanner#2",
					"show PlayerInBanner#3");
				Assert.Equal("interactable=True active=True", Harness.Field(Shown(o, "show OfflineGameOptionsViewController"), "StartButton"));
				Assert.Contains("scene: Map", o);

				// Names are sorted before comparing, so the banner's row order does not matter,
				// and exactly one of the three rows may show the Last marker.
				List<string> names = new List<string>();
				int last = 0;
				for (int i = 0; i < 3; i++)
				{
					string row = Shown(o, "show PlayerInBanner#" + i);
					names.Add(Harness.Field(row, "playerName"));
					Assert.Equal(i.ToString(), Harness.Field(row, "position"));
					Assert.Equal("active=False", Harness.Field(row, "Dead"));
					if (Harness.Field(row, "Last") == "active=True")
						last++;
				}
				names.Sort();
				Assert.Equal(new[] { "text=\"Blue\" active=True", "text=\"Green\" active=True", "text=\"Red\" active=True" }, names);
				Assert.Equal(1, last);
				// No fourth row exists, so showing it gives an error.
				Assert.StartsWith("error:", Shown(o, "show PlayerInBanner#3"));

				// The ring is lit on the current player's row only (what the run left on screen).
				PlayersBanner banner = (PlayersBanner)Host.Components(typeof(PlayersBanner))[0];
				Player current = ((Game)Host.Components(typeof(Game))[0]).GetActivePlayer();
				foreach (Component c in Host.Components(typeof(PlayerInBanner)))
				{
					PlayerInBanner row = (PlayerInBanner)c;
					// A row's ring shows ringOn exactly when the row belongs to the active player.
					Assert.Equal(row.player == current, row.ring.sprite == banner.ringOn);
				}
			}
		}

		[Fact]
		public void WithASingleSeatStartStaysDisabledAndBackReturnsToMenu()
		{
			// Clicking seat 1 closes the computer seat, leaving one player, so Start stays
			// disabled.
			string o = Harness.RunOnce("GameOptions",
				"click OptionsPlayerCell#1.ChangeType",
				"show OfflineGameOptionsViewController",
				"click OfflineGameOptionsViewController.Back",
				"wait 0.2");
			string shown = Shown(o, "show OfflineGameOptionsViewController");
			Assert.Equal("1", Harness.Field(shown, "playerAmount"));
			Assert.Equal("interactable=False active=True", Harness.Field(shown, "StartButton"));
			// Back still works and loads the Menu scene.
			Assert.Contains("scene: Menu", o);
		}

		[Fact]
		public void CyclingASeatKeepsThePlayerAndHumanCountsRight()
		{
			string o = Harness.RunOnce("GameOptions",
				"click OptionsPlayerCell#2.ChangeType",
				"show OfflineGameOptionsViewController",
				"click OptionsPlayerCell#2.ChangeType",
				"show OfflineGameOptionsViewController",
				"click OptionsPlayerCell#2.ChangeType",
				"show OfflineGameOptionsViewController",
				"click OptionsPlayerCell#0.ChangeType",
				"show OfflineGameOptionsViewController");
			// closed -> human -> computer -> closed on seat 2, then seat 0 human -> computer.
			string[] expected = { "3 2 True", "3 1 True", "2 1 True", "2 0 False" };
			// Each expected string is playerAmount, humans and the Start button's interactable
			// flag; the last one shows that two computers alone cannot start.
			int at = 0;
			foreach (string e in expected)
			{
				// Each search starts one character past the last match, so repeated identical show
				// commands are read in order.
				at = o.IndexOf("> show OfflineGameOptionsViewController\n", at);
				string shown = Shown(o, "show OfflineGameOptionsViewController", at);
				at++;
				// Strips the StartButton field down to True or False.
				string got = Harness.Field(shown, "playerAmount") + " " + Harness.Field(shown, "humans") + " "
					+ Harness.Field(shown, "StartButton").Replace("interactable=", string.Empty).Replace(" active=True", string.Empty);
				Assert.Equal(e, got);
			}
		}

		[Fact]
		public void WhatAFreePlayersHandCannotReachIsRefused()
		{
			// A purchase answer, a covered seat (clicked and typed into), a field that is no input, a disabled button.
			string[] refused = {
				"click UpsellingController.SuccessCallback true",
				"click OfflineGameOptionsViewController.SetUpUnrestricted",
				"click OptionsPlayerCell#3.ChangeType",
				"type OptionsPlayerCell#5.playerName Eve",
				"type OptionsPlayerCell#4.human true",
				"click OfflineGameOptionsViewController.SetGameType 1",
				"click OfflineGameOptionsViewController.StartGame" };
			// The shows run after all refused commands, so they read the state those commands
			// left.
			string o = Harness.RunOnce("GameOptions", refused.Concat(new[] {
				"show OptionsPlayerCell#4", "show OfflineGameOptionsViewController", "show UpsellingController" }).ToArray());
			// SetGameType 1 is left out of the error check; its effect is judged only through the
			// state read below.
			foreach (string command in refused.Where(c => !c.Contains("SetGameType")))
				Assert.StartsWith("error:", Shown(o, command));
			Assert.DoesNotContain("scene: Map", o);
			// Typing into seat 4's human field left it False, and the player count and restricted
			// flag keep their starting values.
			Assert.Equal("False", Harness.Field(Shown(o, "show OptionsPlayerCell#4"), "human"));
			string options = Shown(o, "show OfflineGameOptionsViewController");
			Assert.Equal("2", Harness.Field(options, "playerAmount"));
			Assert.Equal("True", Harness.Field(options, "restricted"));
			Assert.Equal("active=False", Harness.Field(Shown(o, "show UpsellingController"), "alertPopup"));

			// A hidden button: a free player's Show brings the upsell, and Next lies on the panel it left hidden.
			o = Harness.RunOnce("OnlineOptions", "click CreateRoomViewController.Show", "click CreateRoomViewController.Next", "show CreateRoomViewController");
			Assert.StartsWith("error:", Shown(o, "click CreateRoomViewController.Next"));
			Assert.Equal("active=False", Harness.Field(Shown(o, "show CreateRoomViewController"), "finalBoard"));
		}

		[Fact]
		public void TheNewBarOptionSwitchesTheBarsAndIsKeptForTheNextMatch()
		{
			using (Harness h = new Harness())
			{
				// One harness runs twice, so the bar choice made in the first run must still apply
				// when the second match starts.
				string o = h.Run("GameOptions",
					"click OfflineGameOptionsViewController.StartGame",
					"wait 0.5",
					"show GUIController",
					"type GameViewController.showNewGUIToggle false",
					"click GameViewController.ChangeNewGui",
					"show GUIController#0");
				Assert.Equal("active=True", Harness.Field(Shown(o, "show GUIController"), "newGUI"));
				Assert.Equal("active=False", Harness.Field(Shown(o, "show GUIController"), "oldGUI"));
				// After the toggle is set off and ChangeNewGui is clicked, the old bars show and
				// the new ones hide. The #0 form gives this show a text of its own, so After finds
				// it rather than the earlier show.
				Assert.Equal("active=True", Harness.Field(Shown(o, "show GUIController#0"), "oldGUI"));
				Assert.Equal("active=False", Harness.Field(Shown(o, "show GUIController#0"), "newGUI"));

				o = h.Run("GameOptions",
					"click OfflineGameOptionsViewController.StartGame",
					"wait 0.5",
					"show GUIController",
					"show GameViewController");
				// The second match opens with the old bars and the toggle off, the choice kept
				// from the first run.
				Assert.Equal("active=True", Harness.Field(Shown(o, "show GUIController"), "oldGUI"));
				Assert.Equal("active=False", Harness.Field(Shown(o, "show GUIController"), "newGUI"));
				Assert.Equal("isOn=False active=True", Harness.Field(Shown(o, "show GameViewController"), "showNewGUIToggle"));
			}
		}
	}
}
