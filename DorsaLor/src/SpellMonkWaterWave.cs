/*
 * Makes a water wave that heals friends it hits and uses the wave base for everything else.
 * CreateWave picks the friend or enemy wave prefab, stands it against gravity facing the touch
 * point, and passes velocity, scale and physics to its Distribution. It then registers the wave as
 * a trigger area for the spell's duration and period.
 */
using UnityEngine;
using System;
using DorsaLor;
using DorsaLor.Spells;


using Type = System.Int32;
using Types = System.Byte;



public class SpellMonkWaterWave : SpellWaveBase, IHealSpell
{
    const float DEFAULT_VELOCITY = 6f;
    const float DEFAULT_SCALE = 3f;

    private int m_HealVal = 0;

    public SpellMonkWaterWave(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
        : base(json, baseJson)
    {
        m_HealVal = GetValueForKey("hitpoints", json, baseJson).AsInt;
    }

    override protected int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, UInt16 damageFromServer = 0)
    {
        SpellWaterBall.ApplyHealEffect(target, this);

        // A positive server value takes priority; zero means this side computes the heal from
        // m_HealVal.
        int healVal = damageFromServer > 0 ? damageFromServer : m_HealVal;
        // AddHitPoints receives flag and healVal by ref, so the synced values are the ones it
        // leaves.
        target.AddHitPoints(this, ref flag, ref healVal, true);
        return SyncEffectOnTargetFriend(target, flag, (UInt16)healVal);
    }

    public override SpellClass CheckSpellClass()
    {
        return SpellClass.Attack | SpellClass.Heal;
    }

    protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
    {
        return PrefabBufferAdvanced.GetInstantiatedWave(type, m_Parent.GetSkinForSpells(), m_Parent);
    }

    override protected void CreateWave(UInt16 creationTime, Vector3 playerPosition, Vector3 touchPoint)
    {
        GameManager manager = GetGameManager();
        PhysicsManager fizika = manager.m_PhysicsManager;
        // Up for the wave is opposite to gravity at the caster's position.
        Vector3 orthoGravity = -fizika.GetGravityForPosition(playerPosition);

        PrefabBufferAdvanced.PrefabInfoAreaSpellWave wave =
            GetAppropriatePrefabInfoArea(PrefabSpellsCommon.WaterWave,
            PrefabSpellsCommon.WaterWaveEnemy )
            as PrefabBufferAdvanced.PrefabInfoAreaSpellWave;

        Transform obj = wave.m_Transform;
        obj.parent = manager.m_Spells;
        obj.localPosition = playerPosition;
        // Faces the touch direction as processed by GetLookVectorProjection with the anti-gravity
        // vector, keeping the wave upright on curved gravity.
        obj.LookAt(obj.position + PhysicsManager.GetLookVectorProjection(touchPoint - playerPosition, orthoGravity), orthoGravity);

        Distribution spellwave = wave.m_Distribution;

        // A wave prefab without a Distribution still gets registered, but without these movement
        // settings.
        if (spellwave != null)
        {
            spellwave.c_Velocity = c_Velocity;
            spellwave.c_Scale = c_Scale;
            spellwave.m_Physics = fizika;
        }

        manager.PrepareTriggerAreaFullMethod(creationTime, wave, this, m_Duration, m_Period, false, true);
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);
        loc = loc.Replace("[hitpoints]", m_HealVal.ToString());
        return loc;
    }

    public void AddHealVal(int healVal)
    {
        m_HealVal += healVal;
    }

    public int GetHealVal()
    {
        return m_HealVal;
    }

    public override float GetHitpointForUI()
    {
        return GetHealVal();
    }
}
