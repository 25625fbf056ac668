// Stand-in for the Unity engine's UI (UnityEngine.UI): selectables — Button (onClick, clicked by a submit) and
// Slider (value clamped to its range).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : MonoBehaviour {
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public virtual bool IsInteractable() => m_Interactable;
	}

	public class Button : Selectable, ISubmitHandler {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		/// <summary>A submit clicks the button when it is active, enabled and interactable.</summary>
		public virtual void OnSubmit(BaseEventData eventData) {
			if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke();
		}
	}

	public class Slider : Selectable {
		[SerializeField] float m_MinValue = 0f;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;

		public float minValue { get => m_MinValue; set => m_MinValue = value; }
		public float maxValue { get => m_MaxValue; set => m_MaxValue = value; }
		/// <summary>Clamped to [minValue, maxValue].</summary>
		public float value {
			get => m_Value;
			set {
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (v != m_Value) m_Value = v;   // an equal value is kept as it is (0 stays 0 when set to -0)
			}
		}
	}
}
