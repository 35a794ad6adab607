/*
 * Input field that selects and activates itself on non-mobile platforms when its canvas group
 * changes while it is active. It raises m_OnDoneClbck when the on-screen keyboard finishes without
 * being cancelled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class CustomInputField : InputField
	{
		private float m_SendTime;

		private void Activate()
		{
			if ( !isMobilePlatform() && !isFocused)
			{
				Select();
                ActivateInputField();
            }
		}

		public void ForceActivate()
		{
			Activate();
		}

		protected override void OnCanvasGroupChanged()
		{
			base.OnCanvasGroupChanged();
			if ( !this.gameObject.activeSelf || !this.gameObject.activeInHierarchy )
				return;
			Activate();
		}
		private static bool isMobilePlatform()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
		}

		public event UnityAction m_OnDoneClbck;
		private void OnDone()
		{
			// A done call within half a second of the last accepted one is dropped. With a send at
			// 10.0, a done at 10.3 is ignored and one at 10.6 fires.
			if ( Time.realtimeSinceStartup - m_SendTime <= 0.5f )
				return;
			m_SendTime = Time.realtimeSinceStartup;
			if ( m_OnDoneClbck != null )
				m_OnDoneClbck();
		}

		private void FixedUpdate()
		{
			if ( m_Keyboard != null )
				if ( m_Keyboard.done )
				{
					if ( !m_Keyboard.wasCanceled )
						OnDone();
				}
		}
	}
}
