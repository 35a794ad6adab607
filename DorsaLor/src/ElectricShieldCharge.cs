/*
 * Flies one charge of an electric shield: it circles its parent mob until it is given a target,
 * then flies at the target and applies the shield spell's effect when it arrives. Call SetParent
 * first, because Update and ChangePosition read the parent and the phase it sets.
 * SetChargeRotating then shows the charge and starts the orbit, and FollowTheTarger sends it off.
 * While a target is held, Update steers toward it each frame. Otherwise Update places it back on
 * the orbit.
 */
using System;
using UnityEngine;

public class ElectricShieldCharge : MonoBehaviour
{
    const float RotationSpeed = 2f;
    const float Radius = 1f;
    const float AttackSpeed = 15f;
    GameMobBase m_Parent;
    Transform m_Transform;
    float m_StatePosition;
    BuffElectricShield m_ParentSpell;
    GameMobBase m_Target;

    public enum ElectricChargeState
    {
        Inactive,
        Rotating,
        Attacking,
    };

    public ElectricChargeState m_State;
    const float PosYScale = 0.5f;
    Vector3 position = new Vector3();

	void Awake()
    {
        m_Transform = transform;
        m_State = ElectricChargeState.Inactive;
    }

    void AttackTarget()
    {
        // Only the instance that makes game decisions applies the effect, but every instance hides
        // the charge.
        if (m_ParentSpell.GetGameManager().IsResponsibleForDecisions())
            m_ParentSpell.ApplyEffectOnTarget(m_Target, 0);

        m_State = ElectricChargeState.Inactive;
        gameObject.SetActive(false);

        GameManager gm = m_ParentSpell.GetGameManager();
        // The explosion is only a visual, so it is skipped when the parent's position is not
        // visible.
        if (!gm.IsPointVisible(m_Parent.GetLocalPosition()))
        {
            m_Target = null;
            return;
        }

        GameObject bulletEx = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EB_Explosion, m_Target.m_Transform.position + m_Target.m_Transform.up * 1.5f, Quaternion.identity, m_Parent.GetSkinForSpells());
        if (bulletEx != null)
            bulletEx.transform.parent = gm.m_Spells;
        m_Target = null;
    }

    public void SetChargeRotating()
    {
        // A charge still in flight hits its target at once, so its effect is not lost when the
        // charge goes back to orbiting.
        if (m_Target != null)
            AttackTarget();
        m_State = ElectricChargeState.Rotating;
        gameObject.SetActive(true);
        ChangePosition();
    }

    public void SetParent(BuffElectricShield parentSpell, float statePosition)
    {
        m_Parent = parentSpell.m_Parent as GameMobBase;
        m_ParentSpell = parentSpell;
        // Turns the 0..1 slot into a phase in radians, so 0.25 gives π/2 and puts this charge a
        // quarter turn ahead of slot 0.
        m_StatePosition = statePosition * 2f * (float)Math.PI;
        position.y = 1.5f;
    }

    public void FollowTheTarger(GameMobBase mob)
    {
        m_Target = mob;
        m_State = ElectricChargeState.Attacking;
    }
    
    public void ChangePosition()
    {
        // The angle grows by 2 radians per real second, so one full orbit takes about 3.14
        // seconds.
        float angle = Time.realtimeSinceStartup * RotationSpeed + m_StatePosition;
        // The orbit sits 1.5 × 0.5 = 0.75 units up from the parent, with a radius of 1 in the
        // parent's right/forward plane.
        position = (m_Parent.m_Transform.up * 1.5f) * PosYScale;
        position += m_Parent.m_VectorRight * Mathf.Cos(angle) * Radius;
        position += m_Parent.m_VectorForward * Mathf.Sin(angle) * Radius;
        m_Transform.localPosition = m_Parent.m_Transform.position + position;
    }
	
	void Update()
    {
        if (m_Parent == null)
            return;
        if (m_Target == null)
        {
            ChangePosition();
            return;
        }
        
        // Aims at the point 0.75 units up from the target's origin, matching the orbit height.
        Vector3 diff = m_Target.m_Transform.position - m_Transform.position + ((m_Target.m_Transform.up * 1.5f) * PosYScale);
        float dist = diff.magnitude;
        // At 60 fps one step is 15 / 60 = 0.25 units, so the charge strikes once the aim point is
        // closer than that and does not overshoot.
        if (dist < AttackSpeed * Time.deltaTime)
        {
            AttackTarget();
            return;
        }

        // Scales the offset to length 15, so the charge moves at a constant 15 units per second.
        diff *= AttackSpeed / dist;
        m_Transform.position += diff * Time.deltaTime;
	}
}
