/*
 * Drives the game through Harness commands and through callbacks posted onto its main thread, to
 * check a local match's flow and the rules beneath it. PlayerState, MatchState and Troops build a
 * saved match as nested Hashtables in the save format. WriteSave puts it as JSON in the harness's
 * data folder, and the menu's PlayOffline resumes it. Printed output is read back with Board, Text
 * and Harness.Field. Tests that need the live Game hand an action to WhenMatchIsUp before calling
 * Harness.Run, because that action fires only once the resumed match exists, and its results are
 * asserted after the harness is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Issues 5 and 6: a local match's flow (deal, rounds, turns, save and resume) and attacks, tried
	/// through the program's commands; plus the rules they rest on (dice, conquest and elimination,
	/// round order and seat rotation, the save/resume round trip).
	/// </summary>
	public class GameFlowTests
	{
		/// <summary>
		/// File name the program resumes from and saves to, inside the harness's data folder;
		/// WriteSave overwrites it and AssertSame's test reads it back.
		/// </summary>
		const string SAVE = "tegsavegame.teg";
		/// <summary>
		/// Board size; Troops, AllBut, TapAll and the card list all assume nation ids 0 to 49, and
		/// Board(...).Count is compared with it.
		/// </summary>
		const int NATIONS = 50;
		/// <summary>
		/// Nation ids the tests play on: attacks always go from SWEDEN into RUSSIA, and SAHARA
		/// keeps a single troop in AnaAttacks.
		/// </summary>
		const int SWEDEN = 49, RUSSIA = 48, ARGENTINA = 0, SAHARA = 16;

		// ---- a saved match, in the form Game.SaveState writes, for the program to resume ----

		static Hashtable PlayerState(string id, string name, PlayerType type, PlayerPhase phase, IEnumerable<int> nations, bool lost = false)
		{
			// colorId is parsed from the id, so ids must be numeric strings or int.Parse throws;
			// lostReason is KILLED only for a lost player, and objective, cards, reinforcements
			// and all counters start at zero.
			return new Hashtable {
				{ "colorId", int.Parse(id) }, { "playerId", id }, { "type", (int)type }, { "name", name },
				{ "phase", (int)phase }, { "objectiveId", 0 }, { "nationsOwnedIds", new ArrayList(new List<int>(nations)) },
				{ "cardIds", new ArrayList() }, { "reinforcements", 0 }, { "numberOfConqueredNations", 0 },
				{ "numberOfConqueredNationsInGame", 0 }, { "numberOfNationsLostInGame", 0 },
				{ "numberOfTroopsKilledInGame", 0 }, { "numberOfTroopsLostInGame", 0 },
				{ "lost", lost }, { "lostReason", lost ? (int)LostReason.LOST_REASON_KILLED : 0 }, { "agressiveness", 1 }
			};
		}

		/// <summary>
		/// Seats follow the order of players; firstSeat becomes RoundFirstPlayer and activeSeat
		/// becomes ActivePlayer, both as indexes into that list.
		/// </summary>
		static Hashtable MatchState(int round, int firstSeat, int activeSeat, int[] troops, params Hashtable[] players)
		{
			// One card per nation, unheld and unused, with cardType cycling 0, 1, 2 by id (nation
			// 4 gets type 1, nation 5 type 2).
			ArrayList cards = new ArrayList();
			for (int i = 0; i < NATIONS; i++)
				cards.Add(new Hashtable { { "nationId", i }, { "cardType", i % 3 }, { "heldByPlayer", false }, { "alreadyUsed", false } });
			// HumanPlayersOnGame is counted from the players given rather than passed in, so one
			// human and one CPU yield 1.
			int humans = 0;
			foreach (Hashtable p in players)
				if ((int)p["type"] == (int)PlayerType.HUMAN_PLAYER_TYPE) humans++;
			return new Hashtable {
				{ "GameType", 0 }, { "RoundNumber", round }, { "RoundFirstPlayer", firstSeat }, { "ActivePlayer", activeSeat },
				{ "HumanPlayersOnGame", humans }, { "LastActionId", 17 }, { "Players", new ArrayList(players) },
				{ "NationTroops", new ArrayList(troops) }, { "Cards", cards }, { "CurrentCardIndex", 3 }
			};
		}

		/// <summary>
		/// Every nation gets all, then the variadic pairs override single nations: Troops(2,
		/// SWEDEN, 7, RUSSIA, 4) gives 2 everywhere, 7 on 49 and 4 on 48; an odd number of pair
		/// values makes the last t[...] lookup read past the array and throw.
		/// </summary>
		static int[] Troops(int all, params int[] nationAndTroops)
		{
			int[] t = new int[NATIONS];
			for (int i = 0; i < NATIONS; i++) t[i] = all;
			for (int i = 0; i < nationAndTroops.Length; i += 2) t[nationAndTroops[i]] = nationAndTroops[i + 1];
			return t;
		}

		/// <summary>
		/// Ids 0 to 49 in ascending order, minus those in except; AllBut() with no arguments gives
		/// all 50 nations.
		/// </summary>
		static List<int> AllBut(params int[] except)
		{
			List<int> l = new List<int>();
			for (int i = 0; i < NATIONS; i++)
				if (Array.IndexOf(except, i) < 0) l.Add(i);
			return l;
		}

		/// <summary>
		/// Must run before h.Run reaches PlayOffline, since the program reads the save only when it
		/// resumes.
		/// </summary>
		static void WriteSave(Harness h, Hashtable state)
		{
			File.WriteAllText(Path.Combine(h.DataDir, SAVE), state.toJson());
		}

		/// <summary>Ana (human) in her attack turn of the first attack round; Bot (CPU) holds Russia and Argentina.</summary>
		static Hashtable AnaAttacks(int swedenTroops, bool botKeepsArgentina = true)
		{
			// Without Argentina the Bot's only nation is Russia, so conquering Russia leaves it
			// with none, which the elimination test relies on.
			int[] bot = botKeepsArgentina ? new[] { RUSSIA, ARGENTINA } : new[] { RUSSIA };
			// Round 2 with seat 0 both first and active; only Sweden differs from one troop, so
			// Sweden is the only nation Ana can attack from.
			return MatchState(2, 0, 0, Troops(1, SWEDEN, swedenTroops),
				PlayerState("0", "Ana", PlayerType.HUMAN_PLAYER_TYPE, PlayerPhase.ATTACK, AllBut(bot)),
				PlayerState("1", "Bot", PlayerType.CPU_PLAYER_TYPE, PlayerPhase.NOTHING, bot));
		}

		// ---- reading what the program shows ----

		/// <summary>`map` lines as nationId -> (owner name, troops).</summary>
		static Dictionary<int, Tuple<string, int>> Board(string shown)
		{
			Dictionary<int, Tuple<string, int>> board = new Dictionary<int, Tuple<string, int>>();
			// One match per map line: the leading number is the nation id, owner= is the next
			// non-space run, and the greedy .* makes troops= the last one on the line; a repeated
			// id overwrites the earlier entry.
			foreach (Match m in Regex.Matches(shown, @"^(\d+) .*?owner=(\S+).*troops=(-?\d+)\s*$", RegexOptions.Multiline))
				board[int.Parse(m.Groups[1].Value)] = Tuple.Create(m.Groups[2].Value, int.Parse(m.Groups[3].Value));
			return board;
		}

		static string Text(string shown, string field)
		{
			// The field's value, or an empty string when Harness.Field finds none, must begin with
			// text="..."; the non-greedy capture ends at the first closing quote, and anything
			// else yields null.
			Match m = Regex.Match(Harness.Field(shown, field) ?? "", "^text=\"(.*?)\"");
			return m.Success ? m.Groups[1].Value : null;
		}

		/// <summary>
		/// Runs action once on the program's main thread, as soon as a match is up (Game with its players
		/// and GameViewController): how a test's own call reaches the running game.
		/// </summary>
		static void WhenMatchIsUp(Action<Game> action)
		{
			// A background thread posts a check to the main thread every 20 ms, up to 1000 times
			// (about 20 s). Several posts can be queued at once, so the done flag under gate lets
			// only the first that sees a ready match run the action, and the action runs outside
			// the lock. If no match comes up in time, the action never runs.
			bool done = false;
			object gate = new object();
			Thread poster = new Thread(() => {
				for (int i = 0; i < 1000; i++)
				{
					// Stops posting once a queued check has claimed the action.
					lock (gate) if (done) return;
					Host.Post(() => {
						Game game = Game.Instance;
						lock (gate)
						{
							// Ready means Game.Instance exists, its players are loaded and the
							// GameViewController is up.
							if (done || game == null || game.Players.Count == 0 || GameViewController.Instance == null)
								return;
							done = true;
						}
						action(game);
					});
					Thread.Sleep(20);
				}
			});
			// A background thread cannot keep the test process alive after the run ends.
			poster.IsBackground = true;
			poster.Start();
		}

		static string[] TapAll()
		{
			// "tap 0" to "tap 49", spliced whole into a command list by Cmds.
			string[] taps = new string[NATIONS];
			for (int i = 0; i < NATIONS; i++) taps[i] = "tap " + i;
			return taps;
		}

		static string[] Cmds(params object[] parts)
		{
			// Flattens strings and string arrays into one command list in order; an argument of
			// any other type fails the cast and throws.
			List<string> l = new List<string>();
			foreach (object p in parts)
			{
				if (p is string[]) l.AddRange((string[])p);
				else l.Add((string)p);
			}
			return l.ToArray();
		}

		// ---- issue 5: the jobs ----

		[Fact]
		public void LocalMatchStartsDealtAndTheHumanPlacesFiveThenThree()
		{
			// The harness is disposed at the end of the block, and every Run inside it shares its
			// data folder and prefs.
			using (Harness h = new Harness())
			{
				// Seat 0 human (Red), seat 1 and seat 2 computers.
				string o = h.Run("GameOptions", Cmds(
					"click OptionsPlayerCell#2.ChangeType", "click OptionsPlayerCell#2.ChangeType",
					"click OfflineGameOptionsViewController.StartGame", "wait 0.3", "map",
					"show PlayerInBanner#0", "show PlayerInBanner#1", "show PlayerInBanner#2",
					"wait 6", "show GameViewController", TapAll(),
					"click GameViewController.AddTroop", "click GameViewController.AddTroop", "click GameViewController.AddTroop",
					"click GameViewController.AddTroop", "click GameViewController.AddTroop", "click GameViewController.Ok", "map",
					"show PlaceTroopTool", "wait 12", "show GameViewController", TapAll(),
					"click GameViewController.AddTroop", "click GameViewController.AddTroop", "click GameViewController.AddTroop",
					"click GameViewController.AddTroop", "click GameViewController.Ok", "map"));
				// Any exception the program prints fails the test, whatever else matches.
				Assert.DoesNotContain("exception", o.ToLowerInvariant());

				// Harness.After without an offset gives the first map, printed right after the
				// deal and before any placement.
				Dictionary<int, Tuple<string, int>> dealt = Board(Harness.After(o, "map"));
				Assert.Equal(NATIONS, dealt.Count);
				HashSet<string> owners = new HashSet<string>();
				foreach (Tuple<string, int> n in dealt.Values) { owners.Add(n.Item1); Assert.True(n.Item2 >= 1); }
				Assert.Equal(3, owners.Count);
				// Each banner row shows its own seat position.
				foreach (int i in new[] { 0, 1, 2 })
					Assert.Contains("position: " + i, Harness.After(o, "show PlayerInBanner#" + i));
				// The ring is lit on the row of the player whose turn it is, and on no other.
				Assert.Single(new[] { 0, 1, 2 }, i => Harness.Field(Harness.After(o, "show PlayerInBanner#" + i), "ring").StartsWith("sprite='ringOn'"));
				// The placement's end removed the selected nation's glow: the tool's field points at a destroyed object.
				Assert.Equal("null (destroyed)", Harness.Field(Harness.After(o, "show PlaceTroopTool"), "selectedNationGlow"));

				// Red's troops right after each placement: one per nation plus 5, then plus 8.
				int first = o.IndexOf("> click GameViewController.Ok", StringComparison.Ordinal);
				// The second Ok is searched for only past the first one, so the two offsets mark
				// the two placements in order.
				int second = o.IndexOf("> click GameViewController.Ok", first + 1, StringComparison.Ordinal);
				// The first GameViewController shown offers 5 units, and the one shown after the
				// first Ok offers 3.
				Assert.Equal("5", Text(Harness.After(o, "show GameViewController"), "AvailableUnits"));
				Assert.Equal("3", Text(Harness.After(o, "show GameViewController", first), "AvailableUnits"));
				// No attack happens between placements, so Red's nation count n stays fixed: with
				// n = 17, its troops are 22 after the first Ok (17 + 5) and 25 after the second
				// (17 + 8, the 3 added to the 5).
				foreach (Tuple<int, int> check in new[] { Tuple.Create(first, 5), Tuple.Create(second, 8) })
				{
					int nations = 0, troops = 0;
					foreach (Tuple<string, int> n in Board(Harness.After(o, "map", check.Item1)).Values)
						if (n.Item1 == "Red") { nations++; troops += n.Item2; }
					Assert.Equal(nations + check.Item2, troops);
				}
			}
		}

		[Fact]
		public void QuitSavingThenPlayOfflineResumesTheSameBoardAndTurnAndQuitWithoutSavingOpensGameOptions()
		{
			using (Harness h = new Harness())
			{
				// Two seats: the human's round-0 turn comes within the wait; while it lasts nothing moves.
				string o = h.Run("GameOptions",
					"click OfflineGameOptionsViewController.StartGame", "wait 5", "map", "show GameViewController",
					"click GameViewController.QuitSaving", "wait 0.5", "click MainMenuViewController.PlayOffline", "wait 0.5",
					"map", "show GameViewController", "show PlayerInBanner#0", "show PlayerInBanner#1");
				// Output past the QuitSaving click belongs to the menu and to the resumed match.
				int quit = o.IndexOf("> click GameViewController.QuitSaving", StringComparison.Ordinal);
				Assert.Contains("scene: Menu", o.Substring(quit));
				// before is the first map; after is the first map past the quit, which is the
				// resumed board.
				string before = Harness.After(o, "map"), after = Harness.After(o, "map", quit);
				Assert.Equal(NATIONS, Board(before).Count);
				// Both boards are read from printed lines, so owner names and troop counts must
				// match nation by nation.
				Assert.Equal(Board(before), Board(after));
				Assert.Equal("5", Text(Harness.After(o, "show GameViewController"), "AvailableUnits"));
				// The resumed turn still offers the 5 units it had at the quit.
				Assert.Equal("5", Text(Harness.After(o, "show GameViewController", quit), "AvailableUnits"));
				// The resumed banner marks the round's last seat (round 0 opens with seat 0: seat 1 closes it).
				Assert.Equal("active=False", Harness.Field(Harness.After(o, "show PlayerInBanner#0", quit), "Last"));
				Assert.Equal("active=True", Harness.Field(Harness.After(o, "show PlayerInBanner#1", quit), "Last"));

				// A second run on the same harness resumes the match saved above, then quits
				// without saving; the next PlayOffline finds no match to resume and opens
				// GameOptions.
				o = h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 0.5",
					"click GameViewController.QuitWithoutSaving", "wait 0.5", "click MainMenuViewController.PlayOffline", "wait 0.5");
				quit = o.IndexOf("> click GameViewController.QuitWithoutSaving", StringComparison.Ordinal);
				Assert.Contains("scene: Map", o.Substring(0, quit));
				Assert.Contains("scene: GameOptions", o.Substring(quit));
			}
		}

		// ---- issue 6: the jobs ----

		[Fact]
		public void HumanAttackShowsTheLossesAndAConquestOffersTheMove()
		{
			using (Harness h = new Harness())
			{
				// Every later Run on this harness resumes the save that the previous run left on
				// exit, so the board carries over from one attempt to the next.
				WriteSave(h, AnaAttacks(30));
				// Expected Sweden count: each run's exit saves the match, so a lost attempt leaves
				// one troop fewer for the next.
				int sweden = 30;
				bool conquered = false;
				// A 3-against-1 roll can fail, so up to 12 attempts are made, each costing Sweden
				// one troop (30 leaves room for all of them).
				for (int attempt = 0; attempt < 12 && !conquered; attempt++)
				{
					string o = h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 0.3",
						"tap " + SAHARA, "show AttackNationTool", "show GameViewController",
						"tap " + SWEDEN, "tap " + RUSSIA, "click GameViewController.doAction", "wait 0.2",
						"map", "show GameViewController", "show DiceDeckViewController");
					Assert.DoesNotContain("exception", o.ToLowerInvariant());

					// A nation with one troop selects nothing.
					Assert.Equal("null", Harness.Field(Harness.After(o, "show AttackNationTool"), "nationToAttack"));
					Assert.Equal("active=False", Harness.Field(Harness.After(o, "show GameViewController"), "ataque"));

					Dictionary<int, Tuple<string, int>> board = Board(Harness.After(o, "map"));
					// The GameViewController shown after the map command, that is, after the
					// attack.
					string shown = Harness.After(o, "show GameViewController", o.IndexOf("> map", StringComparison.Ordinal));
					Assert.Equal("active=True", Harness.Field(Harness.After(o, "show DiceDeckViewController"), "deck"));
					// Either branch leaves Sweden one troop lower: on a conquest that troop moves
					// into Russia, and otherwise it is the attacker's loss.
					if (board[RUSSIA].Item1 == "Ana")
					{
						conquered = true;
						Assert.Equal(1, board[RUSSIA].Item2);
						Assert.Equal(sweden - 1, board[SWEDEN].Item2);
						Assert.StartsWith("MoveTroopTool", Harness.Field(shown, "playerTool"));
						// After the conquest the move tool offers 2 more troops to shift from
						// Sweden.
						Assert.Equal("2", Text(shown, "RegroupAvailableUnits"));
					}
					else
					{
						// 3 dice against 1: one pair, lost by the attacker.
						Assert.Equal("Bot", board[RUSSIA].Item1);
						Assert.Equal(1, board[RUSSIA].Item2);
						Assert.Equal(sweden - 1, board[SWEDEN].Item2);
						sweden--;
					}
				}
				Assert.True(conquered);
			}
		}

		[Fact]
		public void WithShowDiceOffTheDiceStayHidden()
		{
			using (Harness h = new Harness())
			{
				WriteSave(h, AnaAttacks(30));
				// Prefs are set before the run, so the resumed match starts with the dice
				// animation off.
				h.SetPrefs(() => PlayerPrefs.SetInt("showDice", 0));
				string o = h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 0.3",
					"tap " + SWEDEN, "tap " + RUSSIA, "click GameViewController.doAction", "wait 0.2",
					"map", "show DiceDeckViewController");
				// One attack costs Sweden a troop on either outcome (moved on a win, lost
				// otherwise), 30 to 29, which shows that the attack did happen.
				Assert.Equal(29, Board(Harness.After(o, "map"))[SWEDEN].Item2);
				Assert.Equal("active=False", Harness.Field(Harness.After(o, "show DiceDeckViewController"), "deck"));
			}
		}

		// ---- the rules ----

		[Fact]
		public void DiceAreOnePerTroopUpToThreeSortedAndTiesGoToTheDefender()
		{
			// Filled on the main thread inside the posted action and read only after the harness
			// is disposed; the lock guards the adds.
			List<Tuple<int, int, Hashtable>> rolls = new List<Tuple<int, int, Hashtable>>();
			using (Harness h = new Harness())
			{
				WriteSave(h, AnaAttacks(30));
				WhenMatchIsUp(game => {
					Player ana = game.GetActivePlayer();
					Nation from = game.map.nations[SWEDEN], to = game.map.nations[RUSSIA];
					// Attacker troops cycle 2 to 5 and defender troops 1 to 4 over all 16
					// pairings: i = 5 gives 3 against 2, and i = 15 gives 5 against 4.
					for (int i = 0; i < 600; i++)
					{
						from.Troops = 2 + i % 4;
						to.Troops = 1 + (i / 4) % 4;
						AttackAction a = ActionFactory.Instance.CreateAttackAction(ana, from, to);
						lock (rolls) rolls.Add(Tuple.Create(from.Troops, to.Troops, a.SaveState()));
						// Each created action is destroyed at once, so 600 of them do not pile up
						// in the scene.
						UnityEngine.Object.Destroy(a.gameObject);
					}
				});
				// The one-second wait gives the posted action time to run before the program ends.
				h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 1");
			}
			Assert.Equal(600, rolls.Count);
			int ties = 0;
			foreach (Tuple<int, int, Hashtable> r in rolls)
			{
				List<int> a = new List<int>(), d = new List<int>();
				foreach (object x in (ArrayList)r.Item3["AttackingDice"]) a.Add((int)x);
				foreach (object x in (ArrayList)r.Item3["DefendingDice"]) d.Add((int)x);
				// Attacker dice are troops minus one, capped at 3 (2 troops roll 1 die, 5 roll 3);
				// defender dice are troops capped at 3.
				Assert.Equal(Math.Min(r.Item1 - 1, 3), a.Count);
				Assert.Equal(Math.Min(r.Item2, 3), d.Count);
				foreach (List<int> dice in new[] { a, d })
					for (int i = 0; i < dice.Count; i++)
					{
						Assert.InRange(dice[i], 1, 6);
						// Both lists must be sorted highest first, which the pairwise comparison
						// below depends on.
						if (i > 0) Assert.True(dice[i - 1] >= dice[i]);
					}
				int aLoss = 0, dLoss = 0;
				// Dice are paired from the top and only as many pairs as the shorter list: a =
				// [6,4,2] against d = [4,4] gives one loss each, the 4-4 tie going to the
				// attacker's losses.
				for (int i = 0; i < Math.Min(a.Count, d.Count); i++)
				{
					if (a[i] > d[i]) dLoss++; else aLoss++;
					if (a[i] == d[i]) ties++;
				}
				Assert.Equal(aLoss, (int)r.Item3["AttackingLosses"]);
				Assert.Equal(dLoss, (int)r.Item3["DefendingLosses"]);
			}
			// At least one tie across 600 rolls shows that the tie branch was actually exercised.
			Assert.True(ties > 0);
		}

		[Fact]
		public void ConqueringTheLastNationEliminatesThePlayerAndEndsTheMatchOnce()
		{
			// Captured on the main thread and inspected after the harness closes, when the program
			// no longer changes it.
			Game game = null;
			int finishedEvents = 0;
			using (Harness h = new Harness())
			{
				// Sweden holds 10 and the Bot owns only Russia, so one conquest removes its last
				// nation.
				WriteSave(h, AnaAttacks(10, false));
				WhenMatchIsUp(g => {
					game = g;
					// Counts finish events, so ending the match twice would show up as 2.
					g.OnGameDidFinishEvent += x => finishedEvents++;
					Player ana = g.GetActivePlayer();
					// As a received attack is applied: the outcome given, the action queued on its player.
					ana.AddActionToQueue(ActionFactory.Instance.CreateAttackActionWithOutcome(ana,
						g.map.nations[SWEDEN], g.map.nations[RUSSIA], 0, 1, new List<int> { 6, 5, 4 }, new List<int> { 3 }));
				});
				string o = h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 1", "map");
				Dictionary<int, Tuple<string, int>> board = Board(Harness.After(o, "map"));
				// Russia's single troop is killed and one troop moves in from Sweden, which drops
				// from 10 to 9.
				Assert.Equal(Tuple.Create("Ana", 1), board[RUSSIA]);
				Assert.Equal(Tuple.Create("Ana", 9), board[SWEDEN]);
			}
			Player ana2 = game.GetPlayerWithId("0"), bot = game.GetPlayerWithId("1");
			Nation russia = game.map.nations[RUSSIA];
			Assert.Contains(russia, ana2.NationsOwned);
			Assert.Empty(bot.NationsOwned);
			Assert.Equal(1, ana2.NumberOfConqueredNationsInGame);
			Assert.Equal(1, ana2.NumberOfTroopsKilledInGame);
			Assert.Equal(1, bot.NumberOfNationsLostInGame);
			Assert.Same(russia, ana2.LastConqueredNation);
			Assert.Contains(ana2, bot.attackedByInTurn);
			Assert.True(bot.Lost);
			Assert.Equal(LostReason.LOST_REASON_KILLED, bot.LostReason);
			Assert.Same(ana2, bot.killer);
			Assert.True(game.Finished);
			Assert.Same(ana2, game.winner);
			// The finish event fires exactly once for one match end.
			Assert.Equal(1, finishedEvents);
		}

		[Fact]
		public void AnEffectAddedAfterAnotherHasEndedLeavesTheLiveOnesToEnd()
		{
			// Filled by the posted action; each new Image starts opaque white, so an alpha of 0
			// afterwards shows its fade ran to the end.
			UnityEngine.UI.Image[] fading = new UnityEngine.UI.Image[3];
			using (Harness h = new Harness())
			{
				WriteSave(h, AnaAttacks(30));
				// Two fades, the first the shorter; the frame after it ends, a third is added.
				WhenMatchIsUp(g => {
					for (int i = 0; i < fading.Length; i++)
						fading[i] = new GameObject("Fading" + i).AddComponent<UnityEngine.UI.Image>();
					// The third fade is added through Host.Post from the first fade's completion
					// callback, not inside that callback.
					EffectManager.instance.AddEffect(new FadeEffect(0, 0.1f, fading[0],
						() => Host.Post(() => EffectManager.instance.AddEffect(new FadeEffect(0, 0.5f, fading[2])))));
					EffectManager.instance.AddEffect(new FadeEffect(0, 0.5f, fading[1]));
				});
				h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 1.5");
			}
			// A live fade left unfinished by the late addition would keep a nonzero alpha.
			foreach (UnityEngine.UI.Image image in fading)
				Assert.Equal(0f, image.color.a);
		}

		[Fact]
		public void TurnsFollowTheSeatsAndEachRoundStartsOneSeatLaterSkippingLosers()
		{
			// Runs once with every seat in play and once with seat 1 already lost.
			foreach (bool seat1Lost in new[] { false, true })
			{
				List<string> turns = new List<string>();
				string o;
				using (Harness h = new Harness())
				{
					// Round 0 opens at seat 0 with A in reinforcements and owning every nation; B
					// and C own nothing.
					WriteSave(h, MatchState(0, 0, 0, Troops(1),
						PlayerState("0", "A", PlayerType.HUMAN_PLAYER_TYPE, PlayerPhase.REINFORCEMENTS, AllBut(), false),
						PlayerState("1", "B", PlayerType.HUMAN_PLAYER_TYPE, PlayerPhase.NOTHING, new int[0], seat1Lost),
						PlayerState("2", "C", PlayerType.HUMAN_PLAYER_TYPE, PlayerPhase.NOTHING, new int[0], false)));
					// Subscribed only after the match is up, so A's round-0 turn, already running
					// at resume, is never recorded.
					WhenMatchIsUp(g => {
						foreach (Player p in g.Players)
							p.OnPlayerDidStartTurnEvent += x => { lock (turns) turns.Add(x.playerName + g.RoundNumber); };
					});
					List<string> cmds = new List<string> { "click MainMenuViewController.PlayOffline", "wait 1" };
					// Each click ends the current turn, giving 7 recorded starts.
					for (int i = 0; i < 7; i++) cmds.Add("click GameViewController.EndLocalPlayerTurn");
					cmds.AddRange(new[] { "show PlayerInBanner#0", "show PlayerInBanner#1", "show PlayerInBanner#2" });
					o = h.Run("Menu", cmds.ToArray());
				}
				// Each round opens at the next living seat after the previous round's first. All
				// seats: 0, 1, 2 give B0 C0, then B1 C1 A1, then C2 A2. Seat 1 lost: 0, then 2,
				// then 0, then 2 give C0, C1 A1, A2 C2, C3 A3.
				if (!seat1Lost)
				{
					Assert.Equal(new[] { "B0", "C0", "B1", "C1", "A1", "C2", "A2" }, turns.ToArray());
					// Round 2 opened at seat 2, so seat 1 closes it.
					Assert.Equal("active=True", Harness.Field(Harness.After(o, "show PlayerInBanner#1"), "Last"));
					Assert.Equal("active=False", Harness.Field(Harness.After(o, "show PlayerInBanner#2"), "Last"));
				}
				else
				{
					Assert.Equal(new[] { "C0", "C1", "A1", "A2", "C2", "C3", "A3" }, turns.ToArray());
					// Round 3 opened at seat 2, so seat 0 closes it.
					Assert.Equal("active=True", Harness.Field(Harness.After(o, "show PlayerInBanner#0"), "Last"));
				}
			}
		}

		[Fact]
		public void ASavedMatchResumesAndSavesBackTheSame()
		{
			using (Harness h = new Harness())
			{
				// Round 5, first seat 1, active seat 2, B lost, C human in the fortify phase;
				// Sweden 7, Russia 4, every other nation 2.
				Hashtable state = MatchState(5, 1, 2, Troops(2, SWEDEN, 7, RUSSIA, 4),
					PlayerState("0", "A", PlayerType.CPU_PLAYER_TYPE, PlayerPhase.NOTHING, new[] { RUSSIA, ARGENTINA }),
					PlayerState("1", "B", PlayerType.CPU_PLAYER_TYPE, PlayerPhase.NOTHING, new int[0], true),
					PlayerState("2", "C", PlayerType.HUMAN_PLAYER_TYPE, PlayerPhase.FORTIFY, AllBut(RUSSIA, ARGENTINA)));
				((Hashtable)((ArrayList)state["Players"])[2])["cardIds"] = new ArrayList { 5, 9 };
				((Hashtable)((ArrayList)state["Cards"])[5])["heldByPlayer"] = true;
				((Hashtable)((ArrayList)state["Cards"])[9])["heldByPlayer"] = true;
				((Hashtable)((ArrayList)state["Players"])[2])["lastConqueredNation"] = SWEDEN;
				WriteSave(h, state);
				// Serialised before the run, so the comparison uses exactly what was written.
				string written = state.toJson();

				// The end of input quits the program, which saves the match again.
				string o = h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 0.5", "map");
				Assert.Equal(Tuple.Create("A", 4), Board(Harness.After(o, "map"))[RUSSIA]);
				Assert.Equal(Tuple.Create("C", 7), Board(Harness.After(o, "map"))[SWEDEN]);
				// Both sides are parsed from JSON, so numbers are compared in the same form.
				Hashtable expected = written.hashtableFromJson();
				Hashtable saved = File.ReadAllText(Path.Combine(h.DataDir, SAVE)).hashtableFromJson();
				AssertSame(expected, saved, "");
			}
		}

		static void AssertSame(object expected, object actual, string path)
		{
			// Walks both trees together: Hashtables must have equal key sets (which catches extra
			// keys too) and equal values per key, ArrayLists equal length and equal items in
			// order, and leaves equal invariant-culture strings, so that 5 as int and 5 as long
			// compare equal. path names the failing spot, such as .Players[2].cardIds[0].
			if (expected is Hashtable)
			{
				Hashtable e = (Hashtable)expected, a = (Hashtable)actual;
				Assert.True(a != null, path + " missing");
				Assert.Equal(new SortedSet<string>(Keys(e)), new SortedSet<string>(Keys(a)));
				foreach (DictionaryEntry kv in e)
					AssertSame(kv.Value, a[kv.Key], path + "." + kv.Key);
			}
			else if (expected is ArrayList)
			{
				ArrayList e = (ArrayList)expected, a = (ArrayList)actual;
				Assert.True(a != null && a.Count == e.Count, path + " count");
				for (int i = 0; i < e.Count; i++)
					AssertSame(e[i], a[i], path + "[" + i + "]");
			}
			else
			{
				Assert.True(Convert.ToString(expected, System.Globalization.CultureInfo.InvariantCulture) ==
					Convert.ToString(actual, System.Globalization.CultureInfo.InvariantCulture), path + ": " + expected + " != " + actual);
			}
		}

		static IEnumerable<string> Keys(Hashtable h)
		{
			// Keys must all be strings; any other key makes the cast throw.
			foreach (object k in h.Keys) yield return (string)k;
		}
	}
}
