/*
 * Parabolic bomb that applies a freeze debuff for the configured duration. Frost bomb prefabs
 * serve as the projectile, the explosion and the marker placed on the caster.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellIceBomb : SpellParabolicMoveWithDebuff
{
    public SpellIceBomb(JSONClass json, JSONClass baseJson) : base(json, baseJson) { }

    protected override PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> GetPrefab()
    {
        return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<ParabolicMover>(PrefabSpellsCommon.FrostBomb, m_Parent.GetSkinForSpells(), this);
    }

    protected override float GetDelay()
    {
        // The effect waits for the shared execution delay plus the attack time.
        return c_SpellExecutionDelay + m_AttackTime;
    }

    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostBombExplosion, m_Parent.GetSkinForSpells());
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);
        loc = loc.Replace("[duration]", m_Duration.ToString());
        return loc;
    }

    protected override void CreateEffectAtCharacter()
    {
        // The marker is attached to the caster's transform, and the returned object is not used
        // further.
        var cube = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostBombPlace, m_Parent.m_Transform, m_Parent.GetSkinForSpells());
    }

    protected override void ApplyParentChange()
    {
        // The freeze is rebuilt and linked to this spell whenever the parent changes.
        m_Debuff = new DebuffFreeze(m_Duration);
        m_Debuff.m_ParentSpell = this;
    }

}
