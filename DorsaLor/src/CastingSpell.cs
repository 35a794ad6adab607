/*
 * Pooled marker for a spell being cast. PrepareArea places it under the spells root, optionally
 * reparents it to the caster, scales it and records when it ends. A coroutine then returns it to
 * the pool after the duration. m_InUse lets a re-enable of an instance still in use send it
 * straight back to the pool.
 */
using UnityEngine;
using System.Collections;

public class CastingSpell : MonoBehaviour
{
    public Transform m_Transform;
    private bool m_InUse = false;

    public ElementBase m_Spell;
    public float m_CastTime;


    private void RemovePrefab()
    {
        m_InUse = false;
        PrefabsBuffer.LetPrefabGo(gameObject);
    }

    private IEnumerator RemoveWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        RemovePrefab();
    }

    void Awake()
    {
        m_Transform = transform;
        CollidersLayerHelper.SetCastingSpellLayer(gameObject);
    }

    void OnEnable()
    {
        if (m_InUse)
            RemovePrefab();
    }

    public ElementBase GetSpell()
    {
        return m_Spell;
    }


    public void PrepareArea(ActiveSpell spell, Vector3 point, float scale, float duration, BaseObject parent, bool attachToParent)
    {
        m_Spell = spell;
        // m_CastTime is the absolute end time: current realtime plus duration.
        m_CastTime = UnnyNet.m_LastRealtime + duration;

        m_InUse = true;

        m_Transform.parent = spell.GetGameManager().m_Spells;
        // The position is set as local under the spells root before the optional reparent. Setting
        // Transform.parent keeps the world position.
        m_Transform.localPosition = point;
        if (attachToParent)
            m_Transform.parent = parent.m_Transform;
        m_Transform.localScale = (Vector3.one) * scale;

        StartCoroutine(RemoveWithDelay(duration));
    }
}
