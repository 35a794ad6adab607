/*
 * Manages groups of stones laid on the ground, which are then thrown one at a time as balls. A
 * follow-up cast, from a swipe or from CreateNewLoosen, makes the server reply create a group.
 * Each group is a line of stones along the swipe direction, with sideways offsets from SunnyRandom
 * seeded by the creation time. A main cast picks a random stone in IsSpellInstantiationAppropriate
 * and encodes its group id and key into the first point. LaunchBall decodes them, removes the
 * stone and fires a ball from its position. m_StoneGroups and the running total m_AllStonesCount
 * are kept in step by DestroyGroup, the launch path and deserialization. Groups are removed by
 * lifetime, by distance from the caster, by a custom message, or to keep the total within the
 * configured maximum.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using SimpleJSONExt;

public class SpellEarthLoosen : SpellBallBaseFocus, ILastWord, ILavaSpells
{
    /// <summary>
    /// One stone: its position in the spell container's local space and the pooled object shown for
    /// it.
    /// </summary>
    public class SmallStone
    {
        public Vector3 m_Position;
        public GameObject m_Stone;
    }

    /// <summary>
    /// Stones from one follow-up cast. m_GroupId is that cast's creation time and m_LifeTime an
    /// absolute realtime deadline. m_Stones maps keys 0..n-1 to stones; launched stones are
    /// removed, so keys can have gaps.
    /// </summary>
    public class StonesGroup
    {
        public ushort m_GroupId;
        public float m_LifeTime;
        public Dictionary<int, SmallStone> m_Stones = new Dictionary<int, SmallStone>();
        public Vector3 m_Center;
        public Vector3 m_Direction;
    }

    float m_LifeTime;
    /// <summary>
    /// Limit on stones across all groups, and on the size of a single group.
    /// </summary>
    int m_MaxStonesCount;

    public SpellLavaBall m_LavaSpell;
    /// <summary>
    /// Running total of stones in all groups. CanCast reads it, so every added or removed stone
    /// must adjust it.
    /// </summary>
    int m_AllStonesCount;
    /// <summary>
    /// Squared distance, compared with sqrMagnitude: groups whose center is 25 or more units from
    /// the caster are removed.
    /// </summary>
    const float DistanceToDestroy = 25.0f * 25.0f;
    public const float MaxSize = 10.0f;
    public const float GroupWideSize = 2.0f;
    /// <summary>
    /// With MaxSize 10, one stone per meter gives up to 10 stones per group, further limited by
    /// m_MaxStonesCount.
    /// </summary>
    float m_StonesCountPerMeter = 1.0f;

    const float DistanceUpdateCd = 1.0f;
    float m_LastDistanceUpdateTime;

    SpellEarthBalls m_BasicSpell;

    /// <summary>
    /// Alternates 0 and 1, so consecutive loosen visuals sit either on the ground or 0.03 units
    /// above it.
    /// </summary>
    int m_LoosenOffset;

    List<StonesGroup> m_StoneGroups = new List<StonesGroup>();

    public SpellEarthLoosen(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_LifeTime = GetValueForKey("duration", json, baseJson).AsFloat;
        m_MaxStonesCount = GetValueForKey("count", json, baseJson).AsInt;
        m_DamageType = DamageType.Physic;
        m_LavaSpell = new SpellLavaBall(json, baseJson);
    }

    public ElementBase GetLavaSpell()
    {
        return m_LavaSpell;
    }

    public List<StonesGroup> GetStonesGroups()
    {
        return m_StoneGroups;
    }

    /// <summary>
    /// Requests a group that starts at the target and runs toward the caster. With the target at
    /// (0,0,0) and the caster at (10,0,0), the second point is (3,0,0).
    /// </summary>
    public void CreateNewLoosen(BaseObject target)
    {
        Vector3 playerLoc = this.m_Parent.GetLocalPosition();
        Vector3 tlocation = target.GetLocalPosition();
        this.m_Parent.SendSpellAdditionalRequest(this, tlocation, tlocation + (playerLoc - tlocation) * 0.3f);
    }

    public override bool CanCast()
    {
        return m_AllStonesCount > 0;
    }

    protected override void StartCooldown(ushort creationTime)
    {
        // Only the use time is recorded here.
        SetSpellUsedTime(creationTime);
    }

    /// <summary>
    /// Only the decision-making side removes groups. The loops run backward because DestroyGroup
    /// removes entries from m_StoneGroups, and the distance check runs at most once per
    /// DistanceUpdateCd.
    /// </summary>
    public override void UpdateSpell(float deltaTime)
    {
        base.UpdateSpell(deltaTime);
        if (GetGameManager().IsResponsibleForDecisions())
        {
            // Destroy by time
            float now = UnnyNet.m_LastRealtime;
            for (int i = m_StoneGroups.Count - 1; i >= 0; --i)
            {
                if (m_StoneGroups[i].m_LifeTime < now)
                {
                    DestroyGroup(m_StoneGroups[i]);
                }
            }

            // Destoyr by disntance from player
            if (UnnyNet.m_LastRealtime - m_LastDistanceUpdateTime > DistanceUpdateCd)
            {
                m_LastDistanceUpdateTime = UnnyNet.m_LastRealtime;
                for (int i = m_StoneGroups.Count - 1; i >= 0; --i)
                {
                    if ((m_StoneGroups[i].m_Center - m_Parent.GetLocalPosition()).sqrMagnitude >= DistanceToDestroy)
                    {
                        DestroyGroup(m_StoneGroups[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// "count" holds the number of groups, not stones. Each group writes its id, deadline, center
    /// and direction as Vector3Short, plus a "Stones" object whose keys are stone keys as strings
    /// and whose values are positions.
    /// </summary>
    public override JSONClass SerializeSpell()
    {
        JSONClass json = base.SerializeSpell();
        json["count"].AsInt = m_StoneGroups.Count;
        JSONArray arr = new JSONArray();
        json["Groups"] = arr;
        for (int i = 0; i < m_StoneGroups.Count; ++i)
        {
            arr[i]["id"].AsInt = m_StoneGroups[i].m_GroupId;
            arr[i]["time"].AsFloat = m_StoneGroups[i].m_LifeTime;
            Vector3Short cpoint = new Vector3Short(m_StoneGroups[i].m_Center);
            cpoint.WriteToJson(arr[i]["pos"].AsObject);
            Vector3Short cpoint2 = new Vector3Short(m_StoneGroups[i].m_Direction);
            cpoint2.WriteToJson(arr[i]["forward"].AsObject);
            JSONClass stonesObj = new JSONClass();
            arr[i]["Stones"] = stonesObj;
            var dict = m_StoneGroups[i].m_Stones;
            foreach (var item in dict)
            {
                Vector3Short vec = new Vector3Short(item.Value.m_Position);
                vec.WriteToJson(stonesObj[item.Key.ToString()].AsObject);
            }
        }

        return json;
    }

    public override void SendSpellRequestTarget(BaseObject focus)
    {
        if (CanCast())
            base.SendSpellRequestTarget(focus);
    }

    /// <summary>
    /// Reconciles local groups with the incoming list by id and rebuilds m_AllStonesCount from
    /// zero. The first pass updates or removes existing groups; the second pass creates groups
    /// known only to the incoming data.
    /// </summary>
    public override void DeserializeSpell(JSONClass node)
    {
        base.DeserializeSpell(node);

        JSONArray groupsArr = node["Groups"].AsArray;

        m_AllStonesCount = 0;
        for (int i = m_StoneGroups.Count - 1; i >= 0; --i)
        {
            bool hasGroup = false;
            for (int j = 0; j < groupsArr.Count; ++j)
                if (groupsArr[j]["id"].AsInt == m_StoneGroups[i].m_GroupId)
                {
                    hasGroup = true;
                    m_StoneGroups[i].m_LifeTime = groupsArr[j]["time"].AsFloat;
                    JSONClass stonesObj = groupsArr[j]["Stones"].AsObject;
                    // Local stones whose key is missing from the incoming object are released and
                    // removed. Stones present only in the incoming data are not created for an
                    // existing group.
                    if (stonesObj.Count != m_StoneGroups[i].m_Stones.Count)
                    {
                        List<int> toDestroy = new List<int>();
                        var dict = m_StoneGroups[i].m_Stones;
                        foreach (var item in dict)
                        {
                            if (!stonesObj.ContainsKey(item.Key.ToString()))
                            {
                                toDestroy.Add(item.Key);
                            }
                        }
                        for (int k = 0; k < toDestroy.Count; ++k)
                        {
                            PrefabsBuffer.LetPrefabGo(m_StoneGroups[i].m_Stones[toDestroy[k]].m_Stone);
                            m_StoneGroups[i].m_Stones.Remove(toDestroy[k]);
                        }
                    }

                    // The total uses the incoming stone count for the matched group.
                    m_AllStonesCount += stonesObj.Count;
                    break;
                }
            if (!hasGroup)
            {
                // Adding the count first balances the subtraction inside DestroyGroup, which
                // happens after the reset to 0.
                m_AllStonesCount += m_StoneGroups[i].m_Stones.Count;
                DestroyGroup(m_StoneGroups[i]);
            }
        }

        for (int i = 0; i < groupsArr.Count; ++i)
        {
            bool hasGroup = false;
            for (int j = 0; j < m_StoneGroups.Count; ++j)
            {
                if (m_StoneGroups[j].m_GroupId == groupsArr[i]["id"].AsInt)
                {
                    hasGroup = true;
                    break;
                }
            }
            if (!hasGroup)
            {
                StonesGroup gr = new StonesGroup();
                m_StoneGroups.Add(gr);
                gr.m_GroupId = (ushort)groupsArr[i]["id"].AsInt;
                gr.m_LifeTime = groupsArr[i]["time"].AsFloat;
                gr.m_Center = new Vector3Short(groupsArr[i]["pos"]).GetFloatVector();
                gr.m_Direction = new Vector3Short(groupsArr[i]["forward"]).GetFloatVector();
                // false: these stones are activated at once below instead of after
                // WaitAndActivate's delay.
                Vector3 normal = MakeVisualLoosen(gr, false);
                GameManager _gm = GetGameManager();
                JSONClass stonesObj = groupsArr[i]["Stones"].AsObject;
                var dict = stonesObj.GetDictionary();
                bool isMyEnemy = _gm.IsMyEnemy(m_Parent);
                foreach (var item in dict)
                {
                    // Keys are the stone keys written by SerializeSpell, so a launched stone keeps
                    // its gap here too.
                    int number = int.Parse(item.Key);
                    SmallStone st = new SmallStone();
                    gr.m_Stones.Add(number, st);
                    st.m_Position = new Vector3Short(item.Value).GetFloatVector();
                    st.m_Stone = PrefabManager.GetInstantiatedPrefab((isMyEnemy ? PrefabSpellsCommon.EarthRobberRockEnemy : PrefabSpellsCommon.EarthRobberRock), m_Parent.GetSkinForSpells(), false);
                    Transform _stoneTr = st.m_Stone.transform;
                    _stoneTr.parent = _gm.m_Spells;
                    _stoneTr.localPosition = st.m_Position;
                    _stoneTr.up = normal;
                    st.m_Stone.SetActive(true);
                }
                m_AllStonesCount += stonesObj.Count;
            }
        }
    }

    /// <summary>
    /// The lava spell receives this spell's parent and spell type only the first time, while it has
    /// no parent.
    /// </summary>
    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        if (m_LavaSpell.m_Parent == null)
        {
            m_LavaSpell.m_Parent = m_Parent;
            m_LavaSpell.m_SpellType = m_SpellType;
        }
    }

    /// <summary>
    /// Lazily finds the caster's EarthBalls spell. Its animation is played only when that spell
    /// reports it cannot cast.
    /// </summary>
    protected override void PlayAnimationForAttack(Vector3 lookAtPoint)
    {
        if (m_BasicSpell == null)
            m_BasicSpell = m_Parent.GetSpellByType(SpellType.EarthBalls) as SpellEarthBalls;
        if (!m_BasicSpell.CanCast())
        {
            GameMobBase mainSpellMob = m_Parent as GameMobBase;
            if (mainSpellMob != null)
            {
                mainSpellMob.PlaySpellAnimation(m_BasicSpell, lookAtPoint);
            }
        }
    }

    protected void PlayAnimation(Vector3 lookAtPoint)
    {
        GameMobBase mainSpellMob = m_Parent as GameMobBase;
        if (mainSpellMob != null)
        {
            mainSpellMob.PlaySpellAnimation(this, lookAtPoint);
        }
    }
    #region Touch
    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EarthBallDisappear, m_Parent.GetSkinForSpells());
    }
    protected override GameObject GetHitPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab((GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthBallStoneExplosionEnemy : PrefabSpellsCommon.EarthBallStoneExplosion), m_Parent.GetSkinForSpells());
    }
    protected override GameObject GetExplosionDirectedPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab((GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthBallImpactEnemy : PrefabSpellsCommon.EarthBallImpact), m_Parent.GetSkinForSpells());
    }
    #endregion

    /// <summary>
    /// Spawns the loosen visual at the group center, lifted along the surface normal by the
    /// alternating offset, and faces it along the group direction. When asked, it schedules the
    /// stones to appear 0.5 s later. It returns the normal so callers can orient the stones.
    /// </summary>
    Vector3 MakeVisualLoosen(StonesGroup gr, bool waitForStonesActivation)
    {
        GameObject loosenVisual = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EarthLoosenAnimation, m_Parent.GetSkinForSpells());
        Transform _loosenTr = loosenVisual.transform;
        Vector3 normal = -m_Parent.m_MyGameManager.m_PhysicsManager.GetGravityForPosition(gr.m_Center);
        _loosenTr.parent = m_Parent.m_MyGameManager.m_Spells;
        _loosenTr.localPosition = gr.m_Center + normal * (0.03f * m_LoosenOffset);
        m_LoosenOffset = (m_LoosenOffset + 1) % 2;
        // The direction is projected onto the plane of the normal, so the visual faces along the
        // ground with the normal as up.
        _loosenTr.LookAt(gr.m_Center + PhysicsManager.GetLookVectorProjection(gr.m_Direction, normal), normal);
        if (waitForStonesActivation)
            GetGameManager().StartCoroutine(WaitAndActivate(gr, 0.5f));
        return normal;
    }

    /// <summary>
    /// Activates every stone still in the group after the delay. Stones launched or released before
    /// then are no longer in m_Stones.
    /// </summary>
    IEnumerator WaitAndActivate(StonesGroup gr, float time)
    {
        yield return new WaitForSeconds(time);
        foreach (var item in gr.m_Stones)
        {
            item.Value.m_Stone.SetActive(true);
        }
    }

    public override bool CheckGesture(GameGestures.GestureTouch gesture)
    {
        // Swipes lay a new group through the follow-up path; a tap only sets the focus. The result
        // is always false.
        switch (gesture.type)
        {
            case GameGestures.GestureType.Swipe:
            case GameGestures.GestureType.SwipeFromPerson:
                CreateSpellAdditional(gesture);
                break;
            case GameGestures.GestureType.Tap:
                {
                    SetFocusWithGesture(gesture);
                }
                break;
            default:
                break;
        }
        return false;
    }

    public override bool CreateSpellAdditional(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
    {
        // Calls the base with sendCustomRequest set to false. If that succeeds, it sends its own
        // request with two points projected onto the surface.
        if (!base.CreateSpellAdditional(gesture, false))
        {
            return false;
        }

        Vector3 firstPointOnSurface, secondPointOnSurface;
        GetTwoPointsOnSurface(gesture, out firstPointOnSurface, out secondPointOnSurface);
        m_Parent.SendSpellAdditionalRequest(this, firstPointOnSurface, secondPointOnSurface);
        return true;
    }

    public override void ClearSpellVisualInfo()
    {
        base.ClearSpellVisualInfo();
        for (int i = m_StoneGroups.Count - 1; i >= 0; --i)
        {
            foreach (var item in m_StoneGroups[i].m_Stones)
            {
                PrefabsBuffer.LetPrefabGo(item.Value.m_Stone);
            }
        }
        m_StoneGroups.Clear();
        m_AllStonesCount = 0;
    }

    /// <summary>
    /// Picks a random stone and replaces FirstPoint with its address. The group id is encoded by
    /// GetVectorFromId, and z is overwritten with the stone key.
    /// </summary>
    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        if (!CanCast())
        {
            vectorsWereChanged = false;
            return BaseObject.ErrorType.NoActiveItem;
        }
        // The integer Random.Range excludes its upper bound. The loop turns the picked index into
        // a dictionary key because keys can have gaps: with keys {0, 2, 5}, index 1 gives key 2.
        int rand = Random.Range(0, m_StoneGroups.Count);
        int rand2 = Random.Range(0, m_StoneGroups[rand].m_Stones.Count);
        int index = 0;
        foreach (var item in m_StoneGroups[rand].m_Stones)
        {
            if (index == rand2)
            {
                rand2 = item.Key;
                break;
            }
            ++index;
        }
        FirstPoint = GetVectorFromId(m_StoneGroups[rand].m_GroupId);
        FirstPoint.z = rand2;
        vectorsWereChanged = true;
        return BaseObject.ErrorType.None;
    }

    public override bool CheckForDistanceBeforeSending()
    {
        return false;
    }

    public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
    {
        // Follow-ups are always accepted; the total is trimmed when the group arrives.
        return BaseObject.ErrorType.None;
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.EarthBall, PrefabSpellsCommon.EarthBallEnemy);
    }

    /// <summary>
    /// Keeps m_AllStonesCount in step, releases every stone object and drops the group from the
    /// list.
    /// </summary>
    void DestroyGroup(StonesGroup gr)
    {
        m_AllStonesCount -= gr.m_Stones.Count;
        foreach (var item in gr.m_Stones)
        {
            PrefabsBuffer.LetPrefabGo(item.Value.m_Stone);
        }
        m_StoneGroups.Remove(gr);
    }

    public override void CustomMessageReceived(params object[] arg)
    {
        base.CustomMessageReceived(arg);
        // arg[1] is unboxed as a ushort group id. The first group with that id is destroyed, and
        // an unknown id changes nothing.
        ushort gid = (ushort)arg[1];
        for (int i = 0; i < m_StoneGroups.Count; ++i)
        {
            if (m_StoneGroups[i].m_GroupId == gid)
            {
                DestroyGroup(m_StoneGroups[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Releases the stone object and fires the ball from the stone's stored position. The explicit
    /// base call skips the decoding override below.
    /// </summary>
    PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 touchPoint, SmallStone ss)
    {
        PrefabsBuffer.LetPrefabGo(ss.m_Stone);
        return base.LaunchBall(creationTime, ss.m_Position, touchPoint);
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 stonePosition, Vector3 touchPoint)
    {
        // Decodes the address built in IsSpellInstantiationAppropriate. The stone key is z rounded
        // to the nearest integer, so 2.9999 becomes 3.
        int groupId = GetIdFromVector(stonePosition);
        int stoneNumber = (int)(stonePosition.z + 0.5f);
        for (int i = 0; i < m_StoneGroups.Count; ++i)
        {
            if (groupId == m_StoneGroups[i].m_GroupId)
            {
                StonesGroup gr = m_StoneGroups[i];
                PrefabBufferAdvanced.PrefabInfoBallObject ret = null;
                if (gr.m_Stones.ContainsKey(stoneNumber))
                {
                    --m_AllStonesCount;
                    ret = LaunchBall(creationTime, touchPoint, gr.m_Stones[stoneNumber]);
                    gr.m_Stones.Remove(stoneNumber);
                    if (gr.m_Stones.Count == 0)
                    {
                        // An emptied group is dropped directly; its stones have already been
                        // released.
                        m_StoneGroups.RemoveAt(i);
                    }
                }
                else
                {
                    Debug.LogError("Stone wasn't found " + stoneNumber + " : " + groupId);
                }
                return ret;
            }
        }
        Debug.LogError("Group wasn't found " + groupId);
        return null;
    }

    /// <summary>
    /// Builds a group from the reply. The decision-making side first frees room by removing the
    /// oldest groups.
    /// </summary>
    public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
        {
            return false;
        }

        GameManager _gm = GetGameManager();
        PhysicsManager _phyM = GetPhysicsManager();

        Vector3 direction = (secondPoint - firstPoint).normalized;
        Vector3 center = firstPoint;
        if (_phyM.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
        {
            // On a spherical world the center is pushed onto the planet surface along its
            // direction from the origin.
            center = center.normalized * _phyM.m_PlanetRadius;
        }
        Vector3 normal = -_phyM.GetGravityForPosition(center);
        float size = MaxSize;
        int stonesCount = (int)Mathf.Min(size * m_StonesCountPerMeter, m_MaxStonesCount);

        if (_gm.IsResponsibleForDecisions())
        {
            // Example: 8 stones held, 10 new, maximum 10 gives 8. Removing an oldest group of 5
            // leaves 3, so the next group, of 3, is removed too, reaching 0.
            int toDestroyCount = m_AllStonesCount + stonesCount - m_MaxStonesCount;
            while (toDestroyCount > 0 && m_StoneGroups.Count > 0)
            {
                StonesGroup gr = m_StoneGroups[0];
                toDestroyCount -= gr.m_Stones.Count;
                DestroyGroup(gr);
            }
        }

        if (stonesCount > 0)
        {
            Vector3 strafe = Vector3.Cross(normal, direction).normalized;
            // Spacing between stones along the direction: 10 stones over 10 m gives 10 / 11, about
            // 0.91 m.
            Vector3 stoneOffset = direction * size / (stonesCount + 1);
            SunnyRandom.seed = creationTime;

            StonesGroup gr = new StonesGroup();
            gr.m_Center = center;
            gr.m_Direction = direction;
            gr.m_GroupId = creationTime;
            // The group id is the creation time, which is the value
            // IsSpellInstantiationAppropriate later encodes for it.
            gr.m_LifeTime = m_LifeTime + UnnyNet.m_LastRealtime;
            m_StoneGroups.Add(gr);
            MakeVisualLoosen(gr, true);
            PlayAnimation(secondPoint);

            // Starts half the row back from the center. With 10 stones, it starts 4.5 spacings
            // behind the center, so the stones run from -4.5 to +4.5 spacings around it.
            Vector3 stonesPosition = center - stoneOffset * ((float)stonesCount / 2 - 0.5f);
            for (int i = 0; i < stonesCount; ++i)
            {
                SmallStone st = new SmallStone();
                // The random value is shifted by 0.5 and doubled, so a value in 0..1 moves the
                // stone between one unit to either side along strafe.
                st.m_Position = stonesPosition + strafe * (0.5f - SunnyRandom.GetRandom(0, 1)) * 2;
                st.m_Stone = PrefabManager.GetInstantiatedPrefab((_gm.IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthRobberRockEnemy : PrefabSpellsCommon.EarthRobberRock), m_Parent.GetSkinForSpells(), false);
                Transform _stone = st.m_Stone.transform;
                _stone.parent = _gm.m_Spells;
                _stone.localPosition = st.m_Position;
                _stone.up = normal;

                // Keys follow creation order, from 0 to count - 1.
                gr.m_Stones.Add(i, st);
                stonesPosition += stoneOffset;
            }
            m_AllStonesCount += stonesCount;
        }
        return true;
    }

    public bool HasAnyObjects()
    {
        return CanCast();
    }

    /// <summary>
    /// Empties every group at once. Every other stone, counted across all groups, is thrown at
    /// playerLocation, and the rest are released.
    /// </summary>
    public void ActivateLastWord(ushort creationTime, Vector3 playerLocation)
    {
        // Shifts the creation time back by 32767 and wraps negatives: a creation time of 100 gives
        // -32667 + 65535 = 32868.
        int touchTime = creationTime - 32767;
        if (touchTime < 0)
            touchTime += 65535;
        int index = 0;
        for (int i = 0; i < m_StoneGroups.Count; ++i)
        {
            foreach (var item in m_StoneGroups[i].m_Stones)
            {
                if (index % 2 == 0)
                {
                    // Each group adds its index to the shifted time, cast back to ushort.
                    LaunchBall((ushort)(touchTime + i), playerLocation, item.Value);
                }
                else
                {
                    PrefabsBuffer.LetPrefabGo(item.Value.m_Stone);
                }
                ++index;
            }
        }
        m_StoneGroups.Clear();
        m_AllStonesCount = 0;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // The count shown is MaxSize times stones per meter, 10, regardless of m_MaxStonesCount.
        loc = loc.Replace("[count]", (MaxSize * m_StonesCountPerMeter).ToString());
        return base.InsertParamsInLocalization(loc, player);
    }

    public override float GetDurationForUI()
    {
        return m_LifeTime;
    }
}
