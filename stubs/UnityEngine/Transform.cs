// Stand-in for the Unity engine API (only the members the game calls): Transform and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Place in the hierarchy and stored position/rotation/scale (no maths beyond adding positions).</summary>
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_Rotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		public Transform parent
		{
			get { CheckAlive(); return m_Parent; }
			set { SetParent(value); }
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			CheckAlive();
			Vector3 world = position;
			Engine.SetParent(this, parent);
			if (worldPositionStays) position = world;
		}

		public Vector3 localPosition { get { CheckAlive(); return m_LocalPosition; } set { CheckAlive(); m_LocalPosition = value; } }

		public Vector3 position
		{
			// World position is the parent's position plus the local one, and the parent's
			// rotation and scale are ignored; Unity applies both. So SetParent with
			// worldPositionStays keeps only the position.
			get { CheckAlive(); return (object)m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
			set { CheckAlive(); m_LocalPosition = (object)m_Parent == null ? value : value - m_Parent.position; }
		}

		public Vector3 localScale { get { CheckAlive(); return m_LocalScale; } set { CheckAlive(); m_LocalScale = value; } }

		public Quaternion rotation { get { CheckAlive(); return m_Rotation; } set { CheckAlive(); m_Rotation = value; } }

		public Vector3 eulerAngles { get { CheckAlive(); return m_Rotation.eulerAngles; } set { CheckAlive(); m_Rotation = Quaternion.Euler(value); } }

		public void Rotate(float xAngle, float yAngle, float zAngle) { eulerAngles = eulerAngles + new Vector3(xAngle, yAngle, zAngle); }

		public void SetAsFirstSibling()
		{
			CheckAlive();
			if ((object)m_Parent == null) return;
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Insert(0, this);
		}

		public IEnumerator GetEnumerator() { CheckAlive(); return new List<Transform>(m_Children).GetEnumerator(); }
	}

	/// <summary>A transform with stored UI layout values; every GameObject has one.</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		internal Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Vector2 offsetMax
		{
			get { return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y)); }
			set
			{
				Vector2 min = offsetMin;
				sizeDelta = value - min;
				anchoredPosition = new Vector2(min.x + sizeDelta.x * pivot.x, min.y + sizeDelta.y * pivot.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
		}
	}
}
