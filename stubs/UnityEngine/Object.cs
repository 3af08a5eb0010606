// Stand-in for the Unity engine API (only the members the game calls): the base of every engine object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Thrown when a destroyed object is used.</summary>
	internal sealed class MissingReferenceException : Exception
	{
		internal MissingReferenceException(string message) : base(message) { }
	}

	/// <summary>Base of every engine object: a name, fake-null once destroyed, Destroy/Instantiate/Find.</summary>
	public class Object
	{
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal bool m_DestroyQueued;
		[NonSerialized] string m_Name = "";

		public string name
		{
			get { return this is Component ? ((Component)this).m_GameObject.name : m_Name; }
			set { if (this is Component) ((Component)this).m_GameObject.name = value; else m_Name = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		/// <summary>As in the engine, using a destroyed object's engine members throws.</summary>
		internal void CheckAlive()
		{
			if (m_Destroyed)
				throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other == null) return m_Destroyed;
			Object o = other as Object;
			return (object)o != null && this == o;
		}

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }

		public static Object FindObjectOfType(Type type) { return Engine.FindObjectOfType(type); }

		public static T FindObjectOfType<T>() where T : Object { return (T)Engine.FindObjectOfType(typeof(T)); }
	}
}
