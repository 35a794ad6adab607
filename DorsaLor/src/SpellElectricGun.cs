/*
 * Places up to "count" electric gun turrets, and m_Guns acts as the slot table. CanCreateObject
 * stays true while any slot is empty. AddSpellObject fills the first empty slot and
 * ObjectWasDestroyed frees it. The guns share one SpellElectricGunShoot built from the same JSON,
 * and ApplyParentChange keeps its parent in step with this spell. With a count of 0 no gun can
 * ever be created.
 */
using UnityEngine;

public class SpellElectricGun : SpellWithObject, ICloneSpell
{
    public float InitialIdleTime;
    public float m_LifeTime;
    public float m_DamagePeriod;
    public int m_HP;
    ElectricGun[] m_Guns;
    public float m_Radius;
    public SpellElectricGunShoot m_GunShoot;

    public SpellElectricGun(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
    {
        m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
        m_LifeTime = GetValueForKey("duration", json, baseJson).AsFloat;
        m_Guns = new ElectricGun[GetValueForKey("count", json, baseJson).AsInt];
        m_HP = GetValueForKey("hitpoints", json, baseJson).AsInt;
        m_DamagePeriod = GetValueForKey("period", json, baseJson).AsFloat;
        InitialIdleTime = GetValueForKey("first", json, baseJson).AsFloat;
        m_GunShoot = new SpellElectricGunShoot(json, baseJson);
    }

    public float GetCloneDistance()
    {
        return 1;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        m_GunShoot.m_Parent = m_Parent;
    }

    protected override bool CanCreateObject()
    {
        for (int i = 0; i < m_Guns.Length; i++)
        {
            if (m_Guns[i] == null)
                return true;
        }
        return false;
    }

    public override bool CheckGesture(GameGestures.GestureTouch gesture)
    {
        // A matching gesture casts the spell only while a slot is free. The method returns false
        // either way.
        if (m_GestureType == gesture.type && CanCreateObject())
        {
            CreateSpell(gesture, true);
        }
        return false;
    }

    public override void ObjectWasDestroyed(BaseObject obj)
    {
        base.ObjectWasDestroyed(obj);
        for (int i = 0; i < m_Guns.Length; i++)
        {
            // Checks every slot, so a gun stored twice would be cleared from each slot it is in.
            if (m_Guns[i] == obj)
                m_Guns[i] = null;
        }
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            return false;
        }
        // The gun is placed at the second gesture point.
        TryToCreateObject(secondPoint);
        return true;
    }

    public override void AddSpellObject(BaseObject obj)
    {
        base.AddSpellObject(obj);
        ElectricGun gun = obj as ElectricGun;
        if (gun != null)
        {
            gun.Init(this);
            // Takes the first empty slot. If none is free, the gun is still set up but is not
            // stored.
            for (int i = 0; i < m_Guns.Length; i++)
            {
                if (m_Guns[i] == null)
                {
                    m_Guns[i] = gun;
                    break;
                }
            }
        }
        else
            Debug.LogError("Very strange, but it's not a gun " + obj);
    }

    public override GameObject GetObjectPrefab()
    {
        return GetAppropriatePrefab(PrefabSpellsCommon.ElectricGun, PrefabSpellsCommon.ElectricGunEnemy);
    }

    public override float GetHitpointForUI()
    {
        return m_HP;
    }
}
