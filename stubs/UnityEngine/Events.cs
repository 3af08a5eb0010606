// Stand-in for the Unity engine API (only the members the game calls): UnityEvent and its listeners,
// as the UI's buttons, toggles and sliders carry them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Holds the listeners of an event.</summary>
	public abstract class UnityEventBase
	{
		internal List<Delegate> m_Listeners = new List<Delegate>();

		public void RemoveAllListeners() { m_Listeners.Clear(); }
	}

	/// <summary>An event without arguments.</summary>
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_Listeners.Add(call); }

		public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }

		public void Invoke()
		{
			foreach (Delegate d in m_Listeners.ToArray()) ((UnityAction)d)();
		}
	}

	/// <summary>An event with one argument.</summary>
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }

		public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in m_Listeners.ToArray()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
