/*
 * Lets a drag spin a target transform about its Y axis, then eases it back to its rest rotation on
 * release. Awake registers click, drag, down and up handlers on the EventTrigger.
 * SetRotatingTransform records the target and its rest rotation. UpdateObject runs the ease-back
 * over c_TimeToQuatLerp seconds, once Start has run and while the object is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FENNOVO
{
	public class RotationFrame : MonoBehaviour, IUpdateble
	{
		public EventTrigger m_EventTrigger;

		private bool m_Started = false;
		private bool m_Visible = false;

		void Awake()
		{
			if(m_EventTrigger!=null)
			{
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerClick;
				entry.callback.AddListener(TriggerClick);
				m_EventTrigger.triggers.Add(entry);

				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.Drag;
				entry.callback.AddListener(TriggerDrag);
				m_EventTrigger.triggers.Add(entry);

				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerDown;
				entry.callback.AddListener(TriggerDown);
				m_EventTrigger.triggers.Add(entry);

				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerUp;
				entry.callback.AddListener(TriggerUp);
				m_EventTrigger.triggers.Add(entry);
			}
		}

		void Start()
		{
			m_Started = true;
		}

		void OnEnable()
		{
			m_Visible = true;
		}

		/// <summary>
		/// Ease-back length in seconds; it is static, so all instances share it.
		/// </summary>
		static float c_TimeToQuatLerp = 0.6f;
		private float m_CurrQuatLerpTime = 0.0f;
		private bool m_LerpQuat = false;
		private Quaternion m_LastRotation = new Quaternion ();
		private Quaternion m_IdentityRotation = new Quaternion ();

		private Transform m_TrsToRotate;
		public void SetRotatingTransform( Transform trs )
		{
			m_TrsToRotate = trs;

			if(m_TrsToRotate == null)
			{
				SwitchQuatRotation (false);
				return;
			}

			// The rotation at the moment of assignment becomes the rest pose that the release lerp
			// returns to.
			m_IdentityRotation = m_TrsToRotate.localRotation;
		}

		#region IUpdateble implementation

		public bool isInitialized()
		{
			return m_Started;
		}

		public bool isUpdateAllowed()
		{
			return isInitialized() && m_Visible;
		}

		public void UpdateObject( float time )
		{
			if(!isUpdateAllowed())
				return;

			if(m_LerpQuat)
			{
				if(m_CurrQuatLerpTime > 0.0f)
				{
					m_CurrQuatLerpTime -= Time.deltaTime;
					// The factor falls from 1 to 0, moving from the release rotation back to rest:
					// 0.3 s left of 0.6 puts it halfway.
					m_TrsToRotate.localRotation = Quaternion.Lerp (m_IdentityRotation, m_LastRotation, m_CurrQuatLerpTime / c_TimeToQuatLerp);
				}
				else
				{
					SwitchQuatRotation (false);
				}
			}
		}
		#endregion

		private void SwitchQuatRotation( bool on )
		{
			m_LerpQuat = on;
			// Turning on restarts the timer and saves the current rotation as the lerp start;
			// turning off sets the timer to zero.
			m_CurrQuatLerpTime = on ? c_TimeToQuatLerp : 0.0f;

			if(m_TrsToRotate != null)
			{
				m_LastRotation = m_TrsToRotate.localRotation;
			}
		}

		private void TriggerDown(BaseEventData data)
		{

		}

		private void TriggerUp(BaseEventData data)
		{
			if(m_TrsToRotate != null)
			{
				SwitchQuatRotation (true);
			}
		}

		private void TriggerDrag(BaseEventData data)
		{
			if(m_TrsToRotate != null)
			{
				PointerEventData ped = data as PointerEventData;
				// A new drag cancels any ease-back in progress.
				SwitchQuatRotation( false );
				// The turn scales with screen width: a drag across the full width turns 400
				// degrees.
				m_TrsToRotate.Rotate(-Vector3.up*ped.delta.x/Screen.width*400);
			}
		}

		private void TriggerClick(BaseEventData data)
		{

		}

		void OnDisable()
		{
			m_Visible = false;
		}
	}
}
