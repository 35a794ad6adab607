/*
 * While Active, rotates about its own negative right axis by 180 degrees over 0.7 s, then disables
 * itself.
 */
using UnityEngine;

public class LeverAnimation : ObjectsAnimationBase 
{
	const float RotationTime = 0.7f;
	const float RotationAngle = 180;

	float m_RotationTime;

	protected override void StateWasChanged ()
	{
		base.StateWasChanged ();
		m_RotationTime = 0;
	}

	private void Update ()
	{
		if (m_State != ObjectState.Active)
		{
			return;
		}

		m_RotationTime += Time.deltaTime;
		float time = Time.deltaTime;
		if (m_RotationTime >= RotationTime)
		{
			enabled = false;
			// Removes the overshoot: a timer going from 0.68 to 0.72 in a 0.04 s frame rotates
			// only 0.02 s, so the total stays 180 degrees.
			time -= m_RotationTime - RotationTime;
		}
		
		m_Transform.RotateAround (m_Transform.position, -m_Transform.right, (RotationAngle / RotationTime) * time);
	}
}
