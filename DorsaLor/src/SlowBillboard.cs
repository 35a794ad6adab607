/*
 * Turns a sprite part of the way toward the camera and fades it according to the viewing angle,
 * both measured against the facing it had at start.
 */
using UnityEngine;

public class SlowBillboard : VisualAnimation
{
    Vector3 m_InitialForward;
    Vector3 m_InitialUp;
    Renderer m_Renderer;
    float m_CustomFloat;

    protected override void Start()
	{
		base.Start();

        m_InitialForward = m_Transform.forward;
        m_InitialUp = m_Transform.up;
        m_Renderer = GetComponentInChildren<Renderer>();
        // Reading material gives this renderer its own instance, so later writes through
        // sharedMaterial affect only this object.
        m_CustomFloat = m_Renderer.material.GetFloat("_ScaleAlpha");
	}

    protected virtual void LateUpdate()
    {
        Vector3 cameraPosition = CameraTracker.m_CameraTrm.position;

        Vector3 lookVector = m_Transform.position - cameraPosition;

		Quaternion rotation;
		rotation = new Quaternion();
		rotation.SetLookRotation(lookVector.normalized);

        // dot is 1 when the camera looks straight along the initial facing. Alpha scales from full
        // at 1 down to zero at 0.5 or below, so 0.75 gives half of the original _ScaleAlpha.
        float dot = -Vector3.Dot(lookVector.normalized, m_InitialForward);

        // Flattens the direction against the object's up axis and flips it to point toward the
        // camera; the object then turns 30 percent of the way from its initial facing toward it.
        lookVector -= Vector3.Dot(lookVector, m_Transform.up) * m_Transform.up;
        lookVector = -lookVector.normalized;

        m_Renderer.sharedMaterial.SetFloat("_ScaleAlpha", Mathf.Max(0f, m_CustomFloat * (dot - 0.5f) / 0.5f));

        m_Transform.LookAt(m_Transform.position + Vector3.Slerp(m_InitialForward, lookVector, 0.3f), m_InitialUp);
    }
}
