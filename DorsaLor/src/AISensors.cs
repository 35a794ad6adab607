using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ray sensors for obstacle detection plus a timed enemy search. Results go out through the enemy
/// and obstacle events.
/// </summary>
public class AISensors
{
    public delegate void EventNewEnemy(BaseObject obj, float val, bool change = false);
    protected event EventNewEnemy m_OnNewEnemyClbck;

    public delegate void EventNewObstacle(RaycastHit hit, int index);
    protected event EventNewObstacle m_OnNewObstacleClbck;

    protected Ray[] m_Whiskers;

    protected float m_SearchTargetDelay = -1;

    protected float m_WhiskerRad;

    protected GameAIBase m_Parent;

    /// <summary>
    /// Sensors length
    /// </summary>
    public float m_SideDistance = 10f;

    protected RaycastHit m_Hit = new RaycastHit();

    /// <summary>
    /// Constructor
    /// </summary>
    public AISensors(GameAIBase parent, int sensorNum, float sensorLength)
    {
        m_Parent = parent;
        
        /// default rays number
        m_Whiskers = new Ray[sensorNum];

        m_SearchTargetDelay = parent.c_SearchTargetDelay;
        m_SideDistance = sensorLength;
        
        /// radius of rays defines by parents size 
        Collider collider = m_Parent.GetComponent<Collider>();
        if (collider != null)
            m_WhiskerRad = collider.bounds.extents.x;
    }

    /// <summary>
    /// Add event caller on new enemy detect
    /// </summary>
    public void AddNewEnemyListener(EventNewEnemy ev)
    {
        m_OnNewEnemyClbck += ev;
    }

    /// <summary>
    /// Remove event caller on new enemy detect
    /// </summary>
    public void RemoveNewEnemyListener(EventNewEnemy ev)
    {
        m_OnNewEnemyClbck -= ev;
    }

    /// <summary>
    /// Call all event on new enemy callers
    /// </summary>
    protected void OnNewEnemy(BaseObject obj, float val, bool change = false)
    {
        if(m_OnNewEnemyClbck != null)
            m_OnNewEnemyClbck(obj, val, change);
    }

    /// <summary>
    /// Add event caller on new obstacle detect
    /// </summary>
    public void AddNewObstacleListener(EventNewObstacle ev)
    {
        m_OnNewObstacleClbck += ev;
    }

    /// <summary>
    /// Call all event on new obstacle callers
    /// </summary>
    protected void OnNewObstacle(RaycastHit hit, int index)
    {
        if (m_OnNewObstacleClbck != null)
            m_OnNewObstacleClbck(hit, index);
    }

    public virtual void RemoveSubscriptions()
    {

    }

    public void SearchTarget(float deltaTime)
    {
        m_SearchTargetDelay -= deltaTime;

        if (m_SearchTargetDelay <= 0.0f)
        {
            // The search runs once per c_SearchTargetDelay, not every frame.
            List<BaseObject> enemies = m_Parent.m_MyGameManager.GetAnyVisualEnemies(m_Parent, m_Parent.c_VisualRadius, m_Parent.c_HearRadius);
            if(enemies.Count > 0)
            {
                foreach (var mob in enemies)
                { 
                    bool isNew = true;

                    /// asserting if new enemy was detected by checking previous targets
                    if (m_Parent.m_AllYourEnemies != null && m_Parent.m_AllYourEnemies.Any(aggro => aggro.Enemy == mob))
                        isNew = false;

                    if (isNew)
                    {
                        // With no listener, new enemies are skipped without being recorded.
                        if (m_OnNewEnemyClbck == null)
                            continue;

                        if (m_Parent.m_AllYourEnemies != null && m_Parent.m_AllYourEnemies.Count > 0)
                            OnNewEnemy(mob, 50f, true); //the Value it is not important in inncurent situation. It need to forse chose enemy by distance
                        else
                            OnNewEnemy(mob, 50f, false);
                    }
                }
            }

            // The delay is reset whether or not anything was found, and any overshoot past zero is
            // dropped. For example, a delay of 0.5 means about two searches per second.
            m_SearchTargetDelay = m_Parent.c_SearchTargetDelay;
        }
    }

    /// <summary>
    /// Project Whiskers into the environment (Emulate some type of human or any other vision)
    /// </summary>
    public virtual bool CastWhiskers(float deltaTime)
    {
        /// Apply Whiskers closer to mid line, to help defent object to be stuck
        PlaceBorderWhiskers();

        /// update direction of every whisker
        for (int i = 0; i < m_Whiskers.Length; i++)
        {
            // Inner whiskers are spaced evenly between the edges. For example, 5 whiskers with
            // radius 1 get right offsets of +1, 0.5, 0, -0.5 and -1. Edge origins come from
            // PlaceBorderWhiskers.
            if (i > 0 && i < m_Whiskers.Length - 1)
                m_Whiskers[i].origin = m_Whiskers[0].origin - m_Parent.m_Transform.right * (2 * m_WhiskerRad / (m_Whiskers.Length - 1)) * i;

            m_Whiskers[i].direction = m_Parent.m_Transform.forward;

            /// Whisker in the middle must always www detections
            if (i == m_Whiskers.Length / 2)
            {
                // Without a target the middle whisker is not cast this frame.
                if (m_Parent.m_Target == null)
                    continue;

                CastCentralWhisker(m_Parent.m_Target.Enemy.m_Transform.position);
            }
            else
            {
                CastCurrWhisker(i, deltaTime);
            }
        }

        // This always returns false. Results go out only through the events.
        return false;
    }

    /// <summary>
    /// Casts from the middle whisker toward pos, no farther than pos itself, so obstacles beyond
    /// the target are ignored. Only static obstacles raise the event.
    /// </summary>
    protected void CastCentralWhisker(Vector3 pos)
    {
        Vector3 diff = pos - m_Parent.m_Transform.position;
        int index = m_Whiskers.Length >> 1;

        float distance = diff.magnitude;

        m_Whiskers[index].direction = diff.normalized;

        // If ray hits, then notify wall
        if (PhysicsManager.CastAgainstStaticObstacles(m_Whiskers[index], out m_Hit, distance))
        {
            OnNewObstacle(m_Hit, index);
        }
    }

    /// <summary>
    /// Side whiskers look straight ahead for m_SideDistance. Hits on the current target or on the
    /// mob itself are ignored.
    /// </summary>
    protected void CastCurrWhisker(int index, float deltaTime)
    {
        if (PhysicsManager.CastAgainstAllObstacles(m_Whiskers[index], out m_Hit, m_SideDistance))
        {
            if (m_Parent.m_Target != null && m_Parent.m_Target.Enemy.m_Transform == m_Hit.transform)
                return;

            if (m_Parent.m_Transform == m_Hit.transform)
                return;

            if (m_OnNewObstacleClbck != null)
                m_OnNewObstacleClbck(m_Hit, index);
        }
    }

    protected void PlaceBorderWhiskers()
    {
        var dir = -m_Parent.m_MyGameManager.m_PhysicsManager.GetGravityForPosition(m_Parent.m_Transform.position);
        // All whiskers sit 0.3 units above the position along anti-gravity.
        Vector3 mid = m_Parent.m_Transform.position + dir * 0.3f;

        m_Whiskers[0].origin = mid + m_Parent.m_Transform.right * m_WhiskerRad;
        m_Whiskers[m_Whiskers.Length - 1].origin = mid - m_Parent.m_Transform.right * m_WhiskerRad;
    }


}
