/*
 * Button labelled with a bubble action. SetInfo takes the action from its first argument, tints
 * the back image with that action's color when one is set, and shows the localized action name.
 */
using UnityEngine;
using FENNOVO;
using static FENNOVO.PnlActions;

namespace UnityEngine.UI
{
	public class ActionButton : ComplexButton 
	{
		public Text m_ActionName;
		public Image m_Back;

		[System.NonSerialized]
		public BubbleAction m_ActionType;

		public override void Localize()
		{
			m_ActionName.text = LocalizationManager.GetActionPanelLocalization( m_ActionType );
		}

		protected override void SetInfo( params object[] obj )
		{
			m_ActionType = (BubbleAction)obj[0];

			SetBackColor();
			Localize();
		}

		private void SetBackColor()
		{
			if ( m_Back != null )
				m_Back.color = GUIColors.GetColorByAction( m_ActionType );
		}
		
	}
}
