using UnityEngine;
using IXTADOR.Core;

namespace IXTADOR.Lanrirex
{
	/// <summary>
	/// Turns the player's input into the active controls' buttons: a button's key, a tap (press and
	/// release that barely moved) inside its screen rect (pixels, origin bottom left), and, with
	/// swipeControls on, a vertical swipe for the Up or Down buttons that allow swipes. Input is
	/// read once a frame; VirtualButtonTest hands out what was pressed since the last test, so a
	/// press in a frame without a physics step is kept for the next step.
	/// </summary>
	public class PlayerInput : MonoBehaviour
	{
		/// <summary>
		/// How far a drag must go, as a fraction of the screen height, to be a swipe.
		/// </summary>
		[Range(0.01f, 0.5f)]
		public float swipeDistance = 0.05f;

		eButtonFlags m_Pressed;
		eButtonFlags m_Pending;
		int m_ReadFrame = -1;
		bool m_Touching;
		bool m_Swiped;
		Vector2 m_TouchStart;

		public ControlsConfig activeControls
		{
			get { return GameGlobals.Instance.activeControls; }
		}

		/// <summary>
		/// Forgets pressed and held input, including a touch that is still down.
		/// </summary>
		public void Initialize()
		{
			m_Pressed = eButtonFlags.None;
			m_Pending = eButtonFlags.None;
			m_Touching = false;
			m_Swiped = false;
			m_ReadFrame = Time.frameCount;
		}

		/// <summary>
		/// Called each physics step: the buttons pressed since the last call become PressedButton's.
		/// </summary>
		public void VirtualButtonTest(Vector2 pointer)
		{
			ReadInput(pointer);
			m_Pressed = m_Pending;
			m_Pending = eButtonFlags.None;
		}

		public bool PressedButton(eButtonFlags button)
		{
			return (m_Pressed & button) != 0;
		}

		void Update()
		{
			ReadInput(Input.mousePosition);
		}

		void ReadInput(Vector2 pointer)
		{
			if (m_ReadFrame == Time.frameCount)
				return;
			m_ReadFrame = Time.frameCount;

			ControlsConfig controls = activeControls;
			if (controls == null || controls.buttons == null)
				return;
			ScreenSpaceButton[] buttons = controls.buttons;

			for (int i = 0; i < buttons.Length; i++)
			{
				if (buttons[i].m_key != KeyCode.None && Input.GetKeyDown(buttons[i].m_key))
					m_Pending |= buttons[i].m_buttonFlag;
			}

			if (Input.GetMouseButtonDown(0))
			{
				m_Touching = true;
				m_Swiped = false;
				m_TouchStart = pointer;
				return;
			}
			if (!m_Touching)
				return;

			Vector2 drag = pointer - m_TouchStart;
			if (!m_Swiped && controls.swipeControls && Mathf.Abs(drag.y) >= swipeDistance * Screen.height && Mathf.Abs(drag.y) > Mathf.Abs(drag.x))
			{
				m_Swiped = true;
				eButtonFlags direction = drag.y > 0 ? eButtonFlags.Up : eButtonFlags.Down;
				for (int i = 0; i < buttons.Length; i++)
				{
					if (buttons[i].m_supportedWithSwipeControls && buttons[i].m_buttonFlag == direction)
						m_Pending |= direction;
				}
			}

			if (!Input.GetMouseButton(0))
			{
				m_Touching = false;
				if (!m_Swiped && drag.magnitude < swipeDistance * Screen.height)
				{
					for (int i = 0; i < buttons.Length; i++)
					{
						if (buttons[i].m_rect.Contains(m_TouchStart))
							m_Pending |= buttons[i].m_buttonFlag;
					}
				}
			}
		}
	}
}
