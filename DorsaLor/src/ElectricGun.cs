/*
 * A turret spell object that flies into place and then shoots at enemies inside a trigger sphere
 * until its lifetime ends. Init configures it from SpellElectricGun, starts the arc-shaped launch,
 * and creates the trigger through InitObject. SomeoneCameClose and SomeoneWentFar keep separate
 * lists of enemy players and enemy mobs in range, and a kill is handled as leaving range.
 * UpdateObject fires through the spell's m_GunShoot every m_DamagePeriod and keeps its current
 * enemy while that enemy stays valid. Killing the gun plays a disappear animation for
 * AnimatedKillTime before it is destroyed and reported to the spell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElectricGun : SpellObject, ISpellObject
{
    /// <summary>
    /// Seconds between the start of the disappear animation and destruction.
    /// </summary>
    private const float AnimatedKillTime = 0.9f;
    private ElectricParabolicAnimator m_Animator;
    private SpellElectricGun m_Spell;
    private float m_LifeTime;


    private List<BaseObject> m_MobsNearby = new List<BaseObject>();
    private List<BaseObject> m_PlayersNearby = new List<BaseObject>();

    protected override void Awake()
    {
        base.Awake();
        // The gun's own GameObject serves as its visible object.
        m_RealGameObject = gameObject;
        m_Animator = GetComponent<ElectricParabolicAnimator>();
    }

    public override void KillObject(ushort killTime = 0, bool dropItems = false)
    {
        base.KillObject(killTime, dropItems);
        // Clearing m_Initialized stops UpdateObject from shooting while the disappear animation
        // plays.
        m_Initialized = false;
        StartCoroutine(DestroyWithAnimation());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_PlayersNearby.Clear();
        m_MobsNearby.Clear();
    }

    protected override void Destroy()
    {
        base.Destroy();
        m_Spell.ObjectWasDestroyed(this);
    }

    private IEnumerator DestroyWithAnimation()
    {
        // The disappear effect is parented to the gun and the animator is told to disappear;
        // destruction follows AnimatedKillTime seconds later.
        PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricGunDisappear, m_Transform, m_Spell.m_Parent.GetSkinForSpells());
        m_Animator.Disappear();

        yield return new WaitForSeconds(AnimatedKillTime);
        DestroyWithCheck();
    }

    private float m_NextShootTime;
    private BaseObject m_CurrentEnemy;

    public override void UpdateObject(float deltaTime)
    {
        if (!m_Initialized)
            return;

        base.UpdateObject(deltaTime);

        // Expiry is decided only on the deciding side; elsewhere this branch keeps the gun
        // shooting.
        if (UnnyNet.m_LastRealtime > m_LifeTime && m_MyGameManager.IsResponsibleForDecisions())
            KillObject();
        else
        {
            // The first shot waits until InitialIdleTime has passed after Init.
            if (UnnyNet.m_LastRealtime >= m_NextShootTime)
            {
                if (m_CurrentEnemy != null)
                {
                    // && binds tighter than ||, so the enemy is dropped when it is in neither
                    // list, dead or immune.
                    if (!m_PlayersNearby.Contains(m_CurrentEnemy) && !m_MobsNearby.Contains(m_CurrentEnemy) ||
                        m_CurrentEnemy.IsDead() || m_CurrentEnemy.IsImmune())
                        m_CurrentEnemy = null;
                }
                if (m_CurrentEnemy == null)
                {
                    // Players come before mobs, each in the order they arrived. With no one in
                    // range the method returns without resetting the timer, so the gun fires as
                    // soon as someone arrives. A newly chosen enemy is used without the dead or
                    // immune check.
                    if (m_PlayersNearby.Count != 0)
                        m_CurrentEnemy = m_PlayersNearby[0];
                    else if (m_MobsNearby.Count != 0)
                        m_CurrentEnemy = m_MobsNearby[0];
                    else
                        return;
                }
                m_NextShootTime = UnnyNet.m_LastRealtime + m_Spell.m_DamagePeriod;
                m_Spell.m_GunShoot.CastSpell(GetLocalPosition(), m_CurrentEnemy.GetLocalPosition());
                m_Animator.PlayShoot();
            }

            // The gun turns toward its enemy on every update, not only when it fires.
            if (m_CurrentEnemy != null)
                PhysicsManager.LookAtTarget(this, m_CurrentEnemy);
        }
    }

    public override bool InitObject()
    {
        if (!base.InitObject())
            return false;
        MakeColliderChecker();
        return true;
    }

    private GameObject m_ColliderCheck;

    public void MakeColliderChecker()
    {
        // The trigger child is built once and reused if the object is initialised again; its layer
        // is set on every call.
        if (m_ColliderCheck == null)
        {
            m_ColliderCheck = new GameObject();
            ColliderCallbackBasic check = m_ColliderCheck.AddComponent<ColliderCallbackBasic>();

            check.m_ColliderEventStartCallBack = SomeoneCameClose;
            check.m_ColliderEventFinishCallBack = SomeoneWentFar;

            var trans = m_ColliderCheck.transform;
            trans.parent = m_Transform;
            trans.localPosition = Vector3.zero;

            SphereCollider collider = m_ColliderCheck.AddComponent<SphereCollider>();

            collider.isTrigger = true;
            collider.radius = m_Spell.m_Radius;
        }

        CollidersLayerHelper.SetArenaObjectLayerForObject(m_ColliderCheck);
    }

    /// <summary>
    /// A killed object is handled like one that left range, which removes it and its handler.
    /// </summary>
    private void ObjectWasKilled(BaseObject obj)
    {
        SomeoneWentFar(obj);
    }

    private void SomeoneCameClose(BaseObject obj)
    {
        // Only enemies of the caster are tracked, and the Contains checks keep an object from
        // being listed or subscribed twice.
        if (!m_Spell.GetGameManager().IsMyEnemy(m_Spell.m_Parent, obj))
            return;

        if (obj as GamePlayer != null)
        {
            if (!m_PlayersNearby.Contains(obj))
            {
                m_PlayersNearby.Add(obj);
                obj.m_MobWasKilled += ObjectWasKilled;
            }
        }
        else if (!m_MobsNearby.Contains(obj))
        {
            m_MobsNearby.Add(obj);
            obj.m_MobWasKilled += ObjectWasKilled;
        }
    }

    private void SomeoneWentFar(BaseObject obj)
    {
        if (m_PlayersNearby.Contains(obj))
        {
            m_PlayersNearby.Remove(obj);
            obj.m_MobWasKilled -= ObjectWasKilled;
        }
        else if (m_MobsNearby.Contains(obj))
        {
            m_MobsNearby.Remove(obj);
            obj.m_MobWasKilled -= ObjectWasKilled;
        }
    }

    public void Init(SpellElectricGun spell)
    {
        GameManager gm = spell.GetGameManager();
        m_Transform.parent = gm.m_Spells;
        // The gun stands against the local gravity direction.
        m_Transform.up = -gm.m_PhysicsManager.GetGravityForPosition(m_Transform.localPosition);
        m_Spell = spell;
        SetObjectState((int)GameObjectState.Live);

        MaxHitPoints = spell.m_HP;
        HitPoints = spell.m_HP;

        // Non-passive buffs are removed from the back, which keeps indices valid if RemoveBuff
        // shrinks the list.
        for (int i = m_MobBuffs.Count - 1; i >= 0; --i)
        {
            if (!m_MobBuffs[i].m_Passive)
                m_MobBuffs[i].RemoveBuff(m_MobBuffs);
        }

        if (mobTag != spell.m_Parent.mobTag)
            mobTag = spell.m_Parent.mobTag;
        else
            ApplyNormalLayer();

        m_LifeTime = UnnyNet.m_LastRealtime + spell.m_LifeTime;
        // The first shot is delayed by InitialIdleTime, which the launch animation also uses to
        // time its flight.
        m_NextShootTime = UnnyNet.m_LastRealtime + spell.InitialIdleTime;
        m_Animator.LaunchAnimation(m_Spell);

        if (!InitObject())
        {
            Debug.LogError("OOPS");
            return;
        }
    }

    public override void Deserialize(SimpleJSONExt.JSONNode json)
    {
        base.Deserialize(json);
        // Only the remaining lifetime is synced, and it becomes a realtime deadline.
        SimpleJSONExt.JSONClass spellDescGM2GM = json["Stones"].AsObject;
        m_LifeTime = UnnyNet.m_LastRealtime + spellDescGM2GM["timeleft"].AsFloat;
    }
}
