// Stand-in server (shared/SERVER.md): `dotnet run --project stubs/server -- PORT [CLIENT_VERSION]`.
using System;
using System.Threading;

namespace StandInServer
{
	/// <summary>
	/// Starts the stand-in on 127.0.0.1:PORT for the given client version (default the client's) and
	/// runs until stopped.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 0;
			string version = args.Length > 1 ? args[1] : LoginMethodViewController.VERSION;
			Server server = new Server(version);
			port = server.Start(port);
			Console.WriteLine("Stand-in server listening on 127.0.0.1:" + port + " for client version " + version);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
