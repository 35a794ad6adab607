/*
 * Runs a tower made by SpellElectricTower. Each neighbouring tower gets a beam that turns on for a
 * set attack time, then waits out a delay, and repeats. An optional beam to the caster works the
 * same way but fires only while the caster is within the radius. SetSpell must run before Update,
 * which reads the spell. Only the instance that makes game decisions enables the damage triggers.
 * When the caster is gone or the lifetime ends, DestroyTower hands back every beam prefab and
 * tells the spell and the game manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElectricTower : MonoBehaviour {
    /// <summary>
    /// Timers for one beam: m_NextStrike counts down to the next time it turns on, and m_AttackTime
    /// counts how long it stays on.
    /// </summary>
    class NeighborsStrike
    {
        public ElectricTower m_Tower;
        public float m_NextStrike;
        public PrefabBufferAdvanced.PrefabInfoAreaSpell m_Charge;
        public float m_AttackTime;
        public SpellTriggerArea m_Trigger;
    };
    SpellElectricTower m_Spell;
    NeighborsStrike m_ParentPlayer;
    List<NeighborsStrike> m_Neighbors = new List<NeighborsStrike>();
    public Transform m_Transform;
    float m_LifeTime;

    public float m_Radius;
    public BaseObject.MobTag m_Tag;

	void Awake ()
    {
        m_Transform = transform;
	}

    public void SetSpell(SpellElectricTower spell)
    {
        m_Spell = spell;
        m_Radius = spell.m_Radius;
        m_Tag = spell.m_Parent.mobTag;
        m_LifeTime = spell.m_LifeTime;
        
        m_Spell.GetGameManager().AddTower(this);
    }

    /// <summary>
    /// Starts the beam 1.5 units above this tower, measured against local gravity. Towers closer
    /// than 0.5 get no beam, which also avoids a look rotation along a vector of near zero length.
    /// </summary>
    public void AddNeighborTower(ElectricTower tower)
    {
        Vector3 position = m_Transform.localPosition;
        Vector3 gravity = -m_Spell.GetPhysicsManager().GetGravityForPosition(position);
        position += gravity * 1.5f;

        Vector3 direction = tower.m_Transform.position - m_Transform.position;
        float dist = direction.magnitude;

        if (dist < 0.5f)
            return;
        
        Quaternion rotation = new Quaternion();
        rotation.SetLookRotation(direction / dist, gravity);
        
        GameManager gm = m_Spell.GetGameManager();
        NeighborsStrike strike = new NeighborsStrike();
        strike.m_Tower = tower;
        // The first strike comes after one full delay, and the beam starts hidden.
        strike.m_NextStrike = m_Spell.m_Delay;
        strike.m_AttackTime = 0f;
        strike.m_Charge = m_Spell.GetAppropriatePrefabInfoArea(PrefabSpellsCommon.ElectricTowerCharge, PrefabSpellsCommon.ElectricTowerChargeEnemy, position, rotation);

        m_Neighbors.Add(strike);
        strike.m_Charge.m_GameObject.SetActive(false);
        ChangeScaleForTransform(strike.m_Charge.m_Transform, dist);
        strike.m_Trigger = strike.m_Charge.m_TriggerArea;

        if (gm.IsResponsibleForDecisions())
        {
            strike.m_Trigger.enabled = true;
            // The trigger's duration is infinite because the tower itself controls the beam. Its
            // interval is the average of attack time and delay, so attack 1 and delay 3 give 2.
            strike.m_Trigger.SetEffect(m_Spell, float.PositiveInfinity, (m_Spell.m_AttackTime + m_Spell.m_Delay) / 2f);
        }
        else
            strike.m_Trigger.enabled = false;
        m_Spell.PrefabWasInstantiatedForSpell(strike.m_Charge.m_GameObject, true);
    }

    public void RemoveNeighborTower(ElectricTower tower)
    {
        // Removes only the first beam found for that tower and hands its prefab back.
        for (int i = 0; i < m_Neighbors.Count; i++)
        {
            if (m_Neighbors[i].m_Tower == tower)
            {
                PrefabsBuffer.LetPrefabGo(m_Neighbors[i].m_Charge.m_GameObject);
                m_Neighbors.RemoveAt(i);
                break;
            }
        }
    }

    void ChangeScaleForTransform(Transform trm, float scale)
    {
        // Only the depth axis is stretched, to distance / 8, so a distance of 4 gives a z scale of
        // 0.5. The "Beam" particle renderer instead gets the full distance as its length scale.
        trm.localScale = new Vector3(1f, 1f, scale / 8f);
        Transform fire = trm.Find("Beam");
        if (fire != null)
        {
            ParticleSystem pe = fire.GetComponent<ParticleSystem>();
            if (pe != null)
            {
                ParticleSystemRenderer prend = pe.GetComponent<ParticleSystemRenderer>();
                if (prend != null)
                    prend.lengthScale = scale;
            }
        }
    }

    void UpdatePlayerTowerChargeSize(Vector3 direction, float scale)
    {
        Quaternion rotation = new Quaternion();
        // Each frame the caster beam is re-aimed along the direction to the caster, using the
        // tower's up as the roll reference.
        rotation.SetLookRotation(direction, m_Transform.up);
        m_ParentPlayer.m_Charge.m_Transform.rotation = rotation;
        ChangeScaleForTransform(m_ParentPlayer.m_Charge.m_Transform, scale);
    }

    public void DestroyTower()
    {
        m_Spell.RemoveTower(this);
        if (m_ParentPlayer != null)
        {
            PrefabsBuffer.LetPrefabGo(m_ParentPlayer.m_Charge.m_GameObject);
            m_ParentPlayer = null;
        }
        for (int i = 0; i < m_Neighbors.Count; i++)
        {
            PrefabsBuffer.LetPrefabGo(m_Neighbors[i].m_Charge.m_GameObject);
        }
        m_Neighbors.Clear();
        GameManager gm = m_Spell.GetGameManager();
        if (gm != null)
            gm.TowerWasDestroyed(this);
    }
	
	void Update ()
    {
        if (m_Spell.m_Parent == null)
        {
            DestroyTower();
            return;
        }

        // Lifetime runs on UnnyNet.m_LastDeltaTime, while the beam timers below use
        // Time.deltaTime.
        m_LifeTime -= UnnyNet.m_LastDeltaTime;
        if (m_LifeTime <= 0f)
        {
            DestroyTower();
            return;
        }

        if (m_ParentPlayer != null)
        {
            Vector3 direction = m_Spell.m_Parent.m_Transform.position - m_Transform.position;
            float dist = direction.magnitude;
            direction /= dist;

            m_ParentPlayer.m_NextStrike -= Time.deltaTime;
            if (m_ParentPlayer.m_NextStrike <= 0f)
            {
                // If the caster is out of range, the timer stays at or below zero, so the beam
                // fires on the first frame the caster comes back within the radius.
                if (dist <= m_Radius)
                {
                    m_ParentPlayer.m_NextStrike = m_Spell.m_Delay;
                    m_ParentPlayer.m_AttackTime = m_Spell.m_AttackTime;
                    m_ParentPlayer.m_Charge.m_GameObject.SetActive(true);
                    UpdatePlayerTowerChargeSize(direction, dist);
                }
            }
            if (m_ParentPlayer.m_AttackTime > 0f)
            {
                m_ParentPlayer.m_AttackTime -= Time.deltaTime;
                // The caster beam is cut short if the caster leaves the radius. Setting the time
                // to -1 stops this block from running until the next strike.
                if (m_ParentPlayer.m_AttackTime <= 0f || dist > m_Radius)
                {
                    m_ParentPlayer.m_Charge.m_GameObject.SetActive(false);
                    if (m_Spell.GetGameManager().IsResponsibleForDecisions())
                        m_ParentPlayer.m_Trigger.StopCollisions();
                    m_ParentPlayer.m_AttackTime = -1f;
                }
                else
                {
                    UpdatePlayerTowerChargeSize(direction, dist);
                }
            }
        }

        for (int i = 0; i < m_Neighbors.Count; i++)
        {
            m_Neighbors[i].m_NextStrike -= Time.deltaTime;
            // Neighbour beams fire regardless of distance. The timer resets as the beam turns on,
            // so delay 3 with attack 1 means 1 second on and 2 seconds off.
            if (m_Neighbors[i].m_NextStrike <= 0f)
            {
                m_Neighbors[i].m_NextStrike = m_Spell.m_Delay;
                m_Neighbors[i].m_AttackTime = m_Spell.m_AttackTime;
                m_Neighbors[i].m_Charge.m_GameObject.SetActive(true);
            }
            if (m_Neighbors[i].m_AttackTime > 0f)
            {
                m_Neighbors[i].m_AttackTime -= Time.deltaTime;
                if (m_Neighbors[i].m_AttackTime <= 0f)
                {
                    m_Neighbors[i].m_Charge.m_GameObject.SetActive(false);
                    if (m_Spell.GetGameManager().IsResponsibleForDecisions())
                        m_Neighbors[i].m_Trigger.StopCollisions();
                }
            }
        }
    }
}
