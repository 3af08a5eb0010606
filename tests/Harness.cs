using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Tests
{
	/// <summary>
	/// Starts the program (the host example) in-process, in its own temporary GAME_DATA_DIR, feeds it the
	/// typed commands a user would type, and returns what it printed (its log lines included). Each Run
	/// is one start of the program; a second Run on the same Harness is a restart that keeps the data
	/// folder (PlayerPrefs, saved game). The game's static fields are put back as a fresh process has them.
	/// </summary>
	public sealed class Harness : IDisposable
	{
		static readonly object gate = new object();

		public string DataDir { get; private set; }

		/// <summary>The settings the program reads, set for each Run (GAME_DATA_DIR is always DataDir).</summary>
		public Dictionary<string, string> Settings { get; private set; }

		public Harness()
		{
			DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			Settings = new Dictionary<string, string>();
		}

		/// <summary>Starts in scene (null: Splash), types the commands, ends at their end; returns the output.</summary>
		public string Run(string scene, params string[] commands)
		{
			lock (gate)
			{
				Dictionary<string, string> saved = new Dictionary<string, string>();
				Settings["GAME_DATA_DIR"] = DataDir;
				foreach (KeyValuePair<string, string> s in Settings)
				{
					saved[s.Key] = Environment.GetEnvironmentVariable(s.Key);
					Environment.SetEnvironmentVariable(s.Key, s.Value);
				}
				ResetGameStatics();

				StringWriter text = new StringWriter();
				TextWriter output = TextWriter.Synchronized(text);
				TextWriter oldOut = Console.Out, oldErr = Console.Error;
				Console.SetOut(output);
				Console.SetError(output);
				try
				{
					string[] args = scene == null ? new string[0] : new[] { scene };
					Example.Program.Run(args, new StringReader(string.Join("\n", commands)), output, true);
				}
				catch (Exception e)
				{
					output.WriteLine("HARNESS: the program threw " + e);
				}
				finally
				{
					// A process exit closes the game's connection; in-process it has to be closed here.
					try { Online.Disconnect(); }
					catch (Exception) { }
					output.Flush();
					Console.SetOut(oldOut);
					Console.SetError(oldErr);
					foreach (KeyValuePair<string, string> s in saved)
						Environment.SetEnvironmentVariable(s.Key, s.Value);
				}
				string printed = text.ToString();
				string log = Environment.GetEnvironmentVariable("HARNESS_LOG");
				if (!string.IsNullOrEmpty(log))
					File.AppendAllText(log, "=== Run " + (scene ?? "Splash") + " in " + DataDir + "\n" + printed);
				return printed;
			}
		}

		/// <summary>
		/// Writes saved settings into this data folder before a run, as an earlier session would have left
		/// them, e.g. h.SetPrefs(() => PlayerPrefs.SetString("PlayerName", "Ana")).
		/// </summary>
		public void SetPrefs(Action set)
		{
			lock (gate)
			{
				string old = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
				try
				{
					UnityEngine.Host.Reset();
					set();
					UnityEngine.PlayerPrefs.Save();
					UnityEngine.Host.Reset();
				}
				finally
				{
					Environment.SetEnvironmentVariable("GAME_DATA_DIR", old);
				}
			}
		}

		/// <summary>One run in a fresh data folder, deleted afterwards.</summary>
		public static string RunOnce(string scene, params string[] commands)
		{
			using (Harness h = new Harness())
				return h.Run(scene, commands);
		}

		/// <summary>
		/// What the program printed after the echo "> command" (the first one at or after from), up to
		/// the next echoed command; null when that command was not run.
		/// </summary>
		public static string After(string output, string command, int from = 0)
		{
			string echo = "> " + command + "\n";
			int start = output.IndexOf(echo, from, StringComparison.Ordinal);
			if (start < 0)
				return null;
			start += echo.Length;
			int end = output.IndexOf("\n> ", start - 1, StringComparison.Ordinal);
			return end < 0 ? output.Substring(start) : output.Substring(start, end + 1 - start);
		}

		/// <summary>The value printed by `show` for a field, e.g. Field(shown, "BgSlider") is "value=0.3 active=True".</summary>
		public static string Field(string shown, string field)
		{
			if (shown == null)
				return null;
			foreach (string line in shown.Split('\n'))
			{
				string l = line.TrimEnd('\r');
				if (l.StartsWith("  " + field + ": ", StringComparison.Ordinal))
					return l.Substring(field.Length + 4);
			}
			return null;
		}

		static Dictionary<FieldInfo, object> initialStatics;

		/// <summary>
		/// The program's statics as a new process has them (the game's global-namespace and Widow types):
		/// their values are taken once, before the first run, and put back before every run.
		/// </summary>
		static void ResetGameStatics()
		{
			if (initialStatics == null)
			{
				initialStatics = new Dictionary<FieldInfo, object>();
				Assembly game = typeof(MainMenuViewController).Assembly;
				Type[] all;
				try { all = game.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, t => t != null); }
				foreach (Type t in all)
				{
					string ns = t.Namespace ?? string.Empty;
					if (!(ns.Length == 0 || ns.StartsWith("Widow")) || t.IsInterface || t.IsEnum || t.ContainsGenericParameters || t.FullName.Contains("<"))
						continue;
					try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle); }
					catch (Exception) { continue; }
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsLiteral && !f.IsInitOnly)
							initialStatics[f] = f.GetValue(null);
					}
				}
			}
			foreach (KeyValuePair<FieldInfo, object> s in initialStatics)
			{
				try { s.Key.SetValue(null, s.Value); }
				catch (Exception) { }
			}
		}

		public void Dispose()
		{
			try { Directory.Delete(DataDir, true); }
			catch (Exception) { }
		}
	}
}
