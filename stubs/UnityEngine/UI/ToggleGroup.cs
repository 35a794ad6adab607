// Stand-in for the Unity engine's UnityEngine.UI.ToggleGroup (the engine can't be had here): keeps at most one
// of its toggles on.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool m_AllowSwitchOff;
		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		public void NotifyToggleOn(Toggle toggle)
		{
			if (toggle == null || !m_Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
			foreach (Toggle other in m_Toggles.ToArray())
			{
				if (other != toggle)
					other.isOn = false;
			}
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		public void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		public bool AnyTogglesOn()
		{
			return m_Toggles.Exists(t => t.isOn);
		}

		public void SetAllTogglesOff()
		{
			bool allowed = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle toggle in m_Toggles.ToArray())
				toggle.isOn = false;
			m_AllowSwitchOff = allowed;
		}
	}
}
