// Stand-in for the Unity engine API (only the members the game calls): the UI components. Values
// are kept and events raised; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>A UI element with a colour.</summary>
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	/// <summary>A UI text.</summary>
	public class Text : Graphic
	{
		public string text = "";
	}

	/// <summary>A UI image.</summary>
	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	/// <summary>Sprites a selectable shows in its states.</summary>
	public struct SpriteState
	{
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
		public Sprite disabledSprite;
	}

	/// <summary>A UI element the user can interact with.</summary>
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public SpriteState spriteState;

		internal bool Clickable { get { return m_EnabledState && interactable; } }
	}

	/// <summary>A button: a pointer click raises onClick.</summary>
	public class Button : Selectable, IPointerClickHandler
	{
		/// <summary>The event of a click.</summary>
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			if (Clickable) onClick.Invoke();
		}
	}

	/// <summary>A toggle: isOn, changed by a click.</summary>
	public class Toggle : Selectable, IPointerClickHandler
	{
		public bool isOn;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (Clickable) isOn = !isOn;
		}
	}

	/// <summary>A text field: text, and focus from a click or ActivateInputField (taking effect at
	/// the frame's LateUpdate, as in the engine).</summary>
	public class InputField : Selectable, IPointerClickHandler
	{
		public string text = "";
		[System.NonSerialized] bool m_Focused;
		[System.NonSerialized] bool m_ShouldActivate;

		public bool isFocused { get { return m_Focused; } }

		public void ActivateInputField() { m_ShouldActivate = true; }

		public void OnPointerClick(PointerEventData eventData)
		{
			if (Clickable) ActivateInputField();
		}

		void LateUpdate()
		{
			if (!m_ShouldActivate) return;
			m_ShouldActivate = false;
			foreach (Component c in Engine.components)
				if (c is InputField) ((InputField)c).m_Focused = false;
			m_Focused = true;
		}

		void OnDisable()
		{
			m_Focused = false;
			m_ShouldActivate = false;
		}
	}

	/// <summary>A slider: value between 0 and 1.</summary>
	public class Slider : Selectable
	{
		float m_Value;

		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
	}

	/// <summary>A scrolling view of its content.</summary>
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
	}

	/// <summary>Layout sizes of a UI element.</summary>
	public class LayoutElement : UIBehaviour
	{
		public float preferredHeight = -1f;
	}
}
