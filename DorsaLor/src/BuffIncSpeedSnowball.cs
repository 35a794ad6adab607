/*
 * Snowball buff: a damage-absorbing shield plus a speed boost that silences its target, ends early
 * when the target touches an enemy, and ends with an area spell and an explosion effect. AddBuff
 * builds the snowball visual and the collision hook, UpdateBuff keeps speed and silence applied,
 * and RemoveBuff tears both down.
 */
using UnityEngine;

public class BuffIncSpeedSnowball : BuffAbsorbDamage, IInterfereBurn
{
    public float m_IncSpeedVal;

    /// <summary>
    /// Minimum real-time gap between StopSnowBall calls near the end of the buff.
    /// </summary>
    const float StopDeltaTime = 0.3f;
    float m_LastStopTime;

    GameObject m_SnowBall;
    CollisionCallback m_Collision;

    /// <summary>
    /// The hitpoints argument becomes the absorb pool of BuffAbsorbDamage.
    /// </summary>
    public BuffIncSpeedSnowball(float duration, float incSpeedVal, int hitpoints)
		: base(duration, hitpoints)
	{
        m_IncSpeedVal = incSpeedVal;
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        GameMobBase mob = m_Target as GameMobBase;
        if (mob != null)
        {
            mob.SetVelocityBuffValue(m_IncSpeedVal);
        }

        // Silencing is reapplied on every update for as long as the buff lasts.
        m_Target.SilenceObject();

        // In the last 0.2 seconds StopSnowBall is called at most once per 0.3 seconds of
        // UnnyNet.m_LastRealtime. This and RemoveBuff expect a GameMobBase target whose
        // m_MobAnimation is a FrostAnimation.
        if(GetDuration() <= 0.2f)
        {
            if(UnnyNet.m_LastRealtime >= m_LastStopTime + StopDeltaTime)
            {
                m_LastStopTime = UnnyNet.m_LastRealtime;
                FrostAnimation frostAnimation = (m_Target as GameMobBase).m_MobAnimation as FrostAnimation;
                frostAnimation.StopSnowBall();
            }
        }
    }


    override public void AddBuff(System.Collections.Generic.List<BuffBase> buffList)
    {
        base.AddBuff(buffList);

        // The snowball is parented to the target with zero local position and rotation, so it
        // follows the target's origin.
        m_SnowBall = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostSnowBall, m_Target.GetSkinForSpells(), true);
        Transform snowBallTrm = m_SnowBall.transform;
        snowBallTrm.parent = m_Target.m_Transform;
        snowBallTrm.localRotation = Quaternion.identity;
        snowBallTrm.localPosition = Vector3.zero;

        // Only the side that makes decisions gets the collision hook, so only it can end the buff
        // by contact.
        if (GetGameManager().IsResponsibleForDecisions())
        {
            m_Collision = m_Target.gameObject.AddComponent<CollisionCallback>();
            m_Collision.m_ColliderEventStartCallBack = (GameObject obj) =>
            {
                // Contacts with ground, spells or untyped colliders are ignored. Any other
                // collider that resolves to a BaseObject hostile to the target stops the buff.
                switch (CollidersLayerHelper.GetObjectType(obj))
                {
                    case CollidersLayerHelper.ObjectType.Earth:
                    case CollidersLayerHelper.ObjectType.Spell:
                    case CollidersLayerHelper.ObjectType.None:
                        break;
                    default:
                        BaseObject targetObj = CollidersLayerHelper.GetBaseObject(obj);
                        if (targetObj != null && GetGameManager().IsMyEnemy(m_Target, targetObj))
                        {
                            StopBuff();
                        }
                        break;
                }
            };
        }
    }

    override public void RemoveBuff(System.Collections.Generic.List<BuffBase> buffList) 
	{
		base.RemoveBuff(buffList);

        if(m_SnowBall != null)
        {
            PrefabsBuffer.LetPrefabGo(m_SnowBall);
            m_SnowBall = null;
        }

        // The CollisionCallback component added in AddBuff is destroyed so the hook cannot fire
        // after removal.
        if(m_Collision != null)
        {
            Object.Destroy(m_Collision);
            m_Collision = null;
        }

        // The parent spell's area is cast at the target's position only on the deciding side,
        // while the explosion prefab is spawned on every side.
        if (GetGameManager().IsResponsibleForDecisions())
            SpellCastArea.CastSpellAreaAtPoint(m_ParentSpell as SpellArea, m_Target.GetLocalPosition(), 2);
        PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostSnowBallExplosion, m_Target.m_Transform, m_Parent.GetSkinForSpells());

        FrostAnimation frost = (m_Target as GameMobBase).m_MobAnimation as FrostAnimation;
        frost.StopSnowBall();
    }

    /// <summary>
    /// A burn debuff from a non-friend takes 2 seconds off this buff and is not applied. A friendly
    /// one is left to the normal rules.
    /// </summary>
    public BuffInterfereResult BuffInterfere(bool friend, DebuffBurn debuff)
    {
        if (!friend)
        {
            DecreaseDuration(2.0f);
            return BuffInterfereResult.DontApply;
        }

        return BuffInterfereResult.None;
    }
}
