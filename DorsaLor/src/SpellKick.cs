/*
 * Implements a kick that pushes each mob around the cast point a set distance along the cast
 * direction and stuns it. CreateSpellFromServer plays the glow and, on the deciding side, runs the
 * area cast from the first point. ApplyBuffOnParent stores the push vector.
 * ApplySpecialEffectOnTarget charges a target along that vector and attaches a trigger area to it.
 * m_DamagedTargets limits damage and stun to once per target per cast.
 */
using SimpleJSONExt;
using System.Collections.Generic;
using UnityEngine;

public class SpellKick : FastMovement, IDecCooldownSpell
{
    private float m_StunDuration;
    private DebuffStun m_Stun;
    private Vector3 m_Direction;
    private ushort m_CreationTime;

    private List<BaseObject> m_DamagedTargets = new List<BaseObject>();

    public SpellKick(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_DamageType = DamageType.Physic;

        m_StunDuration = GetValueForKey("duration", json, baseJson).AsFloat;
    }

    protected override float GetVelocity()
    {
        return m_ChargeSpeed;
    }

    protected override void MakeBuff()
    {
        m_Stun = new DebuffStun(m_StunDuration);
        // The fast-movement buff gets a fixed 10 s length, and its GetDuration later sets how long
        // each target's trigger area lives.
        m_FastBuff = new BuffFastMovement(10f);
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        m_Stun.m_ParentSpell = this;
    }

    public void AddDecreaseCooldownEffect(float value)
    {
        // Multiplies the cooldown by 1 - value, and repeated calls compound: a cooldown of 10 with
        // 0.2 becomes 8, and a second 0.2 makes it 6.4.
        c_CooldownSpell -= c_CooldownSpell * value;
    }

    protected override void ApplyBuffOnParent(Vector3 firstPoint, Vector3 secondPoint)
    {
        // The push vector is the cast direction scaled to m_Distance.
        m_Direction = ((secondPoint - firstPoint).normalized) * m_Distance;
    }

    public override void ApplySpecialEffectOnTarget(BaseObject target)
    {
        ApplySpecialEffectOnTarget(target,
                            target.GetLocalPosition(),
                            target.GetLocalPosition() + m_Direction);
    }

    public override void ApplySpecialEffectOnTarget(BaseObject target, Vector3 firstVector, Vector3 secondVector)
    {
        var manager = GetGameManager();

        if (manager.IsResponsibleForDecisions())
        {
            bool vectorChanged;
            // The deciding side shortens the push end point where the target's path would collide
            // with static geometry.
            CheckPointsForCollisionStatic(target, m_Distance, firstVector, ref secondVector, out vectorChanged);
        }

        base.ApplySpecialEffectOnTarget(target, firstVector, secondVector);

        if (m_FastBuff != null) {
            m_FastBuff.PrepareCharging(firstVector, secondVector, target);
        }

        if (manager.IsResponsibleForDecisions())
        {
            var prefabInfo = GetAndPreparePrefabInfoArea(PrefabSpellsCommon.NinjaKickProjectile);

            var prefabTransform = prefabInfo.m_Transform;
            prefabTransform.parent = target.m_Transform;
            prefabTransform.localRotation = Quaternion.identity;
            prefabTransform.localPosition = Vector3.zero;

            // m_CreationTime++ gives each target's trigger area its own creation time, counting up
            // from the cast's.
            manager.PrepareTriggerAreaFullMethod(m_CreationTime++, prefabInfo, this, m_FastBuff.GetDuration(), float.MaxValue, false, true);
        }

    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // A target already damaged during this cast gets no second hit or stun.
        if (m_DamagedTargets.Contains(target))
        {
            return 0;
        }
        else
        {
            m_DamagedTargets.Add(target);
        }

        target.AddBuff(m_Stun);

        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            return false;
        }

        MakeAnimationForSpell(PrefabSpellsCommon.NinjaKickGlow, PrefabSpellsCommon.NinjaKickGlowEnemy);

        // Stored before the area cast so that trigger areas created for targets number from this
        // cast's creation time.
        m_CreationTime = creationTime;
        // Only the deciding side resets the damaged list and runs the area cast around the first
        // point with m_Radius.
        if (GetGameManager().IsResponsibleForDecisions())
        {
            m_DamagedTargets.Clear();
            SpellCastArea.CastSpellAreaAtPointOnlyMobs_SpecialEffect(this, firstPoint, m_Radius);
        }
        return true; 
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[duration]", m_StunDuration.ToString());
        return base.InsertParamsInLocalization(loc, player);
    }
}
