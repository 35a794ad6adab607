/*
 * Lets a player edit a planet's hex landscape and keeps each cell's state as one packed integer
 * holding grid type, road, height, tree type and availability. Two JSON arrays hold the cells: the
 * last committed values (m_OriginalCells) and a working copy (m_MyCells). m_HexKeysToOrder links
 * each hex key to its index in those arrays. Each Edit_* method checks the game rules, charges or
 * refunds energy against the committed value, changes the mesh and buildings, and then records an
 * undo step while it syncs the working copy and a JSON of changed indices. LoadPlanetJson must
 * supply the committed array before the delayed mesh setup applies it. ApplyUpdatesToTheOriginal
 * validates and commits the working copy, and RevertEverything reapplies the committed one.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using DorsaLor.Info;

/// <summary>
/// Editable sphere grid. Clicks in Update reach ClickWasMade, which calls the Edit_* methods;
/// UndoOperation replays a recorded step backwards through those same methods.
/// </summary>
public class HexGridEditable : HexGridSphereWithSkirts
{
    public const string Key_Cells = "Cells";

    /// <summary>
    /// Called after each write to EnergyCount, even when the value does not change.
    /// </summary>
    public UnityAction m_OnEnergyChgClbck;
    /// <summary>
    /// Called from ChangeLastDistance, whenever CalculatePath or a landscape check stores a new
    /// path length between the landing point and the main house.
    /// </summary>
    public UnityAction m_OnDistanceChgClbck;

    private void OnEnergyChange()
    {
        if (m_OnEnergyChgClbck!=null)
            m_OnEnergyChgClbck();
    }
    private void OnDistanceChange()
    {
        if (m_OnDistanceChgClbck != null)
            m_OnDistanceChgClbck();
    }

    /// <summary>
    /// Energy available at the last commit or energy update. ApplyLandScapeJson and
    /// RevertEverything reset EnergyCount to this value, and it stays int.MaxValue until
    /// SetInitialEnergy runs.
    /// </summary>
    private int m_InitialEnergyCount = int.MaxValue;
    private int m_EnergyCount = int.MaxValue;
    /// <summary>
    /// Energy left for the edits in progress. The setter always notifies m_OnEnergyChgClbck.
    /// </summary>
    public int EnergyCount
    {
        get
        {
            return m_EnergyCount;
        }
        set
        {
            m_EnergyCount = value;
            OnEnergyChange();
        }
    }

    /// <summary>
    /// Per hex key, the energy already charged for moving that cell away from its committed value.
    /// It is cleared to zero for every hex by ClearEnergyHistory.
    /// </summary>
    private Dictionary<int, int> m_EnergyPricePerCell;
    /// <summary>
    /// Connected cells found by the last landscape check, kept so that a successful server answer
    /// can mark isolated cells.
    /// </summary>
    private Dictionary<int, int> m_LastConnectedCells;
    /// <summary>
    /// Working copy of the packed cell values, indexed as in m_HexKeysToOrder. It stays null until
    /// ApplyLandScapeJson runs, and SendReadyRequest waits on it.
    /// </summary>
    private JSONArray m_MyCells;
    /// <summary>
    /// Committed packed values. Energy prices and the change JSON are measured against this array.
    /// </summary>
    private JSONArray m_OriginalCells;
    /// <summary>
    /// Set while UndoOperation replays a step, so the Edit_* calls it makes do not push new undo
    /// steps.
    /// </summary>
    private bool m_Undoing;

    #region Codification
    private const int Energy_ChangeHeight = 1;
    private const int Energy_ChangeRoad = 1;
    private const int Energy_ChangeTexture = 1;
    private const int Energy_ChangeTree = 1;
    private const int Energy_FreeCell = 1;

    /// <summary>
    /// A negative height h is stored as 10 - h, so -1 becomes 11 and -2 becomes 12. Values up to 10
    /// read back as positive.
    /// </summary>
    private const int NegativeHeightOffset = 10;
    /// <summary>
    /// Bit layout: bits 0-3 grid type, bit 4 road, bits 5-8 height, bits 9-13 tree type, bit 14
    /// availability.
    /// </summary>
    private const int Offset_Road = 4;
    private const int Offset_Height = 5;
    private const int Offset_Tree = 9;
    private const int Offset_Available = 14;

    /// <summary>
    /// Edit_ChangeHeight rejects any raise that would go above this height.
    /// </summary>
    private const int MaxHeightAvailable = 2;

    /// <summary>
    /// Packs one cell. Example: tree 3, height -1, no road, grid type value 2, not available gives
    /// 2 | (11 &lt;&lt; 5 = 352) | (3 &lt;&lt; 9 = 1536) = 1890. Zero fields leave their bits
    /// clear.
    /// </summary>
    public static int GetCodeForInfo(int tree, int height, bool road, GridType gridType, bool available)
    {
        int ret = (int)gridType;

        if (road)
            ret |= (1 << Offset_Road);
        if (height != 0)
        {
            // A negative height is moved into the 11+ range before it is shifted, because the
            // height field has no sign bit.
            if (height < 0)
                height = NegativeHeightOffset - height;
            ret |= ((height) << Offset_Height);
        }
        if (tree != 0)
            ret |= (tree << Offset_Tree);
        if (available)
            ret |= (1 << Offset_Available);
        
        return ret;
    }
    /// <summary>
    /// The 5-bit tree field, where 0 means no tree. From 1890 this gives 1890 &gt;&gt; 9 = 3.
    /// </summary>
    public static int GetTree(int key)
    {
        return (key >> Offset_Tree) & 31;
    }
    /// <summary>
    /// Reads the 4-bit field at bit 5 and undoes the negative offset. From 1890, (1890 &gt;&gt; 5)
    /// &amp; 15 = 11, which decodes to -1.
    /// </summary>
    public static int GetHeight(int key)
    {
        int h = (key >> 5) & 15;
        if (h > NegativeHeightOffset)
            h = -(h- NegativeHeightOffset);
        return h;
    }
    public static bool GetRoad(int key)
    {
        return (key & (1 << Offset_Road)) != 0;
    }
    public static bool GetAvailability(int key)
    {
        return (key & (1 << Offset_Available)) != 0;
    }
    /// <summary>
    /// The low 4 bits, cast to GridType. From 1890 this gives 2.
    /// </summary>
    static GridType GetGridType(int key)
    {
        return (GridType)(key & 15);
    }
    #endregion
    #region Levels
    BuildingManager m_BuildingManager;

    /// <summary>
    /// Only stores the data. The landscape is applied once WaitForInfoToCome sees m_OriginalCells
    /// is set, or on an explicit ApplyLandScapeJson call.
    /// </summary>
    public void LoadPlanetJson(JSONArray json, BuildingManager bManager)
    {
        m_OriginalCells = json;
        m_BuildingManager = bManager;
    }
    #endregion
    #region EnergyCount
    /// <summary>
    /// Sets both the baseline and the current energy, then follows later changes to the player's
    /// editor energy.
    /// </summary>
    public void SetInitialEnergy(PlayerInfo pInfo)
    {
        EnergyCount = m_InitialEnergyCount = pInfo.EditorEnergy;
        pInfo.OnEditorEnergyChange += UpdateEnergyCount;
    }
    /// <summary>
    /// Keeps the amount already spent across a change of the total. Example: baseline 10 and
    /// current 7 (3 spent); a new energy of 15 gives baseline 15 and current 12.
    /// </summary>
    public void UpdateEnergyCount(int energy)
    {
        int diff = m_InitialEnergyCount - EnergyCount;
        m_InitialEnergyCount = energy;
        EnergyCount = m_InitialEnergyCount - diff;
    }
    #endregion
    #region PlanetSetup
    /// <summary>
    /// Polls every tenth-second wait until LoadPlanetJson has supplied the committed cells. It then
    /// applies them before the base class uploads the mesh data.
    /// </summary>
    IEnumerator WaitForInfoToCome(int[] inds, Vector3[] normals)
    {
        while (m_OriginalCells == null)
            yield return PrefabManager.Coroutine_WaitForSeconds01;

        ApplyLandScapeJson(m_OriginalCells);

        base.ApplyMeshData(inds, normals);
    }
    /// <summary>
    /// Delays the base mesh upload until the landscape JSON has been applied, through
    /// WaitForInfoToCome.
    /// </summary>
    protected override void ApplyMeshData(int[] inds, Vector3[] normals)
    {
        StartCoroutine(WaitForInfoToCome(inds,normals));
    }
    /// <summary>
    /// Rebuilds the skirt geometry and connection UVs over the cached vertex and UV buffers for
    /// every neighbour group. ApplyLandScapeJson calls it after changing many cells without
    /// per-cell updates.
    /// </summary>
    void UpdateNeighbors()
    {
        // Corners
        foreach (var item in m_HexNeighbours)
        {
            int hexKey = item.Key;
            HexNeighbours hInfo = item.Value;
            // The corner triangle is rebuilt from the three neighbouring hexes in the group.
            UpdateSkirtTriangle(hInfo.m_StartVertIndex, m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, hInfo, ApplyConnectionTriangle(m_CachedUVs4, hInfo.m_StartVertIndex, hInfo.m_List[0].m_Point, hInfo.m_List[1].m_Point, hInfo.m_List[2].m_Point));

            NeighbourInfo ni = hInfo.m_List[0];
            int pointIndex = ni.m_PointIndex - 1;
            if (pointIndex < 0)
                pointIndex += ni.m_Point.m_PointsCount;

            // Sides
            if (hInfo.m_StartVertIndexLeft != 0)
            {
                NeighbourInfo niLeft = hInfo.m_List[1];
                // The left side strip joins the first and second neighbours. A start index of zero
                // is treated as no strip.
                UpdateSkirtLeft(hInfo.m_StartVertIndexLeft, m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, hInfo, ApplyConnectionTexture(m_CachedUVs4, hInfo.m_StartVertIndexLeft, ni.m_Point, niLeft.m_Point));
            }

            pointIndex = (ni.m_PointIndex + 1) % ni.m_Point.m_PointsCount;
            // The right side strip joins the first and third neighbours, again only when its start
            // index is non-zero.
            if (hInfo.m_StartVertIndexRight != 0)
            {
                NeighbourInfo niRight = hInfo.m_List[2];
                int pointIndex2 = niRight.m_PointIndex - 1;
                if (pointIndex2 < 0)
                    pointIndex2 = niRight.m_Point.m_PointsCount - 1;

                UpdateSkirtRight(hInfo.m_StartVertIndexRight, m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, hInfo, ApplyConnectionTexture(m_CachedUVs4, hInfo.m_StartVertIndexRight, ni.m_Point, niRight.m_Point));
            }
        }
    }
    #endregion
    #region LandScapeSetup

    #region Colored Points
    /// <summary>
    /// Static map from hex key to position in the cell arrays, built from GetSortedKeys on the
    /// first ApplyLandScapeJson call. Because it is static, every instance shares it, and later
    /// calls reuse it.
    /// </summary>
    private static Dictionary<int, int> m_HexKeysToOrder = new Dictionary<int, int>();
    /// <summary>
    /// Brings the grid into line with a packed array. It resets energy to the baseline and rebuilds
    /// the working copy from the array. For each cell it applies only the fields that differ from
    /// the hex's current state, and then it rebuilds skirts and trees and clears the per-cell
    /// energy charges.
    /// </summary>
    public void ApplyLandScapeJson(JSONArray json)
    {
        List<int> sKeys = this.GetSortedKeys();

        // Resetting here refunds everything charged for the edits being discarded.
        // RevertEverything relies on this.
        EnergyCount = m_InitialEnergyCount;
    
        m_OriginalCells = json;
        m_MyCells = new JSONArray();
        JSONArray jsArr = m_OriginalCells;
        // Copies values one by one, so the working copy is a separate array that later edits can
        // change without touching the committed array.
        for (int i = 0; i < m_OriginalCells.Count; i++)
            m_MyCells[i].AsInt = m_OriginalCells[i].AsInt;

        // The order map is filled only when it is still empty. The index i of sKeys[i] becomes
        // that hex's slot.
        bool updateOrdersList = m_HexKeysToOrder.Count == 0;

        for (int i = 0; i < jsArr.Count; i++)
        {
            PointInfoSkirt hex = GetHexForKey(sKeys[i]) as PointInfoSkirt;
            if (updateOrdersList)
                m_HexKeysToOrder.Add(hex.m_MyKey, i);

            int triValue = jsArr[i].AsInt;

            int height = GetHeight(triValue);
            // The flags passed here skip the per-cell extras that interactive edits use. Neighbour
            // geometry is rebuilt once by UpdateNeighbors after the loop.
            if (height != hex.m_HexHeight)
                SetHeight(hex, height, false, false);

            GridType type = GetGridType(triValue);
            if (type != hex.m_GridType)
                ChangeGridType(hex, type, false, true);

            bool road = GetRoad(triValue);
            if (road != IsRoad(hex.m_MyKey))
            {
                ChangeRoad(hex, m_CachedUVs4, false);
            }

            bool available = GetAvailability(triValue);
            if (available != IsHexAvailable(hex))
            {
                ChangePointAvailability(hex);
                // Availability is kept in the building manager too, so it stays in step with the
                // grid's own flag.
                if (available)
                    m_BuildingManager.AddAvailableCell(hex.m_MyKey, false);
                else
                    m_BuildingManager.RemoveAvailableCell(hex.m_MyKey, false);
            }
        }
        // Runs after every cell's height and texture are set, because the skirts depend on
        // neighbouring cells.
        UpdateNeighbors();
        PlaceTrees(jsArr, sKeys);

        // All cells now match the given array, so no cell carries a charge.
        ClearEnergyHistory();

        // Sends the ready request through the base class on first load. The override below also
        // blocks it until m_MyCells exists.
        if (!m_Initialized)
        {
            base.SendReadyRequest();
        }
    }
    /// <summary>
    /// Starts every hex at a charge of zero.
    /// </summary>
    private void ClearEnergyHistory()
    {
        m_EnergyPricePerCell = new Dictionary<int, int>();
        foreach (var pair in m_Hexes)
        {
            m_EnergyPricePerCell.Add(pair.Key, 0);
        }
    }

    #endregion
    #region MainHouse and LandPoint

    /// <summary>
    /// A building can be selected only when no edits are pending and no tool is active.
    /// </summary>
    public bool TryToSelectABuilding()
    {
        return !AreThereAnyChanges() && m_EditMode == EditMode.None;
    }

    /// <summary>
    /// Last path length in cells between the landing point and the main house, counting both ends.
    /// </summary>
    private int DistanceBetweenMHandLP;

    public int GetLastDistance()
    {
        return DistanceBetweenMHandLP;
    }
    public void ChangeLastDistance(int distance)
    {
        DistanceBetweenMHandLP = distance;
        OnDistanceChange();
    }
    /// <summary>
    /// The path list starts with the landing point. Its final count, including both ends, becomes
    /// the reported distance.
    /// </summary>
    public void CalculatePath(int lp, int mh)
    {
        List<int> path = new List<int>();
        path.Add(lp);
        FindPathBetweenPoints(ref path, mh);
        ChangeLastDistance(path.Count);
    }

    #endregion
    #region Enviroments
    /// <summary>
    /// Holds back the ready request until ApplyLandScapeJson has built the working copy.
    /// </summary>
    protected override void SendReadyRequest()
    {
        if (m_MyCells != null)
            base.SendReadyRequest();
    }
    void PlaceTrees(JSONArray jArr, List<int> list)
    {
        PlaceTreesForEditorNow(jArr, list);
    }
    /// <summary>
    /// Keeps the tree model in the building manager and the m_CellsWithTrees set in step.
    /// </summary>
    void AddTreeModelToHex(PointInfoSkirt hex, int tree, bool update)
    {
        m_BuildingManager.AddEnvironmentTrees(hex.m_MyKey,tree, update);
        m_CellsWithTrees.Add(hex.m_MyKey);
    }
    void RemoveTreeModelFromHex(PointInfoSkirt hex)
    {
        m_BuildingManager.RemoveEnvironmentTrees(hex.m_MyKey, true);
        m_CellsWithTrees.Remove(hex.m_MyKey);
    }
    /// <summary>
    /// Makes the tree models match the packed tree fields. A new tree is added, a changed tree only
    /// updates its recorded type, and a zero field removes the model. Then the per-type counts are
    /// rebuilt from m_TreesInHex.
    /// </summary>
    void PlaceTreesForEditorNow(JSONArray jArr, List<int> list)
    {
        for (int i = 0; i < jArr.Count; i++)
        {
            int triValue = jArr[i].AsInt;
            
            int tree = GetTree(triValue);
            PointInfoSkirt hex = GetHexForKey(list[i]) as PointInfoSkirt;


            if (tree != 0)
            {
                if (!m_CellsWithTrees.Contains(hex.m_MyKey))
                {
                    AddTreeModelToHex(hex, tree, false);
                    m_TreesInHex.Add(hex.m_MyKey, tree);
                }
                else
                {
                    m_TreesInHex[hex.m_MyKey] = tree;
                }
            }
            else if (m_CellsWithTrees.Contains(hex.m_MyKey))
            {
                RemoveTreeModelFromHex(hex);
                m_TreesInHex.Remove(hex.m_MyKey);
            }
        }
        // The counts are recomputed from scratch. Tree type t is counted in slot t - 1.
        for (int i = 0; i < m_CurrentTreesCountPerType.Length; i++)
            m_CurrentTreesCountPerType[i] = 0;

        foreach (var pair in m_TreesInHex)
        {
            m_CurrentTreesCountPerType[pair.Value - 1]++;
        }
    }
    /// <summary>
    /// Size limit for the undo history; the oldest step is dropped once it is reached.
    /// MaxTreesEachType caps each tree type, and DifferentTreesCount is the number of tree types,
    /// with codes 1 to 20.
    /// </summary>
    const int StoryMaxSize = 200;
    const int MaxTreesEachType = 2;
    const int DifferentTreesCount = 20;
    /// <summary>
    /// One undo step: a hex and its packed value before and after the edit.
    /// </summary>
    struct StoryInfo
    {
        public PointInfoSkirt m_Hex;
        public int m_PreviosValue;
        public int m_NewValue;
    }

    List<StoryInfo> m_StoryInfo = new List<StoryInfo>(StoryMaxSize);

    /// <summary>
    /// How many trees of each type are placed, indexed by tree code minus one.
    /// </summary>
    int[] m_CurrentTreesCountPerType = new int[DifferentTreesCount];
    /// <summary>
    /// Hex key to tree code for every hex that has a tree.
    /// </summary>
    Dictionary<int, int> m_TreesInHex = new Dictionary<int, int>();
    
    #endregion
    #region RandomPathAndAvailability
    /// <summary>
    /// Given the current tree code, returns the next code whose type is still under the cap. It
    /// scans upward from the following code to 20 and then wraps to codes below the current one.
    /// Example: at code 3 with type 4 full and type 5 free, it returns 5.
    /// </summary>
    public int GetNextAvailableTree(int index = 1)
    {
        for (int i = index; i < m_CurrentTreesCountPerType.Length; i++)
        {
            if (m_CurrentTreesCountPerType[i] < MaxTreesEachType)
                return i + 1;
        }
        // Wrap-around part, covering codes 1 to index - 1.
        for (int i = 0; i < index - 1; i++)
        {
            if (m_CurrentTreesCountPerType[i] < MaxTreesEachType)
                return i + 1;
        }
        // No type has room, so the code passed in comes back and Edit_Tree makes the final cap
        // check. With the default of 1, the search starts at code 2 and returns 1 only here.
        return index;
    }
    /// <summary>
    /// Mirror of GetNextAvailableTree. It scans downward from index - 1 to 1, then wraps from 20
    /// down to index + 1, and returns index if every type is full.
    /// </summary>
    public int GetPreviosAvailableTree(int index = 1)
    {
        for (int i = index - 2; i >= 0; i--)
        {
            if (m_CurrentTreesCountPerType[i] < MaxTreesEachType)
                return i + 1;
        }

        for (int i = m_CurrentTreesCountPerType.Length - 1; i >= index; i--)
        {
            if (m_CurrentTreesCountPerType[i] < MaxTreesEachType)
                return i + 1;
        }
        return index;
    }
    #endregion
    #region Changes

    public void SetEnergy(int energy)
    {
        EnergyCount = energy;
    }
    /// <summary>
    /// Pending edits are judged by the undo history, so edits that drop off the front of a full
    /// history no longer count.
    /// </summary>
    public bool AreThereAnyChanges()
    {
        return m_StoryInfo.Count > 0;
    }
    /// <summary>
    /// Clears the undo history and the per-cell energy charges together, because charges are
    /// measured from the same committed state.
    /// </summary>
    void ClearStoryInfo()
    {
        m_StoryInfo.Clear();
        ClearEnergyHistory();
        GUIEventManager.OnEditStoryChgClbck();
    }
    /// <summary>
    /// Ignores an index out of range. The GUI is notified only when a step is really removed.
    /// </summary>
    void RemoveStory(int index)
    {
        if (index >= 0 && m_StoryInfo.Count > index)
        {
            m_StoryInfo.RemoveAt(index);
            GUIEventManager.OnEditStoryChgClbck();
        }
    }
    void AddStoryInfo(StoryInfo info)
    {
        m_StoryInfo.Add(info);
        GUIEventManager.OnEditStoryChgClbck();
    }

    #endregion
    #region UpdateCommands
    /// <summary>
    /// Index string to new packed value, for every cell whose working value differs from the
    /// committed one. SetValueForIndex keeps it up to date.
    /// </summary>
    SimpleJSONExt.JSONClass m_JsonWithChanges = new JSONClass();
    /// <summary>
    /// Returns the field itself, not a copy, so it reflects later edits and is emptied on commit or
    /// revert.
    /// </summary>
    public JSONClass GetUpdates()
    {
        return m_JsonWithChanges;
    }

    /// <summary>
    /// Breadth-first search that starts at endPoint and moves only into cells marked as road in
    /// newValues. It stores each reached key's predecessor toward endPoint. Once start[0] is
    /// reached, it appends that chain to start, ending with endPoint. It returns false when the
    /// frontier runs out.
    /// </summary>
    protected bool FindPathBetweenPoints(ref List<int> start, int endPoint, JSONArray newValues)
    {
        Dictionary<int, int> returnPath = new Dictionary<int, int>();
        List<int> point1 = new List<int>();
        List<int> point2 = new List<int>();

        // endPoint is its own predecessor, so the chain walk stops on it. endPoint is not required
        // to be a road.
        returnPath.Add(endPoint, endPoint);
        point1.Add(endPoint);

        while (point1.Count != 0)
        {
            foreach (int p in point1)
            {
                PointInfoSkirt hex = GetHexForKey(p) as PointInfoSkirt;
                for (int i = 0; i < hex.m_ConnectedHex.Length; i++)
                {
                    PointInfoSkirt p0 = hex.m_ConnectedHex[i];
                    // A neighbour counts only if it has not been visited, is not already queued,
                    // and is a road in the proposed values rather than the live grid. So start[0]
                    // is found only if it is a road in newValues.
                    if (!returnPath.ContainsKey(p0.m_MyKey) && !point2.Contains(p0.m_MyKey) && GetRoad(newValues[m_HexKeysToOrder[p0.m_MyKey]].AsInt))
                    {
                        point2.Add(p0.m_MyKey);
                        returnPath.Add(p0.m_MyKey, p);
                    }
                }
            }
            // Checked after each full ring, so the path found has the fewest steps. If start
            // equals endPoint, the walk adds endPoint once more, giving a count of 2.
            if (returnPath.ContainsKey(start[0]))
            {
                // The walk continues from the last element of start, which the callers give as a
                // one-item list, and follows predecessors until it reaches endPoint.
                int index = start[start.Count - 1];
                for (; ; )
                {
                    int val = returnPath[index];
                    start.Add(val);
                    if (val == endPoint)
                        break;
                    index = val;
                }
                return true;
            }
            else
            {
                // The lists are swapped so the new ring becomes the frontier and the old list is
                // reused, emptied, for the next ring.
                List<int> temp = point2;
                point2 = point1;
                point1 = temp;
                point2.Clear();
                continue;
            }
        }
        return false;
    }

    #endregion
    #region UpdateErrorCheckMethods

    /// <summary>
    /// Finds a road path from the landing point to the main house in the proposed values. It
    /// reports no path, or a path longer than the main house's maximum distance. Path length counts
    /// both ends and is stored as the last distance before the length check.
    /// </summary>
    public static InstanceErrors CheckPathMNandLP(JSONArray newValues, BuildingManager manager, out List<int> path, int keyLP, int keyMH)
    {
        path = new List<int>();

        path.Add(keyLP);

        // The search runs on the manager's grid, so this static method works only when that grid
        // is a HexGridEditable.
        if (!(manager.m_HexGrid as HexGridEditable).FindPathBetweenPoints(ref path, keyMH, newValues))
        {
            return InstanceErrors.ThereIsNoPath;
        }
        (manager.m_HexGrid as HexGridEditable).ChangeLastDistance(path.Count);
        // Example: LP, two road cells, MH gives a count of 4, which fails only when m_MaxDistance
        // is below 4.
        if (path.Count > manager.m_MainHouse.m_MaxDistance)
        {
            return InstanceErrors.PathIsTooLong;
        }
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// Flood-fills from the main house cell through neighbours whose current height is 0. It then
    /// flags every building with positive weight whose cell was not reached. Unreached buildings
    /// are shown with red helpers, and connectedCells returns the reached keys.
    /// </summary>
    public static bool AreAllBuildingsWithWeightConnected(JSONArray newValues, BuildingManager manager, out Dictionary<int, int> connectedCells)
    {
        connectedCells = new Dictionary<int, int>();

        List<PointInfoSkirt> connected1 = new List<PointInfoSkirt>();
        List<PointInfoSkirt> connected2 = new List<PointInfoSkirt>();

        // The main house cell starts the fill whatever its height. Only the cells entered after it
        // must be flat.
        connected1.Add(manager.m_HexGrid.GetHexForKey(manager.m_MainHouse.m_BuildPosition.m_Key) as PointInfoSkirt);

        bool repeat = true;
        while (repeat)
        {
            repeat = false;
            for (int i = connected1.Count - 1; i >= 0; i--)
            {
                PointInfoSkirt point = connected1[i];
                for (int j = 0; j < point.m_PointsCount; j++)
                {
                    PointInfoSkirt point2 = point.m_ConnectedHex[j];
                    // The checks against three collections keep a cell from being queued twice.
                    // Only the first m_PointsCount neighbours are scanned.
                    if (point2.m_HexHeight == 0 && !connectedCells.ContainsKey(point2.m_MyKey) && !connected1.Contains(point2) && !connected2.Contains(point2))
                        connected2.Add(point2);
                }
                connectedCells.Add(point.m_MyKey, 0);
                connected1.RemoveAt(i);
            }
            // When a ring adds new cells, the swap makes them the next ring. The emptied list then
            // gathers the ring after that.
            if (connected2.Count > 0)
            {
                repeat = true;
                List<PointInfoSkirt> temp = connected1;
                connected1 = connected2;
                connected2 = temp;
            }
        }
        // The check uses the building's own position cell, so a weighted building counts as locked
        // when its cell is not in the flat region around the main house.
        List<int> badKeys = new List<int>();
        foreach (var pair in manager.GetAllBuildings())
        {
            if (pair.Value.m_Weight > 0)
            {
                int key = pair.Value.m_BuildPosition.m_Key;
                if (!connectedCells.ContainsKey(key))
                    badKeys.Add(key);
            }
        }
        // Old helpers are hidden before the result, so a passing check clears earlier red markers.
        manager.HideAllHelpers();
        if (badKeys.Count == 0)
        {
            return true;
        }
        manager.ShowRedHelpers(badKeys);
        return false;
    }

    /// <summary>
    /// Runs the checks in a fixed order and returns the first failure. Roads may carry no tree and
    /// lie at no positive height, weighted buildings must stay connected, the wall count must stay
    /// within the limit, and then the landing point to main house path is checked. The out values
    /// stay null for any check that did not run.
    /// </summary>
    public static InstanceErrors CheckLandscapeQuality(JSONArray newValues, BuildingManager manager, out List<int> path, out Dictionary<int, int> cCells)
    {
        cCells = null;
        path = null;
        // Roads can't hold trees or lie on mountains
        for (int i = 0; i < newValues.Count; i++)
        {
            // Only road cells are checked here. Trees and heights on other cells are not limited
            // by this loop.
            int val = newValues[i].AsInt;
            if (GetRoad(val))
            {
                if (GetTree(val) != 0)
                    return InstanceErrors.ThereIsATreeOnARoad;
                if (GetHeight(val) > 0)
                    return InstanceErrors.ThereIsAARoadOnAMountain;
            }
        }

        // Buildings can't be isolated
        if (!AreAllBuildingsWithWeightConnected(newValues, manager, out cCells))
        {
            return InstanceErrors.YouCantLockBuildings;
        }

        // Can't have more walls than allowed
        if (manager.GetWallsCount() > manager.m_MainHouse.m_MaxWalls)
            return InstanceErrors.TooManyWalls;

        // The path check runs last, and its result becomes the overall result.
        return CheckPathMNandLP(newValues, manager, out path, manager.m_LandingPoint.m_BuildPosition.m_Key, manager.m_MainHouse.m_BuildPosition.m_Key);
    }
   
    /// <summary>
    /// Commits the working copy when there are pending edits and the checks pass. On failure the
    /// edits stay pending and the error is returned. With no edits it returns NoError and does
    /// nothing.
    /// </summary>
    public InstanceErrors ApplyUpdatesToTheOriginal()
    {
        if (AreThereAnyChanges())
        {
            List<int> path;
            // The connected cells from the check are kept for UpdateLandscapeAnswer.
            InstanceErrors err = CheckLandscapeQuality(m_MyCells, m_BuildingManager, out path, out m_LastConnectedCells);

            if (err != InstanceErrors.NoError)
                return err;

            // Copies values into the existing committed array instead of replacing it, so other
            // holders of that array see the commit.
            for (int i = 0; i < m_OriginalCells.Count; i++)
                m_OriginalCells[i].AsInt = m_MyCells[i].AsInt;

            // Energy left now becomes the baseline, so later reverts and energy updates count from
            // here.
            m_InitialEnergyCount = EnergyCount;
            m_JsonWithChanges.Clear();
            // Clears history and per-cell charges, because prices are now measured from the new
            // committed values.
            ClearStoryInfo();

            // Runs before the server request, so colliders match the committed landscape at once.
            m_BuildingManager.CreateCollidersForMountains(m_MyCells);
            m_BuildingManager.UpdateLandscapeOnClient(m_InitialEnergyCount, UpdateLandscapeAnswer);
            ResetEditor();

            return InstanceErrors.NoError;
        }
        return InstanceErrors.NoError;
    }
    /// <summary>
    /// Server callback. Isolated cells are marked only on success, but the GUI answer and the
    /// analytics event are sent in every case.
    /// </summary>
    void UpdateLandscapeAnswer(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            m_BuildingManager.MakeIsolatedCells(m_LastConnectedCells);
        }
        
        GUIEventManager.OnUpdateLandscapeAnswer(request.m_Status);

        AnalyticsEvents.LandscapeWasChanged(m_EnergyCount, m_BuildingManager.GetMainHouseLevel());

    }

    #endregion
    #region RevertCommands

    /// <summary>
    /// Discards pending edits. Reapplying the committed array restores cells, trees and the energy
    /// baseline. Then the mesh and normals are rebuilt and walls are recreated from the available
    /// cells.
    /// </summary>
    public void RevertEverything()
    {
        if (AreThereAnyChanges())
        {
            // Also resets EnergyCount to the baseline, which refunds the discarded edits.
            ApplyLandScapeJson(m_OriginalCells);

            m_JsonWithChanges.Clear();
            ClearStoryInfo();

            // Mesh data is uploaded again after the bulk cell changes.
            ApplyVertexData();
            RecalculateNormals();
            m_BuildingManager.CreateWalls(m_AvailableCells, false, 0);
            ResetEditor();
        }
    }
    int GetValueForIndex(int index)
    {
        return m_MyCells[index].AsInt;
    }
    /// <summary>
    /// Writes the working value and keeps m_JsonWithChanges minimal. An index is added when its
    /// value differs from the committed one and removed when it returns to it.
    /// </summary>
    void SetValueForIndex(int index, int value)
    {
        m_MyCells[index].AsInt = value;

        string str = index.ToString();
        // Example: committed 16 at index 7. Writing 48 stores "7" → 48, and writing 16 back
        // removes "7".
        if (m_OriginalCells[index].AsInt != value)
            m_JsonWithChanges[str].AsInt = value;
        else if (m_JsonWithChanges.ContainsKey(str))
            m_JsonWithChanges.Remove(str);
    }
    /// <summary>
    /// Re-encodes the hex from its live state: tree map, height, road, grid type and availability.
    /// If the code changed, it pushes an undo step unless an undo is running and then writes the
    /// working copy.
    /// </summary>
    void UpdateValueForHex(PointInfoSkirt hex, int price)
    {
        int index = m_HexKeysToOrder[hex.m_MyKey];
        int oldValue = GetValueForIndex(index);
        // Trees live only in m_TreesInHex, so a missing entry is encoded as 0.
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        int newValue = GetCodeForInfo(tree, hex.m_HexHeight, IsRoad(hex.m_MyKey), hex.m_GridType, IsHexAvailable(hex));
        if (oldValue != newValue)
        {
            if (!m_Undoing)
            {
                // At the limit the oldest step is removed first, so the history keeps the most
                // recent 200 steps.
                if (m_StoryInfo.Count >= StoryMaxSize)
                {
                    RemoveStory(0);
                }
                StoryInfo info;
                info.m_Hex = hex;
                info.m_PreviosValue = oldValue;
                info.m_NewValue = newValue;
                AddStoryInfo(info);
            }
            SetValueForIndex(index, newValue);
        }
    }
    #region UndoLike

    /// <summary>
    /// Sum of cell prices between two packed arrays of the same length, compared index by index.
    /// </summary>
    public static int GetTotalEnergyPrice(JSONArray oldValues, JSONArray newValues)
    {
        int val = 0;
        for (int i = 0; i < oldValues.Count; i++)
        {
            val += GetEnergyPrice(oldValues[i].AsInt, newValues[i].AsInt);
        }
        return val;
    }

    /// <summary>
    /// Prices a proposed value against the hex's committed value, not its current one, so the price
    /// is what the cell costs in total away from the last commit.
    /// </summary>
    int GetEnergyPrice(PointInfoSkirt hex, int newValue)
    {
        int index = m_HexKeysToOrder[hex.m_MyKey];
        return GetEnergyPrice(m_OriginalCells[index].AsInt, newValue);
    }
    /// <summary>
    /// The price is the absolute height difference plus one for each change of road, availability,
    /// grid type, or tree presence. Example: height 0 to 2 with a new road costs 3. Swapping one
    /// tree type for another costs 0.
    /// </summary>
    static int GetEnergyPrice(int oldValue, int newValue)
    {
        int val = 0;
        int h1 = GetHeight(oldValue);
        int h2 = GetHeight(newValue);
        val += Mathf.Abs(h1 - h2);

        bool r1 = GetRoad(oldValue);
        bool r2 = GetRoad(newValue);
        if (r1 != r2)
            val++;

        bool a1 = GetAvailability(oldValue);
        bool a2 = GetAvailability(newValue);
        if (a1 != a2)
            val++;

        GridType g1 = GetGridType(oldValue);
        GridType g2 = GetGridType(newValue);
        if (g1 != g2)
            val++;

        int t1 = GetTree(oldValue);
        int t2 = GetTree(newValue);
        // Only adding or removing a tree costs energy. A change between two non-zero types does
        // not.
        if (t1 == 0 && t2 != 0 || t1 != 0 && t2 == 0)
            val++;

        return val;
    }
    /// <summary>
    /// Undoes the newest step. It calls the Edit_* methods with the inverse change, so energy is
    /// refunded and the mesh is updated the usual way. Then it syncs the working copy, drops the
    /// step, and leaves edit mode once history is empty.
    /// </summary>
    public void UndoOperation()
    {
        if (m_StoryInfo.Count > 0)
        {
            StoryInfo info = m_StoryInfo[m_StoryInfo.Count - 1];
            int k = m_HexKeysToOrder[info.m_Hex.m_MyKey];
            int previous = info.m_PreviosValue;
            int newValue = info.m_NewValue;

            // While set, the UpdateValueForHex calls inside the Edit_* methods update values
            // without recording new steps.
            m_Undoing = true;
            if (newValue != GetValueForIndex(k))
            {
                Debug.LogError("Something wend wrong with undo for " + info.m_Hex.m_MyKey);
            }
            Errors err;

            // Height is restored first. Restoring a road needs height 0 or below, and the allowed
            // textures depend on height, so one height step that also removed a road or changed
            // texture can only be reversed in this order.
            int h1 = GetHeight(previous);
            int h2 = GetHeight(newValue);
            if (h1 != h2)
            {
                err = Edit_ChangeHeight(info.m_Hex, h1 - h2);
                if (err != Errors.None)
                {
                    Debug.LogError("Error in undoing Height " + err);
                }
            }

            bool r1 = GetRoad(previous);
            bool r2 = GetRoad(newValue);
            if (r1 != r2)
            {
                err = Edit_ChangeRoad(info.m_Hex);
                if (err != Errors.None)
                {
                    Debug.LogError("Error in undoing Road " + err);
                }
            }

            bool a1 = GetAvailability(previous);
            bool a2 = GetAvailability(newValue);
            if (a1 != a2)
            {
                err = Edit_ChangeAvailability(info.m_Hex);
                if (err != Errors.None)
                {
                    Debug.LogError("Error in undoing Road " + err);
                }
            }

            // Grid type is reset after height, because Edit_ChangeGridType checks the texture
            // against the restored height.
            GridType g1 = GetGridType(previous);
            GridType g2 = GetGridType(newValue);
            if (g1 != g2)
            {
                err = Edit_ChangeGridType(info.m_Hex, g1);
                if (err != Errors.None)
                {
                    Debug.LogError("Error in undoing Grid " + err);
                }
            }

            int t1 = GetTree(previous);
            int t2 = GetTree(newValue);
            if (t1 != t2)
            {
                err = Edit_Tree(info.m_Hex, t1);
                if (err != Errors.None)
                {
                    Debug.LogError("Error in undoing Tree " + err);
                }
            }

            // Brings the working copy in line with the hex after all the inverse edits, including
            // any case where no Edit_* call was needed.
            UpdateValueForHex(info.m_Hex, 0);

            RemoveStory(m_StoryInfo.Count - 1);
            m_Undoing = false;

            // Leaving edit mode once no edits remain allows building selection again.
            if (!AreThereAnyChanges())
                ResetEditor();
        }
    }
    
    #endregion
    #endregion
    #endregion
    #region Implementation
    #region Logic
    /// <summary>
    /// Results of an edit attempt. ClickWasMade shows any value other than None as a localized
    /// message.
    /// </summary>
    public enum Errors
    {
        None,
        CantUseThisTextureForMountain,
        CantUseThisTextureForValley,
        CantAddRoadOnMountain,
        ThisFeatureIsInDevelopment,
        TheMoutainIsTooHigh,
        CantAddRoadOnPentagon,
        CantAddRoadOnTree,
        CantPlaceTreeOnRoad,
        MaximumTreeTypeReached,
        NoEnoughEnergy,
        CantDoThatOnBuildings
    }

    /// <summary>
    /// A positive count larger than the current energy fails. A negative count always succeeds and
    /// adds energy back.
    /// </summary>
    bool TryToTakeEnergy(int count)
    {
        if (EnergyCount < count && count > 0)
        {
            return false;
        }
        else
        {
            EnergyCount -= count;
        }
        return true;
    }
    /// <summary>
    /// Charges only the difference between the proposed cell's total price and what the cell has
    /// already been charged. Example: raising height 0→1 takes 1, 1→2 takes 1 more, and lowering
    /// 2→1 refunds 1. On success it records the new total.
    /// </summary>
    Errors TryToTakeEnergy(PointInfoSkirt hex, int tree, int height, bool road, GridType type, bool available)
    {
        int codeForInfo = GetCodeForInfo(tree, height, road, type, available);
        int total = GetEnergyPrice(hex, codeForInfo);

        int value = total - m_EnergyPricePerCell[hex.m_MyKey];

        if (!TryToTakeEnergy(value))
        {
            return Errors.NoEnoughEnergy;
        }
        else
        {
            m_EnergyPricePerCell[hex.m_MyKey] = total;
        }
        return Errors.None;
    }

    /// <summary>
    /// Raises or lowers one cell by value, between 0 and MaxHeightAvailable. Energy is priced with
    /// no road and with the grid type chosen for the new height. A road on the cell is removed
    /// before the height animation, and tree placement is then refreshed.
    /// </summary>
    public Errors Edit_ChangeHeight(PointInfoSkirt hex, int value)
    {
        if (!m_BuildingManager.CanChangeLandscape(hex))
            return Errors.CantDoThatOnBuildings;
        
        // Example: at height 2, a raise of 1 gives 3, which is above 2 and is rejected.
        if (hex.m_HexHeight + value > MaxHeightAvailable)
        {
            return Errors.TheMoutainIsTooHigh;
        }
        // Lowering below 0 is refused.
        if (hex.m_HexHeight + value < 0)
        {
            return Errors.ThisFeatureIsInDevelopment;
        }
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        // Price is computed with road false, because any road is removed by the branch below.
        Errors err = TryToTakeEnergy(hex, tree, hex.m_HexHeight + value, false, GetGridTypeForHeight(hex.m_HexHeight + value), IsHexAvailable(hex));
        if (err != Errors.None)
        {
            return err;
        }
        // Road removal comes first, after energy has been taken, so the packed value recorded next
        // has no road.
        if (IsRoad(hex.m_MyKey))
        {
            ChangeRoad(hex, null, true);
        }
        ChangeHeightWithAnimation(hex, value);

        UpdateValueForHex(hex, Mathf.Abs(value));

        m_BuildingManager.ChangePosOnTree(hex);

        if (value > 0)
            PlanetAmbientSounds.PlayAddHillSound();
        else
            PlanetAmbientSounds.PlayRemoveHillSound();

        return Errors.None;
    }
    /// <summary>
    /// Toggles a road on the hex. It rejects raised cells, cells with fewer than six neighbours,
    /// and cells holding a tree, then charges energy and toggles.
    /// </summary>
    public Errors Edit_ChangeRoad(PointInfoSkirt hex)
    {
        if (hex.m_HexHeight > 0)
        {
            return Errors.CantAddRoadOnMountain;
        }
        if (hex.m_PointsCount < 6)
        {
            return Errors.CantAddRoadOnPentagon;
        }
        if (m_TreesInHex.ContainsKey(hex.m_MyKey))
        {
            return Errors.CantAddRoadOnTree;
        }
        // The tree check above returns early, so this lookup yields 0 for every hex that gets this
        // far.
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        Errors err = TryToTakeEnergy(hex, tree, hex.m_HexHeight, !IsRoad(hex), hex.m_GridType, IsHexAvailable(hex));
       
        if (err != Errors.None)
        {
            return err;
        }

        ChangeRoad(hex,null,true);
        UpdateValueForHex(hex, Energy_ChangeRoad);
        PlanetAmbientSounds.PlayAddRoadSound();
        return Errors.None;
    }

    /// <summary>
    /// Toggles whether the cell is available and mirrors the new state in the building manager.
    /// Cells the manager reports as connected to gates are refused.
    /// </summary>
    public Errors Edit_ChangeAvailability(PointInfoSkirt hex)
    {
        if (m_BuildingManager.IsCellConnectedToGates(hex.m_MyKey))
            return Errors.ThisFeatureIsInDevelopment;
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        Errors err = TryToTakeEnergy(hex, tree, hex.m_HexHeight, IsRoad(hex), hex.m_GridType, !IsHexAvailable(hex));

        if (err != Errors.None)
        {
            return err;
        }

        ChangePointAvailability(hex);

        if (!IsHexAvailable(hex))
            m_BuildingManager.RemoveAvailableCell(hex.m_MyKey, true);
        else
            m_BuildingManager.AddAvailableCell(hex.m_MyKey, true);
        

        PlanetAmbientSounds.PlayChangeAvailabilitySound();
        UpdateValueForHex(hex, Energy_ChangeRoad);
        return Errors.None;
    }

    /// <summary>
    /// Sets a texture on one cell. Cells at height 0 or below cannot take Sand, Mountain or
    /// Mountain2. Raised cells accept only Grass or Mountain.
    /// </summary>
    public Errors Edit_ChangeGridType(PointInfoSkirt hex, GridType gridType)
    {
        if (hex.m_HexHeight <= 0 && (gridType == GridType.Sand || gridType == GridType.Mountain || gridType == GridType.Mountain2))
        {
            return Errors.CantUseThisTextureForValley;
        }
        if (hex.m_HexHeight > 0 && (gridType != GridType.Grass && gridType != GridType.Mountain))
        {
            return Errors.CantUseThisTextureForMountain;
        }
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        Errors err = TryToTakeEnergy(hex, tree, hex.m_HexHeight, IsRoad(hex), gridType, IsHexAvailable(hex));

        if (err != Errors.None)
        {
            return err;
        }
        base.ChangeTexture(hex, gridType);
        UpdateValueForHex(hex, 1);

        PlanetAmbientSounds.PlayChangeTextureSound();
        return Errors.None;
    }
    /// <summary>
    /// Handles three cases. It removes an existing tree when tree is 0, swaps an existing tree for
    /// another type under the cap, or plants a tree on an empty cell after checks for buildings,
    /// cap and road. The same type, or 0 on an empty cell, does nothing and returns None.
    /// </summary>
    public Errors Edit_Tree(PointInfoSkirt hex, int tree)
    {
        if (m_TreesInHex.ContainsKey(hex.m_MyKey))
        {
            if (tree != m_TreesInHex[hex.m_MyKey])
            {
                if (tree == 0)
                {
                    // Removing a tree changes tree presence, so it is priced through the usual
                    // delta charge.
                    Errors err = TryToTakeEnergy(hex, tree, hex.m_HexHeight, IsRoad(hex), hex.m_GridType, IsHexAvailable(hex));
                    if (err != Errors.None)
                    {
                        return err;
                    }
                    m_CurrentTreesCountPerType[m_TreesInHex[hex.m_MyKey] - 1]--;
                    m_TreesInHex.Remove(hex.m_MyKey);
                    RemoveTreeModelFromHex(hex);

                    UpdateValueForHex(hex, Energy_ChangeTree);
                    PlanetAmbientSounds.PlayRemoveTreeSound();
                }
                else
                {
                    // A swap keeps the cell's tree presence, so its price does not change and no
                    // energy is charged. Only the per-type cap applies.
                    if (m_CurrentTreesCountPerType[tree - 1] >= MaxTreesEachType)
                        return Errors.MaximumTreeTypeReached;
                    m_CurrentTreesCountPerType[m_TreesInHex[hex.m_MyKey] - 1]--;
                    m_CurrentTreesCountPerType[tree - 1]++;
                    m_TreesInHex[hex.m_MyKey] = tree;
                    m_BuildingManager.ChangeEnvironmentTree(hex.m_MyKey, tree);
                    UpdateValueForHex(hex, 0);
                    PlanetAmbientSounds.PlayAddTreeSound();
                }
            }
        }
        else if(tree!=0)
        {
            // Checks run before energy is taken, so a refused planting costs nothing.
            if (!m_BuildingManager.CanChangeLandscape(hex))
                return Errors.CantDoThatOnBuildings;
            if (m_CurrentTreesCountPerType[tree - 1] >= MaxTreesEachType)
                return Errors.MaximumTreeTypeReached;
            if (IsRoad(hex))
                return Errors.CantPlaceTreeOnRoad;
            Errors err = TryToTakeEnergy(hex, tree, hex.m_HexHeight, IsRoad(hex), hex.m_GridType, IsHexAvailable(hex));

            if (err != Errors.None)
            {
                return err;
            }
            AddTreeModelToHex(hex, tree, true);
            m_TreesInHex.Add(hex.m_MyKey, tree);
            m_CurrentTreesCountPerType[tree - 1]++;

            UpdateValueForHex(hex, Energy_ChangeTree);
            PlanetAmbientSounds.PlayAddTreeSound();
        }
        return Errors.None;
    }
    #endregion
    #region Interface
    /// <summary>
    /// Tool modes. Count is used only as the loop bound in DrawGUI. LandscapeAlt is never stored
    /// and is turned into Landscape with the alternative-click flag.
    /// </summary>
    public enum EditMode
    {
        None,
        Landscape,
        LandscapeAlt,
        AddTree,
        RemoveTree,
        TextureSelection,
        Texture,
        Road,
        Availability,
        Count
    }
    private EditMode _EditMode;
    public EditMode m_EditMode
    {
        get { return _EditMode; }
        private set { _EditMode = value; }
    }
    /// <summary>
    /// Reports the modes that only select the alternative action.
    /// </summary>
    public static bool isBlockedOnPC(EditMode mode)
    {
        if (mode == EditMode.LandscapeAlt || mode == EditMode.RemoveTree)
            return true;
        return false;
    }
    GridType m_ActiveTexture;

    /// <summary>
    /// LandscapeAlt is stored as Landscape with m_AlternativeClick set, so later clicks lower
    /// cells. Any other mode clears the flag, and the GUI is always notified.
    /// </summary>
    public void ChangeMode(EditMode mode)
    {
        if (mode == EditMode.LandscapeAlt)
        {
            mode = EditMode.Landscape;
            m_AlternativeClick = true;
        }
        else
        {
            m_AlternativeClick = false;
        }
        m_EditMode = mode;
        GUIEventManager.OnHexGridEditModeChg(m_EditMode);
    }

    /// <summary>
    /// Drops the active tool. Update ignores input while the mode is None.
    /// </summary>
    public void ResetEditor()
    {
        ChangeMode(EditMode.None);
    }

    /// <summary>
    /// Choosing a texture also switches to Texture mode, so the next click applies it.
    /// </summary>
    public void ChangeActiveTexture(GridType gridType)
    {
        m_ActiveTexture = gridType;
        ChangeMode(EditMode.Texture);
    }

    /// <summary>
    /// Collider that clicks are raycast against. Update does nothing until it is set.
    /// </summary>
    Collider m_Collider;
    public void SetCollider(Collider collider)
    {
        m_Collider = collider;
    }

    /// <summary>
    /// When set, a click lowers a cell in Landscape mode or removes a tree in AddTree mode.
    /// </summary>
    bool m_AlternativeClick = false;
    /// <summary>
    /// Whether the current press began as a right click, so the alternative flag can be set on
    /// release and cleared afterwards.
    /// </summary>
    bool m_RightClickLast = false;

    /// <summary>
    /// Tap detection state: whether a press is active, when it began, the total pointer movement,
    /// and the last pointer position.
    /// </summary>
    bool m_TouchStarted;
    float m_StartTouchTime;
    Vector3 m_TotalDeltaMove;
    Vector3 m_LastTouchPosition;
    /// <summary>
    /// Raycasts the current mouse position against the grid collider, finds the closest hex, and
    /// sends it to the Edit_* method for the current mode. Any error is shown as a localized
    /// message.
    /// </summary>
    private void ClickWasMade(Vector3 mousePos)
    {
        Ray ray = CameraTracker.m_Camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (m_Collider.Raycast(ray, out hit, 9999))
        {
            // Only the grid's position is subtracted, so the hit point is relative to the grid
            // centre and not rotated into local space.
            Vector3 hitPoint = hit.point - this.m_Transform.position;

            HexGridSphere.BasePointInfo hexToEdit = GetClosestPoint(hitPoint, false);

            if (hexToEdit != null)
            {
                PointInfoSkirt hexToEditCasted = hexToEdit as PointInfoSkirt;

                Errors ret = Errors.None;
                switch (m_EditMode)
                {
                    case EditMode.Landscape:
                        if (m_AlternativeClick)
                            ret = Edit_ChangeHeight(hexToEditCasted, -1);
                        else
                            ret = Edit_ChangeHeight(hexToEditCasted, 1);
                        break;
                    case EditMode.Road:
                        ret = Edit_ChangeRoad(hexToEditCasted);
                        break;
                    case EditMode.Texture:
                        ret = Edit_ChangeGridType(hexToEditCasted, m_ActiveTexture);
                        break;
                    case EditMode.RemoveTree:
                        ret = Edit_Tree(hexToEditCasted, 0);
                        break;
                    case EditMode.AddTree:
                        // In AddTree mode an alternative click removes the tree. A normal click
                        // cycles an existing tree to the next type with room, or plants the first
                        // type with room.
                        if (m_AlternativeClick)
                        {
                            ret = Edit_Tree(hexToEditCasted, 0);
                        }
                        else
                        {
                            if (m_TreesInHex.ContainsKey(hexToEditCasted.m_MyKey))
                            {
                                int index = GetNextAvailableTree(m_TreesInHex[hexToEditCasted.m_MyKey]);
                                ret = Edit_Tree(hexToEditCasted, index);
                            }
                            else
                            {
                                ret = Edit_Tree(hexToEditCasted, GetNextAvailableTree());
                            }
                        }

                        break;
                    case EditMode.Availability:
                        ret = Edit_ChangeAvailability(hexToEditCasted);
                        break;
                }

                if (ret != Errors.None)
                {
                    GUIEventManager.OnMessageShow(LocalizationManager.GetEditErrorLocalization(ret), FENNOVO.GUICanvasMessage.Kind.Normal);
                }
            }
        }
    }
    /// <summary>
    /// Ends the current press. The alternative flag is cleared only when the press was a right
    /// click, so a flag set by ChangeMode for LandscapeAlt stays.
    /// </summary>
    void StopRightClicks()
    {
        m_TouchStarted = false;
        if (m_RightClickLast)
        {
            m_AlternativeClick = false;
            m_RightClickLast = false;
        }
    }
    /// <summary>
    /// Per-frame input handling. It skips input while the GUI is pressed or no tool is active, runs
    /// undo on Ctrl or Cmd with Z, and tracks presses so that only a short, nearly still press
    /// becomes a click on release.
    /// </summary>
    void Update()
    {
        if (FENNOVO.GUIManager.m_Instance != null && FENNOVO.GUIManager.m_Instance.isGUIPressed())
            return;

        if (m_EditMode == EditMode.None || m_Collider == null)
            return;

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand))
        {
            if (Input.GetKeyDown(KeyCode.Z))
                UndoOperation();
        }

        // A held right button counts only when there are no touches.
        bool currentRightClickDown = Input.touchCount == 0 && Input.GetMouseButton(1) ; // http://docs.unity3d.com/ScriptReference/Input-touchCount.html

        if (Input.GetMouseButton(0) || currentRightClickDown)
        {
            // The first frame of a press records its start time and position, and whether it began
            // as a right click.
            if (!m_TouchStarted)
            {
                m_TouchStarted = true;
                m_StartTouchTime = Time.realtimeSinceStartup;
                m_TotalDeltaMove = Vector3.zero;
                m_LastTouchPosition = Input.mousePosition;
                m_RightClickLast = currentRightClickDown;
            }
            else
            {
                Vector3 currPosition = Input.mousePosition;
                Vector3 deltaMove = currPosition - m_LastTouchPosition;
                m_TotalDeltaMove += deltaMove;
                m_LastTouchPosition = Input.mousePosition;
            }
        }
        else
        {
            // A release after a right press turns on the alternative action for this click.
            // StopRightClicks turns it off again afterwards.
            if (m_RightClickLast)
            {
                m_AlternativeClick = true;
            }
            // A click is a release within 0.3 seconds with total movement up to 1% of screen
            // width. On a 1920-pixel-wide screen that allows 19.2 pixels, so longer drags are
            // ignored.
            if (m_TouchStarted && Time.realtimeSinceStartup - m_StartTouchTime < 0.3f && m_TotalDeltaMove.magnitude / Screen.width <= 0.01f)
            {
                ClickWasMade(Input.mousePosition);
                StopRightClicks();
            }
            else
            {
                StopRightClicks();
            }
        }
    }
    /// <summary>
    /// Immediate-mode tool panel. It draws one button per mode except Texture, a 3×3 texture picker
    /// in TextureSelection mode, a title and hint for the current mode, and a buy-energy button
    /// when a main house and land lord exist.
    /// </summary>
    public void DrawGUI()
    {
        float w = 100f, h = 50f;
        Rect rect = new Rect(0, Screen.height / 4, w, h);
        for (int i = 0; i < (int)EditMode.Count; i++)
        {
            EditMode mode = (EditMode)i;
            if (mode == EditMode.Texture)
                continue;
            GUI.color = (mode == m_EditMode) ? Color.red : Color.white;
            // LandscapeAlt moves up one row and one column, so it sits to the right of the
            // Landscape button.
            if (mode == EditMode.LandscapeAlt)
            {
                rect.x += w;
                rect.y -= h;
            }
            else
                rect.x = 0;

            if (GUI.Button(rect, mode.ToString()))
            {
                ChangeMode(mode);
            }
            rect.y += h;
        }
        if (m_EditMode == EditMode.TextureSelection)
        {
            GUI.color = Color.white;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // The picker offers grid type values 0 to 8, row by row.
                    GridType t = (GridType)(i * 3 + j);
                    rect.x = (j + 1) * w;
                    rect.y = (i + 2) * h;
                    GUI.color = (t == m_ActiveTexture) ? Color.red : Color.white;

                    if (GUI.Button(rect, t.ToString()))
                    {
                        ChangeActiveTexture(t);
                    }
                }
            }
        }

        GUI.color = Color.white;
        string title = m_EditMode.ToString();
        string message;
        switch (m_EditMode)
        {
            case EditMode.Landscape:
                message = "Left click to raise a mountain, Right click to drop a mountain";
                break;
            case EditMode.TextureSelection:
                message = "Select Texture First";
                break;
            case EditMode.Texture:
                title += ": " + m_ActiveTexture.ToString();
                message = "Left click to change the Texture";
                break;
            case EditMode.Road:
                message = "Left click to add or remove a road";
                break;
            case EditMode.RemoveTree:
                message = "Left click to remove Environment";
                break;
            case EditMode.AddTree:
                message = "Left click to add Environment";
                break;
            default:
                message = "Select a tool on the left to start working";
                break;
        }
        rect.width = w * 4;
        rect.x = (Screen.width - rect.width) / 2;
        rect.y = 0;
        GUI.Label(rect, title);
        rect.y += h;
        GUI.Label(rect, message);
        rect.width = 2 * w;
        // With a button height of 50, this places the bottom row 100 pixels above the screen
        // bottom, and the buy button goes one row higher.
        rect.y = Screen.height - 2 * rect.height;
        rect.x += 2 * w;
        if (m_BuildingManager != null && m_BuildingManager.m_MainHouse != null && m_BuildingManager.m_MyGameManager.m_LandLord != null)
        {
            rect.y -= h;
            int energy = m_BuildingManager.GetEditorEnergyForPurchase();
            if (GUI.Button(rect, "Buy Energy: " + energy + " for " + CommonParameters.GetPlanetEditorInfo().GetPriceForEnergy(energy).GetCrystalsCountInPrice()))
            {
                m_BuildingManager.BuyEnergy();
            }
        }
    }

    #endregion
    #endregion
}
