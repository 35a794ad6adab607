/*
 * Fades a background Image in or out through its alpha, or shows it at a fixed tint. Show and Hide
 * restart a timer through SetParams. Update then ramps the alpha each frame until the timer
 * reaches the phase length, resets to idle and invokes the stored callback. ShowStatic and
 * ShowInvisible only set a color, and Update leaves them alone. Deactivating the object drops any
 * pending callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO {
	public class BluringObject : MonoBehaviour {
		public float m_TimeToAppear = 0.3f;
		public float m_TimeToDisappear = 0.3f;

		public Image m_Background;

		private UnityAction m_EndCallback;

		private float m_MaxTime;
		private float m_CurrTime;

		private Color m_CurrColor;

		private static Color INVISIBLE = new Color(0, 0, 0, 0);
		private static Color DEFAULT = new Color(0.043137256f, 0.043137256f, 0.043137256f, 0.39215687f);

		private enum BlurType {
			None, Show, Hide, Static, Invisible
		}
		private BlurType m_BType;

		public void Show(UnityAction callback) {
			SetParams(BlurType.Show);

			m_EndCallback = callback;
			gameObject.SetActive(true);
		}

		public void ShowStatic() {
			SetParams(BlurType.Static);

			gameObject.SetActive(true);
		}

		public void ShowInvisible() {
			SetParams(BlurType.Invisible);
			gameObject.SetActive(true);
		}

		void Update() {
			if (m_BType == BlurType.None || m_BType == BlurType.Static || m_BType == BlurType.Invisible) return;

			if (m_CurrTime >= m_MaxTime) {
				// The type is reset before the callback runs, so the callback can start a new Show
				// or Hide.
				SetParams(BlurType.None);
				if (m_EndCallback != null)
					m_EndCallback();

				return;
			}

			Color c = m_Background.color;
			// Example: with m_MaxTime 0.3 and 0.15 s elapsed, alpha is 0.5 whether showing or
			// hiding.
			c.a = (m_BType == BlurType.Show) ? m_CurrTime / m_MaxTime : 1 - m_CurrTime / m_MaxTime;

			m_Background.color = c;

			m_CurrTime += Time.deltaTime;
		}

		public void Hide(UnityAction callback) {
			SetParams(BlurType.Hide);

			m_EndCallback = callback;
		}

		public void ForceHide() {
			gameObject.SetActive(false);
			m_Background.color = DEFAULT;
			SetParams(BlurType.None);
		}

		void SetParams(BlurType btype) {
			m_CurrTime = 0;
			m_BType = btype;

			switch (btype) {
				case BlurType.Show:
					m_Background.color = INVISIBLE;
					m_MaxTime = m_TimeToAppear;
					break;
				case BlurType.Hide:
					m_Background.color = Color.black;
					m_MaxTime = m_TimeToDisappear;
					break;
				case BlurType.Static:
					m_Background.color = DEFAULT;
					break;
				case BlurType.Invisible:
					m_Background.color = INVISIBLE;
					break;
			}
		}

		void OnDisable() {
			m_EndCallback = null;
		}
	}
}
