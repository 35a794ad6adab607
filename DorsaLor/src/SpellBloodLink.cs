/*
 * Blood Link: ties an enemy mob to a second mob found with flag 1 that stands within m_Radius of
 * it. Each time the base class applies the link, the damage dealt to m_Target2 is passed as a heal
 * to m_Target1. The instantiation check turns both aimed points into encoded mob ids, which the
 * base link uses to build m_Target1 and m_Target2 before CreateWall draws the stream and rings
 * between them.
 */
using UnityEngine;
using SimpleJSONExt;
using ErrorType = BaseObject.ErrorType;

public class SpellBloodLink : SpellLink
{
    public SpellBloodLink(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {

    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        vectorsWereChanged = false;

        // The first try looks for an enemy near the first point and a flag-1 mob near the second.
        // If either is missing, the same search runs with the points swapped, so the gesture can
        // go in either direction.
        GameMobBase target1 = SpellCastArea.GetClosestMobInRadius(m_Parent, FirstPoint, 5, SpellCastArea.SpellCastArea_OnlyEnemies);
        GameMobBase target2 = SpellCastArea.GetClosestMobInRadius(m_Parent, SecondPoint, 5, 1);

        if (target1 == null || target2 == null)
        {
            target1 = SpellCastArea.GetClosestMobInRadius(m_Parent, SecondPoint, 5, SpellCastArea.SpellCastArea_OnlyEnemies);
            target2 = SpellCastArea.GetClosestMobInRadius(m_Parent, FirstPoint, 5, 1);
        }

        if (target1 == null || target2 == null)
            return ErrorType.NoTargetFound;

        float distanceSqr = (target1.GetLocalPosition() - target2.GetLocalPosition()).sqrMagnitude;

        // The squared distances are compared to avoid a square root. With a radius of 6 the limit
        // is 36, so mobs 5 apart (25) pass and mobs 6 apart (36) are too far.
        if (distanceSqr >= (m_Radius * m_Radius))
            return ErrorType.TargetIsTooFar;

        // Both points are replaced by encoded ids: the flag-1 mob goes first and the enemy second,
        // whichever way the gesture was drawn.
        FirstPoint = GetVectorFromId(target2.m_InstanceId);
        SecondPoint = GetVectorFromId(target1.m_InstanceId);

        return ErrorType.None;
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        int healValue = damageFromServer;
        // The heal goes to the target passed in, and the amount arrives as damageFromServer.
        target.AddHitPoints(this, ref flag, ref healValue, true);

        return SyncEffectOnTargetFriend(target, flag, damageFromServer);
    }

    protected override void ApplyLogicOnTargets()
    {
        base.ApplyLogicOnTargets();

        // The damage returned by the first call is the heal amount for the second, so the order of
        // these two calls matters.
        var damageStolen = (ushort)ApplyEffectOnTarget(m_Target2);
        ApplyEffectOnTarget(m_Target1, damageFromServer: damageStolen);        
    }

    protected override void CreateWall(ushort creationTime, Vector3 point1, Vector3 point2)
    {
        base.CreateWall(creationTime, point1, point2);

        m_LinkAnimation = GetAppropriatePrefab(PrefabSpellsCommon.Lamia_BloodLink_Stream, PrefabSpellsCommon.Lamia_BloodLink_Stream);

        var animation = m_LinkAnimation.GetComponent<ConnectionLineAnimation>();
        animation.Init(m_Target1.m_Transform, m_Target2.m_Transform, 0, 0);

        GetAppropriatePrefab(PrefabSpellsCommon.Lamia_BloodLink_Ring, PrefabSpellsCommon.Lamia_BloodLink_Ring, m_Target1.m_Transform);

        GetAppropriatePrefab(PrefabSpellsCommon.Lamia_BloodLink_Ring, PrefabSpellsCommon.Lamia_BloodLink_Ring, m_Target2.m_Transform);

        m_Ring = GetAppropriatePrefab(PrefabSpellsCommon.Lamia_Ring, PrefabSpellsCommon.Lamia_Ring);
        var transform = m_Ring.transform;

        // The range ring is attached to m_Target1, centred on it and scaled by m_Radius so it
        // shows the link's reach.
        transform.parent = m_Target1.m_Transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one * m_Radius;
    }
}
