// Stand-in for the Unity engine API (only the members the game calls): coroutine handles and yields.
using System.Collections;

namespace UnityEngine
{
	/// <summary>Base of the objects a coroutine can yield.</summary>
	public class YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits for its end.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float waitUntil;
		internal int lastStepFrame;
		internal bool done;
	}

	/// <summary>Waits the given seconds of scaled time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
