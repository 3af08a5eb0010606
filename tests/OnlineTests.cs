using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Issues 12 and 17's jobs, tried as a user would: the server stand-in (stubs/server) runs as a
	/// process on a free loopback port, and each player is a host example process of its own (its own
	/// data folder, one shared account store), pointed at the server by the proxy setting as run.sh
	/// does. Then the server-protocol branches those jobs rest on, with a plain WebSocket client.
	/// </summary>
	public class OnlineTests
	{
		// ---- the jobs ----

		[Fact]
		public void AServerForAnotherVersionEndsConnectingInTheUpdateAlert()
		{
			// The server starts with "0.9" as its client version, and a host connecting to it must
			// end in the update alert.
			using (ServerProcess server = new ServerProcess("0.9"))
			using (HostProcess a = new HostProcess(server, "a"))
			{
				// Sets the online user id directly instead of logging in, then goes online.
				a.Send("click MainMenuViewController.SetUserIdFromBrowser 42", "click MainMenuViewController.PlayOnline");
				// The alert is read only once the update message has been printed.
				a.WaitFor("NeedsToUpdate");
				string alert = a.Show("AlertViewController");
				Assert.Equal("text=\"NeedToUpdate\" active=True", Harness.Field(alert, "label"));
				Assert.Equal("active=True", Harness.Field(alert, "alertObject"));
				Assert.Equal("interactable=True active=True", Harness.Field(alert, "optionalButton"));
			}
		}

		[Fact]
		public void QuickMatchWithAComputerSeatStartsTheSameBoardOnBothHosts()
		{
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a"))
			using (HostProcess b = new HostProcess(server, "b", a.Store))
			{
				StartMatch(a, b);
				Dictionary<int, Tuple<string, int>> mapA = a.Map(), mapB = b.Map();
				Assert.Equal(50, mapA.Count);
				// Render lists every nation in id order, so the two boards must agree on every
				// owner and every troop count.
				Assert.Equal(Render(mapA), Render(mapB));
				Assert.Contains(mapA.Values, n => n.Item1 == a.UserId);
				Assert.Contains(mapA.Values, n => n.Item1 == b.UserId);
				// Computer seats own nations under ids beginning with bot_.
				Assert.Contains(mapA.Values, n => n.Item1.StartsWith("bot_"));
			}
		}

		[Fact]
		public void TheBotPlaysItsTurnsOnBothBoards()
		{
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a"))
			using (HostProcess b = new HostProcess(server, "b", a.Store))
			{
				StartMatch(a, b);
				PlayReinforcementRounds(a, b);
				// Round 2 may open with a bot's turn: b's board is compared once the relay has caught up.
				string board = Render(a.Map());
				// Each Map call is a full command round trip; a's board is read again each time
				// because a bot run on a's host may still be moving, and at most 20 rereads are
				// made.
				for (int i = 0; i < 20 && Render(b.Map()) != board; i++)
					board = Render(a.Map());
				Assert.Equal(board, Render(b.Map()));
				// The bot, run by a's host, placed its 5 + 3 reinforcements, and b's host was told.
				int placed = 0;
				// Lines beginning with ">>>>>> " (7 characters, hence Substring(7)) are messages
				// the host received, as JSON.
				foreach (string line in b.Output.Split('\n'))
				{
					if (!line.StartsWith(">>>>>> ") || !line.Contains("PLACE_TROOP_ACTION"))
						continue;
					System.Collections.Hashtable action = (System.Collections.Hashtable)MiniJsonExtensions.hashtableFromJson(line.Substring(7))["ActionData"];
					if (action["FromUserId"].ToString().StartsWith("bot_"))
					{
						foreach (object troops in (System.Collections.ArrayList)action["Troops"])
							placed += Convert.ToInt32(troops);
					}
				}
				// At least 8, the 5 and 3 reinforcements; two bot seats can place more, which is
				// why the check is not an equality.
				Assert.True(placed >= 8, "the bot placed " + placed + " troops");
			}
		}

		[Fact]
		public void AnAttackByOneHostShowsOnTheOthersMap()
		{
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a"))
			using (HostProcess b = new HostProcess(server, "b", a.Store))
			{
				StartMatch(a, b);
				PlayReinforcementRounds(a, b);
				bool attacked = false;
				// Up to 6 passes over both hosts, since only the host whose turn it is can attack.
				for (int tries = 0; tries < 6 && !attacked; tries++)
				{
					foreach (HostProcess h in new[] { a, b })
					{
						HostProcess other = h == a ? b : a;
						Dictionary<int, Tuple<string, int>> before = other.Map();
						// Picks the host's nation with the most troops, more than one, that
						// borders an enemy; most starts at 1, so one-troop nations never qualify,
						// and to ends as the last enemy neighbour in that nation's connection
						// list.
						int from = -1, to = -1, most = 1;
						foreach (KeyValuePair<int, Tuple<string, int>> n in before)
						{
							if (n.Value.Item1 != h.UserId || n.Value.Item2 <= most)
								continue;
							foreach (int c in Connections(n.Key))
							{
								if (before[c].Item1 != h.UserId)
								{
									from = n.Key;
									to = c;
									most = n.Value.Item2;
								}
							}
						}
						// This host has nothing to attack from, so the other host is tried.
						if (from < 0)
							continue;
						// Only output the other host prints after this point can count as the
						// relayed attack.
						int mark = other.Output.Length;
						h.Send("tap " + from, "tap " + to, "click GameViewController.doAction");
						// The attack message may list its fields in either order, hence two
						// alternatives; after 4 s without it, the host was not on its turn.
						if (!other.TryWaitFor(new Regex("ATTACK_ACTION.*\"FromUserId\":\"" + Regex.Escape(h.UserId) + "\"|\"FromUserId\":\"" + Regex.Escape(h.UserId) + "\".*ATTACK_ACTION"), mark, 4))
							continue;
						// Gives the other host time to apply the attack before its map is read.
						Thread.Sleep(1500);
						Dictionary<int, Tuple<string, int>> after = other.Map();
						Assert.True(!before[from].Equals(after[from]) || !before[to].Equals(after[to]), "the attack changed nothing on the other host");
						Assert.Equal(Render(h.Map()), Render(after));
						attacked = true;
						break;
					}
				}
				Assert.True(attacked, "no human attack went through");
			}
		}

		[Fact]
		public void TheActivePlayersQuitShowsTheOtherHostTheAlertAndItsTurnStarts()
		{
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a"))
			using (HostProcess b = new HostProcess(server, "b", a.Store))
			{
				StartMatch(a, b);
				// The bot may open round 0; the first human to place quits on its turn.
				HostProcess quitter = null;
				// Up to 20 checks (each a Show round trip) for the first host whose tool is the
				// placement tool, which means it is on its turn.
				for (int i = 0; i < 20 && quitter == null; i++)
					quitter = Tool(a).StartsWith("PlaceTroopTool") ? a : Tool(b).StartsWith("PlaceTroopTool") ? b : null;
				HostProcess other = quitter == a ? b : a;
				// Marks taken before the quit, so both waits see only later output.
				int mark = other.Output.Length, markQ = quitter.Output.Length;
				quitter.Send("click GameViewController.Quit");
				other.WaitFor("\"PlayerQuit\"", mark);
				Assert.Contains(quitter.UserId, other.Output.Substring(mark));
				string alert = other.Show("AlertViewController");
				Assert.Equal("active=True", Harness.Field(alert, "alertObject"));
				Assert.Equal("text=\"GeneralLeft\" active=True", Harness.Field(alert, "label"));
				bool turn = false;
				// Up to 60 checks for the other host's placement tool, showing that its turn
				// started after the quit.
				for (int i = 0; i < 60 && !turn; i++)
					turn = Tool(other).StartsWith("PlaceTroopTool");
				Assert.True(turn, "the other host's turn never started");
				// The quitting host returns to the menu.
				quitter.WaitFor("scene: Menu", markQ);
			}
		}

		[Fact]
		public void TheLastOpponentsQuitShowsTheGameOverScreenWhoseCloseGoesBackToTheLobby()
		{
			// Host a starts from this harness's data folder (the paid one), so it can create the
			// two-human room.
			using (Harness paid = StoreAndSdkTests.Purchased())
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a", null, paid.DataDir))
			using (HostProcess b = new HostProcess(server, "b", a.Store))
			{
				// Only a premium player's own room can begin with two humans and no computer.
				StartMatch(a, b, false);
				int mark = a.Output.Length;
				b.Send("click GameViewController.Quit");
				a.WaitFor("\"GameOver\"", mark);
				Thread.Sleep(500);
				// Gives the alert time to appear after the GameOver message before reading it.
				Assert.Equal("text=\"GeneralLeftYouWon\" active=True", Harness.Field(a.Show("AlertViewController"), "label"));
				a.Send("click AlertViewController.Close");
				Assert.Contains("GameOverViewController 'GameOverViewController' active=True", a.Show("GameOverViewController"));
				a.Send("click GameOverViewController.Close true");
				// Closing the game-over screen leads back to the online options scene.
				a.WaitFor("scene: OnlineOptions", mark);
			}
		}

		[Fact]
		public void AHostStartedAgainIsOfferedTheRejoinAndComesBackToTheSameBoard()
		{
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a"))
			using (HostProcess b = new HostProcess(server, "b", a.Store))
			{
				StartMatch(a, b);
				PlayToRoundThree(a, b);
				UntilAHumansTurn(a, b);
				// The board before the restart, taken from b, which keeps running.
				string before = Render(b.Map());
				// Closing a's input ends its program, as a player closing it.
				a.Stop();
				// Same data folder and account store, so the restarted host finds the stored
				// account and the match.
				using (HostProcess again = new HostProcess(server, a))
				{
					// The menu first refreshes the stored account (which sets the online user id).
					again.Send("wait 2", "click MainMenuViewController.PlayOnline");
					again.WaitFor("\"Connected\"");
					Thread.Sleep(500);
					Assert.Equal("active=True", Harness.Field(again.Show("LoginMethodViewController"), "rejoinMatchPanel"));
					again.Send("click LoginMethodViewController.RejoinMatch");
					again.WaitFor("scene: Map");
					// Gives the rejoined match time to load its board before the comparison.
					Thread.Sleep(3000);
					Assert.Equal(before, Render(again.Map()));
					Assert.Equal(before, Render(b.Map()));
					// The match goes on from there on both hosts.
					PlayTurns(again, b, 1);
					UntilAHumansTurn(again, b);
					Assert.Equal(Render(b.Map()), Render(again.Map()));
					// The rejoin must trigger exactly one resynch, and the host that stayed must
					// get none.
					Assert.Equal(1, Resynchs(again));
					Assert.Equal(0, Resynchs(b));
				}
			}
		}

		[Fact]
		public void ALostConnectionReconnectsAndResynchsToTheSameBoard()
		{
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a"))
			using (HostProcess b = new HostProcess(server, "b", a.Store))
			{
				StartMatch(a, b);
				PlayToRoundThree(a, b);
				UntilAHumansTurn(a, b);
				string before = Render(b.Map());
				int mark = a.Output.Length;
				// The server stops answering: the pings go unanswered and the host reconnects.
				server.Signal("STOP");
				// Up to 40 s for the host to notice and start reconnecting.
				bool reconnecting = a.TryWaitFor("Reconnecting...", mark, 40);
				// Resumed before the assertion, so a failure does not leave the server paused
				// (Dispose also resumes it).
				server.Signal("CONT");
				Assert.True(reconnecting, "a never reconnected");
				Assert.Equal("active=True", Harness.Field(a.Show("GameViewController"), "reconnectPanel"));
				a.WaitFor("\"Resynch\"", mark);
				Thread.Sleep(3000);
				Assert.Equal("active=False", Harness.Field(a.Show("GameViewController"), "reconnectPanel"));
				Assert.Equal(before, Render(a.Map()));
				Assert.Equal(before, Render(b.Map()));
				PlayTurns(a, b, 1);
				UntilAHumansTurn(a, b);
				Assert.Equal(Render(b.Map()), Render(a.Map()));
				Assert.Equal(1, Resynchs(a));
				// b may also have resynched, but at most once.
				Assert.True(Resynchs(b) <= 1);
			}
		}

		[Fact]
		public void AFreePlayersCustomRoomButtonShowsTheUpsell()
		{
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a"))
			{
				a.Login();
				a.Send("click CreateRoomViewController.Show");
				string upsell = a.Show("OnlineUpsellingController");
				Assert.Equal("active=True", Harness.Field(upsell, "upselling"));
				// The upsell shows instead of the room creation panel.
				Assert.Equal("active=False", Harness.Field(a.Show("CreateRoomViewController"), "createRoomPanel"));
			}
		}

		[Fact]
		public void SeeingAndClosingTheRoomsListLetsQuickMatchOpenTheWaitingRoom()
		{
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a"))
			{
				a.Login();
				// The lobby list has arrived, so the rooms buttons act on real data.
				a.WaitFor("\"MatchLobbyList\"");
				a.Send("click OnlineGameOptionsViewController.SeeRooms", "click OnlineGameOptionsViewController.CloseRooms", "click OnlineGameOptionsViewController.QuickMatch");
				a.WaitFor("\"UpdateMatchState\"");
				Thread.Sleep(500);
				Assert.Equal("active=True", Harness.Field(a.Show("CreateRoomViewController"), "RoomCreated"));
				Assert.Equal("active=False", Harness.Field(a.Show("OnlineGameOptionsViewController"), "lobbyRooms"));
				// The waiting room's back button leaves the room: the main panel shows again.
				int mark = a.Output.Length;
				a.Send("click CreateRoomViewController.Previous");
				// Surrounded by newlines, so only a whole line with exactly that text matches.
				a.WaitFor("\nleavingAutomatchLobby\n", mark);
				Assert.Equal("active=False", Harness.Field(a.Show("CreateRoomViewController"), "RoomCreated"));
				Assert.Equal("active=True", Harness.Field(a.Show("OnlineGameOptionsViewController"), "mainPanel"));
			}
		}

		[Fact]
		public void TheSecondStartDownloadsTheServersNewerHouseAdAndItsClickOpensTheServersRedirect()
		{
			using (ServerProcess server = new ServerProcess())
			using (HostProcess a = new HostProcess(server, "a"))
			{
				// The first start shows the ad that comes with the game, linked to AdServices' fixed address.
				a.Send("click MainMenuViewController.MoreGames");
				string ad = a.Show("AdServices");
				Assert.Contains("AdServices 'Ad' active=True", ad);
				Assert.Equal("active=False", Harness.Field(ad, "loading"));
				a.Send("click MoreGames.OnClick");
				// The click opens the built-in link, not the server's.
				a.WaitFor("Application.OpenURL: https://play.google.com/store/apps/details?id=com.example.memoquest");
				a.Stop();
				using (HostProcess again = new HostProcess(server, a))
				{
					// The restarted host shares a's data folder, and waits 2 s for the newer ad to
					// download before clicking.
					again.Send("click MainMenuViewController.MoreGames", "wait 2", "click MoreGames.OnClick");
					again.WaitFor("Application.OpenURL: http://127.0.0.1:" + server.Port + "/more-games");
					byte[] png = File.ReadAllBytes(Path.Combine(a.DataDir, "AdTexture.png"));
					// Reads bytes 16 to 19 as one big-endian integer, which must be 640 for the
					// downloaded image.
					Assert.Equal(640, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
				}
				// Asked about version 2, the server answers that no update is due, so the saved ad
				// is current.
				string current = new System.Net.Http.HttpClient().GetStringAsync("http://127.0.0.1:" + server.Port + "/api/Resources/HasToUpdate?gameid=4&resourceid=1&currentversion=2").Result;
				Assert.Equal("{\"ServerResponse\":{\"result\":false}}", current);
			}
		}

		[Fact]
		public void AHouseAdImageThatFailsToDownloadLeavesTheSavedAdAndItsVersion()
		{
			// An ad server that always offers the next version, whose image only version 2 has (640 wide).
			System.Net.Sockets.TcpListener ads = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			ads.Start();
			int port = ((System.Net.IPEndPoint)ads.LocalEndpoint).Port;
			List<string> versions = new List<string>();
			// Serves one request per connection: reads the target from the request line, skips
			// headers up to the blank line, answers with a fixed length and closes. Accept throws
			// once ads.Stop runs, which ends the thread.
			new Thread(() => {
				while (true)
				{
					System.Net.Sockets.TcpClient client;
					try { client = ads.AcceptTcpClient(); }
					catch (Exception) { return; }
					using (client)
					try
					{
						StreamReader reader = new StreamReader(client.GetStream());
						string target = reader.ReadLine().Split(' ')[1];
						while (!string.IsNullOrEmpty(reader.ReadLine())) { }
						// Every update check is offered the next version, with an image URL at
						// ad{next}.png; only ad2.png exists, so a download of ad3.png gets 404.
						Match update = Regex.Match(target, @"HasToUpdate\?.*currentversion=(\d+)");
						byte[] body = null;
						if (update.Success)
						{
							lock (versions) versions.Add(update.Groups[1].Value);
							int next = int.Parse(update.Groups[1].Value) + 1;
							body = Encoding.UTF8.GetBytes("{\"ServerResponse\":{\"result\":true,\"version\":" + next + ",\"imageUrl\":\"http://127.0.0.1:" + port + "/ad" + next + ".png\"}}");
						}
						else if (target.EndsWith("/ad2.png"))
							body = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 2, 128, 0, 0, 1, 224, 8, 6, 0, 0, 0 };
						else if (target.Contains("GetRedirect"))
							body = Encoding.UTF8.GetBytes("{\"ServerResponse\":{\"redirectUrl\":\"http://127.0.0.1:" + port + "/more-games\"}}");
						// Any other target gets an empty 404.
						string status = body == null ? "404 Not Found" : "200 OK";
						body = body ?? new byte[0];
						byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
						client.GetStream().Write(head, 0, head.Length);
						client.GetStream().Write(body, 0, body.Length);
					}
					catch (Exception) { }
				}
			}) { IsBackground = true }.Start();

			HostProcess host = null;
			try
			{
				// Four starts: the first saves the game's own ad, the second downloads version 2, the
				// third's download fails, and the fourth asks again for what the third did not get.
				for (int start = 0; start < 4; start++)
				{
					// Each start reuses the previous start's store and data folder, so what one
					// start saved is seen by the next.
					host = new HostProcess(port, "ads", host == null ? null : host.Store, host == null ? null : host.DataDir);
					host.Send("click MainMenuViewController.MoreGames", "wait 2");
					host.Stop();
				}
				// The first start asks nothing. Start 2 reports 1 and downloads version 2. Start 3
				// reports 2, is offered 3 and fails on ad3.png, keeping 2. Start 4 reports 2
				// again.
				Assert.Equal(new[] { "1", "2", "2" }, versions);
				byte[] png = File.ReadAllBytes(Path.Combine(host.DataDir, "AdTexture.png"));
				// The saved image is still the 640-wide one from version 2.
				Assert.Equal(640, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
			}
			finally
			{
				ads.Stop();
				if (host != null)
					host.Dispose();
			}
		}

		[Fact]
		public void AFailedConnectionYieldsConnectFailed()
		{
			// Runs the client in-process; Reset clears Host state before and after, so other tests
			// are not affected.
			UnityEngine.Host.Reset();
			try
			{
				// The port was free moments ago and nothing listens on it, so the connection
				// fails.
				Online.ServerIP = "127.0.0.1:" + ServerProcess.FreePort();
				Online.userId = "nobody";
				Online.Connect();
				string message = null;
				// Up to 100 frames of 50 ms each, polling for the first message.
				for (int i = 0; i < 100 && message == null; i++)
				{
					UnityEngine.Host.RunFrame(0.05f);
					Thread.Sleep(50);
					message = Online.GetMessage();
				}
				Assert.Equal("ConnectFailed", MiniJsonExtensions.hashtableFromJson(message)["Command"]);
				// Exactly one message is queued, and the socket is left closed.
				Assert.Null(Online.GetMessage());
				Assert.False(Online.Instance.websocket.IsOpen);
			}
			finally
			{
				// Clears the static connection settings so later tests start clean.
				Online.ServerIP = null;
				Online.userId = null;
				UnityEngine.Host.Reset();
			}
		}

		// ---- the server protocol the jobs rest on ----

		[Fact]
		public void TheServerAnswersPingAndRefusesATakenSlot()
		{
			using (ServerProcess server = new ServerProcess())
			using (RawClient ann = new RawClient(server, "ann"))
			using (RawClient ben = new RawClient(server, "ben"))
			{
				// Each client first receives a greeting on connect; ben's is read and discarded.
				Assert.Contains("\"nomansland\"", ann.Next());
				ben.Next();
				ann.Send("{\"Command\":\"Ping\"}");
				Assert.Contains("\"Pong\"", ann.Next());
				// A lobby with two open slots, ann taking slot 0.
				ann.Send("{\"Command\":\"CreateMatchLobby\",\"GameType\":0,\"Slots\":[{\"SlotState\":0},{\"SlotState\":0}],\"Data\":{\"Slot\":0,\"Username\":\"Ann\",\"UserId\":\"ann\"}}");
				Assert.Contains("\"JoinRoomSuccess\"", ann.Next());
				Assert.Contains("\"UpdateMatchState\"", ann.Next());
				// Slot 0 is already taken and matchLobby_9 does not exist, so both joins fail;
				// slot 1 of matchLobby_1 succeeds, and ann receives a state listing Ben.
				ben.Send("{\"Command\":\"JoinRoom\",\"RoomId\":\"matchLobby_1\",\"Data\":{\"Slot\":0,\"Username\":\"Ben\",\"UserId\":\"ben\"}}");
				Assert.Contains("\"JoinRoomFailed\"", ben.Next());
				ben.Send("{\"Command\":\"JoinRoom\",\"RoomId\":\"matchLobby_9\",\"Data\":{\"Slot\":1,\"Username\":\"Ben\",\"UserId\":\"ben\"}}");
				Assert.Contains("\"JoinRoomFailed\"", ben.Next());
				ben.Send("{\"Command\":\"JoinRoom\",\"RoomId\":\"matchLobby_1\",\"Data\":{\"Slot\":1,\"Username\":\"Ben\",\"UserId\":\"ben\"}}");
				Assert.Contains("\"JoinRoomSuccess\"", ben.Next());
				string state = ann.Next();
				Assert.Contains("\"UpdateMatchState\"", state);
				Assert.Contains("\"Ben\"", state);
			}
		}

		[Fact]
		public void AStaleActionIsNeitherKeptNorRelayedAndResynchAnswersThePresentStateAlone()
		{
			using (ServerProcess server = new ServerProcess())
			using (RawClient ann = new RawClient(server, "ann"))
			using (RawClient ben = new RawClient(server, "ben"))
			{
				// Greetings and lobby replies are drained in order, since Next returns whatever
				// message comes next.
				ann.Next();
				ben.Next();
				ann.Send("{\"Command\":\"CreateMatchLobby\",\"GameType\":0,\"Slots\":[{\"SlotState\":0},{\"SlotState\":0}],\"Data\":{\"Slot\":0,\"Username\":\"Ann\",\"UserId\":\"ann\"}}");
				ann.Next();
				ann.Next();
				ben.Send("{\"Command\":\"JoinRoom\",\"RoomId\":\"matchLobby_1\",\"Data\":{\"Slot\":1,\"Username\":\"Ben\",\"UserId\":\"ben\"}}");
				ben.Next();
				ben.Next();
				ann.Next();
				ann.Send("{\"Command\":\"StartMatch\"}");
				System.Collections.Hashtable first = (System.Collections.Hashtable)MiniJsonExtensions.hashtableFromJson(ann.Next())["Game"];
				ben.Next();
				// The action ids chain: the place carries id and is accepted, which moves
				// LastActionId to id + 1; the repeated place still carries id and is stale;
				// END_TURN carries id + 1, which moves it to id + 2.
				int id = Convert.ToInt32(first["LastActionId"]);
				System.Collections.Hashtable player = (System.Collections.Hashtable)((System.Collections.ArrayList)first["Players"])[0];
				// The first nation of the first player, whose id is used as FromUserId.
				int nation = Convert.ToInt32(((System.Collections.ArrayList)player["nationsOwnedIds"])[0]);
				string from = "\"FromUserId\":\"" + player["playerId"] + "\"";
				string place = "{\"Command\":\"GameMessage\",\"MatchId\":\"match_1\",\"ActionData\":{\"ActionId\":" + id + "," + from + ",\"ActionType\":\"PLACE_TROOP_ACTION\",\"NationIds\":[" + nation + "],\"Troops\":[5]}}";
				ann.Send(place);
				Assert.Contains("\"PLACE_TROOP_ACTION\"", ben.Next());
				// The same ActionId again is stale: the next message ben gets is the end of the turn.
				ann.Send(place);
				ann.Send("{\"Command\":\"GameMessage\",\"MatchId\":\"match_1\",\"ActionData\":{\"ActionId\":" + (id + 1) + "," + from + ",\"ActionType\":\"END_TURN_ACTION\"}}");
				Assert.Contains("\"END_TURN_ACTION\"", ben.Next());
				ben.Send("{\"Command\":\"Resynch\",\"MatchId\":\"match_1\"}");
				System.Collections.Hashtable game = (System.Collections.Hashtable)MiniJsonExtensions.hashtableFromJson(ben.Next())["Game"];
				Assert.Equal(id + 2, Convert.ToInt32(game["LastActionId"]));
				// 6 means the 5 troops counted once: the stale repeat added nothing.
				Assert.Equal(6, Convert.ToInt32(((System.Collections.ArrayList)game["NationTroops"])[nation]));
				// The end of turn passed the turn to seat 1.
				Assert.Equal(1, Convert.ToInt32(game["ActivePlayer"]));
				// Nothing came after it.
				ben.Send("{\"Command\":\"Ping\"}");
				Assert.Contains("\"Pong\"", ben.Next());
			}
		}

		// ---- helpers ----

		/// <summary>
		/// a logs in and opens a room with QuickMatch and makes seats 1 and 4 computers (a secret-objectives
		/// room begins with four seats taken); or, with bots false, a (premium) creates a world-domination
		/// room of its own. b logs in and its QuickMatch takes the open seat; a clicks Begin; both hosts
		/// reach the Map.
		/// </summary>
		static void StartMatch(HostProcess a, HostProcess b, bool bots = true)
		{
			// Both hosts log in first; b's QuickMatch later needs a's room to exist.
			a.Login();
			b.Login();
			a.WaitFor("\"MatchLobbyList\"");
			if (bots)
			{
				a.Send("click OnlineGameOptionsViewController.QuickMatch");
				a.WaitFor("\"UpdateMatchState\"");
				// Switches seats 1 and 4 to computers, then waits for the state showing a computer
				// slot.
				a.Send("click RoomParticipant#1.click", "click RoomParticipant#4.click");
				a.WaitFor("\"SlotState\":2");
			}
			else
			{
				a.Send("click CreateRoomViewController.Show", "click CreateRoomViewController.SetGameType 0", "click CreateRoomViewController.Next");
				a.WaitFor("\"UpdateMatchState\"");
			}
			// b's room list is polled once a second: the second one from now shows the room as it is now.
			int mark = b.Output.Length;
			// The first lobby list printed after the mark, then a second one after it, so b's list
			// reflects the room as it now is.
			b.WaitFor("matchLobby_1", mark);
			b.WaitFor("matchLobby_1", b.Output.IndexOf("matchLobby_1", mark, StringComparison.Ordinal) + 1);
			b.Send("click OnlineGameOptionsViewController.QuickMatch");
			// a has seen b join before it begins the match.
			a.WaitFor(b.UserId);
			a.Send("click CreateRoomViewController.Begin");
			a.WaitFor("scene: Map");
			b.WaitFor("scene: Map");
			// Lets both boards settle before the tests read them.
			Thread.Sleep(1000);
		}

		/// <summary>
		/// The two reinforcement rounds: each host, in turn, puts its troops on its strongest nation and
		/// ends the phase (which does nothing when it is not its turn); the bots play by themselves.
		/// </summary>
		static void PlayReinforcementRounds(HostProcess a, HostProcess b)
		{
			// Alternates a and b, up to 24 turns, until round 2; a turn sent to the host not on
			// its turn does nothing.
			for (int i = 0; i < 24 && Round(a) < 2; i++)
				PlayTurn(i % 2 == 0 ? a : b);
			Assert.True(Round(a) >= 2);
			Thread.Sleep(1500);
		}

		/// <summary>
		/// The reinforcement rounds, then round 2: each host, on its turn, attacks from its strongest
		/// nation that has an enemy beside it, ends the phases and closes the card it took, if any.
		/// </summary>
		static void PlayToRoundThree(HostProcess a, HostProcess b)
		{
			PlayReinforcementRounds(a, b);
			for (int i = 0; i < 20 && Round(a) == 2; i++)
			{
				foreach (HostProcess h in new[] { a, b })
				{
					// Only a host whose tool is the attack tool is on its attack turn.
					if (!Tool(h).StartsWith("AttackNationTool"))
						continue;
					Dictionary<int, Tuple<string, int>> map = h.Map();
					int from = -1, to = -1;
					foreach (KeyValuePair<int, Tuple<string, int>> n in map)
					{
						foreach (int c in Connections(n.Key))
						{
							// Same choice as in the attack test: the strongest owned nation with
							// more than one troop that borders an enemy, and to is its last enemy
							// neighbour in connection order.
							if (n.Value.Item1 == h.UserId && map[c].Item1 != h.UserId && n.Value.Item2 > (from < 0 ? 1 : map[from].Item2))
							{
								from = n.Key;
								to = c;
							}
						}
					}
					// Three doAction clicks attack up to three times from the same nation.
					h.Send("tap " + from, "tap " + to, "click GameViewController.doAction", "click GameViewController.doAction", "click GameViewController.doAction", "wait 0.5");
					// A conquest opens the move tool, which needs one extra EndPhase to close.
					if (Tool(h).StartsWith("MoveTroopTool"))
						h.Send("click GameViewController.EndPhase");
					h.Send("click GameViewController.EndPhase", "click GameViewController.EndPhase", "wait 1");
					// A card taken at the end of the turn shows a panel that must be closed.
					if (Harness.Field(h.Show("SingleCardViewController"), "singleCardPanel") == "active=True")
						h.Send("click SingleCardViewController.Close");
					Thread.Sleep(2500);
				}
			}
			Assert.Equal(3, Round(a));
			// At least one attack has to have been sent during round 2.
			Assert.Contains("\"ATTACK_ACTION\"", a.Output);
		}

		static int Round(HostProcess h)
		{
			// Throws if the roundNumber field is missing or not a number.
			return int.Parse(Harness.Field(h.Show("Game"), "roundNumber"));
		}

		/// <summary>The tool of the host's player on its turn ("null" when it is not its turn).</summary>
		static string Tool(HostProcess h)
		{
			return Harness.Field(h.Show("GameViewController"), "playerTool");
		}

		/// <summary>Waits for a human's turn: until then the bots move the board by themselves.</summary>
		static void UntilAHumansTurn(HostProcess a, HostProcess b)
		{
			// Up to 60 checks half a second apart, plus the round-trip time of each Show.
			for (int i = 0; i < 60 && Tool(a) == "null" && Tool(b) == "null"; i++)
				Thread.Sleep(500);
		}

		/// <summary>How many Resynch answers the host received.</summary>
		static int Resynchs(HostProcess h)
		{
			// Counts only received-message lines, anchored per line by Multiline.
			return Regex.Matches(h.Output, "^>>>>>> .*\"Command\":\"Resynch\"", RegexOptions.Multiline).Count;
		}

		static void PlayTurns(HostProcess a, HostProcess b, int rounds)
		{
			// One turn for a, then one for b, per round; a turn sent to the host not on its turn
			// does nothing.
			for (int r = 0; r < rounds; r++)
			{
				PlayTurn(a);
				PlayTurn(b);
			}
		}

		static void PlayTurn(HostProcess h)
		{
			Dictionary<int, Tuple<string, int>> map = h.Map();
			// The owned nation with the most troops, the first found on ties.
			int best = -1;
			foreach (KeyValuePair<int, Tuple<string, int>> n in map)
			{
				if (n.Value.Item1 == h.UserId && (best < 0 || n.Value.Item2 > map[best].Item2))
					best = n.Key;
			}
			List<string> commands = new List<string> { "tap " + best };
			// Six clicks, at least the 5 or 3 troops a reinforcement round gives.
			for (int i = 0; i < 6; i++)
				commands.Add("click GameViewController.AddTroop");
			commands.Add("click GameViewController.EndPhase");
			h.Send(commands.ToArray());
			// Gives the relay and the other host time to apply the turn.
			Thread.Sleep(2500);
		}

		static string Render(Dictionary<int, Tuple<string, int>> map)
		{
			StringBuilder text = new StringBuilder();
			// Assumes the keys are 0 to Count-1; a gap throws KeyNotFoundException.
			for (int i = 0; i < map.Count; i++)
				text.Append(i + ":" + map[i].Item1 + ":" + map[i].Item2 + " ");
			return text.ToString();
		}

		static List<int> Connections(int nationId)
		{
			// Reads the map file from the repository on every call; an unknown id yields an empty
			// list.
			System.Collections.Hashtable data = MiniJsonExtensions.hashtableFromJson(File.ReadAllText(Path.Combine(ServerProcess.Repo(), "src/Resources/MapData.json")));
			List<int> ids = new List<int>();
			foreach (System.Collections.Hashtable nation in (System.Collections.ArrayList)data["nations"])
			{
				if (Convert.ToInt32(nation["id"]) != nationId)
					continue;
				foreach (object c in (System.Collections.ArrayList)nation["connections"])
					ids.Add(Convert.ToInt32(c));
			}
			return ids;
		}

		/// <summary>
		/// The server stand-in as a process on a free loopback port, built once per test run.
		/// </summary>
		sealed class ServerProcess : IDisposable
		{
			/// <summary>
			/// Path of the built server, shared by all tests of the run; buildGate makes one thread
			/// build while the others wait and then reuse it.
			/// </summary>
			static string built;
			static readonly object buildGate = new object();

			/// <summary>
			/// Stays 0 until the server prints its listening address.
			/// </summary>
			public int Port;
			readonly Process process;
			readonly StringBuilder output = new StringBuilder();

			public ServerProcess(string clientVersion = null)
			{
				string dll = Build();
				ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
				start.ArgumentList.Add(dll);
				// The server is passed 0, and the port it actually uses is read back from its
				// "listening on" line.
				start.ArgumentList.Add("0");
				if (clientVersion != null)
					start.ArgumentList.Add(clientVersion);
				process = Process.Start(start);
				process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
				process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				// Up to 300 checks 100 ms apart (30 s), each under the output lock.
				for (int i = 0; i < 300 && Port == 0; i++)
				{
					Thread.Sleep(100);
					lock (output)
					{
						Match m = Regex.Match(output.ToString(), @"listening on 127\.0\.0\.1:(\d+)");
						if (m.Success)
							Port = int.Parse(m.Groups[1].Value);
					}
				}
				Assert.True(Port != 0, "the server did not start: " + output);
			}

			/// <summary>
			/// CallerFilePath gives this source file's path at build time, so its folder's parent
			/// is the repository root.
			/// </summary>
			public static string Repo([CallerFilePath] string path = null)
			{
				return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), ".."));
			}

			static string Build()
			{
				lock (buildGate)
				{
					if (built != null)
						return built;
					// A fresh temporary folder for each build.
					string dir = Path.Combine(Path.GetTempPath(), "online-tests-server-" + Guid.NewGuid().ToString("N"));
					ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
					foreach (string arg in new[] { "build", Path.Combine(Repo(), "stubs/server/Server.csproj"), "-o", dir, "-nologo", "-v", "quiet" })
						start.ArgumentList.Add(arg);
					using (Process p = Process.Start(start))
					{
						string log = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
						p.WaitForExit();
						Assert.True(p.ExitCode == 0, "the server did not build: " + log);
					}
					// Cached only after a successful build; a failing build asserts before built
					// is set.
					built = Path.Combine(dir, "Server.dll");
					return built;
				}
			}

			public static int FreePort()
			{
				// Binds to port 0 to be given a free port, then releases it, so the port is free
				// only at that moment.
				System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
				l.Start();
				int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
				l.Stop();
				return port;
			}

			/// <summary>Sends the process a signal (STOP pauses it, CONT resumes it).</summary>
			public void Signal(string name)
			{
				// Uses the system kill command with the signal name and the process id.
				using (Process kill = Process.Start("kill", "-" + name + " " + process.Id))
					kill.WaitForExit();
			}

			public void Dispose()
			{
				// Resumed before being killed, in case a test left it paused; failures are ignored
				// so disposal finishes.
				try { Signal("CONT"); process.Kill(); process.WaitForExit(5000); }
				catch (Exception) { }
			}
		}

		/// <summary>
		/// One player: the host example (from this test run's output) as a process with its own data
		/// folder, typing commands into it and reading what it prints.
		/// </summary>
		sealed class HostProcess : IDisposable
		{
			public readonly string Name;
			public readonly string DataDir;
			public readonly string Store;
			/// <summary>
			/// Derived from Name and used both as the login mail and as the owner id printed on the
			/// map.
			/// </summary>
			public string UserId { get { return Name + "@example.com"; } }
			readonly int proxyPort;
			Process process;
			readonly StringBuilder output = new StringBuilder();

			/// <summary>A new player; dataDir, when given, is a data folder that an earlier run left.</summary>
			public HostProcess(ServerProcess server, string name, string store = null, string dataDir = null)
				: this(server.Port, name, store, dataDir)
			{
			}

			/// <summary>A new player whose http:// requests go to the server listening on proxyPort.</summary>
			public HostProcess(int proxyPort, string name, string store = null, string dataDir = null)
			{
				this.proxyPort = proxyPort;
				Name = name;
				// A unique temporary folder unless an earlier run's folder is passed in.
				DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "online-tests-" + name + "-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(DataDir);
				// Without a store given, the account store lives in this host's own folder; b
				// passes a.Store, so both see the same accounts.
				Store = store ?? Path.Combine(DataDir, "app42_store.json");
				Start();
			}

			/// <summary>The same player started again (same data folder and account store).</summary>
			public HostProcess(ServerProcess server, HostProcess before)
			{
				// Same name, data folder and store as the stopped host, pointed at the given
				// server.
				proxyPort = server.Port;
				Name = before.Name;
				DataDir = before.DataDir;
				Store = before.Store;
				Start();
			}

			void Start()
			{
				// Runs Example.dll from the test output folder, starting at the Menu scene.
				ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory };
				start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
				start.ArgumentList.Add("Menu");
				start.Environment["GAME_DATA_DIR"] = DataDir;
				start.Environment["APP42_STORE"] = Store;
				start.Environment["http_proxy"] = "http://127.0.0.1:" + proxyPort;
				start.Environment["no_proxy"] = "127.0.0.1,localhost";
				process = Process.Start(start);
				// Every line gets a trailing newline, so searches such as "\nX\n" match whole
				// lines.
				process.OutputDataReceived += (s, e) => { lock (output) output.Append(e.Data).Append('\n'); };
				process.ErrorDataReceived += (s, e) => { lock (output) output.Append(e.Data).Append('\n'); };
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				// The constructor returns only once the menu has loaded.
				WaitFor("scene: Menu");
			}

			/// <summary>
			/// A snapshot copied under the lock; offsets taken from it stay valid because output
			/// only grows.
			/// </summary>
			public string Output { get { lock (output) return output.ToString(); } }

			public void Send(params string[] commands)
			{
				foreach (string command in commands)
				{
					process.StandardInput.WriteLine(command);
					process.StandardInput.Flush();
					// 150 ms after each command gives the program time to act before the next.
					Thread.Sleep(150);
				}
			}

			public bool TryWaitFor(string text, int from = 0, double seconds = 30)
			{
				// Polls every 100 ms and searches only from from onwards; it returns false,
				// without asserting, once seconds have passed.
				Stopwatch watch = Stopwatch.StartNew();
				while (watch.Elapsed.TotalSeconds < seconds)
				{
					string o = Output;
					if (o.Length > from && o.IndexOf(text, from, StringComparison.Ordinal) >= 0)
						return true;
					Thread.Sleep(100);
				}
				return false;
			}

			public bool TryWaitFor(Regex line, int from, double seconds)
			{
				Stopwatch watch = Stopwatch.StartNew();
				while (watch.Elapsed.TotalSeconds < seconds)
				{
					string o = Output;
					// The pattern is matched against the text after from only.
					if (o.Length > from && line.IsMatch(o.Substring(from)))
						return true;
					Thread.Sleep(100);
				}
				return false;
			}

			public void WaitFor(string text, int from = 0)
			{
				// On failure the message includes the last 4000 characters of output.
				Assert.True(TryWaitFor(text, from), Name + " never printed " + text + ":\n" + Tail());
			}

			string Tail()
			{
				string o = Output;
				return o.Length > 4000 ? o.Substring(o.Length - 4000) : o;
			}

			/// <summary>What `show Type` printed.</summary>
			public string Show(string type)
			{
				// The echo of the following "wait 0.1" proves the show output is complete, and the
				// mark keeps older answers out.
				int mark = Output.Length;
				Send("show " + type, "wait 0.1");
				WaitFor("> wait 0.1\n", mark);
				return Harness.After(Output, "show " + type, mark);
			}

			/// <summary>The `map`: nationId -> (owner's id, troops).</summary>
			public Dictionary<int, Tuple<string, int>> Map()
			{
				int mark = Output.Length;
				Send("map", "wait 0.1");
				WaitFor("> wait 0.1\n", mark);
				Dictionary<int, Tuple<string, int>> map = new Dictionary<int, Tuple<string, int>>();
				// Map lines here carry the owner's id and colour, unlike the owner= form that
				// Board in GameFlowTests reads.
				foreach (Match m in Regex.Matches(Harness.After(Output, "map", mark), @"^(\d+) .* \(id (\S+), color \d+\) troops=(\d+)$", RegexOptions.Multiline))
					map[int.Parse(m.Groups[1].Value)] = Tuple.Create(m.Groups[2].Value, int.Parse(m.Groups[3].Value));
				return map;
			}

			/// <summary>Registers this player's account and logs in with it; ends in the online lobby.</summary>
			public void Login()
			{
				Send("click MainMenuViewController.PlayOnline",
					"click LoginMethodViewController.OpenRegisterPanel",
					"type LoginMethodViewController.RegMailInput " + UserId,
					"type LoginMethodViewController.RegPassInput secret-" + Name,
					"type LoginMethodViewController.RegRePassinput secret-" + Name,
					"click LoginMethodViewController.RegisterWithEmail");
				// Registration is done once that line appears; then the same credentials log in.
				WaitFor("action=Registro");
				Send("type LoginMethodViewController.mailInput " + UserId,
					"type LoginMethodViewController.passInput secret-" + Name,
					"click LoginMethodViewController.LoginWithEmail");
				WaitFor("scene: OnlineOptions");
			}

			/// <summary>The program is stopped (end of input), as a player closing it.</summary>
			public void Stop()
			{
				try
				{
					// Closing standard input ends the program; a program still running after 15 s
					// is killed.
					process.StandardInput.Close();
					if (!process.WaitForExit(15000))
						process.Kill();
				}
				catch (Exception) { }
			}

			public void Dispose()
			{
				Stop();
				try { process.Kill(); }
				catch (Exception) { }
				// Removes the data folder; failures are ignored.
				try { Directory.Delete(DataDir, true); }
				catch (Exception) { }
			}
		}

		/// <summary>A bare WebSocket client of the server, telling it a user id as Online.Connect does.</summary>
		sealed class RawClient : IDisposable
		{
			readonly ClientWebSocket socket = new ClientWebSocket();

			public RawClient(ServerProcess server, string userId)
			{
				// The user id goes in the query string; the connect waits up to 10 s.
				socket.ConnectAsync(new Uri("ws://127.0.0.1:" + server.Port + "/websocket?userId=" + userId), CancellationToken.None).Wait(10000);
			}

			public void Send(string text)
			{
				// One complete text message per call, waiting up to 10 s.
				socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).Wait(10000);
			}

			/// <summary>The next message, or null after 5 s.</summary>
			public string Next()
			{
				// Joins fragments until EndOfMessage; the 5 s limit covers the whole message, and
				// any failure or cancellation returns null.
				MemoryStream message = new MemoryStream();
				byte[] buffer = new byte[65536];
				using (CancellationTokenSource cancel = new CancellationTokenSource(5000))
				{
					while (true)
					{
						WebSocketReceiveResult r;
						try { r = socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token).Result; }
						catch (Exception) { return null; }
						message.Write(buffer, 0, r.Count);
						if (r.EndOfMessage)
							return Encoding.UTF8.GetString(message.ToArray());
					}
				}
			}

			public void Dispose()
			{
				// Closes the sending side, waiting up to 2 s, before disposing the socket.
				try { socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(2000); }
				catch (Exception) { }
				socket.Dispose();
			}
		}
	}
}
