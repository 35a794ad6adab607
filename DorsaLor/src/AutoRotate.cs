/*
 * Spins the object by rotation, in degrees per second, around its local Euler axes.
 */
using UnityEngine;

public class AutoRotate : VisualAnimation
{
	public Vector3 rotation = new Vector3(0.0f,0.0f,0.0f);

	void Update ()
	{
		m_Transform.localEulerAngles += rotation * Time.deltaTime;
	}
}
