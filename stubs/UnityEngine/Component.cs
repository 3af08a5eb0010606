// Stand-in for the Unity engine API (only the members the game calls): Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>A piece attached to a GameObject.</summary>
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		[NonSerialized] internal bool m_Held;
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_EnabledState;
		[NonSerialized] internal bool m_Started;

		public GameObject gameObject { get { CheckAlive(); return m_GameObject; } }

		public Transform transform { get { CheckAlive(); return m_GameObject.m_Transform; } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { CheckAlive(); return m_Enabled; }
			set
			{
				CheckAlive();
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.Refresh(this);
			}
		}
	}

	/// <summary>The base of the game's scripts: messages by name, coroutines, Invoke.</summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(this, routine); }

		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
	}
}
