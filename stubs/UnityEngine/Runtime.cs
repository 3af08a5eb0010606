// Stand-in for the Unity engine API (only the members the game calls): Time, Input, Debug, Screen,
// Security, the attributes and UnityException.
using System;

namespace UnityEngine
{
	/// <summary>Frame timing, set by the host's frames.</summary>
	public static class Time
	{
		public static float deltaTime { get; internal set; }

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale { get; set; } = 1f;

		internal static float time;

		internal static float unscaledDeltaTime;
		internal static float realtimeSinceStartup;
		internal static int frameCount;

		internal static void Reset()
		{
			deltaTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			time = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	/// <summary>Keys the game checks.</summary>
	public enum KeyCode
	{
		None = 0,
		Tab = 9,
		Escape = 27,
	}

	/// <summary>Keys tapped by the host: down and up in the same frame.</summary>
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return Engine.keysUp.Contains(key); }
	}

	/// <summary>Log to the console (standard output).</summary>
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }

		public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }

		public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }

		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	/// <summary>Screen settings (stored only).</summary>
	public static class Screen
	{
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	/// <summary>Values for Screen.sleepTimeout.</summary>
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		internal const int SystemSetting = -2;
	}

	/// <summary>Web player socket policy (nothing to fetch here).</summary>
	public static class Security
	{
		public static bool PrefetchSocketPolicy(string ip, int atPort, int timeout)
		{
			Debug.Log("Security.PrefetchSocketPolicy " + ip + ":" + atPort);
			return true;
		}
	}

	/// <summary>Thrown for engine misuse.</summary>
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	/// <summary>Inspector range of a field (no effect here).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	/// <summary>Inspector tooltip of a field (no effect here).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	/// <summary>Hides a member from the inspector (no effect here).</summary>
	public sealed class HideInInspector : Attribute { }
}
