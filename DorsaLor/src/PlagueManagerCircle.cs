/*
 * Shrinks a playable circle on a hex-gridded sphere. Each zone is a disk of hex rings around a
 * random center, and the rings outside it are first marked in progress, then infected, which sinks
 * the ground and removes what stands on it. StartInfection and SearchForNextInProgress call
 * CalculateNewZone, which fills m_PlagueWaves with wave 0 as the disk's edge ring and later
 * entries as rings moving outward, and fills m_AvailableCells with the cells where the next center
 * may fall. AnimateInProgressZone and AnimatePlagueZone walk those waves from the outermost
 * inward. Newly infected cells gather in m_FreshInfectedZones until DropCells sinks them, animated
 * during play or at once after a saved state is loaded.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSONExt;
using System.Collections;

public class PlagueManagerCircle : PlagueManager
{  
    /// <summary>
    /// Ring radii of successive zones, parsed from the comma list in the arena's "zones" entry. The
    /// entry at m_LastWaveNumber is the current zone's radius, and the next entry decides how far
    /// the next center may drift.
    /// </summary>
    int[] m_ZoneTimes;
    /// <summary>
    /// Keys of cells in the current zone's inner rings. The next zone's center is drawn at random
    /// from here, and after the last zone this whole list becomes the final in-progress wave.
    /// </summary>
    List<int> m_AvailableCells;
    /// <summary>
    /// Wave 0 is the current zone's edge ring; entries 1 and up are successive rings outward,
    /// stopping at infected cells.
    /// </summary>
    List<List<int>> m_PlagueWaves;
    const float FallHeight = 10;
    const float FallTime = 2.5f;

    /// <summary>
    /// Seconds between in-progress rings, seconds of ground shake before a ring sinks, and seconds
    /// between infected rings.
    /// </summary>
    float Wave_InProgressPeriod = 2;
    float Wave_PlagueDelay = 3;
    float Wave_PlaguePeriod = 3.5f;

    /// <summary>
    /// Amplitude and speed passed to ShakeGround for the shake before an infected ring sinks.
    /// </summary>
    float Wave_InfectedAmplitude = 0.1f;
    float Wave_InfectedSpeed = 60;

    protected override SimpleJSONExt.JSONNode PreparePlague()
    {
        var result = base.PreparePlague();
        if (result != null)
        {
            var zones = (string)result["zones"];
            var times = zones.Split(',');
            m_ZoneTimes = new int[times.Length];
            for (int i = 0; i < times.Length; ++i)
            {
                // A failed parse logs and leaves that entry at 0, since TryParse writes 0 on
                // failure.
                if (!int.TryParse(times[i], out m_ZoneTimes[i]))
                    Debug.LogError("Couldn't parse zone time " + i + " > " + times[i] + " full = " + zones);
            }
        }
        else
        {
            Debug.LogError("No arena info " + m_MyGameManager.GetLevelName());
        }
        return result;
    }

    /// <summary>
    /// Set in StartInfection to the negated key of the first center, and written as "s" when
    /// saving.
    /// </summary>
    int m_InfectionStartKey;

    public override void SerializePlague(SimpleJSONExt.JSONClass json)
    {
        // Nothing is written before the first zone exists; the saved state is the start key plus
        // the edge ring (wave 0) as "y".
        if (m_PlagueWaves != null && m_PlagueWaves.Count > 0)
        {
            var plagueJson = json["plague"].AsObject;
            plagueJson["s"].AsInt = m_InfectionStartKey;
            var inProgress = new SimpleJSONExt.JSONArray();
            plagueJson["y"] = inProgress;
            var plagueWave0 = m_PlagueWaves[0];
            for (int i = 0; i < plagueWave0.Count; ++i)
            {
                inProgress[i].AsInt = plagueWave0[i];
            }
        }
    }

    /// <summary>
    /// Rebuilds the infected area after loading with a flood fill from the saved "s" key across
    /// connected hexes. The fill never crosses the cells listed in "y", every cell it reaches is
    /// infected, and the cells are then dropped without animation.
    /// </summary>
    public override void DeserializePlague(SimpleJSONExt.JSONClass json)
    {
        if (json.ContainsKey("plague"))
        {
            var plagueJson = json["plague"].AsObject;
            var inProgress = plagueJson["y"].AsArray;
            int start = plagueJson["s"].AsInt;
            
            var addedZones = new Dictionary<int, int>();
            for (int i = 0; i < inProgress.Count; ++i)
            {
                addedZones.Add(inProgress[i].AsInt, 0);
            }

            var startPosition = new Dictionary<int, int>();
            startPosition.Add(start, 0);
            var myHexGrig = m_MyGameManager.m_BuildingManager.m_HexGrid;
            var firstHex = myHexGrig.GetHexForKey(start) as HexGridSphereWithSkirts.PointInfoSkirt;
            var growFrom = new List<HexGridSphereWithSkirts.PointInfoSkirt>();
            growFrom.Add(firstHex);
            var growTo = new List<HexGridSphereWithSkirts.PointInfoSkirt>();

            // Breadth-first: growFrom is the current frontier and growTo the next one, and the
            // loop ends when a pass adds no new cell. The start key is already in startPosition,
            // so it is infected too.
            bool cont = true;
            while (cont)
            {
                cont = false;
                for (int i = 0; i < growFrom.Count; ++i)
                {
                    var hex = growFrom[i];
                    var ptNum = hex.m_PointsCount;

                    for (int j = 0; j < ptNum; ++j)
                    {
                        var otherHex = hex.m_ConnectedHex[j];
                        if (!startPosition.ContainsKey(otherHex.m_MyKey) &&
                            !addedZones.ContainsKey(otherHex.m_MyKey))
                        {
                            startPosition.Add(otherHex.m_MyKey, 0);
                            growTo.Add(otherHex);
                            cont = true;
                        }
                    }
                }
                // Swaps the two lists instead of allocating, then clears the one that becomes the
                // next target.
                var gf = growFrom;
                growFrom = growTo;
                growTo = gf;
                growTo.Clear();
            }
            
            foreach (var hex in startPosition)
            {
                AddInfectedZone(hex.Key);
            }
            NewInfectedCellsWereAddedAfterConnection();
        }
    }

    /// <summary>
    /// Builds the next zone around center by growing hex rings. With m_ZoneTimes = {5, 3} and
    /// m_LastWaveNumber 0, firstWaveSize is 5 and growGrid is 5 - 3 = 2. The center and rings 1 and
    /// 2 go into m_AvailableCells, rings 3 to 5 are walked with ring 5 alone becoming wave 0, and
    /// rings 6, 7 and onward become waves 1, 2 and so on. A next center within 2 rings plus a
    /// radius of 3 keeps the next disk inside this one.
    /// </summary>
    void CalculateNewZone(int center)
    {
        // wave 1
        m_AvailableCells.Clear();
        m_PlagueWaves.Clear();
        var fromList = new Dictionary<int, HexGridSphereWithSkirts.PointInfoSkirt>();
        var hex = m_MyGameManager.m_BuildingManager.m_HexGrid.GetHexForKey(center) as HexGridSphereWithSkirts.PointInfoSkirt;
        fromList.Add(hex.m_MyKey, hex);
        m_AvailableCells.Add(hex.m_MyKey);

        var visitedList = new Dictionary<int, int>();
        visitedList.Add(hex.m_MyKey, 0);

        var toList = new Dictionary<int, HexGridSphereWithSkirts.PointInfoSkirt>();
        // For the last zone growGrid equals firstWaveSize, so every ring of the disk is a
        // candidate for the next center.
        int firstWaveSize = m_ZoneTimes[m_LastWaveNumber];
        int growGrid = m_ZoneTimes.Length > m_LastWaveNumber + 1 ? m_ZoneTimes[m_LastWaveNumber + 1] : 0;
        growGrid = firstWaveSize - growGrid;
        // Walks the inner rings; every cell reached here becomes a candidate center.
        for (int i = 0; i < growGrid; ++i)
        {
            foreach (var f in fromList)
            {
                var pt = f.Value;
                var ptNum = pt.m_PointsCount;
                for (int j = 0; j < ptNum; ++j)
                {
                    var newPt = pt.m_ConnectedHex[j];
                    if (!visitedList.ContainsKey(newPt.m_MyKey))
                    {
                        toList.Add(newPt.m_MyKey, newPt);
                        m_AvailableCells.Add(newPt.m_MyKey);
                        visitedList.Add(newPt.m_MyKey, 0);
                    }
                }
            }
            var t = fromList;
            fromList = toList;
            toList = t;
            toList.Clear();
        }

        var newWave = new List<int>();
        // newWave is cleared on each pass, so only the last ring walked survives as wave 0. If
        // growGrid equals firstWaveSize this loop does not run and wave 0 is empty.
        for (int i = growGrid; i < firstWaveSize; ++i)
        {
            newWave.Clear();
            foreach (var f in fromList)
            {
                var pt = f.Value;
                var ptNum = pt.m_PointsCount;
                for (int j = 0; j < ptNum; ++j)
                {
                    var newPt = pt.m_ConnectedHex[j];
                    if (!visitedList.ContainsKey(newPt.m_MyKey))
                    {
                        toList.Add(newPt.m_MyKey, newPt);
                        visitedList.Add(newPt.m_MyKey, 0);
                        newWave.Add(newPt.m_MyKey);
                    }
                }
            }
            var t = fromList;
            fromList = toList;
            toList = t;
            toList.Clear();
        }
        m_PlagueWaves.Add(newWave);
        
        // Keeps growing outward until no unvisited cell is left. Infected cells are neither added
        // nor grown from, so the waves stop at the infected border.
        while (true)
        {
            newWave = new List<int>();
            foreach (var f in fromList)
            {
                var pt = f.Value;
                var ptNum = pt.m_PointsCount;
                for (int j = 0; j < ptNum; ++j)
                {
                    var newPt = pt.m_ConnectedHex[j];
                    if (!visitedList.ContainsKey(newPt.m_MyKey) &&
                        !m_InfectedZones.ContainsKey(newPt.m_MyKey))
                    {
                        toList.Add(newPt.m_MyKey, newPt);
                        newWave.Add(newPt.m_MyKey);
                        visitedList.Add(newPt.m_MyKey, 0);
                    }
                }
            }
            // Checked before the swap, so fromList still holds the last nonempty ring and an empty
            // ring is never stored.
            if (newWave.Count == 0)
            {
                break;
            }
            m_PlagueWaves.Add(newWave);

            var t = fromList;
            fromList = toList;
            toList = t;
            toList.Clear();
        }
        // Marking only starts here; the coroutine marks the rings over time, after this call
        // returns.
        m_MyGameManager.StartCoroutine(AnimateInProgressZone());
    }

    /// <summary>
    /// Marks waves from the last, outermost one down to wave 1, one ring per Wave_InProgressPeriod,
    /// and queues each cell in m_NewInProgressCellsToSend. Wave 0 is never marked, so the zone edge
    /// stays free.
    /// </summary>
    IEnumerator AnimateInProgressZone()
    {
        for (int i = m_PlagueWaves.Count - 1; i > 0; --i)
        {
            var inProgressZone = m_PlagueWaves[i];
            for (int j = 0; j < inProgressZone.Count; ++j)
            {
                m_NewInProgressCellsToSend.Add(inProgressZone[j]);
                AddInProgressZone(inProgressZone[j]);
            }
            yield return new WaitForSeconds(Wave_InProgressPeriod);
        }
    }
    /// <summary>
    /// Uses the same order as AnimateInProgressZone but infects each ring, calling
    /// NewInfectedCellsWereAdded so the ring shakes and sinks before the next one starts after
    /// Wave_PlaguePeriod.
    /// </summary>
    IEnumerator AnimatePlagueZone()
    {
        for (int i = m_PlagueWaves.Count - 1; i > 0; --i)
        {
            var plagueZone = m_PlagueWaves[i];
            for (int j = 0; j < plagueZone.Count; ++j)
            {
                m_NewInfectedCellsToSend.Add(plagueZone[j]);
                AddInfectedZone(plagueZone[j]);
            }
            NewInfectedCellsWereAdded();
            yield return new WaitForSeconds(Wave_PlaguePeriod);
        }
    }
    
    /// <summary>
    /// Holds one disabled trigger sphere per hex. Enabling the sphere of a sunk cell lets objects
    /// entering it switch to the falling layer.
    /// </summary>
    GameObject m_FallArea;
    Dictionary<int, SphereCollider> m_FallColliders = new Dictionary<int, SphereCollider>();

    public override void InitPlagues(GameManager manager)
    {
        base.InitPlagues(manager);
        // Without a damage area, a child object of the manager is created to carry the spheres;
        // otherwise they are added to the damage area.
        if (m_DamageArea == null)
        {
            m_FallArea = new GameObject("FallArea");
            var t = m_FallArea.transform;
            t.parent = manager.m_Transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            CollidersLayerHelper.SetArenaObjectLayerForObject(m_FallArea);
        }
        else
        {
            m_FallArea = m_DamageArea;
        }
        var buildingManager = m_MyGameManager.m_BuildingManager;
        var hexGrig = buildingManager.m_HexGrid;
        var grigs = hexGrig.GetAllHexes();
        var radius = hexGrig.m_PlanetRadius;
        // Spheres sit 1.5 units above the planet surface along each hex's normal, with a radius of
        // 0.9 of the planet radius times the hex's sphere scale.
        float h = radius + 1.5f;
        radius *= 0.9f;

        // fall colliders.
        foreach (var g in grigs)
        {
            var hex = g.Value;
            var s = m_FallArea.AddComponent<SphereCollider>();
            s.isTrigger = true;
            s.center = hex.m_NormalPoint * h;
            s.radius = BuildingManager.GetSphereScale(hex) * radius;
            s.enabled = false;
            m_FallColliders.Add(g.Key, s);
        }
        
        // One callback component serves all the spheres on the object.
        var c = m_FallArea.AddComponent<ColliderCallbackBasic>();
        c.m_ColliderEventStartCallBack += ObjectCollidedEnter;
        c.m_ColliderEventFinishCallBack += ObjectCollidedExit;
    }

    void ObjectCollidedEnter(BaseObject obj)
    {
        obj.ApplyFallingLayer();
    }

    /// <summary>
    /// Dead objects keep the falling layer.
    /// </summary>
    void ObjectCollidedExit(BaseObject obj)
    {
        if (!obj.IsDead())
        {
            obj.ApplyNormalLayer();
        }
    }

    /// <summary>
    /// Every cell infected through this overload is queued for the next DropCells.
    /// </summary>
    protected override void AddInfectedZone(HexGridSphereWithSkirts.PointInfoSkirt sk)
    {
        base.AddInfectedZone(sk);
        m_FreshInfectedZones.Add(sk);
    }

    /// <summary>
    /// Moves each object by its m_FallDirection once per frame for FallTime seconds, then destroys
    /// them all and empties the list. The step is applied per frame and is not scaled by the
    /// frame's delta time.
    /// </summary>
    IEnumerator DropObjects(List<ObjectToBeDestroyed> objectToBeDestroyed)
    {
        float time = FallTime;
        while (time > 0)
        {
            time -= UnnyNet.m_LastDeltaTime;
            for (int i = 0; i < objectToBeDestroyed.Count; ++i)
            {
                var obj = objectToBeDestroyed[i];
                obj.m_Transform.localPosition = obj.m_Transform.localPosition + obj.m_FallDirection;
            }
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        {
            var bm = m_MyGameManager.m_BuildingManager;
            for (int i = 0; i < objectToBeDestroyed.Count; ++i)
            {
                objectToBeDestroyed[i].DestroyObject(bm);
            }
            objectToBeDestroyed.Clear();
        }
        
    }

    /// <summary>
    /// Non-animated counterpart of ShakeAndDrop: lowers the cells by 2, removes their colliders,
    /// enables their fall spheres and destroys the objects at once.
    /// </summary>
    void DropAfterConnection(List<HexGridSphereWithSkirts.PointInfoSkirt> list, List<ObjectToBeDestroyed> objectToBeDestroyed)
    {
        var bm = m_MyGameManager.m_BuildingManager;
        var hexGrid = bm.m_HexGrid;
        hexGrid.ChangeHeight(list, -2);
        for (int i = 0; i < list.Count; ++i)
        {
            bm.TryToDestroyCollider(list[i].m_MyKey);
        }

        if (m_FallArea != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                // InitPlagues gave every hex key a sphere, so this lookup depends on InitPlagues
                // having run.
                m_FallColliders[list[i].m_MyKey].enabled = true;
            }
        }
        {
            for (int i = 0; i < objectToBeDestroyed.Count; ++i)
            {
                objectToBeDestroyed[i].DestroyObject(bm);
            }
            objectToBeDestroyed.Clear();
        }
    }

    public override void NewInfectedCellsWereAddedAfterConnection()
    {
        base.NewInfectedCellsWereAddedAfterConnection();
        if (m_FreshInfectedZones.Count != 0)
        {
            DropCells(false);
        }
    }

    /// <summary>
    /// One object standing on a sinking cell, with the per-frame step it falls by. The base version
    /// returns m_GameObject to PrefabsBuffer and serves walls and extra objects; the subclasses
    /// leave m_GameObject unset and destroy through their own owner.
    /// </summary>
    class ObjectToBeDestroyed
    {
        public GameObject m_GameObject;
        public Transform m_Transform;
        public Vector3 m_FallDirection;

        public virtual void DestroyObject(BuildingManager bm)
        {
            PrefabsBuffer.LetPrefabGo(m_GameObject, null, false);
        }
    }

    /// <summary>
    /// Destroys the building and frees the cells recorded at its build position.
    /// </summary>
    class BuildingToBeDestroyed : ObjectToBeDestroyed
    {
        public BuildingBase m_BuildingBase;

        public override void DestroyObject(BuildingManager bm)
        {
            m_BuildingBase.DestroyObject();
            m_BuildingBase.FreeCells(m_BuildingBase.m_BuildPosition);
        }
    }
    
    /// <summary>
    /// Removes the environment tree in cell m_Key through the building manager.
    /// </summary>
    class TreeToBeDestroyed : ObjectToBeDestroyed
    {
        public int m_Key;
        public override void DestroyObject(BuildingManager bm)
        {
            bm.RemoveEnvironmentTrees(m_Key, false);
        }
    }
    /// <summary>
    /// Destroys the floor item without syncing it.
    /// </summary>
    class ItemToBeDestroyed : ObjectToBeDestroyed
    {
        public ItemOnTheFloor m_Item;
        public override void DestroyObject(BuildingManager bm)
        {
            bm.m_MyGameManager.DestroyItemWithoutSync(m_Item);
        }
    }

    void ExtendColliders(HexGridSphereWithSkirts hex, List<HexGridSphereWithSkirts.PointInfoSkirt> list)
    {
        if (m_FallArea != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                m_FallColliders[list[i].m_MyKey].enabled = true;
            }
        }
    }

    /// <summary>
    /// Animated drop: starts the objects falling alongside, places an infected prefab on each cell
    /// and shakes the ground for Wave_PlagueDelay. It then sinks the cells by 2 with animation,
    /// releases the prefabs, removes the cell colliders and enables the fall spheres, waiting a
    /// frame between steps.
    /// </summary>
    IEnumerator ShakeAndDrop(List<HexGridSphereWithSkirts.PointInfoSkirt> list, List<ObjectToBeDestroyed> objectToBeDestroyed) 
    {
        var bm = m_MyGameManager.m_BuildingManager;
        var hex = bm.m_HexGrid;
        m_MyGameManager.StartCoroutine(DropObjects(objectToBeDestroyed));
        var earthShakes = new LODObject[list.Count];
        for (int i = 0; i < earthShakes.Length; ++i)
        {
            earthShakes[i] = PlacePrefab(PrefabArenaStuff.Plague_Infected, list[i]);
        }
        yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        yield return hex.ShakeGround(list, Wave_PlagueDelay, Wave_InfectedSpeed, Wave_InfectedAmplitude);

        hex.ChangeHeightWithAnimation(list, -2);
        yield return PrefabManager.Coroutine_WaitForEndOfFrame;

        for (int i = 0; i < earthShakes.Length; ++i)
        {
            earthShakes[i].ClearHD();
            PrefabsBuffer.LetPrefabGo(earthShakes[i].gameObject, null, false);
        }
        yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        for (int i = 0; i < list.Count; ++i)
        {
            bm.TryToDestroyCollider(list[i].m_MyKey);
        }

        yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        ExtendColliders(hex, list);
        yield break;
    }

    private void DropCells(bool animated)
    {
        // Per-frame fall step factor: at a target of 60 frames per second it is 4 / 60, about
        // 0.067 of the gravity vector per frame.
        float timeDelta = 4.0f / Application.targetFrameRate;
        // Expects the battle royale building manager, whose GetObjectsInCell gives a cell's
        // building, tree, walls, extra objects and items.
        var brbm = m_MyGameManager.m_BuildingManager as BuildingManagerBattleRoyale;
        var objectToBeDestroyed = new List<ObjectToBeDestroyed>(m_FreshInfectedZones.Count);
        for (int i = 0; i < m_FreshInfectedZones.Count; ++i)
        {
            var objKey = m_FreshInfectedZones[i].m_MyKey;
            var objInCell = brbm.GetObjectsInCell(objKey);
            if (objInCell != null)
            {
                // building
                var building = objInCell.m_Building;
                if (building != null)
                {
                    var b = new BuildingToBeDestroyed();
                    b.m_Transform = building.m_Transform;
                    b.m_BuildingBase = building;
                    objectToBeDestroyed.Add(b);
                    // Without animation the fall direction stays zero, since those objects are
                    // destroyed at once.
                    if (animated)
                    {
                        b.m_FallDirection = m_MyGameManager.m_PhysicsManager.GetGravityForPosition(building.GetLocalPosition()) * timeDelta;
                    }
                }
                // tree
                var tree = objInCell.m_Environment;
                if (tree != null)
                {
                    var t = new TreeToBeDestroyed();
                    t.m_Transform = tree.transform;
                    t.m_Key = objKey;
                    objectToBeDestroyed.Add(t);
                    if (animated)
                    {
                        t.m_FallDirection = m_MyGameManager.m_PhysicsManager.GetGravityForPosition(t.m_Transform.localPosition) * timeDelta;
                    }
                }
                // wall
                var list = objInCell.m_Walls;
                if (list != null)
                {
                    for (int w = 0; w < list.Count; ++w)
                    {
                        var o = new ObjectToBeDestroyed();
                        o.m_GameObject = list[w].m_Wall;
                        o.m_Transform = o.m_GameObject.transform;
                        objectToBeDestroyed.Add(o);
                        if (animated)
                        {
                            o.m_FallDirection = m_MyGameManager.m_PhysicsManager.GetGravityForPosition(o.m_Transform.localPosition) * timeDelta;
                        }
                    }
                }
                // additional
                var additionalObjecs = objInCell.m_AdditionalObjecs;
                if (additionalObjecs != null)
                {
                    for (int w = 0; w < additionalObjecs.Count; ++w)
                    {
                        var o = new ObjectToBeDestroyed();
                        o.m_GameObject = additionalObjecs[w];
                        o.m_Transform = o.m_GameObject.transform;
                        objectToBeDestroyed.Add(o);
                        if (animated)
                        {
                            o.m_FallDirection = m_MyGameManager.m_PhysicsManager.GetGravityForPosition(o.m_Transform.localPosition) * timeDelta;
                        }
                    }
                }
                // item on floor
                var items = objInCell.m_Items;
                if (items != null)
                {
                    for (int w = 0; w < items.Count; ++w)
                    {
                        var o = new ItemToBeDestroyed();
                        o.m_GameObject = items[w].gameObject;
                        o.m_Transform = o.m_GameObject.transform;
                        o.m_Item = items[w];
                        objectToBeDestroyed.Add(o);
                        if (animated)
                        {
                            o.m_FallDirection = m_MyGameManager.m_PhysicsManager.GetGravityForPosition(o.m_Transform.localPosition) * timeDelta;
                        }
                    }
                }
            }
        }
        if (animated)
        {
            // The coroutine keeps the list it was given, so a fresh list replaces it. Clearing it
            // instead would empty the cells the coroutine still has to sink.
            m_MyGameManager.StartCoroutine(this.ShakeAndDrop(m_FreshInfectedZones, objectToBeDestroyed));
            m_FreshInfectedZones = new List<HexGridSphereWithSkirts.PointInfoSkirt>();
        }
        else
        {
            DropAfterConnection(m_FreshInfectedZones, objectToBeDestroyed);
            // DropAfterConnection has finished with the list, so it can be reused.
            m_FreshInfectedZones.Clear();
        }
    }


    List<HexGridSphereWithSkirts.PointInfoSkirt> m_FreshInfectedZones = new List<HexGridSphereWithSkirts.PointInfoSkirt>();
    
    public override void NewInfectedCellsWereAdded()
    {
        base.NewInfectedCellsWereAdded();
        DropCells(true);
    }

    /// <summary>
    /// After the base switch, infects the in-progress rings over time, outermost first.
    /// </summary>
    public override void ChangeInProgressToInfected()
    {
        base.ChangeInProgressToInfected();
        m_MyGameManager.StartCoroutine(AnimatePlagueZone());
    }

    /// <summary>
    /// Either builds the next zone around a random available cell, or, once every entry of
    /// m_ZoneTimes is used, stores the available cells as both wave 0 and wave 1.
    /// AnimateInProgressZone skips wave 0, so the duplicate lets it mark every remaining cell.
    /// </summary>
    public override void SearchForNextInProgress()
    {
        base.SearchForNextInProgress();
        if (m_LastWaveNumber < m_ZoneTimes.Length)
        {
            // CalculateNewZone always adds its center to m_AvailableCells, so the random range is
            // never empty.
            var p = m_AvailableCells[UnityEngine.Random.Range(0, m_AvailableCells.Count)];
            CalculateNewZone(p);
        }
        else
        if (m_LastWaveNumber == m_ZoneTimes.Length)
        {
            ++m_LastWaveNumber;
            m_PlagueWaves.Clear();
            
            m_PlagueWaves.Add(m_AvailableCells);
            m_PlagueWaves.Add(m_AvailableCells);
            m_MyGameManager.StartCoroutine(AnimateInProgressZone());
        }
    }

    /// <summary>
    /// Picks the first center at random among all hex keys and computes the first zone from it,
    /// which needs m_ZoneTimes filled by PreparePlague.
    /// </summary>
    public override void StartInfection()
    {
        base.StartInfection();
        m_PlagueWaves = new List<List<int>>();
        var allKeys = m_MyGameManager.m_BuildingManager.m_HexGrid.GetSortedKeys();
        var key = allKeys[UnityEngine.Random.Range(0, allKeys.Count)];
        m_InfectionStartKey = -key;

        m_AvailableCells = new List<int>(); // cells we can add
        CalculateNewZone(key);
    }
}
