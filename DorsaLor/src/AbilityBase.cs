/*
 * Holds serializable mob ability settings: SpellBase describes one spell by type, level, a
 * distance band, cooldown and execution delay, and GroupBase holds hit-point percentage, time and
 * boss conditions plus a damage scale shared by a group's spells.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class AbilityBase
{
    [Serializable]
    public class SpellBase
    {
        public SpellType m_SpellType;
        [Range(1, 100)]
        public int m_SpellLevel = 1;
        public Vector2 m_Distance;
        public float m_SpellCooldown = 1;
        public float m_SpellExecutionDelay;

        [NonSerialized]
        public ElementBase m_Spell;

        public SpellBase() { }

        public SpellBase(SpellType type, int level, float range, float executionDelay, float cooldown)
        {
            m_SpellType = type;
            m_SpellLevel = level;
            // The convenience constructor sets x as the minimum distance (0) and y as the maximum
            // (range).
            m_Distance = new Vector2(0, range);
            m_SpellExecutionDelay = executionDelay;
            m_SpellCooldown = cooldown;
        }
    }

    [Serializable]
    public class GroupBase
    {
        [Range(0, 100)]
        public int m_MinHPCond;
        [Range(0, 100)]
        public int m_MaxHPCond;
        public int m_TimeCond;
        public bool m_IsBossCond;
        public float m_DamageScale = 1f;
    }
}
