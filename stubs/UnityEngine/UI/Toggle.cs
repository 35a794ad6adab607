// Stand-in for the Unity engine's UnityEngine.UI.Toggle (the engine can't be had here): isOn, its event, the
// group it belongs to while active, and the left click that flips it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		private ToggleGroup m_Group;
		[SerializeField]
		private bool m_IsOn;
		private ToggleGroup m_RegisteredGroup;

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				m_Group = value;
				if (IsActive())
				{
					Register(m_Group);
					if (m_Group != null && m_IsOn)
						m_Group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		private void Register(ToggleGroup newGroup)
		{
			if (m_RegisteredGroup == newGroup)
				return;
			if (m_RegisteredGroup != null)
				m_RegisteredGroup.UnregisterToggle(this);
			m_RegisteredGroup = newGroup;
			if (newGroup != null)
				newGroup.RegisterToggle(this);
		}

		/// <summary>
		/// In an active group that doesn't allow all off, the last toggle on stays on (the event still
		/// reports it); turning one on turns the others of the group off.
		/// </summary>
		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			if (sendCallback)
				onValueChanged.Invoke(m_IsOn);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Register(m_Group);
		}

		protected override void OnDisable()
		{
			Register(null);
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}
	}
}
