/*
 * Scales a button's transform on x and y over 0.1 seconds, easing down to 0.9 when pressed or back
 * up to 1 when released.
 */
using UnityEngine;

namespace FENNOVO
{
	class ButtonAnimation
	{
		const float c_BtnAnimTime = 0.1f;
		const float c_BtnAnimScale = 0.9f;

		static Vector3 m_Scale;

		public bool m_Pressed;
		public float m_Time;

		public Transform m_Transform;

		public ButtonAnimation(Transform trs)
		{
			m_Transform = trs;
		}

		public bool UpdateObject(float time)
		{
			if (m_Transform == null) return true;
			// Frame time is normalized to animation progress: 0.05 s advances m_Time by 0.5, and
			// progress clamps at 1 when the call returns true.
			m_Time += time / c_BtnAnimTime;

			float scale;

			bool ret = false;
			if (m_Time >= 1)
			{
				m_Time = 1;
				ret = true;
			}

			if (m_Pressed)
			{
				// At m_Time 0.5, sin(π/4)≈0.707 gives scale ≈ 0.93.
				scale = 1 - (1 - c_BtnAnimScale) * Mathf.Sin(Mathf.PI * 0.5f * m_Time);
			}
			else
			{
				scale = c_BtnAnimScale + (1 - c_BtnAnimScale) * Mathf.Sin(Mathf.PI * 0.5f * m_Time);
			}

			m_Scale.x = scale;
			m_Scale.y = scale;
			m_Transform.localScale = m_Scale;

			return ret;
		}
	}
}
