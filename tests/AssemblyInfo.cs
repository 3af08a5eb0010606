using System;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in is static: one program runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class NoOutsideTraffic
	{
		/// <summary>
		/// The game names outside hosts (balancer, ad server, internet check, pictures). In this test
		/// process every request goes to a closed port on this machine instead, so none leaves it; a test
		/// that needs the server stand-in starts the program as a child process with its own proxy setting.
		/// </summary>
		[ModuleInitializer]
		internal static void Init()
		{
			foreach (string name in new[] { "http_proxy", "https_proxy", "all_proxy" })
				Environment.SetEnvironmentVariable(name, "http://127.0.0.1:9");
			Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
		}
	}
}
