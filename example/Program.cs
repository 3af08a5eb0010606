using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The host example: registers the six scenes, starts in the scene given as argument (else Splash),
	/// then runs real-time frames (30 a second) while it reads typed commands, one a line, from its input.
	/// It ends on `quit`, at the end of the input, or when the game calls Application.Quit.
	/// </summary>
	public static class Program
	{
		public const float FRAME = 1f / 30f;

		public static int Main(string[] args)
		{
			return Run(args, Console.In, Console.Out, Console.IsInputRedirected);
		}

		/// <summary>The whole program; echo repeats each command as "> command" before its output.</summary>
		public static int Run(string[] args, TextReader input, TextWriter output, bool echo)
		{
			Host.Reset();
			Scenes.Register();
			string scene = args.Length > 0 ? args[0] : "Splash";
			if (Array.IndexOf(Scenes.Names, scene) < 0)
			{
				output.WriteLine("unknown scene " + scene + " (scenes: " + string.Join(", ", Scenes.Names) + ")");
				return 2;
			}

			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() => {
				try
				{
					string line;
					while ((line = input.ReadLine()) != null)
						lines.Add(line);
				}
				catch (Exception) { }
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();

			Frames frames = new Frames(output);
			Commands commands = new Commands(output, frames);
			Host.Start(scene);
			frames.ReportScene();

			while (!Host.QuitRequested)
			{
				if (frames.Waiting)
				{
					frames.Run();
					continue;
				}
				string line;
				if (lines.TryTake(out line))
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#"))
						continue;
					if (echo)
						output.WriteLine("> " + line);
					bool goOn = commands.Execute(line);
					output.Flush();
					if (!goOn)
						break;
					frames.Run();
					frames.Run();
					continue;
				}
				if (lines.IsCompleted)
					break;
				frames.Run();
			}

			if (!Host.QuitRequested)
				Application.Quit();
			output.Flush();
			return 0;
		}
	}

	/// <summary>Real-time frames: each one lasts at least FRAME seconds and is told how long it really took.</summary>
	public class Frames
	{
		readonly TextWriter output;
		readonly Stopwatch clock = Stopwatch.StartNew();
		double last;
		double waitUntil;
		string scene;

		public Frames(TextWriter output)
		{
			this.output = output;
			last = clock.Elapsed.TotalSeconds;
		}

		public bool Waiting
		{
			get { return clock.Elapsed.TotalSeconds < waitUntil; }
		}

		public void Wait(float seconds)
		{
			waitUntil = clock.Elapsed.TotalSeconds + seconds;
		}

		public void Run()
		{
			double now = clock.Elapsed.TotalSeconds;
			double sleep = last + Program.FRAME - now;
			if (sleep > 0)
			{
				Thread.Sleep(TimeSpan.FromSeconds(sleep));
				now = clock.Elapsed.TotalSeconds;
			}
			float dt = (float)Math.Min(now - last, 0.1);
			last = now;
			Host.RunFrame(dt);
			ReportScene();
		}

		/// <summary>Prints the scene's name when another scene has come up.</summary>
		public void ReportScene()
		{
			string current = Application.loadedLevelName;
			if (current != scene)
			{
				scene = current;
				output.WriteLine("scene: " + scene);
			}
		}
	}
}
