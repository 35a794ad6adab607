/*
 * Stretches this object as a line from a parent transform, raised by a vertical offset along the
 * parent's up, to a target transform, and re-aims and rescales it each frame after movement.
 */
using UnityEngine;

public class ConnectionLineAnimation : VisualAnimation
{
    public float DefaultSize = 8f;

    Transform m_ParentTrm;
    Transform m_TargetTrm;
    float m_VerticalOffsetP;

    /// <summary>
    /// Call this before the first LateUpdate, because UpdatePosition reads both transforms; the
    /// line becomes a child of parentTrm and so moves with it.
    /// </summary>
    public void Init(Transform parentTrm, Transform targetTrm, float verticalOffsetP = 0f, float verticalOffsetT = 0f)
    {
        m_ParentTrm = parentTrm;
        m_TargetTrm = targetTrm;
        m_VerticalOffsetP = verticalOffsetP;
        m_Transform.parent = m_ParentTrm;
        m_Transform.localPosition =  Vector3.up * m_VerticalOffsetP;
        UpdatePosition();
    }

    void UpdatePosition()
    {
        Vector3 pPos = m_ParentTrm.position + m_ParentTrm.up * m_VerticalOffsetP;
        Vector3 tPos = m_TargetTrm.position;
        Vector3 result = tPos - pPos;

        Vector3 parentUpVector = PhysicsManager.GetLookVectorProjection(m_ParentTrm.up, result).normalized;
        m_Transform.LookAt(tPos, parentUpVector);
        // The prefab line is DefaultSize units long along z, so a target 16 units away gives a
        // z-scale of 2.
        m_Transform.localScale = new Vector3(1f, 1f, result.magnitude / DefaultSize);
    }

    void LateUpdate()
    {
        UpdatePosition();
    }
}
