// Stand-in for the Unity engine API (only the members the game calls): the UI event system
// (current system, selection, pointer event data, ExecuteEvents for pointer clicks).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components.</summary>
	public abstract class UIBehaviour : MonoBehaviour { }

	/// <summary>The scene's UI event system; the last enabled one is current.</summary>
	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current;
		[System.NonSerialized] GameObject m_Selected;

		public static EventSystem current { get { return s_Current; } }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_Selected = selected; }

		/// <summary>No pointer hovers over the UI here.</summary>
		public bool IsPointerOverGameObject(int pointerId) { return false; }

		void OnEnable() { s_Current = this; }

		void OnDisable()
		{
			if (ReferenceEquals(s_Current, this)) s_Current = null;
		}
	}

	/// <summary>Data of a UI event.</summary>
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	/// <summary>Data of a pointer event.</summary>
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	/// <summary>Marks the interfaces of UI event receivers.</summary>
	public interface IEventSystemHandler { }

	/// <summary>Receives pointer clicks.</summary>
	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	/// <summary>Sends a UI event to the active, enabled receivers on a GameObject.</summary>
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerClickHandler> pointerClickHandler
		{
			get { return (handler, data) => handler.OnPointerClick(data as PointerEventData); }
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (!target || !target.ActiveInHierarchy) return false;
			List<T> handlers = new List<T>();
			foreach (Component c in target.m_Components)
				if (c is T && !c.m_Destroyed && (!(c is Behaviour) || c.m_EnabledState)) handlers.Add((T)(object)c);
			foreach (T handler in handlers)
			{
				try { functor(handler, eventData); }
				catch (System.Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}
	}
}
