/*
 * Keeps charge objects orbiting a mob. InitCharges takes pooled prefabs, parents them under the
 * game manager's spell container and marks them Rotating. Every Update places them on a circle
 * above the target, centred on the shield's position. ChangeChargesCount releases or adds charges
 * within the array made by InitCharges. When the target is gone, the shield returns its charges to
 * the pool and destroys its own GameObject.
 */
using UnityEngine;

public class WaterShieldCharges : MonoBehaviour
{
    public enum WaterChargeState
    {
        Inactive,
        Rotating,
        Exploding
    }

    public struct OneWaterCharge
    {
        public Transform m_Transform;
        public WaterChargeState m_State;
    }

    const float RotationSpeed = 2.0f;
    const float Radius = 1.0f;
    BaseObject m_Parent;
    GameMobBase m_Target;

    Transform m_Transform;

    /// <summary>
    /// Length is fixed by InitCharges. Released slots keep a null transform, which every loop
    /// skips.
    /// </summary>
    OneWaterCharge[]    m_Charges;
    /// <summary>
    /// Number of slots in use; ChangeChargesCount compares against this, not against the array
    /// length.
    /// </summary>
    int                 m_ChargesCount;

    void Awake()
    {
        m_Transform = transform;
    }

    protected virtual PrefabSpellsCommon GetPrefabName()
    {
        return PrefabSpellsCommon.WaterCharge;
    }

    protected virtual void PlaySound(GameObject o)
    {
        AudioSource source = o.GetComponent<AudioSource>();
        if (source != null)
        {
            source.enabled = true;
        }
    }

    public void InitCharges(GameMobBase mob, BaseObject parent, int count)
    {
        m_Parent = parent;
        m_Target = mob;

        m_Charges = new OneWaterCharge[count];

		GameObject go = null;
        for (int i = 0; i < count; i++)
        {
            go = PrefabManager.GetInstantiatedPrefab(GetPrefabName(), m_Parent.GetSkinForSpells());
            // If the pool yields nothing, the remaining slots stay empty, yet m_ChargesCount is
            // still set to count.
            if (go == null)
            {
                break;
            }

            m_Charges[i].m_Transform = go.transform;
            m_Charges[i].m_State = WaterChargeState.Rotating;
            m_Charges[i].m_Transform.parent = m_Parent.m_MyGameManager.m_Spells;
        }

        // Sound is enabled only on the last object made, and not at all when the loop stopped on a
        // missing prefab.
        if (go != null)
        {
            PlaySound(go);
        }

        m_ChargesCount = count;
    }

    /// <summary>
    /// count must stay within the array length set by InitCharges; growing past it throws
    /// IndexOutOfRangeException. Going from 3 to 1 releases slots 1 and 2, and going from 1 to 3
    /// refills them.
    /// </summary>
    public void ChangeChargesCount(int count)
    {
        if (m_ChargesCount > count)
        {
            for (int i = count; i < m_ChargesCount; i++)
            {
                PrefabsBuffer.LetPrefabGo(m_Charges[i].m_Transform.gameObject);

                m_Charges[i].m_Transform = null;
                m_Charges[i].m_State = WaterChargeState.Exploding;
            }
        }
        else if (m_ChargesCount < count)
        {
            GameObject creation = null;
            for (int i = m_ChargesCount; i < count; i++)
            {
                creation = PrefabManager.GetInstantiatedPrefab(GetPrefabName(), m_Parent.GetSkinForSpells());

                m_Charges[i].m_Transform = creation.transform;
                m_Charges[i].m_State = WaterChargeState.Rotating;
                m_Charges[i].m_Transform.parent = m_Parent.m_MyGameManager.m_Spells;
            }

            PlaySound(creation);
        }

        m_ChargesCount = count;
    }

    public void HideCharges()
    {
        for (int i = 0; i < m_Charges.Length; i++)
        {
            if (m_Charges[i].m_Transform != null)
            {
                m_Charges[i].m_Transform.gameObject.SetActive(false);
            }
        }
    }

    public void UnhideCharges()
    {
        for (int i = 0; i < m_Charges.Length; i++)
        {
            if (m_Charges[i].m_Transform != null)
            {
	            m_Charges[i].m_Transform.gameObject.SetActive(true);
            }
        }
    }

    protected void DestroyCharges()
    {
        // Returns charges to the pool without clearing the slots; it is reached through
        // DestroyShield.
        if (m_Charges != null)
        {
            for (int i = 0; i < m_Charges.Length; i++)
            {
                if (m_Charges[i].m_Transform != null)
                {
                    PrefabsBuffer.LetPrefabGo(m_Charges[i].m_Transform.gameObject);
                }
            }
        }
    }


    public virtual void DestroyShield()
    {
        // Charges live under the spell container, not under this object, so they must be released
        // before Destroy or they would remain.
        DestroyCharges();

        Destroy(gameObject);
    }

    protected void RotateShield()
    {
        if (m_ChargesCount == 0) return;

        // The angle step uses the array length, so released slots leave gaps; 4 slots space the
        // charges π/2 apart.
        float step = Mathf.PI * 2 / (float)(m_Charges.Length);

        // The angle comes from real time at 2 rad/s, which Time.timeScale does not affect, so the
        // charges keep turning while game time is paused.
        float curAngle = Time.realtimeSinceStartup * RotationSpeed;

        for (int i = 0; i < m_Charges.Length; i++)
        {
            if (m_Charges[i].m_Transform != null)
            {
                // Circle of radius 1 in the target's right/forward plane, raised 1.5 along its up
                // vector.
                m_Charges[i].m_Transform.localPosition = 
                    m_Transform.position + m_Target.m_Transform.up * (1.5f) + m_Target.m_VectorRight * Mathf.Cos(curAngle) * Radius +
                    m_Target.m_VectorForward * Mathf.Sin(curAngle) * Radius;
            }

            curAngle += step;
        }
    }

    protected virtual void Update()
    {
        // A missing or destroyed target makes the shield remove itself and its charges.
        if (m_Target == null)
        {
            DestroyShield();
            return;
        }

        RotateShield();
    }
}
