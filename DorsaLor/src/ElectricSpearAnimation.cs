/*
 * Draws one beam charge from a center point to each of several targets, keeps every beam aimed and
 * stretched each frame, and returns the charge prefabs to the buffer when targets are dropped.
 * PrepareAnimation sets the parent and empties the list, AddTargetToAttack spawns and attaches a
 * charge, Update re-aims all of them, and RemoveTargetFromAttack or LetAllPrefabsGo releases them.
 */
using UnityEngine;
using System.Collections.Generic;


public class ElectricSpearAnimation : VisualAnimation
{
    /// <summary>
    /// Per-target state; m_ParticlesToScale is null when the charge has no child named Beam.
    /// </summary>
    struct AttackInfo
    {
        public BaseObject m_Target;
        public GameObject m_Charge;
        public Transform m_ChargeTrm;
        
        public ParticleSystemRenderer m_ParticlesToScale;
    }

    public Transform m_Circle;
    const float PrefabBeamLength = 8f;
    protected BaseObject m_Parent;
    List<AttackInfo> m_AttackTargets = new List<AttackInfo>();
    public Transform m_AttackPoint;

    /// <summary>
    /// Empties the target list without releasing its charges; LetAllPrefabsGo is the call that
    /// returns them to the buffer.
    /// </summary>
    public void PrepareAnimation (BaseObject parent, float radius)
    {
        m_Parent = parent;
        m_AttackTargets.Clear();
        m_Circle.localScale = Vector3.one * radius;
    }

    /// <summary>
    /// Overridable so that subclasses can swap the charge prefab; a friendly parent gets the blue
    /// variant.
    /// </summary>
    protected virtual GameObject GetChargePrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(GameManager.GetGameManager().IsMyFriend(m_Parent) ? PrefabSpellsCommon.Sacred_Spear_Blue_01 : PrefabSpellsCommon.Sacred_Spear_Red_01, m_Parent.GetSkinForSpells(), true);
    }

    public void AddTargetToAttack(BaseObject obj)
    {
        AttackInfo target;
        target.m_Target = obj;
        
        target.m_Charge = GetChargePrefab();
        target.m_ChargeTrm = target.m_Charge.transform;
        target.m_ChargeTrm.parent = m_AttackPoint;
        target.m_ChargeTrm.localPosition = Vector3.zero;
        Transform beamTrm = target.m_ChargeTrm.Find("Beam");
        target.m_ParticlesToScale = beamTrm != null ? beamTrm.GetComponent<ParticleSystem>().GetComponent<ParticleSystemRenderer>() : null;

        m_AttackTargets.Add(target);
        CalculatePosition(m_AttackTargets.Count - 1);
    }

    /// <summary>
    /// Aims charge i from GetCenterPos toward its target and stretches it. For example, a target 16
    /// units away gives a z-scale of 2 against the 8-unit prefab beam and a particle length scale
    /// of 16. Distances of 0.1 or less are skipped so there is no division by a near-zero length,
    /// and the charge keeps its previous orientation.
    /// </summary>
    void CalculatePosition(int i)
    {
        Vector3 result =  m_AttackTargets[i].m_Target.GetLocalPosition() - GetCenterPos();
        float dist = result.magnitude;

        if(dist > 0.1f)
        {
			m_AttackTargets[i].m_ChargeTrm.forward = result / dist;
            m_AttackTargets[i].m_ChargeTrm.localScale = new Vector3(1f, 1f, dist / PrefabBeamLength);
            if(m_AttackTargets[i].m_ParticlesToScale != null)
            {
                m_AttackTargets[i].m_ParticlesToScale.lengthScale = dist;
            }
        }
       
    }

    /// <summary>
    /// Subclasses may return a different center, for example the parent's position.
    /// </summary>
    protected virtual Vector3 GetCenterPos()
    {
        return m_Transform.localPosition;
    }

    void Update()
    {
        for (int i = 0; i < m_AttackTargets.Count; i++)
        {
            CalculatePosition(i);
        }
    }

    /// <summary>
    /// Only the first entry that matches obj is released and removed, because the loop stops there.
    /// </summary>
    public void RemoveTargetFromAttack(BaseObject obj)
    {
        for (int i = 0; i < m_AttackTargets.Count; i++)
        {
            if (m_AttackTargets[i].m_Target == obj)
            {
                LetChargeGo(i);
                m_AttackTargets.RemoveAt(i);
                break;
            }
        }
    }

    void LetChargeGo(int index)
    {
        PrefabsBuffer.LetPrefabGo(m_AttackTargets[index].m_Charge);
    }

    public void LetAllPrefabsGo()
    {
        for (int i = 0; i < m_AttackTargets.Count; i++)
        {
            LetChargeGo(i);
        }
        m_AttackTargets.Clear();
    }
}
