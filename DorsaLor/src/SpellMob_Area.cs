/*
 * Neutral-class mob spell that lobs a smoke grenade on a parabola from just above the caster's
 * point to the target. On landing it spawns a periodic area on the surface with the configured
 * radius, duration and period. The server creation time is stored so the landing callback can pass
 * it to the area. AddDuration lengthens the duration that later areas and the UI use.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellMob_Area : SpellArea, IDurationSpell
{
    private float m_Duration;
    private float m_Period;
    private float m_AttackTime;

    float m_GravityScale = 5f;
    /// <summary>
    /// Used by the callback if no confirmed creation has stored a time yet.
    /// </summary>
    ushort m_CreationTime = 1;

    public SpellMob_Area(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
        m_Period = GetValueForKey("period", json, baseJson).AsFloat;
        m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
        m_AttackTime = GetValueForKey("time", json, baseJson).AsFloat;

        // The base derives the full damage from the duration and period, so this runs after both
        // are read.
        UpdateFullDamageForPeriodicSpells(m_Duration, m_Period);
    }

    public override SpellClass CheckSpellClass()
    {
        return SpellClass.Neutral;
    }

    void CreateFogSphere(ushort creationTime, Vector3 position)
    {
        GameManager st = GetGameManager();

        PrefabBufferAdvanced.PrefabInfoAreaSpell tmpSpell = GetExplosionPrefab();

        Transform trSpell = tmpSpell.m_Transform;
        // The radius becomes a uniform scale, for example radius 3 gives scale (3, 3, 3).
        trSpell.localScale = Vector3.one * m_Radius;
        trSpell.parent = st.m_Spells;
        trSpell.localPosition = position;

        // The area is put on the surface before its trigger is prepared.
        st.m_PhysicsManager.PutStaticObjectOnTheSurface(trSpell, 0);

        st.PrepareTriggerAreaFullMethod(creationTime, tmpSpell, this, m_Duration, m_Period, false, true);

        if (st.IsMyEnemy(m_Parent))
        {
            // The ring appears only when the caster is an enemy of the local side, and it sits at
            // the landing point.
            MakeEnemyRing(m_Duration, m_Radius, st.m_Spells, position);
        }
    }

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
        bool res = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);

        if (res)
        {
            Vector3 gravity = -GetPhysicsManager().GetGravityForPosition(firstPoint);
            // The start is lifted 1.5 units along local up so the grenade leaves above the ground.
            firstPoint += gravity * 1.5f;
            CreateShell(firstPoint, secondPoint);
            // Stored for ExplosionCallBack, which hands it to the area when the grenade lands.
            m_CreationTime = creationTime;
        }

        return res;
    }

    void ExplosionCallBack(ParabolicMover mover)
    {
        CreateFogSphere(m_CreationTime, mover.GetCastPoint());
    }


    public void CreateShell(Vector3 playerPosition, Vector3 touchPoint)
    {
        GameManager st = GetGameManager();

        // Gravity is sampled at the midpoint between start and target.
        Vector3 gravity = -GetPhysicsManager().GetGravityForPosition((touchPoint + playerPosition) / 2);



        PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> tmpPref = GetPrefab();

        Transform tmpTransform = tmpPref.m_Transform;
        tmpTransform.SetParent(st.m_Spells);

        tmpTransform.localPosition = playerPosition;


        // The flight lasts the configured attack time, and the gravity scale is 5.
        tmpPref.m_Component.Init(playerPosition, touchPoint, gravity, m_AttackTime, m_Parent, m_GravityScale);
        // On landing, the mover calls back into CreateFogSphere at its cast point.
        tmpPref.m_Component.m_ExplosionCallback = ExplosionCallBack;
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
