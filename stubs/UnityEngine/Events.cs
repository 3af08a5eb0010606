// Stand-in for the Unity engine API (only the members the game calls): UnityEvent and its listeners,
// as the UI's buttons carry them (Button.onClick).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>Holds the listeners of an event.</summary>
	public abstract class UnityEventBase
	{
		internal List<Delegate> m_Listeners = new List<Delegate>();
	}

	/// <summary>An event without arguments.</summary>
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_Listeners.Add(call); }

		public void Invoke()
		{
			foreach (Delegate d in m_Listeners.ToArray()) ((UnityAction)d)();
		}
	}
}
