/*
 * Runs a periodic electric cage centred on the caster. The constructor reads duration, period and
 * radius from the JSON and passes duration and period on to the periodic full-damage update. A
 * cast that passes the base check builds the cage area and sizes its animation to the radius. It
 * ties the area's follower to the caster and hands it to the game manager's trigger-area setup,
 * which repeats at the set period for the set duration.
 */
using System;
using UnityEngine;

public class SpellElectricCage : ActiveSpell
{
    float m_Period = 0.5f;
    float m_Duration = 5f;
    float m_Radius = 5f;

    public SpellElectricCage(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
    {
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
        m_Period = GetValueForKey("period", json, baseJson).AsFloat;
        m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
        UpdateFullDamageForPeriodicSpells(m_Duration, m_Period);
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            // When the base creation fails, only the cage effect is spawned under the caster and
            // the cast reports false.
            GameObject obj = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricCageEffect, m_Parent.m_Transform, m_Parent.GetSkinForSpells());
            return false;
        }
        GameManager gm = GetGameManager();

        PrefabBufferAdvanced.PrefabInfoAreaSpellElectricCage info = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.ElectricCage, PrefabSpellsCommon.ElectricCageEnemy) as PrefabBufferAdvanced.PrefabInfoAreaSpellElectricCage;
        info.m_ElectricCageAnimation.PrepareAnimation(m_Radius);
        LocalTransformFollowerUp upFollower = info.m_Follower as LocalTransformFollowerUp;
        upFollower.SetParent(m_Parent.m_Transform);

        gm.PrepareTriggerAreaFullMethod(creationTime, info, this, m_Duration, m_Period);

        return true;
    }

    protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
    {
        // Builds the area through GetInstantiatedElectricCage, passing the caster's skin and the
        // caster.
        return PrefabBufferAdvanced.GetInstantiatedElectricCage(type, m_Parent.GetSkinForSpells(), m_Parent);
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // Fills the [duration] placeholder before the base class inserts its own parameters.
        loc = loc.Replace("[duration]", m_Duration.ToString());
        return base.InsertParamsInLocalization(loc, player);
    }
}
