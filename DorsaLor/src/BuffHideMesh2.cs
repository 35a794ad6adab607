/*
 * Adds a ring effect to stealth for the local player only, and not while building the planet. When
 * the parent spell is a BuffStealth2, it places an invisible-ring prefab scaled to that spell's
 * radius that follows the caster, and releases it when the buff is removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffHideMesh2 : BuffHideMesh
{
    private GameObject m_Object;

    public BuffHideMesh2()
    {
    }

    //
    // overrides
    //
    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);

        GameManager manager = GetGameManager();
        if (!manager.IsPlanetBuilding() && manager.m_MyPlayer == m_Target)
        {
            BuffStealth2 stealth2 = m_ParentSpell as BuffStealth2;
            if (m_ParentSpell is BuffStealth2)
            {
                m_Object = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.InvisibleRing, m_Target.GetSkinForSpells(), true);
                Transform spell = m_Object.transform;
                spell.SetParent(GetGameManager().m_Spells);
                // Scaled evenly by the radius, e.g. radius 5 gives scale (5, 5, 5).
                spell.localScale = Vector3.one * stealth2.m_Radius;

                LocalTransformFollower follower = spell.GetComponent<LocalTransformFollower>();
                // The ring sits under the m_Spells container and follows the caster through
                // LocalTransformFollower rather than being its child.
                follower.SetParent(m_Parent.m_Transform);
            }
        }
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);

        if (m_Object != null)
        {
            PrefabsBuffer.LetPrefabGo(m_Object);
            m_Object = null;
        }
    }
}
