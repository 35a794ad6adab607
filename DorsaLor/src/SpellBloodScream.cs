/*
 * Blood Scream: a debuff for enemies only. Its whole effect runs during cast preparation: a scream
 * effect plays at the caster, and on the deciding side the debuff is applied forward from the
 * first point toward the second. CastSpell and MakeWarningCircle are overridden as empty, so the
 * base cast and the warning circle do nothing for this spell.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellBloodScream : SpellMassBuff
{
    public SpellBloodScream(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {

    }

    protected override BuffBase MakeEnemyBuff()
    {
        return new DebuffBloodScream(m_Duration);
    }

    public override int GetTargetFlag()
    {
        return SpellCastArea.SpellCastArea_OnlyEnemies;
    }

    protected override void CastSpell(Vector3 firstPoint, Vector3 secondPoint)
    {
        
    }

    protected override void CastSpellPreparations(Vector3 firstPoint, Vector3 secondPoint)
    {
        // The effect uses the orientation the caster is about to have, so it lines up with the
        // direction of the cast.
        GetAppropriatePrefab(PrefabSpellsCommon.Lamia_Scream, PrefabSpellsCommon.Lamia_Scream, m_Parent.m_Transform.localPosition, (m_Parent as GameMobBase).GetFutureOrientationForSpell());

        // Only the deciding side applies the buff; other clients show only the visual.
        if(GetGameManager().IsResponsibleForDecisions())
            SpellCastArea.CastSpellForward(this, firstPoint, m_Radius, (secondPoint - firstPoint), GetTargetFlag());
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[duration]", m_Duration.ToString());
        return base.InsertParamsInLocalization(loc, player);
    }

    protected override void MakeWarningCircle(Vector3 firstPoint, Vector3 secondPoint)
    {

    }
}
