/*
 * Base for buttons with back, icon and header graphics: after the base class accepts a highlight
 * or switch change, it recolors each of those graphics that is assigned. Highlighting uses half
 * color, and switching off uses the non-interactive color.
 */
using UnityEngine;
using UnityEngine.UI;

using FENNOVO;

namespace UnityEngine.UI
{
	public class CommonButton : ComplexButton
	{
		public Graphic	m_Back;
		public Graphic	m_Icon;
		public Graphic	m_GHeader;

		#region SWITCH
		protected override bool SwitchHighlight(bool on)
		{
			// A false result from the base is passed on, and no colors change.
			if (!base.SwitchHighlight(on)) return false;

			if (m_Back != null)		m_Back.color = on ? GUIColors.HALF_DEFAULT : GUIColors.DEFAULT;
			if (m_Icon != null)		m_Icon.color = on ? GUIColors.HALF_DEFAULT : GUIColors.DEFAULT;
			if (m_GHeader != null)	m_GHeader.color = on ? GUIColors.HALF_DEFAULT : GUIColors.DEFAULT;

			return true;
		}

		public override bool SwitchButton(bool off, bool force = false)
		{
			if (!base.SwitchButton(off, force)) return false;

			if (m_Back != null) m_Back.color = off ? GUIColors.NON_INTER : GUIColors.DEFAULT;
			if (m_Icon != null) m_Icon.color = off ? GUIColors.NON_INTER : GUIColors.DEFAULT;
			if (m_GHeader != null) m_GHeader.color = off ? GUIColors.NON_INTER : GUIColors.DEFAULT;

			return true;
		}
		#endregion
	}
}
