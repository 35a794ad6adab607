/*
 * Walks a lane mob along a road of waypoints and switches to attacking when an enemy building
 * comes near. On init it takes the road whose middle cell is closest and turns that road's cells
 * into world waypoints. Each frame the deciding peer runs a small goal machine: None picks a
 * starting waypoint, Walking steps from waypoint to waypoint toward the enemy base and scans for
 * buildings every 0.1 s, and Attacking hands control to ApplyAttackBehaviour, which subclasses
 * override. Dead mobs sink and are destroyed on every peer.
 */
using System;
using UnityEngine;

public class MOBA_WalkingMob : GameMobBase
{
    private const float DyingTime = 1.0f;
    private const float FallingUnderTheGroundTime = 6.0f;
    private const float DistanceToChangeWalkingTarget = 4.0f;
    private const float DistanceToTakeAgrro = 10.0f;
    private const float UpdateTime = 0.1f;

    public Vector3 m_MobWalkingOffset = Vector3.zero;

    protected enum Goal
    {
        None        = 0,
        Walking     = 1,
        Attacking   = 2
    }

    protected Goal m_Goal = Goal.None;
    public Vector3[] m_WayPoints;
    private float m_LastUpdateTime;
    protected float AttackDistance = 1.0f;

    protected Vector3 m_TargetWalking;
    protected int m_TargetWalkingNumber;

    protected MOBA_Building m_TargetAttack;

    public int m_StartHitpoint = 5000;

    public override bool InitObject()
    {
        if (!base.InitObject())
        {
            return false;
        }

        FindClosestRoad();

        return true;
    }

    public override MobManager.MobCommonInfo ApplyNeutralMobParameters()
    {
        var mobInfo = base.ApplyNeutralMobParameters();

        AttackDistance = mobInfo.m_AttackRange;

        return mobInfo;
    }

    void FindClosestRoad()
    {
        int closestRoadNumber = 0;
        var minDistance = float.MaxValue;
        var hexGrid = m_MyGameManager.m_BuildingManager.m_HexGrid;
        // Compares squared distances to the middle cell of each path (index Count / 2); on equal
        // distances the earlier path is kept.
        for (int i=0; i< hexGrid.m_AllPaths.Count; i++)
        {
            var roadPosition = m_MyGameManager.m_BuildingManager.GetPosition(hexGrid.m_AllPaths[i].m_Path[hexGrid.m_AllPaths[i].m_Path.Count / 2]);
            var distance = (roadPosition - GetLocalPosition()).sqrMagnitude;
            if (distance<minDistance)
            {
                minDistance = distance;
                closestRoadNumber = i;
            }
        }

        var path = hexGrid.m_AllPaths[closestRoadNumber].m_Path;
        m_WayPoints = new Vector3[path.Count];
        for (int i = 0; i < path.Count; i++)
        {
            m_WayPoints[i] = m_MyGameManager.m_BuildingManager.GetPosition(path[i]);
        }
    }

    /// <summary>
    /// Also records the index as m_TargetWalkingNumber, which GetNextWalkingTarget steps from. The
    /// offset's x is applied along Cross(up, dir) and its z along the road direction, and its y is
    /// ignored. Example: dir (1,0,0) gives Cross (0,0,-1), so an offset of (2,0,1) adds (1,0,-2).
    /// </summary>
    private Vector3 GetWayPointWithOffset(int number)
    {
        m_TargetWalkingNumber = number;

        if (m_MobWalkingOffset == Vector3.zero)
            return m_WayPoints[number];

        Vector3 dir;
        Vector3 up = Vector3.up;
        if (number < m_WayPoints.Length - 1)
        {
            dir = m_WayPoints[number + 1] - m_WayPoints[number];
        }
        else
        {
            // The last waypoint has no successor, so it reuses the direction of the incoming
            // segment.
            dir = m_WayPoints[number] - m_WayPoints[number - 1];
        }
        dir.Normalize();
        var left = Vector3.Cross(up, dir);
        return m_WayPoints[number] + m_MobWalkingOffset.x * left + m_MobWalkingOffset.z * dir;
    }

    /// <summary>
    /// Moves one index toward whichever neighbour lies closer (squared) to the enemy base of this
    /// mob's team; a missing neighbour at either end counts as infinitely far, and ties step to the
    /// higher index.
    /// </summary>
    Vector3 GetNextWalkingTarget()
    {
        var nextWaypoint = m_TargetWalkingNumber;

        var targetBase = (m_MyGameManager.m_BuildingManager as BuildingManagerArena).GetEnemyBaseLocation(mobTag);
        var prevPositionDistance = nextWaypoint == 0 ? float.MaxValue : (m_WayPoints[nextWaypoint - 1] - targetBase).sqrMagnitude;
        var nextPositionDistance = nextWaypoint == m_WayPoints.Length - 1 ? float.MaxValue : (m_WayPoints[nextWaypoint + 1] - targetBase).sqrMagnitude;
        if (prevPositionDistance < nextPositionDistance)
        {
            nextWaypoint--;
        }
        else
        {
            nextWaypoint++;
        }

        return GetWayPointWithOffset(nextWaypoint);
    }

