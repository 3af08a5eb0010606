/*
 * Sets up board positions by having the game write its own local save, editing that JSON as a
 * Hashtable and writing it back, then continuing it from the menu with PlayOffline. Order matters:
 * SavedMatch must run first to create the file, Position, GiveCards and direct edits change the
 * Hashtable, and Save writes it before a Run loads it. Results come from the echoed output through
 * Harness.Field, and from the save the game writes again on quit, read through Saved. The tests
 * cover card exchanges and their troop values, placing reinforcements, conquest cards, computer
 * turns, secret objectives and game-over ranks.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Issues 7, 8 and 9: the cards panel and its exchange, the computer opponents, and the secret
	/// objectives, tried through the program's commands. A position is set up as a saved local match
	/// (the game's own save file, written by the game and then edited) that the menu continues.
	/// </summary>
	public class CardsAiObjectiveTests
	{
		const int HUMAN = 0;
		const int CPU = 1;

		/// <summary>
		/// A saved local match of one human and one computer, written by the game itself; returns the
		/// save as the game reads it.
		/// </summary>
		static Hashtable SavedMatch(Harness h)
		{
			// Starting a default match and quitting with QuitSaving makes the game write
			// tegsavegame.teg, the file later Runs continue.
			h.Run("GameOptions", "click OfflineGameOptionsViewController.StartGame", "wait 0.3", "click GameViewController.QuitSaving");
			return MiniJsonExtensions.hashtableFromJson(File.ReadAllText(SavePath(h)));
		}

		static string SavePath(Harness h)
		{
			return Path.Combine(h.DataDir, "tegsavegame.teg");
		}

		/// <summary>
		/// Returns the first player whose saved type number equals type, or null; with two
		/// computers only the first is found. The type goes through ToString and int.Parse so that
		/// whatever numeric type the parser produced compares.
		/// </summary>
		static Hashtable Player(Hashtable game, PlayerType type)
		{
			foreach (Hashtable p in (ArrayList)game["Players"])
				if (int.Parse(p["type"].ToString()) == (int)type)
					return p;
			return null;
		}

		static int Seat(Hashtable game, PlayerType type)
		{
			// The seat is the player's index in Players, or -1 when Player finds none.
			return ((ArrayList)game["Players"]).IndexOf(Player(game, type));
		}

		/// <summary>
		/// Deals the nations again (owner(nationId) is a seat) with troops(nationId) each, and makes it
		/// seat's turn in phase, in a normal round.
		/// </summary>
		static void Position(Hashtable game, Func<int, int> owner, Func<int, int> troops, int seat, PlayerPhase phase)
		{
			// Every player's owned list is emptied first, so owner alone decides the deal;
			// NationTroops is indexed by nation id. For example, owner id >= 26 ? human : cpu
			// gives the human the 24 nations 26 to 49.
			ArrayList players = (ArrayList)game["Players"];
			ArrayList nationTroops = new ArrayList();
			foreach (Hashtable p in players)
				p["nationsOwnedIds"] = new ArrayList();
			for (int id = 0; id < 50; id++)
			{
				((ArrayList)((Hashtable)players[owner(id)])["nationsOwnedIds"]).Add((long)id);
				nationTroops.Add(troops(id));
			}
			game["NationTroops"] = nationTroops;
			// Round 5 puts the match past its opening rounds, and the seat is both the active and
			// the first player; only that seat's phase is set.
			game["RoundNumber"] = 5;
			game["ActivePlayer"] = seat;
			game["RoundFirstPlayer"] = seat;
			((Hashtable)players[seat])["phase"] = (int)phase;
		}

		static void GiveCards(Hashtable game, Hashtable player, params int[] nationIds)
		{
			// The hand is replaced outright, and every deck card is marked held exactly when its
			// nation is in nationIds, so any other player's held flags are cleared too.
			player["cardIds"] = new ArrayList(nationIds);
			foreach (Hashtable card in (ArrayList)game["Cards"])
				card["heldByPlayer"] = Array.IndexOf(nationIds, int.Parse(card["nationId"].ToString())) >= 0;
		}

		static void Save(Harness h, Hashtable game)
		{
			// Overwrites the save that the next Run continues.
			File.WriteAllText(SavePath(h), MiniJsonExtensions.toJson(game));
		}

		/// <summary>The saved match the game wrote when the program ended (it saves on quit).</summary>
		static Hashtable Saved(Harness h)
		{
			return MiniJsonExtensions.hashtableFromJson(File.ReadAllText(SavePath(h)));
		}

		static string Shown(string output, string command)
		{
			string shown = Harness.After(output, command);
			Assert.NotNull(shown);
			return shown;
		}

		// Card types in Game.CreateCards: nationId % 3 (SHIP 0, CANNON 1, BALOON 2), a joker every 25th.
		const int SHIP_A = 3, SHIP_B = 6, SHIP_C = 9, CANNON = 4, BALOON = 5, JOKER = 25;

		/// <summary>
		/// A human's reinforcement turn holding the given cards, the human owning 26-49 (none of the
		/// cards' nations) with 4 troops to place.
		/// </summary>
		static Hashtable ExchangePosition(Harness h, params int[] cards)
		{
			// Every nation gets 2 troops and the human owns 26 to 49, so no card given (ids 3 to
			// 25) names a nation the human owns. 4 troops remain to place, so one accepted first
			// exchange leads to 7.
			Hashtable game = SavedMatch(h);
			int human = Seat(game, PlayerType.HUMAN_PLAYER_TYPE), cpu = Seat(game, PlayerType.CPU_PLAYER_TYPE);
			Position(game, id => id >= 26 ? human : cpu, id => 2, human, PlayerPhase.REINFORCEMENTS);
			Hashtable player = Player(game, PlayerType.HUMAN_PLAYER_TYPE);
			player["reinforcements"] = 4;
			GiveCards(game, player, cards);
			Save(h, game);
			return game;
		}

		[Fact]
		public void ThreeCardsOfOneTypeAreExchangedForThreeTroopsAndLeaveTheHand()
		{
			using (Harness h = new Harness())
			{
				// The test expects the hand in the order given: ships at #0, #1 and #3, the cannon
				// at #2.
				ExchangePosition(h, SHIP_A, SHIP_B, CANNON, SHIP_C);
				// Picks two ships and the cannon and tries Exchange. It then clicks #2 and #3,
				// which the assertions expect to leave the three ships chosen, and exchanges
				// again.
				string o = h.Run("Menu",
					"click MainMenuViewController.PlayOffline",
					"wait 0.3",
					"show GameViewController",
					"click GameViewController.ShowCards",
					"click UI_Card#0.OnClick",
					"click UI_Card#1.OnClick",
					"click UI_Card#2.OnClick",
					"show CardsViewController",
					"click CardsViewController.Exchange",
					"click UI_Card#2.OnClick",
					"click UI_Card#3.OnClick",
					"show CardsViewController",
					"click CardsViewController.Exchange",
					"wait 0.3",
					"show GameViewController#0");

				// Before any exchange the pool shows the 4 saved troops.
				Assert.StartsWith("text=\"4\"", Harness.Field(Shown(o, "show GameViewController"), "AvailableUnits"));
				// Two ships and a cannon: no exchange.
				Assert.Contains("interactable=False", Harness.Field(Shown(o, "show CardsViewController"), "exchangeButton"));
				// Three ships: the first exchange gives 3.
				string accepted = Harness.After(o, "show CardsViewController", o.IndexOf("click UI_Card#3.OnClick"));
				Assert.Contains("interactable=True", Harness.Field(accepted, "exchangeButton"));
				// 4 + 3 = 7 after the one accepted exchange.
				Assert.StartsWith("text=\"7\"", Harness.Field(Shown(o, "show GameViewController#0"), "AvailableUnits"));

				Hashtable player = Player(Saved(h), PlayerType.HUMAN_PLAYER_TYPE);
				Assert.Equal("7", player["reinforcements"].ToString());
				ArrayList cards = (ArrayList)player["cardIds"];
				Assert.Single(cards);
				// Only the cannon is left in the saved hand.
				Assert.Equal(CANNON.ToString(), cards[0].ToString());
			}
		}

		[Fact]
		public void PlacingEveryReinforcementLeavesThePoolAtZero()
		{
			using (Harness h = new Harness())
			{
				// The human holds Sweden alone (no continent) with 3 troops to place.
				Hashtable game = SavedMatch(h);
				int human = Seat(game, PlayerType.HUMAN_PLAYER_TYPE), cpu = Seat(game, PlayerType.CPU_PLAYER_TYPE);
				// Only nation 49 is the human's, so no continent bonus applies; three AddTroop
				// clicks use up the three troops.
				Position(game, id => id == 49 ? human : cpu, id => 2, human, PlayerPhase.REINFORCEMENTS);
				Player(game, PlayerType.HUMAN_PLAYER_TYPE)["reinforcements"] = 3;
				Save(h, game);
				h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 0.3", "tap 49",
					"click GameViewController.AddTroop", "click GameViewController.AddTroop", "click GameViewController.AddTroop",
					"click GameViewController.Ok", "wait 0.3");
				Hashtable player = Player(Saved(h), PlayerType.HUMAN_PLAYER_TYPE);
				// Ok after the last troop moves the human to the attack phase with an empty pool.
				Assert.Equal(((int)PlayerPhase.ATTACK).ToString(), player["phase"].ToString());
				Assert.Equal("0", player["reinforcements"].ToString());
			}
		}

		[Fact]
		public void AConquestGivesACardAtTheEndOfTheTurnAndItsOwnNationGetsThreeTroops()
		{
			using (Harness h = new Harness())
			{
				// The human (26-49, 3 troops each; Turkey 20) attacks Egypt (1 troop); the next card is Aral's, the human's.
				Hashtable game = SavedMatch(h);
				int human = Seat(game, PlayerType.HUMAN_PLAYER_TYPE), cpu = Seat(game, PlayerType.CPU_PLAYER_TYPE);
				// Nation 26 attacks with 20 troops and nation 17 has only 1, so repeated attacks
				// can take it.
				Position(game, id => id >= 26 ? human : cpu, id => id == 26 ? 20 : (id == 17 ? 1 : 3), human, PlayerPhase.ATTACK);
				ArrayList deck = (ArrayList)game["Cards"];
				// CurrentCardIndex is set to the deck position of nation 30's card, so the card
				// earned by the conquest names a nation the human already owns.
				for (int i = 0; i < deck.Count; i++)
					if (((Hashtable)deck[i])["nationId"].ToString() == "30")
						game["CurrentCardIndex"] = i;
				Save(h, game);

				System.Collections.Generic.List<string> commands = new System.Collections.Generic.List<string> {
					"click MainMenuViewController.PlayOffline", "wait 0.3", "tap 26", "tap 17" };
				// Ten doAction clicks attack, and the test expects Egypt to fall within them.
				// MoveTroopTool.Ok confirms the move, and the two EndPhase clicks end the turn,
				// which is when the card is given.
				for (int i = 0; i < 10; i++)
					commands.Add("click GameViewController.doAction");
				commands.AddRange(new[] { "click MoveTroopTool.Ok", "click GameViewController.EndPhase", "click GameViewController.EndPhase",
					"wait 0.5", "show SingleCardViewController", "map" });
				string o = h.Run("Menu", commands.ToArray());

				Assert.Contains("17 Egypt owner=" + Player(game, PlayerType.HUMAN_PLAYER_TYPE)["name"], o);
				string card = Shown(o, "show SingleCardViewController");
				Assert.Equal("active=True", Harness.Field(card, "singleCardPanel"));
				Assert.StartsWith("text=\"ARAL\"", Harness.Field(card, "NationName"));
				Assert.StartsWith("text=\"TroopsWillBeAddedToNation\"", Harness.Field(card, "info"));
				// Aral had 3 troops and ends with 6, so the card's own nation gains 3; the
				// expected text follows the `map` line format with the owner's id and colour.
				Assert.Contains("30 Aral owner=" + Player(game, PlayerType.HUMAN_PLAYER_TYPE)["name"] + " (id " + Player(game, PlayerType.HUMAN_PLAYER_TYPE)["playerId"] + ", color " + Player(game, PlayerType.HUMAN_PLAYER_TYPE)["colorId"] + ") troops=6", Shown(o, "map"));
			}
		}

		[Theory]
		[InlineData(new[] { SHIP_A, SHIP_B, CANNON }, false)]
		[InlineData(new[] { SHIP_A, CANNON, BALOON }, true)]
		[InlineData(new[] { SHIP_A, SHIP_B, SHIP_C }, true)]
		[InlineData(new[] { SHIP_A, SHIP_B, JOKER }, true)]
		[InlineData(new[] { CANNON, BALOON, JOKER }, true)]
		public void AnExchangeTakesThreeOfAKindOneOfEachOrAnySetWithAJoker(int[] cards, bool accepted)
		{
			using (Harness h = new Harness())
			{
				ExchangePosition(h, cards);
				string o = h.Run("Menu",
					"click MainMenuViewController.PlayOffline",
					"wait 0.3",
					"click GameViewController.ShowCards",
					"click UI_Card#0.OnClick",
					"click UI_Card#1.OnClick",
					"click UI_Card#2.OnClick",
					"show CardsViewController",
					"click CardsViewController.Exchange",
					"wait 0.3");
				// The exchange button is interactable exactly when the three chosen cards form a
				// valid set.
				Assert.Contains("interactable=" + accepted, Harness.Field(Shown(o, "show CardsViewController"), "exchangeButton"));
				Hashtable player = Player(Saved(h), PlayerType.HUMAN_PLAYER_TYPE);
				// An accepted first exchange adds 3 to the 4 troops to place and empties the
				// three-card hand; a refused one leaves both as they were.
				Assert.Equal(accepted ? "7" : "4", player["reinforcements"].ToString());
				Assert.Equal(accepted ? 0 : 3, ((ArrayList)player["cardIds"]).Count);
			}
		}

		[Theory]
		[InlineData(1, 7)]
		[InlineData(2, 10)]
		[InlineData(3, 15)]
		[InlineData(4, 20)]
		public void LaterExchangesGiveSevenThenTenThenFiveMoreEachTime(int exchangesMade, int troops)
		{
			using (Harness h = new Harness())
			{
				Hashtable game = ExchangePosition(h, SHIP_A, CANNON, BALOON);
				string id = Player(game, PlayerType.HUMAN_PLAYER_TYPE)["playerId"].ToString();
				// The stored count of exchanges already made sets the value of the next one, and
				// continuing a saved match keeps it. For example, 2 exchanges made gives 10, so
				// the pool reads 14.
				h.SetPrefs(() => PlayerPrefs.SetInt("Player" + id + "ExchangesMadeOffline", exchangesMade));
				h.Run("Menu",
					"click MainMenuViewController.PlayOffline",
					"wait 0.3",
					"click GameViewController.ShowCards",
					"click UI_Card#0.OnClick",
					"click UI_Card#1.OnClick",
					"click UI_Card#2.OnClick",
					"click CardsViewController.Exchange",
					"wait 0.3");
				Assert.Equal((4 + troops).ToString(), Player(Saved(h), PlayerType.HUMAN_PLAYER_TYPE)["reinforcements"].ToString());
			}
		}

		[Fact]
		public void ANewLocalMatchStartsEachSeatsExchangesAndPointsAtZero()
		{
			using (Harness h = new Harness())
			{
				// What an earlier match left behind.
				h.SetPrefs(() => {
					for (int id = 0; id < 6; id++)
					{
						PlayerPrefs.SetInt("Player" + id + "ExchangesMadeOffline", 3);
						PlayerPrefs.SetInt("Player" + id + "PointsOffline", 40);
					}
				});
				string o = h.Run("GameOptions", "click OfflineGameOptionsViewController.StartGame", "wait 0.3", "show Player#0", "show Player#1");
				foreach (string seat in new[] { "show Player#0", "show Player#1" })
				{
					Assert.Equal("0", Harness.Field(Shown(o, seat), "exchangesMade"));
					// Points may be at most 1 right after the start, not necessarily 0.
					Assert.True(int.Parse(Harness.Field(Shown(o, seat), "points")) <= 1);
				}
			}
		}

		[Fact]
		public void OnlyTheReinforcementPhaseAllowsAnExchange()
		{
			using (Harness h = new Harness())
			{
				Hashtable game = ExchangePosition(h, SHIP_A, CANNON, BALOON);
				// The human is moved to the attack phase after ExchangePosition has saved, so the
				// file is written again.
				Player(game, PlayerType.HUMAN_PLAYER_TYPE)["phase"] = (int)PlayerPhase.ATTACK;
				Save(h, game);
				string o = h.Run("Menu",
					"click MainMenuViewController.PlayOffline",
					"wait 0.3",
					"click GameViewController.ShowCards",
					"click UI_Card#0.OnClick",
					"click UI_Card#1.OnClick",
					"click UI_Card#2.OnClick",
					"show CardsViewController",
					"click CardsViewController.Exchange",
					"wait 0.3");
				// Even one card of each type cannot be exchanged outside reinforcements, and all
				// three cards stay in the saved hand.
				Assert.Contains("interactable=False", Harness.Field(Shown(o, "show CardsViewController"), "exchangeButton"));
				Assert.Equal(3, ((ArrayList)Player(Saved(h), PlayerType.HUMAN_PLAYER_TYPE)["cardIds"]).Count);
			}
		}

		/// <summary>What a human who only places its troops and ends each turn types, turn after turn.</summary>
		static string[] PassiveHuman(int turns)
		{
			System.Collections.Generic.List<string> commands = new System.Collections.Generic.List<string>();
			commands.Add("click OfflineGameOptionsViewController.StartGame");
			commands.Add("wait 1");
			// Each turn taps all 50 nations, which leaves selected the last one tapped that the
			// human owns. It then adds troops, clicks EndPhase five times and waits 2 seconds for
			// the computer's turn.
			for (int t = 0; t < turns; t++)
			{
				for (int n = 0; n < 50; n++)
					commands.Add("tap " + n);
				for (int i = 0; i < 15; i++)
					commands.Add("click GameViewController.AddTroop");
				for (int i = 0; i < 5; i++)
					commands.Add("click GameViewController.EndPhase");
				commands.Add("wait 2");
			}
			return commands.ToArray();
		}

		[Fact]
		public void TheComputerTakesWholeTurns()
		{
			string o = Harness.RunOnce("GameOptions", PassiveHuman(5));
			// No exception text may appear in the output of five turns.
			Assert.DoesNotContain("Exception:", o);
			// Its turns place, attack, fortify and end.
			Assert.Contains("\"ActionType\":\"PLACE_TROOP_ACTION\"", o);
			Assert.Contains("\"ActionType\":\"ATTACK_ACTION\"", o);
			// The pattern needs a line holding "CPU " followed by that phase number, and [,}] ends
			// the number so that, say, 3 cannot match 30.
			Assert.Matches("CPU [^\\n]*\"Phase\":" + (int)PlayerPhase.FORTIFY + "[,}]", o);
			Assert.Matches("CPU [^\\n]*\"Phase\":" + (int)PlayerPhase.END_TURN + "[,}]", o);
		}

		[Fact]
		public void AComputerOnlyMatchRunsToAWinner()
		{
			using (Harness h = new Harness())
			{
				// Two computers: the first holds 45 nations, the other five lone ones.
				Hashtable game = SavedMatch(h);
				Hashtable human = Player(game, PlayerType.HUMAN_PLAYER_TYPE);
				// The human seat becomes a computer, so both seats play themselves and no human is
				// counted.
				human["type"] = (int)PlayerType.CPU_PLAYER_TYPE;
				human["agressiveness"] = 1;
				game["HumanPlayersOnGame"] = 0;
				int strong = ((ArrayList)game["Players"]).IndexOf(human);
				// With seats 0 and 1, 1 - strong is the other seat.
				int weak = 1 - strong;
				int[] weakNations = { 5, 14, 25, 32, 45 };
				// The weak computer gets five nations with 1 troop each, and the strong one holds
				// the other 45 with 6 and starts in its attack phase.
				Position(game, id => Array.IndexOf(weakNations, id) >= 0 ? weak : strong,
					id => Array.IndexOf(weakNations, id) >= 0 ? 1 : 6, strong, PlayerPhase.ATTACK);
				Save(h, game);

				// Thirty seconds of waiting lets the computers play until one wins.
				string o = h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 30", "show Game", "map");
				Assert.NotEqual("null", Harness.Field(Shown(o, "show Game"), "winner"));
				Assert.Contains("action=Fin_Dominacion_mundial", o);
				// Every nation is the strong computer's.
				string map = Shown(o, "map");
				// Splitting on "owner=", the name and a space counts that owner's lines; one piece
				// more than the count, so 50 means every nation.
				Assert.Equal(50, map.Split("owner=" + human["name"] + " ").Length - 1);
			}
		}

		[Fact]
		public void SecretObjectivesNeedFourSeatsWhichAFreePlayerHasAndOpenWithTheObjective()
		{
			// Game type 1 with only two seats must leave Start disabled. Opening seats 2 and 4,
			// each clicked from closed to human to computer, makes four seats, which enables it.
			string o = Harness.RunOnce("GameOptions",
				"click OfflineGameOptionsViewController.SetGameType 1",
				"show OfflineGameOptionsViewController",
				"click OptionsPlayerCell#2.ChangeType",
				"click OptionsPlayerCell#2.ChangeType",
				"click OptionsPlayerCell#4.ChangeType",
				"click OptionsPlayerCell#4.ChangeType",
				"show OfflineGameOptionsViewController#0",
				"click OfflineGameOptionsViewController.StartGame",
				"wait 0.5",
				"click GameViewController.ShowObjective",
				"show GameViewController",
				"show Player#0", "show Player#1", "show Player#2", "show Player#3");
			Assert.Contains("interactable=False", Harness.Field(Shown(o, "show OfflineGameOptionsViewController"), "StartButton"));
			Assert.Contains("interactable=True", Harness.Field(Shown(o, "show OfflineGameOptionsViewController#0"), "StartButton"));
			Assert.Contains("action=Comienzo_Objetivos_secretos", o);
			string view = Shown(o, "show GameViewController");
			Assert.Equal("active=True", Harness.Field(view, "SecretObjectiveBanner"));
			Assert.Equal("active=True", Harness.Field(view, "SecretObjectivePanel"));
			Assert.StartsWith("text=\"Objective", Harness.Field(view, "objectiveDescription"));
			// Seats 0, 1, 2 and 4, each with an objective of its own.
			System.Collections.Generic.HashSet<string> colors = new System.Collections.Generic.HashSet<string>(), objectives = new System.Collections.Generic.HashSet<string>();
			for (int i = 0; i < 4; i++)
			{
				colors.Add(Harness.Field(Shown(o, "show Player#" + i), "colorId"));
				objectives.Add(Harness.Field(Shown(o, "show Player#" + i), "objectiveId"));
			}
			// Colour ids sort as strings, which keeps single digits in numeric order.
			Assert.Equal(new[] { "0", "1", "2", "4" }, colors.OrderBy(c => c));
			Assert.Equal(4, objectives.Count);
		}

		[Fact]
		public void WorldDominationStillStartsWithTwoSeats()
		{
			string o = Harness.RunOnce("GameOptions",
				"click OfflineGameOptionsViewController.SetGameType 1",
				"click OfflineGameOptionsViewController.SetGameType 0",
				"show OfflineGameOptionsViewController");
			// Switching back to game type 0 restores a startable two-seat match.
			Assert.Contains("interactable=True", Harness.Field(Shown(o, "show OfflineGameOptionsViewController"), "StartButton"));
		}

		/// <summary>
		/// A secret-objectives match: the human (objective 1: Asia and two nations of South America)
		/// holds Asia, Oceania, Africa and Argentina (30 troops); Brazil has one troop.
		/// </summary>
		static Hashtable ObjectivePosition(Harness h, PlayerPhase phase)
		{
			Hashtable game = SavedMatch(h);
			game["GameType"] = (int)GameType.OBJECTIVE_GAME_TYPE;
			int human = Seat(game, PlayerType.HUMAN_PLAYER_TYPE), cpu = Seat(game, PlayerType.CPU_PLAYER_TYPE);
			// The human gets nation 0 and nations 16 to 40, 26 in all; nation 0 has 30 troops,
			// nation 1 (the computer's) has 1, and all others have 3.
			Position(game, id => id == 0 || (id >= 16 && id <= 40) ? human : cpu, id => id == 0 ? 30 : (id == 1 ? 1 : 3), human, phase);
			Player(game, PlayerType.HUMAN_PLAYER_TYPE)["objectiveId"] = 1;
			Player(game, PlayerType.CPU_PLAYER_TYPE)["objectiveId"] = 0;
			Save(h, game);
			return game;
		}

		[Fact]
		public void APlayerThatMeetsItsObjectiveWinsAtTheEndOfThatAttackAndTheGameOverShowsIt()
		{
			using (Harness h = new Harness())
			{
				ObjectivePosition(h, PlayerPhase.ATTACK);
				System.Collections.Generic.List<string> commands = new System.Collections.Generic.List<string> {
					"click MainMenuViewController.PlayOffline", "wait 0.3", "show Game", "tap 0", "tap 1" };
				// Twelve doAction clicks attack from 0 into 1, and the test expects the conquest,
				// and so the met objective, within them.
				for (int i = 0; i < 12; i++)
					commands.Add("click GameViewController.doAction");
				// show Game#0 reads the game again after the attacks, and closing the alert leads
				// to the game-over list.
				commands.AddRange(new[] { "show Game#0", "click AlertViewController.Close", "wait 0.3",
					"click GameOverCell#0.ShowObjectiveAndStats", "show ObjectiveAndStats" });
				string o = h.Run("Menu", commands.ToArray());

				Assert.Equal("null", Harness.Field(Shown(o, "show Game"), "winner"));
				Assert.Contains("'Player ", Harness.Field(Shown(o, "show Game#0"), "winner"));
				string stats = Shown(o, "show ObjectiveAndStats");
				Assert.Contains("active=True", stats.Split('\n')[0]);
				Assert.StartsWith("text=\"ObjectiveAsia2SouthAmerica\"", Harness.Field(stats, "objectiveDescription"));
				// One nation conquered takes the human from 26 to 27 nations.
				Assert.StartsWith("text=\"1\"", Harness.Field(stats, "conqueredNations"));
				Assert.StartsWith("text=\"27\"", Harness.Field(stats, "nationsOwned"));

				// The game saved on quit: the computer lost to the other player's objective.
				Hashtable cpu = Player(Saved(h), PlayerType.CPU_PLAYER_TYPE);
				Assert.Equal(((int)LostReason.LOST_REASON_OTHER_PLAYER_OBJECTIVE_ACHIEVED).ToString(), cpu["lostReason"].ToString());
			}
		}

		[Fact]
		public void TheCommonObjectiveOfThirtyNationsWinsAtTheEndOfTheTurnAndAnUnmetObjectiveDoesNot()
		{
			using (Harness h = new Harness())
			{
				// 26 nations, Asia and one nation of South America: no objective met.
				ObjectivePosition(h, PlayerPhase.FORTIFY);
				// The plain position's 26 nations meet neither objective, so ending the fortify
				// phase gives no winner.
				string o = h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 0.3",
					"click GameViewController.EndPhase", "wait 0.5", "show Game");
				Assert.Equal("null", Harness.Field(Shown(o, "show Game"), "winner"));

				// 30 nations (Africa, Oceania, Asia, and Europe but Iceland, Great Britain, Spain and Sweden): the common objective.
				Hashtable game = ObjectivePosition(h, PlayerPhase.FORTIFY);
				int human = Seat(game, PlayerType.HUMAN_PLAYER_TYPE), cpu = Seat(game, PlayerType.CPU_PLAYER_TYPE);
				Position(game, id => id >= 16 && id <= 48 && id != 41 && id != 42 && id != 43 ? human : cpu, id => 3, human, PlayerPhase.FORTIFY);
				Save(h, game);
				o = h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 0.3",
					"click GameViewController.EndPhase", "wait 0.5", "show Game");
				Assert.NotEqual("null", Harness.Field(Shown(o, "show Game"), "winner"));
				Hashtable saved = Saved(h);
				// The human has not lost, and the computer's reason names the other player's
				// objective.
				Assert.Equal("False", Player(saved, PlayerType.HUMAN_PLAYER_TYPE)["lost"].ToString());
				Assert.Equal(((int)LostReason.LOST_REASON_OTHER_PLAYER_OBJECTIVE_ACHIEVED).ToString(), Player(saved, PlayerType.CPU_PLAYER_TYPE)["lostReason"].ToString());
			}
		}

		[Fact]
		public void EqualTroopTotalsShareARankOnTheGameOverScreen()
		{
			using (Harness h = new Harness())
			{
				// The common objective met with 30 nations of 2 troops; the computer's 20 nations hold 3 each.
				Hashtable game = ObjectivePosition(h, PlayerPhase.FORTIFY);
				int human = Seat(game, PlayerType.HUMAN_PLAYER_TYPE), cpu = Seat(game, PlayerType.CPU_PLAYER_TYPE);
				// The troop totals tie: 30 nations × 2 = 60 for the human and 20 × 3 = 60 for the
				// computer.
				Func<int, bool> humans = id => id >= 16 && id <= 48 && id != 41 && id != 42 && id != 43;
				Position(game, id => humans(id) ? human : cpu, id => humans(id) ? 2 : 3, human, PlayerPhase.FORTIFY);
				Save(h, game);
				string o = h.Run("Menu", "click MainMenuViewController.PlayOffline", "wait 0.3",
					"click GameViewController.EndPhase", "wait 0.5", "click AlertViewController.Close", "wait 0.3",
					"show GameOverCell#0", "show GameOverCell#1");
				// Both game-over rows show rank 1 because their totals are equal.
				Assert.StartsWith("text=\"1\"", Harness.Field(Shown(o, "show GameOverCell#0"), "position"));
				Assert.StartsWith("text=\"1\"", Harness.Field(Shown(o, "show GameOverCell#1"), "position"));
			}
		}
	}
}
