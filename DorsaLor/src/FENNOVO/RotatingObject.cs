/*
 * Spins m_Transform about its own forward axis every frame by m_RotAngle degrees per second, with
 * the sign negated.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class RotatingObject : MonoBehaviour
	{
		public Transform m_Transform;
		public float m_RotAngle = 500.0f;

		void Update()
		{
			m_Transform.RotateAround(m_Transform.position, m_Transform.forward, Time.deltaTime * -m_RotAngle);
		}
	}

}
