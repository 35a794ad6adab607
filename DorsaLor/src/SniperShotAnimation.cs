/*
 * Points a laser at a target transform each frame, stretching the laser along z and moving the end
 * marker to the target, while scrolling the beam texture.
 */
using UnityEngine;

public class SniperShotAnimation : VisualAnimation
{
    public Transform m_LaserTrm;
    public Transform m_TargetTrm;
    public Renderer m_BeamRenderer;

    Vector3 m_LaserScale;
    Vector3 m_TargetPos;
    
    Vector2 m_MatOffset;
    public float m_OffsetSpeed = 5f;

    const float AdditionalTarget = 1f;
    Material m_Material;
    Transform m_Target;

    protected override void Awake()
	{
		base.Awake();
        // The material from GetMaterialForRenderer is assigned to the renderer and also kept for
        // the texture offset updates.
        m_Material = m_BeamRenderer.sharedMaterial = PrefabManager.GetMaterialForRenderer(m_BeamRenderer);
        m_MatOffset = Vector2.zero;
	}

    /// <summary>
    /// Resets the scale and end point, then applies them immediately so the laser is already aimed
    /// on the first frame.
    /// </summary>
    public void SetTarget(Transform trm)
    {
        m_Target = trm;

        m_LaserScale = Vector3.one;
        m_TargetPos = Vector3.zero;

        Update();
    }

    void Update()
    {
        if(m_Target != null)
        {
            Vector3 direction = m_Target.localPosition - m_Transform.localPosition;
            m_Transform.LookAt(m_Target, m_Transform.up);

            // The beam stops one unit short of the target: a target 11 units away gives a length
            // and end position of 10.
            float dist = direction.magnitude - AdditionalTarget;
            m_TargetPos.z = m_LaserScale.z = dist;

            m_LaserTrm.localScale = m_LaserScale;
            m_TargetTrm.localPosition = m_TargetPos;
        }

        m_MatOffset.y += UnnyNet.m_LastDeltaTime * m_OffsetSpeed;
        // The offset wraps back into the range 0 to 1; at speed 5 and a delta of 0.02 it advances
        // 0.1 per frame.
        if(m_MatOffset.y > 1f)
        {
            m_MatOffset.y -= 1f;
        }

        m_Material.SetTextureOffset(PrefabManager._MainTex, m_MatOffset);
    }
}