    Vector3 FindClosestWaypoint()
    {
        var distance = float.MaxValue;
        var closestWaypoint = 0;
        var position = GetLocalPosition();

        for (int i = 0; i < m_WayPoints.Length; i++)
        {
            var waypointDistance = (m_WayPoints[i] - position).sqrMagnitude;
            if (waypointDistance < distance)
            {
                distance = waypointDistance;
                closestWaypoint = i;
            }
        }

        // After taking the nearest waypoint, Team1 moves one index up and Team2 one index down
        // when the mob is closer to that neighbour than the two waypoints are to each other, so a
        // mob already past its nearest waypoint does not walk back to it. Example: waypoints 10
        // apart (100 squared) with the mob 3 from the next one (9 squared) picks the next one.
        switch (mobTag)
        {
            case BaseObject.MobTag.Team1:
                {
                    if (closestWaypoint != m_WayPoints.Length - 1)
                    {
                        var distance1 = (m_WayPoints[closestWaypoint] - m_WayPoints[closestWaypoint + 1]).sqrMagnitude;
                        var distance2 = (m_WayPoints[closestWaypoint + 1] - position).sqrMagnitude;
                        if (distance2 < distance1)
                        {
                            closestWaypoint++;
                        }
                    }
                }
                break;

            case BaseObject.MobTag.Team2:
                {
                    if (closestWaypoint != 0)
                    {
                        var distance1 = (m_WayPoints[closestWaypoint] - m_WayPoints[closestWaypoint - 1]).sqrMagnitude;
                        var distance2 = (m_WayPoints[closestWaypoint - 1] - position).sqrMagnitude;
                        if (distance2 < distance1)
                        {
                            closestWaypoint--;
                        }
                    }
                }
                break;
        }
        return GetWayPointWithOffset(closestWaypoint);
    }

    /// <summary>
    /// The mob stays in place for DyingTime seconds after death, then moves along local gravity
    /// each frame until FallingUnderTheGroundTime has passed and it is destroyed.
    /// </summary>
    protected virtual void ApplyDeadLogic(float deltaTime)
    {
        var t = UnnyNet.m_LastRealtime;
        if (t - m_DeathTime > DyingTime)
        {
            m_Transform.localPosition += m_MyGameManager.m_PhysicsManager.GetGravityForPosition(GetLocalPosition()) * (DyingTime * deltaTime);
            if (t - m_DeathTime > FallingUnderTheGroundTime)
            {
                DestroyObject();
            }
        }
    }

    protected virtual void ApplyAttackBehaviour()
    {
    }

    protected virtual void ApplyAliveLogic()
    {
        switch (m_Goal)
        {
            case Goal.None:
                {
                    m_TargetWalking = FindClosestWaypoint();
                    m_Goal = Goal.Walking;
                }
                break;

            case Goal.Walking:
                {
                    var time = UnityEngine.Time.realtimeSinceStartup;
                    // The waypoint and aggro checks run at most once every UpdateTime seconds;
                    // m_LastUpdateTime starts at 0, so the first frame checks at once.
                    if (time-m_LastUpdateTime>UpdateTime)
                    {
                        var distanceToTargetWalking = (m_TargetWalking - GetLocalPosition()).sqrMagnitude;
                        // Compares a squared distance, so the mob switches waypoint within 2
                        // units, not 4.
                        if (distanceToTargetWalking < DistanceToChangeWalkingTarget)
                        {
                            m_TargetWalking = GetNextWalkingTarget();
                        }

                        // An enemy building within 10 units switches the goal to Attacking and
                        // points m_TargetWalking at that building.
                        m_TargetAttack = SpellCastArea.GetClosestBuildingEnemyInRadius(this, GetLocalPosition(), DistanceToTakeAgrro) as MOBA_Building;
                        if (m_TargetAttack != null)
                        {
                            m_Goal = Goal.Attacking;
                            m_TargetWalking = m_TargetAttack.m_Transform.localPosition;
                        }
                        m_LastUpdateTime = time;
                    }

                    // The move vector is refreshed every frame, including frames between checks,
                    // at the current velocity.
                    m_MoveVector = (m_TargetWalking - GetLocalPosition()).normalized * GetCurrentVelocity();
                }
                break;

            case Goal.Attacking:
                {
                    ApplyAttackBehaviour();
                }
                break;
        }
    }

    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);

        if (IsDead())
        {
            ApplyDeadLogic(deltaTime);
        }

        // The death logic runs on every peer, but goal decisions run only on the responsible peer
        // and only while the game is not over; Team3 mobs never run the goal logic.
        if (!m_MyGameManager.IsResponsibleForDecisions() || m_MyGameManager.m_ArenaManager.m_GameOver)
        {
            return;
        }

        if (!IsDead())
        {
            if (mobTag == BaseObject.MobTag.Team3)
                return;

            ApplyAliveLogic();
        }
    }
}
