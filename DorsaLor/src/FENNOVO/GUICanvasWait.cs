/*
 * Shows a full-screen wait overlay made of a blur and an optional loader. Switch turns it on
 * statically and SwitchBlur turns it on with animation. ShowWaitWithTimer also arms a 2.5 second
 * countdown, which UpdateObject, called from outside through IUpdateble, runs down until the
 * overlay hides itself.
 */
namespace FENNOVO
{
	using UnityEngine;
	using UnityEngine.Events;
	public class GUICanvasWait : MonoBehaviour, IUpdateble
	{
		public BluringObject m_Blur;
		public GameObject m_Loader;
		private bool m_Started;
		private bool m_Visible;
		private bool m_ShowTimer;
		private float m_CurrTimer;
		/// <summary>
		/// Every switch resets the countdown to this value, so each new request restarts the full
		/// delay.
		/// </summary>
		private float c_TimerMax = 2.5f;
		private void Start()
		{
			this.m_Started = true;
		}
		private void OnEnable()
		{
			this.m_Visible = true;
		}
		public void SwitchBlur(bool on, UnityAction callback = null)
		{
			this.SwitchTimer(false);
			this.m_Loader.SetActive(false);
			if (on)
			{
				this.m_Blur.ForceHide();
				this.m_Blur.Show(callback);
				base.gameObject.SetActive(true);
			}
			else
			{
				// The object is deactivated only when the blur's hide finishes, through the
				// callback.
				this.m_Blur.Hide(new UnityAction(this.SetInactive));
			}
		}
		private void SwitchTimer(bool on)
		{
			this.m_ShowTimer = on;
			this.m_CurrTimer = this.c_TimerMax;
		}
		public void ShowWaitWithTimer(bool showLoader = true)
		{
			this.Switch(true, showLoader);
			this.SwitchTimer(true);
		}
		public void Switch(bool on, bool showLoader = true)
		{
			this.SwitchTimer(false);
			if (on)
			{
				this.m_Loader.SetActive(showLoader);
				this.m_Blur.ForceHide();
				if (showLoader)
				{
					this.m_Blur.ShowStatic();
				}
				else
				{
					this.m_Blur.ShowInvisible();
				}
			}
			base.gameObject.SetActive(on);
		}
		public bool isInitialized()
		{
			return this.m_Started;
		}
		public bool isUpdateAllowed()
		{
			// Updates run only after Start and while the object is enabled; OnEnable and OnDisable
			// keep m_Visible in step.
			return this.isInitialized() && this.m_Visible;
		}
		public void UpdateObject(float time)
		{
			if (!this.isUpdateAllowed())
			{
				return;
			}
			this.UpdateDisappearance(time);
		}
		private void UpdateDisappearance(float time)
		{
			if (!this.m_ShowTimer)
			{
				return;
			}
			this.m_CurrTimer -= time;
			// Example: at 0.5 per update the overlay hides on the sixth update, when the timer
			// reaches -0.5.
			if (this.m_CurrTimer < 0f)
			{
				this.Switch(false, true);
			}
		}
		private void SetInactive()
		{
			base.gameObject.SetActive(false);
		}
		private void OnDisable()
		{
			this.m_Visible = false;
		}
	}
}
