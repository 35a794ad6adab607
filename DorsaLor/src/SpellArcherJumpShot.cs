/*
 * Makes the archer leap away from the point it aims at while it fires a big arrow. The gesture's
 * projected point goes out in a spell request. IsSpellInstantiationAppropriate mirrors the aim to
 * get a leap target and clamps that target against collisions. CreateSpellFromServer then starts
 * the charge buff from the first point toward that target and attaches a charging effect to the
 * left hand. ApplyParentChange has to run before CreateSpellFromServer, because it builds the buff
 * and looks up the hand transform used there.
 */
using UnityEngine;
using SimpleJSONExt;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellArcherJumpShot : SpellBallBase
{
    private float m_Distance;
    private float m_ChargeSpeed;

    private BuffFastMovement m_FastBuff;

    private Transform m_HandTrm;

    //##################################

    //##################################
    public SpellArcherJumpShot(JSONClass json, JSONClass baseJson)
        : base(json, baseJson)
    {
        // "mindist" feeds the collision check that limits how far the leap target can be placed.
        m_Distance = GetValueForKey("mindist", json, baseJson).AsFloat;
        m_ChargeSpeed = GetValueForKey("speed", json, baseJson).AsFloat;
    }

    //##################################

    //##################################
    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // A fresh buff is built for each new parent, bound to this spell and given the configured
        // charge speed.
        m_FastBuff = new BuffFastMovement(10.0f);
        m_FastBuff.m_ParentSpell = this;
        m_FastBuff.m_ChargeSpeed = m_ChargeSpeed;
        
        // FindChild can return null; CreateSpellFromServer then skips the charging effect.
        m_HandTrm = PrefabManager.FindChild(m_Parent.m_Transform, "LHand");
    }

    //##################################
    protected override SpellTriggerBall CreateTriggerBall(PrefabBufferAdvanced.PrefabInfoBallObject obj)
    {
        SpellTriggerBall spell = base.CreateTriggerBall(obj);
        // Hit messages from this ball carry a position instead of a direction.
        spell.m_SendPositionInsteadOfDirection = true;
        return spell;
    }

    //##################################
    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.ArcherBigArrow,
            PrefabSpellsCommon.ArcherBigArrowEnemy);
    }

    //##################################
    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab((GetGameManager().IsMyFriend(m_Parent) ? (PrefabSpellsCommon.ArcherJumpShotExplosion) : (PrefabSpellsCommon.ArcherJumpShotExplosionEnemy)), m_Parent.GetSkinForSpells());
    }

    //##################################
    protected override GameObject GetExplosionDirectedPrefab()
    {
        return GetExplosionPrefab();
    }

    //##################################
    public override bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
    {
        // Passing false for sendCustomRequest stops the base from sending its own request; this
        // method sends one below instead.
        if (!base.CreateSpell(gesture, false))
            return false;

        Vector3 point = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetCastPoint());
        
        // A zero projection is treated as no ground hit: nothing is sent, but the gesture still
        // counts as handled.
        if (point != Vector3.zero)
            SendSpellRequest(point, point);

        return true;
    }

    //#####################################
    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, ref Vector3 ThirdPoint, out bool vectorsWereChanged)
    {
        // Проверка кулдауна и расхода маны
        BaseObject.ErrorType error = base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, ref ThirdPoint, out vectorsWereChanged);

        if (error != BaseObject.ErrorType.None)
            return error;

        // Выполняем рывок
        ThirdPoint = FirstPoint - (SecondPoint - FirstPoint);

        // ThirdPoint is the second point mirrored through the first, so First (0,0,0) and Second
        // (3,0,4) give (-3,0,-4) and the leap heads away from the aim; the static check may then
        // pull it closer and reports that through vectorsWereChanged.
        FastMovement.CheckPointsForCollisionStatic(m_Parent, m_Distance, FirstPoint, ref ThirdPoint, out vectorsWereChanged);

        // Collision adjustments never reject the cast; only errors from the base checks do.
        return BaseObject.ErrorType.None;
    }

    //#####################################
    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint, ref Vector3 thirdPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
            return false;
        
        // Only thirdPoint, the adjusted leap target, steers the charge; the base call gets just
        // the first two points.
        m_FastBuff.InitCharging(firstPoint, thirdPoint, m_Parent);

        // The effect is spawned only when the hand exists and the caster is visible. Its local
        // transform is then reset to identity so it sits exactly at the hand.
        if (m_HandTrm != null && GetGameManager().IsPointVisible(m_Parent.GetLocalPosition()))
        {
            var prefab = PrefabManager.GetInstantiatedPrefab((GetGameManager().IsMyFriend(m_Parent) ? (PrefabSpellsCommon.ArcherJumpShotCharging) : (PrefabSpellsCommon.ArcherJumpShotChargingEnemy)), m_Parent.GetSkinForSpells());

            var trm = prefab.transform;
            trm.parent = m_HandTrm;
            trm.localPosition = Vector3.zero;
            trm.localRotation = Quaternion.identity;
            trm.localScale = Vector3.one;
        }

        return true;
    }

};
