/*
 * Area spell that, on confirmed creation, gives the caster a snowball speed buff built from
 * duration, effect value and hit points. It immobilizes each enemy it affects for the configured
 * time. Both buffs are built in ApplyParentChange, so they exist only after a parent is set.
 * Stopping the spell ends the snowball animation on the caster.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellFrostSnowBall : SpellArea
{
    private float m_FreezeDuration;

    private DebuffImmobilize m_Freeze;
    BuffIncSpeedSnowball m_SnowballBuff;


    float m_Duration;
    float m_SpeedVal;
    int m_HitPoints;

    public SpellFrostSnowBall(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;

        m_SpeedVal = GetValueForKey("effectvalue", json, baseJson).AsFloat;

        m_FreezeDuration = GetValueForKey("time", json, baseJson).AsFloat;
        m_HitPoints = GetValueForKey("hitpoints", json, baseJson).AsInt;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        m_Freeze = new DebuffImmobilize(m_FreezeDuration);
        m_Freeze.m_ParentSpell = this;

        m_SnowballBuff = new BuffIncSpeedSnowball(m_Duration, m_SpeedVal, m_HitPoints);
        m_SnowballBuff.m_ParentSpell = this;

    }

    public override void StopSpell()
    {
        base.StopSpell();


        // Requires the parent to be a mob whose animation is a FrostAnimation.
        FrostAnimation frostAnimation = ((m_Parent as GameMobBase).m_MobAnimation as FrostAnimation);
        frostAnimation.StopSnowBall();
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);
        loc = loc.Replace("[duration]", m_Duration.ToString());
        loc = loc.Replace("[time]", m_FreezeDuration.ToString());
        loc = loc.Replace("[hitpoints]", m_HitPoints.ToString());
        return loc;
    }


    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        bool ret = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);

        // When the base returns false, the appear effect is still attached to the caster, and the
        // speed buff is added only on success.
        if (!ret)
        {
            m_Effect = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostSnowBallAppear, m_Parent.m_Transform, m_Parent.GetSkinForSpells());
            return false;
        }


        m_Parent.AddBuff(m_SnowballBuff);

        return true;
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // The immobilize is added before the base damage, and it is skipped until
        // ApplyParentChange has built it.
        if (m_Freeze != null)
            target.AddBuff(m_Freeze);
        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    public override float GetHitpointForUI()
    {
        return m_HitPoints;
    }

}
