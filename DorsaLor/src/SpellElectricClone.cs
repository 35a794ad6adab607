/*
 * Runs an electric clone spell that keeps at most one clone object. A cast makes the caster dash
 * sideways, and if a clone exists it dashes the opposite way, with a linked effect placed on each.
 * ApplyParentChange must run before a successful cast, because that is where the dash buff is
 * created. Destroying the clone clears m_MyClone, which lets the next cast create a new one. The
 * duration and hitpoints come from the JSON and are shown in the UI.
 */
using UnityEngine;

public class SpellElectricClone : SpellWithObject, IDurationSpell
{
    public ElectricClone m_MyClone;
    public float m_LifeTime;
    public int m_HP;
    float m_Distance = 5f;
    BuffFastMovement m_FastBuff;

    public SpellElectricClone(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
    {
        m_LifeTime = GetValueForKey("duration", json, baseJson).AsFloat;
        m_HP = GetValueForKey("hitpoints", json, baseJson).AsInt;
        m_Distance = GetValueForKey("distance", json, baseJson).AsFloat;
    }
    
    public float GetDuration()
    {
        return m_LifeTime;
    }
    public void AddDuration(float duration)
    {
        m_LifeTime += duration;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        m_FastBuff = new BuffFastMovement(10);
        m_FastBuff.m_ParentSpell = this;
    }

    protected override bool CanCreateObject()
    {
        return m_MyClone == null;
    }

    public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
    {
        // A second clone is refused with SpellMax while one still exists.
        return CanCreateObject() ? BaseObject.ErrorType.None : BaseObject.ErrorType.SpellMax;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            // If the base cast fails, it only tries to create the clone at the first point and
            // reports false.
            TryToCreateObject(firstPoint);
            return false;
        }
        bool temp;
        
        // The cross product gives a sideways direction perpendicular to both the swipe and the
        // caster's up. A random value drawn for creationTime picks the side.
        Vector3 direction = Vector3.Cross(m_Parent.m_Transform.up, secondPoint - firstPoint);
        if (SunnyRandom.GetRandom(creationTime) > 0.5f)
            direction = -direction;
        secondPoint = firstPoint + direction;

        // The dash end point is checked against collisions, using half the configured distance.
        FastMovement.CheckPointsForCollisionStatic(m_Parent, m_Distance / 2f, firstPoint, ref secondPoint, out temp);
        m_FastBuff.InitCharging(firstPoint, secondPoint, m_Parent);

        if (m_MyClone != null)
        {
            // The clone dashes the mirrored way from the same start point.
            Vector3 secondPoint2 = firstPoint - direction;
            FastMovement.CheckPointsForCollisionStatic(m_MyClone, m_Distance / 2f, firstPoint, ref secondPoint2, out temp);
            m_FastBuff.InitCharging(firstPoint, secondPoint2, m_MyClone);
            // Stores the gap between the two dash ends. For example, from the origin with
            // direction (1,0,0) and no collisions it is (-1,0,0) − (1,0,0) = (-2,0,0).
            m_MyClone.m_InitialDistance = secondPoint2 - secondPoint;

            Transform copyCloneEffectParent = GetAppropriatePrefab(PrefabSpellsCommon.ElectricCloneEffect, PrefabSpellsCommon.ElectricCloneEffectEnemy).transform;
            copyCloneEffectParent.parent = m_Parent.m_Transform;
            copyCloneEffectParent.localRotation = Quaternion.identity;
            copyCloneEffectParent.localPosition = Vector3.zero;

            Transform copyCloneEffect = GetAppropriatePrefab(PrefabSpellsCommon.ElectricCloneEffectCopy, PrefabSpellsCommon.ElectricCloneEffectCopyEnemy).transform;
            copyCloneEffect.parent = m_MyClone.m_Transform;
            copyCloneEffect.localRotation = Quaternion.identity;
            copyCloneEffect.localPosition = Vector3.zero;
        }

        return true;
    }

    public override GameObject GetObjectPrefab()
    {
        return GetInstantiatedPrefab(PrefabSpellsCommon.ElectricClone);
    }

    public override void AddSpellObject(BaseObject obj)
    {
        base.AddSpellObject(obj);
        m_MyClone = obj as ElectricClone;
        m_MyClone.Init(this);
    }

    public bool IsCloningSpellRightNow()
    {
        return m_MyClone != null && m_MyClone.m_CloningSpell;
    }

    public override void ClearSpellVisualInfo()
    {
        base.ClearSpellVisualInfo();
        // The clone is killed only if its component is still enabled.
        if (m_MyClone != null && m_MyClone.enabled)
            m_MyClone.KillObject(0);
    }

    public override void ObjectWasDestroyed(BaseObject stone)
    {
        base.ObjectWasDestroyed(stone);
        m_MyClone = null;
    }

    public override float GetDurationForUI()
    {
        return GetDuration();
    }

    public override float GetHitpointForUI()
    {
        return m_HP;
    }
}
