/*
 * Throws a trap that flies to a point on the surface, installs itself and then slows enemies that
 * trigger it. CreateSpell sends the projected point, and CreateSpellFromServer builds the trap
 * through CreateTrap. ApplyEffectOnTargetEnemy adds the shared slowdown debuff before the base
 * effect runs.
 */
using UnityEngine;
using SimpleJSONExt;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellArcherTrap : SpellArea
{
    public float m_Duration; // Время жизни ловушки

    private DebuffSlowdown m_SlowDown;

    private float m_InstallTime;
    private float m_FlyingTime;

    public float m_Distance;

    //##################################

    //##################################
    public SpellArcherTrap(JSONClass json, JSONClass baseJson)
        : base(json, baseJson)
    {
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;

        // "drop" is the install time and "time" is the flying time; CreateTrap adds both to the
        // trigger lifetime.
        m_InstallTime = GetValueForKey("drop", json, baseJson).AsFloat;
        
        m_FlyingTime = GetValueForKey("time", json, baseJson).AsFloat;

        m_Distance = GetValueForKey("distance", json, baseJson).AsFloat;

        // One slowdown instance is built per spell from "effectTime" and "effectvalue" and is
        // added to each target that is hit.
        m_SlowDown = new DebuffSlowdown(GetValueForKey("effectTime", json, baseJson).AsFloat, GetValueForKey("effectvalue", json, baseJson).AsFloat);
    }

    //##################################
    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // The debuff is bound to this spell again whenever the parent changes.
        m_SlowDown.m_ParentSpell = this;
    }

    //##################################
    public GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ArcherTrapExplosion, m_Parent.GetSkinForSpells());
    }

    //##################################
    public GameObject GetPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ArcherTrap, m_Parent.GetSkinForSpells());
    }

    #region methods for checks

    //##################################
    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        // There are no checks, so every placement is accepted.
        vectorsWereChanged = false;

        return BaseObject.ErrorType.None;
    }

    //##################################
    public override bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
    {
        if (!base.CreateSpell(gesture, false))
            return false;

        Vector3 point;
        // The gesture is reduced to a single point on the surface.
        GetOnePointOnSurface(gesture, out point);

        SendSpellRequest(point);

        return true;
    }

    #endregion

    //#####################################
    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        if (m_SlowDown != null)
            target.AddBuff(m_SlowDown);

        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    //#####################################
    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
            return false;

        CreateTrap(creationTime, firstPoint, secondPoint);

        return true;
    }

    //#####################################
    void CreateTrap(ushort creationTime, Vector3 point1, Vector3 point2)
    {
        GameManager gameManager = GetGameManager();
        GameObject newSpell = GetPrefab();

        Transform movement = newSpell.transform;
        movement.parent = gameManager.m_Spells;
        // The trap starts at the caster and is oriented against gravity at the destination;
        // TrapBehaviour moves it to point2.
        movement.localPosition = m_Parent.GetLocalPosition();
        movement.up = -GetPhysicsManager().GetGravityForPosition(point2);

        TrapBehaviour trap = newSpell.GetComponent<TrapBehaviour>();
        trap.InitTrap(point2, m_FlyingTime, m_InstallTime, creationTime, this);

        AreaSpellBaseTrap areaSpellBaseTrap = newSpell.GetComponent<AreaSpellBaseTrap>();
        areaSpellBaseTrap.m_Spell = this;

        // Traps are hidden when GameManager reports the caster as an enemy.
        if (gameManager.IsMyEnemy(m_Parent))
            areaSpellBaseTrap.MakeInvisible();

        trap.m_Parent = m_Parent;

        PrefabWasInstantiatedForSpell(newSpell, true);
        // The trigger lives for the flight, install and active duration combined, so 1 + 0.5 + 10
        // gives 11.5.
        gameManager.AddAreaTrigger(newSpell, creationTime, this, m_Duration + m_FlyingTime + m_InstallTime, null);
    }

    //##################################
    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // The slow value is shown as a rounded percentage, and the duration is taken from the
        // debuff.
        loc = loc.Replace("[effectvalue]", RoundFloatPercentage(m_SlowDown.m_SlowVal).ToString());
        loc = loc.Replace("[effectTime]", m_SlowDown.GetDuration().ToString());

        return base.InsertParamsInLocalization(loc, player);
    }

};
