/*
 * Area spell that, once the server confirms it, launches a moving ice storm from the caster toward
 * the touch point. The storm's trigger area fires periodically for its duration. Locally,
 * CreateSpell runs the base with sendCustomRequest set to false and then sends its own request
 * with one surface point. A declined confirmation shows a ring on the caster only when the caster
 * is close enough to be visible.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellIceStorm : SpellArea
{
    private float m_Duration;
    private float m_Period;
    private float m_Velocity;

    public SpellIceStorm(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
        m_Period = GetValueForKey("period", json, baseJson).AsFloat;

        m_Velocity = GetValueForKey("velocity", json, baseJson).AsFloat;

    }

    // Get confirmation from the server
    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        var ret = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
        if (!ret)
        {
            if (GetGameManager().IsPointCloseToBeVisible(m_Parent.GetLocalPosition()))
                m_Effect = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostIceStormSpellRing, m_Parent.m_Transform, m_Parent.GetSkinForSpells());


            return false;
        }
        // The main method for Ice Storm
        CreateHail(creationTime, firstPoint, secondPoint);
        return true;
    }

    public override bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
    {
        // False is passed so that the base does not send its request. The single-point request
        // below replaces it.
        bool res = base.CreateSpell(gesture, false);
        if (!res)
            return false;

        Vector3 point;
        GetOnePointOnSurface(gesture, out point);
        SendSpellRequest(point);

        return true;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);

        // The duration is truncated for display, so 4.9 shows as 4.
        loc = loc.Replace("[duration]", ((int)m_Duration).ToString());
        return loc;
    }

    // Create flakes
    private void CreateHail(ushort creationTime, Vector3 playerPoint, Vector3 touchPoint)
    {
        // Direction of the flakes spread
        Vector3 direction = (touchPoint - playerPoint).normalized;

        var gameManager = GetGameManager();

        // Gravity
        Vector3 gravity = -gameManager.m_PhysicsManager.GetGravityForPosition(playerPoint);

        // Get necessary prefabs
        var infoArea = GetAndPreparePrefabInfoArea(PrefabSpellsCommon.FrostIceStorm) as PrefabBufferAdvanced.PrefabInfoBallMovementArea;
        var myTransform = infoArea.m_Transform;

        // Prepare a prefab
        myTransform.up = gravity;
        // Placed under the game manager's spell container, at the caster's point in that
        // container's local space.
        myTransform.parent = gameManager.m_Spells;
        myTransform.localPosition = playerPoint;
        var flake = infoArea.m_BallMovement;
        // The storm moves at m_Velocity units per second along the spread direction.
        flake.InitBall(gameManager.m_PhysicsManager, direction * m_Velocity);
        flake.m_NormalizeOrientation = true;

        // The enemy ring appears only when the caster is an enemy of the local side.
        if (gameManager.IsMyEnemy(m_Parent))
        {
            MakeEnemyRing(m_Duration, m_Radius, myTransform);
        }

        // The duration and period are handed to the trigger area, which handles the periodic
        // effect.
        gameManager.PrepareTriggerAreaFullMethod(creationTime, infoArea, this, m_Duration, m_Period, false, true);
    }

    protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
    {
        return PrefabBufferAdvanced.GetInstantiatedIceStorm(type, m_Parent.GetSkinForSpells(), m_Parent);
    }

}
