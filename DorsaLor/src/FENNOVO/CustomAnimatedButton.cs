/*
 * Adds a click sound and a pressed animation to a UI control. Start hooks the sound to a Button's
 * click, or, if there is no Button, to a Toggle turning on. The pointer handlers track whether the
 * pointer is held and whether it is over the object. As either changes, they ask GUIManager to
 * play the pressed or released animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FENNOVO
{
	public class CustomAnimatedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
	{
		private bool m_isPressed = false;

		private bool m_isInside = false;

		// Use this for initialization
		void Start ()
		{

			Button button = GetComponent<Button> ();
			if (button != null)
			{
				button.onClick.AddListener (ButtonClicked);
			}
			else
			{
				Toggle toggle = GetComponent<Toggle> ();

				if (toggle != null)
				{
					toggle.onValueChanged.AddListener (ToggleSwitch);
				}
			}


		}

		void ButtonClicked()
		{
			PlanetAmbientSounds.PlayButtonClick ();
		}

		void ToggleSwitch( bool value )
		{
			if (value)
			{
				PlanetAmbientSounds.PlayButtonClick ();
			}
		}

		#region IPointerDownHandler implementation

		public void OnPointerDown (PointerEventData data)
		{
			m_isPressed = true;
			m_isInside = true;

			GUIManager.m_Instance.PlayPressedAnimation (transform, m_isPressed);


		}

		#endregion



		#region IPointerUpHandler implementation

		public void OnPointerUp (PointerEventData  data)
		{
			m_isPressed = false;

			// Releasing outside the object skips the release animation, because leaving during the
			// press already played it.
			if(m_isInside)
			{
				GUIManager.m_Instance.PlayPressedAnimation (transform, m_isPressed);
			}
		}

		#endregion

		#region IPointerEnterHandler implementation

		public void OnPointerEnter (PointerEventData  data)
		{
			// Re-entering while the press is still held plays the pressed state again, undoing
			// what leaving played.
			if(m_isPressed && !m_isInside)
			{
				GUIManager.m_Instance.PlayPressedAnimation (transform, true);
			}

			m_isInside = true;
		}

		#endregion



		#region IPointerExitHandler implementation

		public void OnPointerExit (PointerEventData data)
		{
			if(m_isPressed)
			{
				GUIManager.m_Instance.PlayPressedAnimation (transform, false);
			}

			m_isInside = false;

		}

		#endregion

	}
}
