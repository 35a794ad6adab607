/*
 * Moves the assigned transform around a circle of radius Radius in its own right-forward plane
 * while bobbing it between 0.1 and 1.1 units high, timed by real time rather than game time.
 */
using UnityEngine;

public class SoulsOnTheFloor : MonoBehaviour
{
    const float Radius = 0.6f;
    const float RotationSpeed = 7.853982f;
    const float SinSpeed = 2f;
    const float SinAmplitude = 0.5f;
    const float Height = 0.6f;

    public Transform m_Transform;
    
	void Update () 
	{
        if (m_Transform != null)
        {
            float angle = Time.realtimeSinceStartup * RotationSpeed;

            m_Transform.localPosition = (m_Transform.right * Mathf.Sin(angle) + m_Transform.forward * Mathf.Cos(angle)) * Radius + 
                m_Transform.up * (Height + Mathf.Sin(Time.realtimeSinceStartup * SinSpeed) * SinAmplitude);
        }
	}
}
