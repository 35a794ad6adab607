/*
 * Shows a trail of hint objects along an A* path between the player and a target, and keeps the
 * trail current while the player walks. SetPlayer stores the player and target, subscribes to
 * game-type changes and builds the first trail through InitHint. Update then re-runs UpdatePath
 * every two seconds, removes the last part once the player reaches it, and ignites parts one at a
 * time from m_LastIgnitionIndex. Each HintPart keeps its own state and is advanced every frame.
 * SetPlayer must run before the first Update, because the recalculation timer starts at zero and
 * UpdatePath reads the player.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using FENNOVO;

public class DirectionHint : MonoBehaviour
{
    public float m_IgnitionPeriod = 0.15f;
    public float m_IgnitionTime = 0.4f;
    public float m_WaitTime;
    public float m_CoolTime = 0.7f;

    /// <summary>
    /// Next part to ignite. Update advances it, and UpdatePath clamps it to the part count after
    /// the path changes.
    /// </summary>
    private int m_LastIgnitionIndex = 0;
    private float m_IgnitionCooldown;
    private const int MaxHintsCount = 10;
    private const float PathRecalculation = 2;
    private const float HintsHeight = 1f;
    /// <summary>
    /// Compared against squared distances, so points within about 2.45 units (square root of 6) of
    /// the player count as reached.
    /// </summary>
    private const float DistanceToPlayer = 6;
    private List<HintPart> m_HintObjects = new List<HintPart>();
    private Vector3 m_Destination;
    private BaseObject m_Player;
    private Vector3 m_Target;
    private float m_TimeToRecalculate;

    /// <summary>
    /// Order matters: Update treats any value from Ignite upward as a part that has already been
    /// ignited.
    /// </summary>
    private enum State
    {
        None,
        Ignite,
        Wait,
        Cool
    }

    private class HintPart
    {
        public GameObject m_Object;
        public PlasmaHelperAnimation m_ObjectAnim;
        public State m_State;
        private float m_WaitTime = 0;

        public HintPart(GameObject obj)
        {
            m_Object = obj;
            m_Object.SetActive(false);
        }

        public void Update(float ignitetime, float waitTime, float coolTime)
        {
            switch (m_State)
            {
                // Ignite lasts one frame: the part is shown and moves straight to Wait.
                case State.Ignite:
                    m_Object.SetActive(true);
                    m_State = State.Wait;
                    break;
                case State.Wait:
                    break;
                case State.Cool:
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Shows the trail only while the game manager reports planet walking. SetPlayer subscribes
    /// this handler and OnDestroy removes it.
    /// </summary>
    private void GameManagerChangedState()
    {
        if (this.gameObject != null)
        {
            this.gameObject.SetActive(m_Player.m_MyGameManager.IsPlanetWalking());
        }
    }

    void OnDestroy()
    {
        GUIEventManager.m_OnGameTypeChangeClbck -= GameManagerChangedState;
    }

    public void SetPlayer(BaseObject player, Vector3 target)
    {
        m_Player = player;
        m_Target = target;
        m_TimeToRecalculate = PathRecalculation;

        GUIEventManager.m_OnGameTypeChangeClbck += GameManagerChangedState;

        var newPath = AStar.FindPath(m_Player.m_Transform.position, m_Target, m_Player.m_MyGameManager.m_AIMesh);

        // The raw path is smoothed before parts are placed. InitHint logs an error if no usable
        // path came back.
        InitHint(AStar.SmoothPath(newPath, 2));
    }

    /// <summary>
    /// Merges a freshly found path into the existing parts instead of rebuilding them. Parts that
    /// still match are kept, moved ones are relocated, surplus ones are removed and missing ones
    /// are appended. A null path leaves the trail unchanged.
    /// </summary>
    private void UpdatePath()
    {
        var newPath = AStar.FindPath(m_Player.m_Transform.position, m_Target, m_Player.m_MyGameManager.m_AIMesh);
        if (newPath == null)
            return;
            
        var smoothPath = AStar.SmoothPath(newPath, 2);
        // -2 means no point in the shared range moved. Otherwise it holds the index before the
        // first moved point, so a change at index 0 gives -1 and every part is revisited.
        var firstDifferentPoint = -2;
        
        for (var i = 0; i < smoothPath.Count && i < m_HintObjects.Count; ++i)
        {
            // Points that moved less than about 0.71 units (squared distance 0.5) are treated as
            // unchanged.
            if ((smoothPath[i] - m_HintObjects[i].m_ObjectAnim.m_InitLocation).sqrMagnitude >= 0.5f)
            {
                firstDifferentPoint = i - 1;
                break;
            }
        }

        var addParts = true;
        //All the same for now.
        if (firstDifferentPoint == -2)
        {
            // Identical prefix: a longer new path keeps every part and only appends the rest,
            // while a shorter one retires the extra parts.
            if (m_HintObjects.Count < smoothPath.Count)
            {
                addParts = false;
                firstDifferentPoint = m_HintObjects.Count - 1;
            }
            else if(m_HintObjects.Count > smoothPath.Count)
            {
                firstDifferentPoint = smoothPath.Count - 1;
                addParts = false;
                //~Hide our current;

                for (var i = firstDifferentPoint + 1; i < m_HintObjects.Count; ++i)
                {
                    // Each extra part animates out toward its previous neighbour, or downward for
                    // index 0, before it leaves the list.
                    m_HintObjects[i].m_ObjectAnim.PrepareToDestroy(i == 0 ? -Vector3.up : m_HintObjects[i - 1].m_ObjectAnim.m_InitLocation - m_HintObjects[i].m_ObjectAnim.m_InitLocation);
                }

                m_HintObjects.RemoveRange(firstDifferentPoint + 1, m_HintObjects.Count - firstDifferentPoint - 1);
            }
            else
            {
                return;
            }
        }
        else
        {
            // Every part in the shared range from the first change onward is moved onto the
            // surface and lifted HintsHeight along the surface normal.
            var border = Mathf.Min(smoothPath.Count, m_HintObjects.Count);
            for (var i = firstDifferentPoint + 1; i < border; ++i)
            {
                //Change
                Vector3 normal;
                var pos2 = PhysicsManager.GetPointOnSurface(smoothPath[i], out normal, 0.03f);
                pos2 = pos2 + normal * HintsHeight;
                m_HintObjects[i].m_ObjectAnim.ChangeLocation(pos2);
            }
            // Everything up to border is now current, so only removing surplus parts and appending
            // new ones remain.
            firstDifferentPoint = border - 1;
        }

        if (addParts)
        {
            // Reached only after relocation. It destroys parts beyond the new path's length: with
            // 8 old parts and 6 points, indices 6 and 7 are destroyed.
            for (var i = firstDifferentPoint + 1; i < m_HintObjects.Count; ++i)
            {
                m_HintObjects[i].m_ObjectAnim.Destroy();
            }

            m_HintObjects.RemoveRange(firstDifferentPoint + 1, m_HintObjects.Count - firstDifferentPoint - 1);
        }

        // Keeps the ignition cursor inside the list after parts were removed.
        m_LastIgnitionIndex = Mathf.Min(m_LastIgnitionIndex, m_HintObjects.Count);
        // Appends new points in order until one lies within reach of the player.
        for (var i = firstDifferentPoint + 1; i < smoothPath.Count; ++i)
        {
            var dist = (smoothPath[i] - m_Player.m_Transform.position).sqrMagnitude;
            if (dist <= DistanceToPlayer)
                break;

            var newP = CreatePart(smoothPath[i]);
            m_HintObjects.Add(newP);
        }

        // Only the last MaxHintsCount parts stay visible. With 14 parts, indices 0 to 3 are hidden
        // and 4 to 13 are shown.
        for (var i = 0; i < (m_HintObjects.Count - MaxHintsCount); ++i)
        {
            m_HintObjects[i].m_Object.SetActive(false);
        }

        for (var i = m_HintObjects.Count - 1; i >= 0 && i >= m_HintObjects.Count - MaxHintsCount; --i)
        {
            m_HintObjects[i].m_Object.SetActive(true);
        }
    }

    DirectionHint.HintPart CreatePart(Vector3 pos)
    {
        return null;
    }

    /// <summary>
    /// Builds the first trail from the path's start up to the first point near the player, and
    /// restarts ignition from index 0.
    /// </summary>
    private void InitHint(List<Vector3> points)
    {
        if (points == null || points.Count == 0)
        {
            Debug.LogError("Couldn't find path");
            return;
        }

        for (var i = 0; i < points.Count; ++i)
        {
            var dist = (points[i] - m_Player.m_Transform.position).sqrMagnitude;
            if (dist <= DistanceToPlayer)
                break;

            var newP = CreatePart(points[i]);
            m_HintObjects.Add(newP);
        }
        m_LastIgnitionIndex = 0;
    }

    private const float HintPeriod = 5;
    private float m_HintTimeLeft;

    void Update()
    {
        // The follow message repeats every HintPeriod seconds. The timer starts at zero, so the
        // message shows on the first frame, and reaching a part restarts the timer.
        m_HintTimeLeft -= Time.deltaTime;
        if (m_HintTimeLeft <= 0)
        {
            m_HintTimeLeft = HintPeriod;
            GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("tut_follow"), GUICanvasMessage.Kind.Normal);
        }

        m_TimeToRecalculate -= Time.deltaTime;
        if (m_TimeToRecalculate <= 0)
        {
            UpdatePath();
            m_TimeToRecalculate = PathRecalculation;
        }

        if (m_HintObjects.Count == 0)
            return;
        
        if (m_Player != null)
        {
            // The last part in the list is the one checked against the player.
            var first = m_HintObjects.Count - 1;
            if (first >= 0)
            {
                var dist = (m_HintObjects[first].m_ObjectAnim.m_InitLocation - m_Player.m_Transform.position).sqrMagnitude;
                if (dist <= DistanceToPlayer)
                {
                    // Parts that were already ignited animate out toward their neighbour. Parts
                    // never ignited are destroyed at once.
                    if (m_HintObjects[first].m_State >= State.Ignite)
                    {
                        m_HintObjects[first].m_ObjectAnim.PrepareToDestroy(first == 0 ? -Vector3.up : m_HintObjects[first - 1].m_ObjectAnim.m_InitLocation - m_HintObjects[first].m_ObjectAnim.m_InitLocation);
                    }
                    else
                    {
                        Destroy(m_HintObjects[first].m_Object);
                    }
                    m_HintObjects.RemoveAt(first);
                    m_HintTimeLeft = HintPeriod;
                }
            }
        }

        m_IgnitionCooldown -= Time.deltaTime;
        // Ignites one part per m_IgnitionPeriod and stops before the last part. It pauses while
        // the part at the cursor is within reach of the player.
        if (m_IgnitionCooldown <= 0 && m_LastIgnitionIndex >= 0 && m_LastIgnitionIndex < (m_HintObjects.Count - 1))
        {
            var dist = (m_HintObjects[m_LastIgnitionIndex].m_ObjectAnim.m_InitLocation - m_Player.m_Transform.position).sqrMagnitude;
            if (dist > DistanceToPlayer)
            {
                m_HintObjects[m_LastIgnitionIndex].m_State = State.Ignite;
                m_IgnitionCooldown = m_IgnitionPeriod;
                m_LastIgnitionIndex++;
            }
        }

        foreach (var h in m_HintObjects)
        {
            h.Update(m_IgnitionTime, m_WaitTime, m_CoolTime);
        }
    }

    /// <summary>
    /// Destroys every part object, then this hint's own GameObject.
    /// </summary>
    public void RemoveHint()
    {
        for (var i = m_HintObjects.Count - 1; i >= 0; --i)
        {
            Destroy(m_HintObjects[i].m_Object);
        }

        m_HintObjects.Clear();
        Destroy(this.gameObject);
    }
}
