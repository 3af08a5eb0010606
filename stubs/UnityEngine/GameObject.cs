// Stand-in for the Unity engine API (only the members the game calls): GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A node of the scene: a name, a tag, an active flag, a RectTransform and components.</summary>
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal bool m_KeepOnLoad;
		[NonSerialized] internal RectTransform m_Transform;

		/// <summary>
		/// Any string is accepted here, and FindGameObjectsWithTag just finds no match for an
		/// unknown one. Unity throws when setting or searching for a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.Register(this);
			// Every GameObject gets a RectTransform here, where Unity gives a plain Transform to
			// objects that are not UI.
			m_Transform = (RectTransform)Engine.CreateComponent(this, typeof(RectTransform));
			foreach (Type t in components)
				Engine.Refresh(Engine.CreateComponent(this, t));
		}

		public Transform transform { get { CheckAlive(); return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { CheckAlive(); return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				CheckAlive();
				return ActiveInHierarchy;
			}
		}

		internal bool ActiveInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			CheckAlive();
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			Engine.RefreshTree(this);
		}

		public Component AddComponent(Type componentType)
		{
			CheckAlive();
			Component c = Engine.CreateComponent(this, componentType);
			Engine.Refresh(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			CheckAlive();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>() { CheckAlive(); return (T)(object)Engine.ComponentsInChildren(this, typeof(T), false, true).Find(c => true); }

		public T[] GetComponentsInChildren<T>()
		{
			CheckAlive();
			return Engine.ComponentsInChildren(this, typeof(T), false, false).ConvertAll(c => (T)(object)c).ToArray();
		}

		public void SendMessage(string methodName) { CheckAlive(); Engine.SendMessage(this, methodName, null); }

		public static GameObject Find(string name) { return Engine.FindGameObject(name); }

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.FindAll(g => !g.m_Destroyed && g.tag == tag && g.ActiveInHierarchy).ToArray();
		}
	}
}
