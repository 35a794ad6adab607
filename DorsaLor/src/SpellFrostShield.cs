/*
 * Puts a frost shield buff on the caster. Explode deals a fraction of a given damage amount in an
 * area around the caster. ApplyParentChange links the buff back to this spell.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellFrostShield : SpellApplyBuffOnParent
{
    private float m_Radius;
    private float m_EffectValue;

    public SpellFrostShield(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
        m_EffectValue = GetValueForKey("effectvalue", json, baseJson).AsFloat;
        m_Buff = new BuffFrostShield(m_Duration, GetValueForKey("damage", json, baseJson).AsInt) as BuffBase;
    }

    public void Explode(int damage)
    {
        // For example, 40 damage * 0.25 = 10. A result of zero or less casts nothing, and nothing
        // is cast where this side is not responsible for decisions.
        m_Damage = (int)(damage * m_EffectValue);
        if (m_Damage <= 0 || !GetGameManager().IsResponsibleForDecisions())
            return;

        SpellCastArea.CastSpellAreaAtPoint(this, m_Parent.GetLocalPosition(), m_Radius, 3);
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        m_Buff.m_ParentSpell = this;
    }


    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);
        // Shown as a rounded percent: 0.25 becomes 25 and 0.333 becomes 33.
        loc = loc.Replace("[effectvalue]", ((int)(m_EffectValue * 100f + 0.5f)).ToString());
        return loc;
    }

    public override float GetDurationForUI()
    {
        return GetDuration();
    }
}
