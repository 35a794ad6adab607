/*
 * Hero portrait button: SetInfo sets the icon for a hero type and stores an id. UpdateVisual dims
 * the icon when the button is switched off, multiplying from the color captured in PreAwake. The
 * button also clears its anchors when it is returned to a pool.
 */
using UnityEngine;
using UnityEngine.UI;

using FENNOVO;

namespace UnityEngine.UI
{
	public class CharButton : ComplexButton
	{

		public Image			m_Ico;

		private Color			m_IcoColor;
		private Color			m_HeaderColor;

		public string			m_CharId;

		protected override void PreAwake()
		{
			base.PreAwake();
			if(m_Ico != null)
				m_IcoColor						= m_Ico.color;
		}

		#region SET_INFO
		protected override void	SetInfo(params object [] obj)
		{
			if (obj == null)	return;

			// Expects a HeroType first and a string id second; other types make these casts throw.
			var type							= (HeroType)(obj[0]);
			m_CharId							= (string)obj[1];
			m_Ico.sprite						= GUIPool.m_Instance.GetFHeroIconImage(type);

		}

		protected override void UpdateVisual()
		{
			switch (BtnState)
			{
			case ButtonState.Normal:
			case ButtonState.BlockedForTutorial:
				{
					if(m_Ico != null)
						m_Ico.color				= m_IcoColor;
					break;
				}
			case ButtonState.SwitchedOff:
			case ButtonState.SwitchedAndBlocked:
				{
					if(m_Ico != null)
						m_Ico.color				= m_IcoColor * GUIColors.NON_INTER;
					break;
				}
			}
		}
		#endregion

		#region EVENTS
		protected override void SwitchButton_Old(bool off){}

		protected override void TurnOffRaycastForTutorial(bool off){}
		#endregion

		#region POOL_SYSTEM
		public override void ClearForBuffer()
		{
			base.ClearForBuffer();
			if(_RTransform != null)
			{
				// Anchors are zeroed so that a reused button does not keep its previous layout.
				_RTransform.anchorMax			= Vector3.zero;
				_RTransform.anchorMin			= Vector3.zero;
			}
		}
		#endregion
	}
}
