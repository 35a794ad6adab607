/*
 * Button for an action on a selected building: it picks its action icon from the building type and
 * shows build progress, drawing the icon at half color until the progress reaches 1.
 */
using UnityEngine;

namespace UnityEngine.UI
{
	public class BuildingButton : UnityEngine.UI.CommonButton
	{
		public 	BuildAction				m_BAction;
		public 	UnityEngine.UI.Image	m_Progress;
		public 	UnityEngine.UI.Image	m_BAIcon;

		#region SET_INFO
		public void SetAction(BuildingBase bld)
		{
			m_BAIcon.sprite = FENNOVO.GUIPool.m_Instance.GetBuildActionIcon(bld.m_BuildingType);
		}

		public void SetProgress(float value)
		{
			// The value is a fraction where 1 or more means finished; the fill image is optional.
			m_Icon.color = value >= 1f ? FENNOVO.GUIColors.DEFAULT : FENNOVO.GUIColors.HALF_DEFAULT;
			if(m_Progress != null)
				m_Progress.fillAmount = value;
		}

		#endregion

		#region ACTION
		public enum BuildAction
		{
			Yes,
			No,
			Upgrade,
			SpeedUp,
			Info,
			Magic,
			Action,
			Rotate,
			Mail,
			Repair,
			RepairAll,
			Count
		}
		#endregion
	}
}
