/*
 * Shows an on-screen joystick that persists across scene loads. SetParent docks it at a resting
 * spot inside a scaling parent. A touch start recenters it under the finger at full color, moves
 * drag it within a capped radius, and release returns it to rest at half color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUIJoystick : MonoBehaviour, IAttachable
	{
		public RectTransform m_RTransform;
		public Image m_Image;

		UnityEngine.Vector2 m_CenterPosition;
		UnityEngine.Vector2 m_CenterDisplaced;

		bool m_Pressed;

		float m_MaxDisp;

		UnityEngine.Vector2 m_JoyPosition;
		float m_InitialScrPosX;

		ICanParentScale m_Parent;

		void Awake()
		{
			// Drag radius is a third of the image width; a width of 150 allows 50.
			m_MaxDisp = m_RTransform.sizeDelta.x / 3;

			m_JoyPosition = Vector2.zero;
			SwitchJoystickAlpha(false);

			DontDestroyOnLoad(gameObject);
		}

		public void SetParent(ICanParentScale parent)
		{
			// The parent must be non-null because it is dereferenced right after detaching from a
			// different old parent.
			if(m_Parent != parent && m_Parent != null)
				m_Parent.RemoveAttachable(this);

			m_Parent = parent;
			m_Parent.AddAttachable(this);

			m_RTransform.SetParent(m_Parent.GetRTransform(), false);
			m_RTransform.SetAsLastSibling();

			m_JoyPosition.x = m_RTransform.sizeDelta.x * 0.6f;
			m_JoyPosition.y = m_Parent.GetHeight()/2;

			m_RTransform.anchoredPosition = m_JoyPosition;

			m_InitialScrPosX = m_JoyPosition.x * m_Parent.GetScale();
		}

		public float GetInitialPosX()
		{
			return m_InitialScrPosX;
		}

		public void JoyStarted(Vector2 pos)
		{
			m_Pressed = true;
			JoyPressed(pos);
		}

		public void JoyEnded(Vector2 pos)
		{
			m_Pressed = false;
			JoyPressed(pos);
		}

		public void JoyMoved(Vector2 dir)
		{
			// With dir (120,0) and radius 50, the stick sits 50 right of the touch center.
			float displacement = Mathf.Min(dir.magnitude, m_MaxDisp);
			m_CenterDisplaced = m_CenterPosition + dir.normalized * displacement;
			m_RTransform.anchoredPosition = m_CenterDisplaced;
		}

		void JoyPressed(Vector2 pos)
		{
			if (m_Pressed)
			{
				// Divides the screen touch position by the parent's scale, or by the global window
				// scale when unparented, to get anchored units.
				if (m_Parent != null)
					m_CenterPosition = pos/m_Parent.GetScale();
				else
					m_CenterPosition = pos/GUIManager.m_Instance.m_WinScale;
				m_RTransform.anchoredPosition = m_CenterPosition;

				SwitchJoystickAlpha(true);
			}
			else
			{
				m_RTransform.anchoredPosition = m_JoyPosition;
				SwitchJoystickAlpha(false);
			}
		}

		void SwitchJoystickAlpha(bool show)
		{
			if(show)
				m_Image.color = GUIColors.DEFAULT;
			else
				m_Image.color = GUIColors.HALF_DEFAULT;
		}

		public void ForceHide(ICanParentScale parent)
		{
		}
	}
}
