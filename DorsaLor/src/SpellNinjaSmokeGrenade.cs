/*
 * Throws a smoke grenade that turns into a lingering fog area. Server-side creation lifts the
 * start point 1.5 units against gravity, launches a parabolic shell toward the touch point and
 * stores the creation time. When the shell explodes, its callback builds the fog sphere at the
 * cast point and registers it with the manager as a trigger area. Friends and enemies reached by
 * the area get the shared buff or debuff that ApplyParentChange builds.
 */
using System;
using UnityEngine;
using FENNOVO;
using SimpleJSONExt;


public class SpellNinjaSmokeGrenade : SpellArea, IDurationSpell
{
    /// <summary>
    /// Passed to the shell's parabolic motion as its gravity scale.
    /// </summary>
    const float c_GravityScale = 5f;

    float m_Duration;
    float m_BuffDuration;
    float m_AttackTime;
    /// <summary>
    /// Creation time of the latest server cast, kept so the explosion callback can register the fog
    /// area with it; it stays 1 until a cast overwrites it.
    /// </summary>
    ushort m_CreationTime = 1;

    BuffSmokeGrenade m_Buff;
    DebuffSmokeGrenade m_Debuff;

    public SpellNinjaSmokeGrenade(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) :
            base(json, baseJson)
    {
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
        m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
        // effectvalue is the buff and debuff length, separate from duration, which is the fog
        // area's lifetime passed to the trigger area and the enemy ring.
        m_BuffDuration = GetValueForKey("effectvalue", json, baseJson).AsFloat;
        m_AttackTime = GetValueForKey("time", json, baseJson).AsFloat;
    }

    public override SpellClass CheckSpellClass()
    {
        return SpellClass.Neutral;
    }


    protected override void ApplyParentChange()
    {
        // Rebuilt on each parent change; one buff instance serves all friends and one debuff
        // instance serves all enemies.
        m_Buff = new BuffSmokeGrenade(m_BuffDuration);
        m_Buff.m_ParentSpell = this;

        m_Debuff = new DebuffSmokeGrenade(m_BuffDuration);
        m_Debuff.m_ParentSpell = this;
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        target.AddBuff(m_Buff);
        return SyncEffectOnTargetFriend(target, flag, damageFromServer);
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        target.AddBuff(m_Debuff);
        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    void CreateFogSphere(ushort creationTime, Vector3 position)
    {
        GameManager manager = GetGameManager();
        PrefabBufferAdvanced.PrefabInfoAreaSpell info = GetExplosionPrefab();
        Transform fogTrans = info.m_Transform;
        // Scaled uniformly by the radius, so a radius of 4 gives a scale of (4, 4, 4).
        fogTrans.localScale = Vector3.one * m_Radius;
        fogTrans.parent = manager.m_Spells;
        fogTrans.localPosition = position;
        manager.m_PhysicsManager.PutStaticObjectOnTheSurface(fogTrans, 0);
        
        // The area lives m_Duration seconds, and the last argument is the buff length minus 0.2 s,
        // so an effectvalue of 3 passes 2.8.
        manager.PrepareTriggerAreaFullMethod(creationTime, info, this, m_Duration, m_BuffDuration - 0.2f);


        // The ring is drawn only when the caster is an enemy of the local side.
        if (manager.IsMyEnemy(m_Parent))
        {
            MakeEnemyRing(m_Duration, m_Radius, manager.m_Spells, position);
        }
    }

    /// <summary>
    /// prodlouží/zkrátí dobu trvání středu na onu hodnotu (v sekundách).
    /// </summary>
    /// <param name="duration">prodloužení/zkrácení v sekundách</param>
    public void AddDuration(float duration)
    {
        m_Duration += duration;
    }

    public float GetDuration()
    {
        return m_Duration;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        bool created = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
        if (created)
        {
            // Negated gravity at the start point gives the local up direction, which is not
            // necessarily world up.
            Vector3 up = -GetPhysicsManager().GetGravityForPosition(firstPoint);

            //posuneme trochu 
            firstPoint = firstPoint + up * 1.5f;
            CreateShell(firstPoint, secondPoint);
            m_CreationTime = creationTime;
        }

        return created;
    }


 


    void ExplosionCallBack(ParabolicMover mover)
    {
        CreateFogSphere(m_CreationTime, mover.GetCastPoint());
    }



    public void CreateShell(Vector3 playerPosition, Vector3 touchPoint)
    {
        GameManager manager = GetGameManager();
        /* získáme aktuální gravitaci — potřebuji k nastavení
         * parabolického pohybu.
       */
        Vector3 gravity = -GetPhysicsManager().GetGravityForPosition((touchPoint + playerPosition) / 2);

        var shell = GetPrefab();
        Transform shellTrans = shell.m_Transform;
        shellTrans.SetParent(manager.m_Spells);
        shellTrans.localPosition = playerPosition;

        // The shell flies from the raised start to the touch point in m_AttackTime seconds, using
        // the negated gravity sampled halfway between the two points.
        shell.m_Component.Init(playerPosition, touchPoint, gravity, m_AttackTime, m_Parent, c_GravityScale);

        shell.m_Component.m_ExplosionCallback = ExplosionCallBack;
    }

    protected PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> GetPrefab()
    {
        return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<ParabolicMover>(PrefabSpellsCommon.SmokeGrenade, m_Parent.GetSkinForSpells(), this);
    }

    protected PrefabBufferAdvanced.PrefabInfoAreaSpell GetExplosionPrefab()
    {
        return GetAndPreparePrefabInfoArea(PrefabSpellsCommon.SmokeGrenadeExplosion);
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[duration]", m_Duration.ToString());
        return base.InsertParamsInLocalization(loc, player);
    }

    public override float GetDurationForUI()
    {
        return m_Duration;
    }


}
