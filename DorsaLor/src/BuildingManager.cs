/*
 * Runs one player planet on a hex sphere: a flag bitmask per cell, a registry of buildings by
 * instance id, border walls and gates around the player's area, trees and ground masks, the
 * building and upgrade steps, and builder and resource bookkeeping. Loading goes in a fixed order:
 * Initialize wires the grid and creates the cell flags, PreparePlanetFromJson stores the planet
 * JSON and waits for the grid, and GeneratePlanet leads through MeshWasGenerated to
 * ConstructMinesAndBuildings. That method runs PlaceBuildingsFromJson, which builds objects, marks
 * isolated cells, rebuilds walls and gates, restores construction state and adds colliders. Most
 * queries read the shared m_CellFlags, m_AvailableCells, the two wall dictionaries and
 * m_AllBuildings, so those must be filled before the other methods are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FENNOVO;
using SimpleJSONExt;
using DorsaLor.Info;
using DorsaLor.Shop;
using DorsaLor.Shop.Events;

//Менеджер захвата планеты,отвечает за контроль всего, что сделал игорок с землей
public class BuildingManager : MonoBehaviour
{
    /// <summary>
    /// First instance id handed to wall objects; CreateWallsObjects gives out consecutive ids from
    /// here upward, one per wall built, apart from the building ids requested from the game
    /// manager.
    /// </summary>
    private const ushort DefaultWallsStartInstanceId = 60000;

    private const int MaxObstaclesCount = 60;

    /// <summary>
    /// Only sets the starting capacity of m_AllBuildings; the dictionary still grows when more
    /// buildings are registered.
    /// </summary>
    private const int MaxBuildingsCount = 20;

    /// <summary>
    /// Signature of m_EventBuilderWasBoughtCallBackHandler, called with the builder total after a
    /// successful builder purchase response.
    /// </summary>
    public delegate void EventBuilderWasBoughtCallBackHandler(int count);

    /// <summary>
    /// Cell test used by the breadth-first search in GetClosestAvailableCell; it gets a cell key
    /// and this manager and returns true when the building type may stand there.
    /// </summary>
    public delegate bool CheckHexForConstruction(int key, BuildingManager manager);

    public delegate bool CellCheckEvent(int key);

    /// <summary>
    /// Listener signature for AddListenersForBuildersCount; the m_BuildersCount setter calls it
    /// with the new total on every assignment.
    /// </summary>
    public delegate void OnBuildersCountChangedEvent(int newAmount);

    public delegate void PlanetReadyCallback();

	private const int PlanetVersionWithGUI = 20;

	private const int PlanetVersionWithEditor = 30;

	public const int CurrentVersionOfThePlanet = 30;

    //Процент шанса появления деревьев
    private const float TreeChanceMultiplier = 0.3f;
    //Расстояние между деревьями
    public const int DistanceBetweenTrees = 2;

    /// <summary>
    /// Gives access to the landlord, request manager, arena manager, mob list and instance id
    /// counter; Initialize sets it, and nearly every method reads through it.
    /// </summary>
    public GameManager m_MyGameManager;

    /// <summary>
    /// Its m_PlanetRadius scales the edge and landing point positions; PrepareHexGrid copies the
    /// grid radius into it unless the grid is flat.
    /// </summary>
    public PhysicsManager m_Physics;

	/// <summary>
	/// Parent transform for walls, obstacles and environment trees; Awake creates it as a child
	/// named "AllWalls".
	/// </summary>
	public Transform m_Walls;

	/// <summary>
	/// Found by Initialize among the physics manager's children; every key-to-geometry lookup in
	/// this class goes through it.
	/// </summary>
	public HexGridSphereWithSkirts m_HexGrid;

    /// <summary>
    /// Border segments whose inner and outer cells are both roads, keyed by the segment's start
    /// vertex key; only the first segment seen for a key is stored, and CreateWalls clears it on
    /// each rebuild.
    /// </summary>
    protected Dictionary<int, WallInfo> m_HexForGates = new ConcurrentDictionary<int, WallInfo>();

    /// <summary>
    /// Border segments keyed by start vertex key. Each one is also stored in m_WallsToPoint under
    /// its end key, so the segment before one is m_WallsToPoint[info.m_FromKey] and the one after
    /// is m_WallsFromPoint[info.m_ToKey].
    /// </summary>
    protected Dictionary<int, WallInfo> m_WallsFromPoint = new ConcurrentDictionary<int, WallInfo>();

    /// <summary>
    /// Same WallInfo objects as m_WallsFromPoint, keyed by end vertex key; the two are always added
    /// and removed together in CheckWallBetweenPoints.
    /// </summary>
    protected Dictionary<int, WallInfo> m_WallsToPoint = new ConcurrentDictionary<int, WallInfo>();

    /// <summary>
    /// For each gate, the wall objects it hid; SetWallsForGates turns them back on before hiding a
    /// new set, so a moved gate does not leave gaps.
    /// </summary>
    private Dictionary<BuildingBase, List<GameObject>> m_WallsInTheGates = new ConcurrentDictionary<BuildingBase, List<GameObject>>();

    /// <summary>
    /// Bitmask of c_Cell* flags per cell key; CreateCells fills it with 0 for every hex. Reading or
    /// changing the flags of a key that is not in it throws KeyNotFoundException.
    /// </summary>
    protected Dictionary<int, int> m_CellFlags;

    /// <summary>
    /// Wall objects per team, indexed by the mob tag from GetTagByPosition minus one; sized by the
    /// arena team count on the first CreateWalls call.
    /// </summary>
    protected List<GameObject>[] m_WallsByTeams;

    /// <summary>
    /// Every BuildingWall built, so that CreateWalls can destroy them all before a rebuild.
    /// </summary>
    private List<BuildingWall> m_AllWalls = new List<BuildingWall>();

    /// <summary>
    /// X and Y scale of each wall holder; the Z scale is set from the segment length in
    /// CreateWallsObjects.
    /// </summary>
    protected const float WallsScale = 5f;

    public const ushort c_CellEmpty = 0;
    //не проходимая клетка
    public const ushort c_CellBlocked = 1;
    //Дорожка по планете, только для зданий захвата планеты
    public const ushort c_CellRoad = 2;
    //нельзя строить здание
    public const ushort c_CellBuilding = 4;
    //здания сидят по клеткам
    public const ushort c_CellTown = 8;

    /// <summary>
    /// Marks cells where a magic mine may stand; IsCellFreeToBuildMine needs this bit set and no
    /// exclusive bits.
    /// </summary>
    public const ushort c_CellMine = 16;

    /// <summary>
    /// Marks cells where a hero house may stand; IsCellFreeToBuildHeroHouse needs this bit set and
    /// no exclusive bits.
    /// </summary>
    public const ushort c_CellAltar = 32;
    //нельзя строить объект
    public const ushort c_CellObstacle = 64; 
    //Изолированная клетка, на которую нельзя поставить здание, или кристалл энергии

    public const ushort c_CellIsolated = 128;

    /// <summary>
    /// Union 1|4|16|32|64|128 = 245; a defensive building may go only where none of these bits is
    /// set, as IsCellFreeToBuildDefence checks.
    /// </summary>
    public const ushort c_DefenceBuilding = c_CellBlocked | c_CellBuilding | c_CellMine | c_CellAltar | c_CellObstacle | c_CellIsolated; 

    /// <summary>
    /// Union 64|4|1 = 69; any of these bits means something already takes the cell, which
    /// IsCellHasNoBuilding and the mine and altar checks test.
    /// </summary>
    public const ushort c_ExclusiveBuilding = c_CellObstacle | c_CellBuilding | c_CellBlocked; 
    
    /// <summary>
    /// Multicast listeners added through AddListenersForBuildersCount.
    /// </summary>
    private OnBuildersCountChangedEvent m_BuildersCountChanged;

    /// <summary>
    /// Starts at one; PlaceBuildingsFromJson also resets it to at least one from the JSON
    /// "builders" value.
    /// </summary>
    private int _BuildersCount = 1;

    /// <summary>
    /// World position of the selected building at its last SavePositionAsGood call.
    /// </summary>
    public Vector3 m_LastGoodBuildingPosition = Vector3.zero;

    /// <summary>
    /// Every magic mine made by ConstructBuildingInPosition; CollectMagicResources empties them in
    /// this order.
    /// </summary>
    public List<BuildingMine> m_Mines = new List<BuildingMine>();

    /// <summary>
    /// Per-cell record of the building, tree, walls, items and arena objects, keyed by hex key; the
    /// Add* helpers create an entry on first use.
    /// </summary>
    public Dictionary<int, ObjectsInCell> m_AllObjectsByKeys = new Dictionary<int, ObjectsInCell>();

    /// <summary>
    /// Buildings keyed by instance id; AddConstructedBuilding keeps the first building seen for an
    /// id, and DestroyBuilding and DestroyBuildingWall remove entries.
    /// </summary>
    protected Dictionary<ushort, BuildingBase> m_AllBuildings = new Dictionary<ushort, BuildingBase>(MaxBuildingsCount);

    /// <summary>
    /// Loaded planet data: "buildings", "landscape", "builders", "seed" and the "underConstruction"
    /// array that the construction methods edit in place.
    /// </summary>
    [NonSerialized]
    public JSONClass m_PlanetJson;

    /// <summary>
    /// Helper markers now shown on cells; HideAllHelpers gives them back to the prefab buffer and
    /// empties the list.
    /// </summary>
    public List<HexHelperCell> m_TownHelper = new List<HexHelperCell>();

    /// <summary>
    /// Receives the JSON keys of gate entries that PlaceBuildingsFromJson skips; the gates
    /// themselves are built by CreateGates.
    /// </summary>
    protected List<string> m_Gates = new List<string>();

    /// <summary>
    /// Set true at the end of ConstructMinesAndBuildings and read through IsPlanetReady.
    /// </summary>
    private bool m_IsPlanetReady;

    /// <summary>
    /// Gates built from JSON by the first CreateGates call; once it holds any, later calls only
    /// hide the walls again around these gates.
    /// </summary>
    private List<BuildingGate> m_ConstructedGates = new List<BuildingGate>();

    public OrientationCells[] m_OrientationCells;

    [NonSerialized]
    public short[] m_CurrentBuildingsCount;

    /// <summary>
    /// Builders now working; ApplyBuilderForBuilding and FreeBuilderFromBuilding change it through
    /// BusyBuildersCount so the GUI is told.
    /// </summary>
    private int m_BusyBuildersCount;

    /// <summary>
    /// Created once, in WaitForAllBuildingsToInit, when in planet building mode.
    /// </summary>
    public StoryCharacters m_StoryCharacters;

    [NonSerialized]
    public PAttackInfo m_AttackInfo;

    private const string StepsSand = "StepSand";

    private const string StepsGrass = "StepGrass";

    private const string StepsStones = "StepStones";

    private const string StepsDirt = "StepDirt";

    [NonSerialized]
    public Transform m_CellsPocket;

    public PlanetEnvironment m_PlanetEnvironment;

    /// <summary>
    /// Copy of the selected building's build position; it keeps its value after the selection is
    /// cleared.
    /// </summary>
    [NonSerialized]
    public BuildingPosition m_SelectedPosition;

    /// <summary>
    /// Backing field of m_SelectedBuilding; OnDestroy sets it to null directly, with no GUI event.
    /// </summary>
    private BaseObject _SelectedBuilding;

    /// <summary>
    /// Last main house made by ConstructBuildingInPosition; it is the start of the free-cell
    /// search, the source of the wall limit and one end of the landing path.
    /// </summary>
    [NonSerialized]
    public BuildingMainHouse m_MainHouse;

    /// <summary>
    /// Set either by PlaceLandingPoint or when a LandingPoint building is made from data.
    /// </summary>
    public LandingPoint m_LandingPoint;

    public BuildingMailBox m_MailBox;

    /// <summary>
    /// Set only when the main house is made while on the player's own planet.
    /// </summary>
    [NonSerialized]
    public int m_MyPlanetMainHouseId;

    /// <summary>
    /// The references below are set by ConstructBuildingInPosition whenever a building of the
    /// matching type is made, so each holds the latest one.
    /// </summary>
    public BuildingCreaturesPortal m_CreaturesPortal;

    public BuildingArenaPortal m_ArenaPortal;

    public BuildingHeroAltar m_HeroAltar;

    public BuildingRocket m_Rocket;

    public BuildingMineCore m_MagicCore;

    public Transform m_Transform;

    private static CheckHexForConstruction CheckHexForConstructionMainHouse;

    private static CheckHexForConstruction CheckHexForConstructionHome;

    private static CheckHexForConstruction CheckHexForConstructionMagicMine;

    private static CheckHexForConstruction CheckHexForConstructionMagicWall;

    private static CheckHexForConstruction CheckHexForConstructionDefenceTower;

    /// <summary>
    /// Keys of cells inside the player's area; a border wall is built wherever such a cell meets
    /// one not in the list. It is a list, so Contains searches it from start to end.
    /// </summary>
    private List<int> m_AvailableCells = new List<int>();

    public BuildingManager()
    {
    }

    /// <summary>
    /// Returns the live array, not a copy; it stays null until the first CreateWalls call.
    /// </summary>
    public List<GameObject>[] GetWallsByTeams()
    {
        return this.m_WallsByTeams;
    }

    /// <summary>
    /// Picks a pair of mask indices for the building type and paints it on the building's hex with
    /// ApplyNewMaskOnHex, using the building rotation. Road cells keep their own look, and the main
    /// house and gates get no mask. For example a House paints pair (0, 7) with Dirt and Sand.
    /// </summary>
    protected void PutMaskForBuilding(BuildingType type, BuildingPosition pos, bool updateInstantly = true)
    {
        // Road cells return before any mask is applied, and RemoveMaskFromPosition skips roads the
        // same way.
        if (m_HexGrid.IsRoad(pos.m_Key))
        {
            return;
        }
        int maskValue;
        int maskAdditionalValue;
        switch (type)
        {
            // These two types leave the ground under them unchanged.
            case BuildingType.MainHouse:
            case BuildingType.Gates:
            {
                return;
            }
            case BuildingType.House:
            {
                maskValue = 0;
                maskAdditionalValue = 7;
                break;
            }
            case BuildingType.HeroAltar:
            case BuildingType.MOBA_Tower:
            {
                maskValue = 0;
                maskAdditionalValue = 6;
                break;
            }
            // The two types here use StonesOnGrass as the main texture, so they apply their own
            // mask and return instead of reaching the shared Dirt call at the end.
            case BuildingType.AntimageHouse:
            {
                maskValue = 3;
                maskAdditionalValue = 2;
                this.m_HexGrid.ApplyNewMaskOnHex(pos.m_Key, maskValue, maskAdditionalValue, HexGridSphere.GridType.StonesOnGrass, HexGridSphere.GridType.Sand, pos.m_Rotation, updateInstantly);
                return;
            }
            case BuildingType.Market:
            {
                maskValue = 3;
                maskAdditionalValue = 3;
                this.m_HexGrid.ApplyNewMaskOnHex(pos.m_Key, maskValue, maskAdditionalValue, HexGridSphere.GridType.StonesOnGrass, HexGridSphere.GridType.Sand, pos.m_Rotation, updateInstantly);
                return;
            }
            case BuildingType.WaterHouse:
            {
                maskValue = 3;
                maskAdditionalValue = 0;
                break;
            }
            case BuildingType.FireHouse:
            {
                maskValue = 3;
                maskAdditionalValue = 1;
                break;
            }
            case BuildingType.EarthHouse:
            {
                maskValue = 4;
                maskAdditionalValue = 2;
                break;
            }
            case BuildingType.AirHouse:
            {
                maskValue = 4;
                maskAdditionalValue = 3;
                break;
            }
            case BuildingType.Mortair:
            case BuildingType.Laboratory:
            {
                maskValue = 0;
                maskAdditionalValue = 0;
                break;
            }
            case BuildingType.Rocket:
            {
                maskValue = 0;
                maskAdditionalValue = 5;
                break;
            }
            case BuildingType.ArenaPortal:
            case BuildingType.Team_Boss:
            {
                maskValue = 0;
                maskAdditionalValue = 4;
                break;
            }
            case BuildingType.CreaturesPortal:
            {
                maskValue = 0;
                maskAdditionalValue = 3;
                break;
            }
            case BuildingType.MagicMine:
            case BuildingType.Tower:
            case BuildingType.FrostTower:
            case BuildingType.MailBox:
            case BuildingType.PVP_Gold:
            case BuildingType.PVP_Platinum:
            case BuildingType.PVP_Champion:
            {
                maskValue = 0;
                maskAdditionalValue = 2;
                break;
            }
            case BuildingType.MagicCore:
            {
                maskValue = 0;
                maskAdditionalValue = 1;
                break;
            }
            default:
            {
                // Any type not listed gets the same pair as MagicCore.
                maskValue = 0;
                maskAdditionalValue = 1;
                break;
            }
        }
        // Shared call for every case that used break: Dirt as the main texture, Sand as the
        // second.
        this.m_HexGrid.ApplyNewMaskOnHex(pos.m_Key, maskValue, maskAdditionalValue, HexGridSphere.GridType.Dirt, HexGridSphere.GridType.Sand, pos.m_Rotation, updateInstantly);
    }

    /// <summary>
    /// A null building is ignored, so callers may pass the result of an as-cast.
    /// </summary>
    public void PutMaskForBuilding(BuildingBase building, bool updateInstantly = true)
    {
        if (building != null)
        {
            this.PutMaskForBuilding(building.m_BuildingType, building.m_BuildPosition, updateInstantly);
        }
    }

    /// <summary>
    /// Splits a 1-based group number into blocks of eight: group = 1 + (n-1)/8 and type = 7 -
    /// (n-1)%8. For n=1 that gives (1, 7), n=8 gives (1, 0) and n=9 gives (2, 7).
    /// </summary>
    protected void PutMaskForTheEnvGroup(BuildingPosition pos, int groupNum, bool updateInstantly = true)
    {
        int group = 1 + (groupNum - 1) / 8;
        int type = 7 - (groupNum - 1) % 8;
        this.m_HexGrid.ApplyNewMaskOnHex(pos.m_Key, group, type, HexGridSphere.GridType.Dirt, HexGridSphere.GridType.Sand, pos.m_Rotation, updateInstantly);
    }

    public void UpdateAllMasks()
    {
        this.m_HexGrid.UpdateAllMasks();
    }

    /// <summary>
    /// Mirrors the road guard in PutMaskForBuilding, so road masks are never removed.
    /// </summary>
    public void RemoveMaskFromPosition(BuildingPosition position)
    {
        if (!this.m_HexGrid.IsRoad(position.m_Key))
        {
            m_HexGrid.RemoveMaskFromHex(position.m_Key, position.m_Rotation);
        }
    }

    /// <summary>
    /// Scales the point's unit-sphere center by the grid radius; a null point gives the origin.
    /// </summary>
    public virtual Vector3 GetPosition(HexGridSphere.PointInfo point)
    {
        if (point == null)
        {
            return Vector3.zero;
        }
        return point.m_RealCenterPoint * this.m_HexGrid.m_PlanetRadius;
    }

    public Vector3 GetPosition(int key)
    {
        return this.GetPosition(this.m_HexGrid.GetHexForKey(key));
    }

    /// <summary>
    /// Length of the hex's first edge on the scaled planet divided by 3.5; a missing or non-skirt
    /// point gives 1. The tree methods use it as a uniform scale.
    /// </summary>
    public float GetHexSize(HexGridSphereWithSkirts.PointInfoSkirt point)
    {
        if (point == null)
        {
            return 1f;
        }
        return ((point.m_PointsAround[1] - point.m_PointsAround[0]).magnitude * this.m_HexGrid.m_PlanetRadius) / 3.5f;
    }

    public float GetHexSize(int key)
    {
        return this.GetHexSize(this.m_HexGrid.GetHexForKey(key) as HexGridSphereWithSkirts.PointInfoSkirt);
    }

    /// <summary>
    /// Returns the corner of the hex for the first neighbour that is in the town and free of
    /// exclusive flags; if none, the first town neighbour; if none either, corner 0. The neighbour
    /// index is used directly as the corner index, and the result is scaled by the physics radius.
    /// </summary>
    public Vector3 GetOpenEdgePosition(int key)
    {
        HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt = this.m_HexGrid.GetHexForKey(key) as HexGridSphereWithSkirts.PointInfoSkirt;
        if (pointInfoSkirt == null)
        {
            return Vector3.zero;
        }
        int edgeIndex = -1;
        for (int i = 0; i < pointInfoSkirt.m_PointsCount; i++)
        {
            if (this.IsCellHasNoBuilding(pointInfoSkirt.m_ConnectedHex[i]))
            {
                edgeIndex = i;
                break;
            }
        }
        if (edgeIndex == -1)
        {
            edgeIndex = 0;
            for (int j = 0; j < pointInfoSkirt.m_PointsCount; j++)
            {
                if (this.IsCellTown(pointInfoSkirt.m_ConnectedHex[j]))
                {
                    edgeIndex = j;
                    break;
                }
            }
        }
        return pointInfoSkirt.m_PointsAround[edgeIndex] * this.m_Physics.m_PlanetRadius;
    }

    /// <summary>
    /// r is reduced modulo the corner count, so r=7 on a hexagon gives corner 1; r must not be
    /// negative, since C# % keeps the sign.
    /// </summary>
    public Vector3 GetEdgePosition(int key, int r = 0)
    {
        HexGridSphere.PointInfo pointInfo = this.m_HexGrid.GetHexForKey(key);
        if (pointInfo == null)
        {
            return Vector3.zero;
        }
        r = r % pointInfo.m_PointsCount;
        return pointInfo.m_PointsAround[r] * this.m_Physics.m_PlanetRadius;
    }

    public HexGridSphere.BasePointInfo GetClosestPoint(Vector3 position)
    {
        return this.m_HexGrid.GetClosestPoint(position, false);
    }

    /// <summary>
    /// Turns a forward vector into a sector index: the signed angle from the direction toward
    /// corner 3, projected onto the surface, is divided by 360/corners. On a hexagon, 130 degrees
    /// gives 2.17, which becomes sector 2.
    /// </summary>
    public byte GetRotation(int key, Vector3 forward)
    {
        HexGridSphere.PointInfo point = this.m_HexGrid.GetHexForKey(key);
        Vector3 lookVectorProjection = PhysicsManager.GetLookVectorProjection((point.m_PointsAround[3] - point.m_RealCenterPoint), point.m_NormalPoint);
        float sector = Vector3.SignedAngle(lookVectorProjection, forward, point.m_NormalPoint) / (360f / (float)point.m_PointsCount);
        // A negative angle is moved up by a full turn: -50 degrees gives -0.83, plus 6 is 5.17,
        // which becomes sector 5.
        if (sector < 0f)
        {
            return (byte)(sector + (float)point.m_PointsCount);
        }
        return (byte)(((int)sector) % point.m_PointsCount);
    }

    /// <summary>
    /// Reduces rotation in place modulo the corner count, then faces the midpoint of the edge from
    /// corner rotation to the next corner, wrapping to 0 after the last. On a hexagon, rotation 8
    /// becomes 2 and faces the midpoint of corners 2 and 3.
    /// </summary>
    public Quaternion GetRotation(int key, ref byte rotation)
    {
        HexGridSphere.PointInfo pointInfo = this.m_HexGrid.GetHexForKey(key);
        byte pointsCount = (byte)pointInfo.m_PointsCount;
        rotation = (byte)(rotation % pointsCount);
        return Quaternion.LookRotation(PhysicsManager.GetLookVectorProjection((((pointInfo.m_PointsAround[rotation] + pointInfo.m_PointsAround[(rotation < pointsCount - 1 ? rotation + 1 : 0)]) / 2f) - pointInfo.m_RealCenterPoint), pointInfo.m_NormalPoint), this.m_HexGrid.GetVectorUp(pointInfo.m_CenterPoint));
    }

    /// <summary>
    /// Passes the grid to the shared hex helper, which draws the placement marker; good selects the
    /// valid or invalid look.
    /// </summary>
    public void ApplyHex(HexGridSphereWithSkirts.PointInfoSkirt point, bool good)
    {
        HexHelperMain.m_Instance.ApplyHex(m_HexGrid, point, good);
    }

	public static bool IsHeroHouse(BuildingType bType)
	{
	    switch (bType)
		{
			case BuildingType.AntimageHouse:
			case BuildingType.FireHouse:
			case BuildingType.WaterHouse:
			case BuildingType.EarthHouse:
			case BuildingType.AirHouse:
			{
				return true;
			}
			default:
			{
				return false;
			}
		}
	}
    //Передать true, если это одиночное здание, иначе false
    public static bool isSingleHouse(BuildingType bType)
    {
        // Single houses are the two portals, the main house, the mailbox, the PVP and seasonal
        // decoration types, and every hero house.
        return (bType == BuildingType.ArenaPortal || bType == BuildingType.CreaturesPortal || bType == BuildingType.MainHouse || bType == BuildingType.Env_Christmas1 || bType == BuildingType.Env_Christmas2 || bType == BuildingType.PVP_Champion || bType == BuildingType.PVP_Gold || bType == BuildingType.PVP_Platinum || bType == BuildingType.Env_Halloween1 || bType == BuildingType.Env_Halloween2 || bType == BuildingType.MailBox || BuildingManager.IsHeroHouse(bType));
    }

	/// <summary>
	/// Null info gives false; otherwise the building is allowed unless it needs an achievement the
	/// landlord has not completed.
	/// </summary>
	public bool AllowAddAchievementBuilding(BuildingsInfo.BuildingInfoCommon infoCommon)
	{
        if (infoCommon == null)
        {
            return false;
        }
        bool achievementNeeded = infoCommon.HasAchievement();
        if (achievementNeeded)
        {
            //Получаем по таргету достижения, которое стоит на этом здании и сравниваем, открыто ли у игрока достижение
            return m_MyGameManager.m_LandLord.PlayerAchievements.IsAchievementComplete(infoCommon.GetAchievementId());
        }
        return true;
	}

    /// <summary>
    /// Null info gives false; a building tied to an event is allowed only while that event exists
    /// and is active.
    /// </summary>
    public bool AllowAddEventBuilding(BuildingsInfo.BuildingInfoCommon infoCommon)
    {
        if (infoCommon == null)
        {
            return false;
        }
        bool hasEvent = infoCommon.HasEvent();
        if (hasEvent)
        {
            DorsaLor.Shop.Events.EventInfo sEvent = EventsManager.GetEvent(infoCommon.m_EventName);
            return sEvent != null && sEvent.IsActive();
        }
        return true;
    }

    //Только эти три типа можно ставить где угодно, а остальные обязательно на дороге!
    public static bool CanBeBuiltAnywhere(BuildingType type)
	{
	    // Same three types as IsDefensiveBuilding.
	    return IsDefensiveBuilding(type);
	}

	public static bool IsDefensiveBuilding(BuildingType bType)
	{
		switch (bType)
		{
			case BuildingType.Tower:
			case BuildingType.Mortair:
			case BuildingType.FrostTower:
			{
				return true;
			}
			default:
			{
				return false;
			}
		}
	}

    public virtual void CreateEnvironment() { }

    public virtual void PrepareForReuse() { }

    /// <summary>
    /// Calls RessurectObject on every registered building, so all of them come back at once.
    /// </summary>
    public virtual void ResetParameters()
    {
        foreach (var kvp in m_AllBuildings)
        {
            kvp.Value.RessurectObject(100, false, false);
        }
    }

    /// <summary>
    /// A gate fits only where cell k is inside the player's area and the forward cell kf is outside
    /// it.
    /// </summary>
    public bool IsPositionForGaterAppropriate(int k, int kf)
    {
        return IsHexAvailable(k) && !IsHexAvailable(kf);
    }
    //Вызывает другой метод с тем же названием(GetPositionForGates) и с параметрами k, kf, info, который возвращает позицию (Position)
    public BuildingPosition GetPositionForGates(int k, int kf)
    {
        WallInfo info;
        return this.GetPositionForGates(k, kf, out info);
    }

    /// <summary>
    /// Searches m_WallsFromPoint for the segment with inner cell k and outer cell kf. The gate
    /// spans that segment plus the ones before and after it. It stands at the midpoint between the
    /// previous segment's start and the next segment's end, faces along that line, and uses its own
    /// radial position as up. With no match, info is null and a default position is returned.
    /// </summary>
    private BuildingPosition GetPositionForGates(int k, int kf, out WallInfo info)
    {
        foreach (KeyValuePair<int, WallInfo> keyValuePair in this.m_WallsFromPoint)
        {
            info = keyValuePair.Value;
            if (info.m_CellKey == k && info.m_CellKeyForward == kf)
            {
                // Both neighbour lookups use the indexer, so the border must continue on both
                // sides of the matched segment or a KeyNotFoundException is thrown.
                WallInfo toInfo = this.m_WallsToPoint[info.m_FromKey];
                WallInfo fromInfo = this.m_WallsFromPoint[info.m_ToKey];
                Vector3 gatePosition = ((toInfo.m_FromPoint + fromInfo.m_ToPoint) / 2f) * this.m_Physics.m_PlanetRadius;
                return new BuildingPosition(gatePosition, Quaternion.LookRotation(fromInfo.m_ToPoint - toInfo.m_FromPoint, gatePosition), info.m_CellKey);
            }
        }
        info = null;
        return new BuildingPosition();
    }
    //Получает ближайший WallInfo к текущему, так, чтобы расстояние между ними было меньше остального
    private WallInfo GetClosetWall(HexGridSphere.PointInfo point, Vector3 pos)
    {
        // Keeps the segment of this cell whose scaled center has the smallest squared distance to
        // pos; a cell with no segments gives null. Each segment is stored under its inner cell, so
        // only sides facing outward are found.
        float posToCenter = float.MaxValue;
        WallInfo resultInfo = null;
        foreach (KeyValuePair<int, WallInfo> keyValuePair in this.m_WallsFromPoint)
        {
            WallInfo info = keyValuePair.Value;
            if (info.m_CellKey != point.m_MyKey)
            {
                continue;
            }
            Vector3 mPosition = info.m_CenterPoint - pos;
            float currPosToCenter = mPosition.sqrMagnitude;
            if (currPosToCenter >= posToCenter)
            {
                continue;
            }
            posToCenter = currPosToCenter;
            resultInfo = info;
        }
        return resultInfo;
    }

    /// <summary>
    /// Moves a gate to the border segment nearest pos. A cell outside the area is first swapped for
    /// the closest available cell. The move is refused if any of the three segments it would cover
    /// is hidden but not by this gate, so two gates never share walls.
    /// </summary>
    public void MoveGate(BuildingGate gates, HexGridSphere.PointInfo point, Vector3 pos)
    {
        if (!IsHexAvailable(point.m_MyKey))
        {
            point = m_HexGrid.GetClosestAvailableCell(point) as HexGridSphere.PointInfo;
        }
        WallInfo info;
        info = GetClosetWall(point, pos);
        if (info != null)
        {
            List<GameObject> walls;
            // Throws unless this gate was earlier passed to SetWallsForGates; the null checks
            // below only cover a stored null list.
            walls = m_WallsInTheGates[gates];
            if (!info.m_Wall.activeSelf)
            {
                if (walls == null || !walls.Contains(info.m_Wall))
                {
                    return;
                }
            }

            WallInfo tWallEdgeInfo;
            tWallEdgeInfo = m_WallsToPoint[info.m_FromKey];
            if (!tWallEdgeInfo.m_Wall.activeSelf)
            {
                if (walls == null || !walls.Contains(tWallEdgeInfo.m_Wall))
                {
                    return;
                }
            }

            WallInfo fWallEdgeInfo;
            fWallEdgeInfo = m_WallsFromPoint[info.m_ToKey];
            if (!fWallEdgeInfo.m_Wall.activeSelf)
            {
                if (walls == null || !walls.Contains(fWallEdgeInfo.m_Wall))
                {
                    return;
                }
            }

            // The out argument is overwritten with the segment found again by its cell pair, and
            // that segment then decides the hidden walls.
            gates.m_BuildPosition = GetPositionForGates(info.m_CellKey, info.m_CellKeyForward, out info);
            gates.m_ForwardKey = info.m_CellKeyForward;
            gates.ApplyOrientation();
            SetWallsForGates(gates, info);
        }
    }

    /// <summary>
    /// Returns false, so every IsOptimizedPlanetContent guard in this class lets the visual objects
    /// be made.
    /// </summary>
    public bool IsOptimizedPlanetContent()
    {
        return false;
    }

    /// <summary>
    /// Shows the walls this gate hid before, empties its list, then hides the matched segment and
    /// the ones before and after it, recording each wall. A gate seen for the first time gets a new
    /// list.
    /// </summary>
    private void SetWallsForGates(BuildingBase gates, WallInfo info)
    {
        if (this.IsOptimizedPlanetContent())
        {
            return;
        }
        List<GameObject> list;
        if (this.m_WallsInTheGates.ContainsKey(gates))
        {
            list = this.m_WallsInTheGates[gates];
            for (int i = 0; i < list.Count; i++)
            {
                list[i].SetActive(true);
            }
            list.Clear();
        }
        else
        {
            list = new List<GameObject>();
            this.m_WallsInTheGates.Add(gates, list);
        }
        // These lookups need the segments on both sides of info to exist, as in
        // GetPositionForGates.
        WallInfo item = this.m_WallsToPoint[info.m_FromKey];
        WallInfo wallInfo = this.m_WallsFromPoint[info.m_ToKey];
        if (info.m_Wall != null)
        {
            list.Add(info.m_Wall);
            info.m_Wall.SetActive(false);
        }
        if (item.m_Wall != null)
        {
            list.Add(item.m_Wall);
            item.m_Wall.SetActive(false);
        }
        if (wallInfo.m_Wall != null)
        {
            list.Add(wallInfo.m_Wall);
            wallInfo.m_Wall.SetActive(false);
        }
    }

    /// <summary>
    /// The first call builds every gate in the JSON: the entry's "x" is the inner cell, "r" the
    /// outer cell and "l" the level. Entries with no matching border segment are skipped. Later
    /// calls, after walls are rebuilt, only hide the walls around the gates already built.
    /// </summary>
    protected virtual void CreateGates(int buildingsLevel = 0)
    {
        Dictionary<string, JSONNode> dictionary = this.m_PlanetJson["buildings"].AsObject.GetDictionary();
        if (this.m_ConstructedGates.Count == 0)
        {
            BuildingsInfo.BuildingInfoCommon infoForLevel;
            string str = BuildingType.Gates.ToString();
            foreach (KeyValuePair<string, JSONNode> valuePair in dictionary)
            {
                if (!string.Equals((string)valuePair.Value["type"], str))
                {
                    continue;
                }
                WallInfo wallInfo;
                BuildingPosition buildingPosition = this.GetPositionForGates(valuePair.Value["x"].AsInt, valuePair.Value["r"].AsInt, out wallInfo);
                if (wallInfo == null)
                {
                    continue;
                }
                infoForLevel = BuildingsInfo.GetInfoForLevel(BuildingType.Gates, valuePair.Value["l"].AsInt);
                // The JSON key becomes the instance id; fromServer is true, so no free builder is
                // needed.
                BuildingGate building = this.ConstructBuildingInPosition(infoForLevel, buildingPosition, ushort.Parse(valuePair.Key), true) as BuildingGate;
                building.m_ForwardKey = valuePair.Value["r"].AsInt;
                this.m_ConstructedGates.Add(building);
                // Queued only while m_LoadInfoForBuildings exists, which is during
                // PlaceBuildingsFromJson; later calls add nothing.
                this.AddBuildingToLoadInfoLater(building, valuePair.Value);
                this.SetWallsForGates(building, wallInfo);
            }
        }
        else
        {
            for (int i = 0; i < this.m_ConstructedGates.Count; i++)
            {
                WallInfo wallInfo1;
                this.GetPositionForGates(this.m_ConstructedGates[i].m_BuildPosition.m_Key, this.m_ConstructedGates[i].m_ForwardKey, out wallInfo1);
                if (wallInfo1 != null)
                {
                    this.SetWallsForGates(this.m_ConstructedGates[i], wallInfo1);
                }
            }
            return;
        }
    }

    public virtual void CheckInstanceIds() { }

    /// <summary>
    /// Destroys every mob in the game manager's mob list.
    /// </summary>
    public virtual void RemoveObjectsWithReuse()
    {
        foreach (var kvp in m_MyGameManager.m_AllMobs)
        {
            kvp.Value.DestroyObject();
        }
    }

    /// <summary>
    /// Team for a wall at the given position; this class puts every wall on Team1, so all go into
    /// list index 0.
    /// </summary>
    protected virtual BaseObject.MobTag GetTagByPosition(Vector3 pos)
    {
        return BaseObject.MobTag.Team1;
    }

    protected virtual void PreWallsLogic(int level){ }

    protected virtual int GetWallsLevel()
    {
        return 1;
    }

    /// <summary>
    /// Creates a wall object for each border segment, in sorted key order so that ids and the
    /// cut-off are the same from run to run. The game manager's instance counter is read first and
    /// written back at the end, so making walls leaves it unchanged.
    /// </summary>
    protected virtual void CreateWallsObjects()
    {
        int m_CountOfBuilded = 0;
        // No limit while the editable grid has unsaved changes or there is no main house;
        // otherwise the main house's m_MaxWalls. The grid must be a HexGridEditable, or the cast
        // gives null and this line throws.
        int maxCount = (m_HexGrid as HexGridEditable).AreThereAnyChanges() ? int.MaxValue : m_MainHouse == null ? int.MaxValue : m_MainHouse.m_MaxWalls;
        ushort m_WallInstanceId = DefaultWallsStartInstanceId;
        List<int> keys = m_WallsFromPoint.Keys.ToList();
        keys.Sort();
        ushort counter = m_MyGameManager.GetInstanceCount();
        for (int i = 0; i < keys.Count; ++i)
        {
            WallInfo info = m_WallsFromPoint[keys[i]];
            int buildingsLevel = GetWallsLevel();
            Vector3 center = info.m_CenterPoint;

            // The holder's Z scale is the chord length plus 0.012, times the radius; with radius
            // 100 and a chord of 0.02 that is 3.2.
            BuildingWall wall = ConstructBuildingWall(buildingsLevel, center, Quaternion.LookRotation(
                info.m_ToPoint - info.m_FromPoint, m_HexGrid.GetVectorUp(center)), new Vector3(WallsScale, WallsScale,
                ((info.m_ToPoint - info.m_FromPoint).magnitude + 0.012f) * m_HexGrid.m_PlanetRadius), m_WallInstanceId++, m_Walls);
            info.m_Wall = wall.gameObject;
            // Mob tags start at 1, so Team1 goes into list 0.
            m_WallsByTeams[(int)GetTagByPosition(center) - 1].Add(wall.gameObject);
            m_AllWalls.Add(wall);
            ++m_CountOfBuilded;
            // After the limit, the remaining segments keep m_Wall null; gates and tracing treat
            // them as wall-less.
            if (maxCount <= m_CountOfBuilded)
            {
                break;
            }
        }
        m_MyGameManager.SetInstanceCount(counter);
    }

    /// <summary>
    /// Rebuilds the whole border for the given cells: old wall objects are destroyed, all segment
    /// maps emptied, segments found for each cell, wall objects built and traced, and gates built
    /// or moved again. The per-team lists are made once and then only cleared.
    /// </summary>
    public void CreateWalls(List<int> cells, bool updateGates = true, int buildingsLevel = 0)
    {
        if (m_WallsByTeams == null)
        {
            // First call: one list per arena team.
            m_WallsByTeams = new List<GameObject>[m_MyGameManager.m_ArenaManager.m_TeamsCount];
            for (int i = 0; i < m_WallsByTeams.Length; ++i)
            {
                m_WallsByTeams[i] = new List<GameObject>();
            }
        }
        else
        {
            for (int k = 0; k < m_WallsByTeams.Length; ++k)
            {
                m_WallsByTeams[k].Clear();
            }
            for (int k = 0; k < m_AllWalls.Count; ++k)
            {
                DestroyBuildingWall(m_AllWalls[k]);
            }
            m_AllWalls.Clear();
        }
        // All segment maps are emptied before the scan, so nothing from the previous border is
        // kept.
        m_HexForGates.Clear();
        ClearWallFromPoint();
        m_WallsToPoint.Clear();
        m_WallsInTheGates.Clear();
        for (int i = 0; i < cells.Count; ++i)
        {
            HexGridSphere.PointInfo point = m_HexGrid.GetHexForKey(cells[i]);
            if (point == null)
            {
                continue;
            }
            // Cells missing from the grid were skipped above; the rest are scanned corner by
            // corner for border edges.
            CreateOrDestroyWall(point as HexGridSphereWithSkirts.PointInfoSkirt, cells);
        }
        // Subclass hook that runs after the segments are known and before any wall object exists.
        PreWallsLogic(buildingsLevel);
        if (!IsOptimizedPlanetContent())
        {
            CreateWallsObjects();
            // Each segment is also stored in the ObjectsInCell entry of its inner cell.
            foreach (KeyValuePair<int, WallInfo> value in m_WallsFromPoint)
            {
                AddWallForTrace(value.Value);
            }
        }
        CreateGates(buildingsLevel);
    }

    /// <summary>
    /// For each corner of the cell, walks the hexes around that corner in order. Wherever two
    /// neighbouring hexes differ in membership, one border edge is found. Its far corner comes from
    /// hex i's corner list at m_PointIndex - 1. The segment is turned so that it starts on the side
    /// where the inside cell is m_CellKey.
    /// </summary>
    private void CreateOrDestroyWall(HexGridSphereWithSkirts.PointInfoSkirt sk, List<int> cells)
    {
        HexGridSphereWithSkirts m_SqHexGrid = m_HexGrid;
        for (int j = 0; j < sk.m_PointsCount; j++)
        {
            int pointKey = sk.m_PointsKeys[j];
            HexGridSphereWithSkirts.HexNeighbours hexTiangle = m_SqHexGrid.GetHexTiangle(pointKey);
            for (int i = 0; i < hexTiangle.m_List.Count; i++)
            {
                int nextIndex = (i + 1) % hexTiangle.m_List.Count;
                int prevPointIndex = hexTiangle.m_List[i].m_PointIndex - 1;
                // Wraps corner index -1 to the last corner; on a hexagon, index 0 becomes 5.
                if (prevPointIndex < 0)
                {
                    prevPointIndex += hexTiangle.m_List[i].m_Point.m_PointsCount;
                }
                HexGridSphereWithSkirts.HexNeighbours hexTiangle2 = m_SqHexGrid.GetHexTiangle(hexTiangle.m_List[i].m_Point.m_PointsKeys[prevPointIndex]);
                Vector3 centerPoint2 = hexTiangle2.m_CenterPoint;
                int cellKey = hexTiangle.m_List[i].m_Point.m_MyKey;
                int nextCellKey = hexTiangle.m_List[nextIndex].m_Point.m_MyKey;
                bool cell1 = cells.Contains(cellKey);
                bool cell2 = cells.Contains(nextCellKey);
                // Only an edge between a cell inside the area and one outside is part of the
                // border.
                if (cell1 != cell2)
                {
                    bool cellRoad = IsCellRoad(cellKey);
                    bool cellRoad2 = IsCellRoad(nextCellKey);
                    // An edge with roads on both sides is also recorded as a gate candidate, keyed
                    // by its start corner.
                    if (cellRoad && cellRoad2)
                    {
                        WallInfo wallInfo = new WallInfo();
                        wallInfo.m_Wall = null;
                        if (cell1)
                        {
                            wallInfo.m_FromKey = hexTiangle.m_MyKey;
                            wallInfo.m_ToKey = hexTiangle2.m_MyKey;
                            wallInfo.m_FromPoint = hexTiangle.m_CenterPoint;
                            wallInfo.m_ToPoint = centerPoint2;
                            wallInfo.m_CellKey = cellKey;
                            wallInfo.m_CellKeyForward = nextCellKey;
                        }
                        else
                        {
                            wallInfo.m_FromKey = hexTiangle2.m_MyKey;
                            wallInfo.m_ToKey = hexTiangle.m_MyKey;
                            wallInfo.m_FromPoint = centerPoint2;
                            wallInfo.m_ToPoint = hexTiangle.m_CenterPoint;
                            wallInfo.m_CellKey = nextCellKey;
                            wallInfo.m_CellKeyForward = cellKey;
                        }
                        if (!this.m_HexForGates.ContainsKey(wallInfo.m_FromKey))
                        {
                            this.m_HexForGates.Add(wallInfo.m_FromKey, wallInfo);
                        }
                    }
                    // Both branches pass true; CheckWallBetweenPoints ignores a start corner
                    // already stored, so an edge seen from several corners or cells is recorded
                    // once.
                    if (cell1)
                    {
                        CheckWallBetweenPoints(true, hexTiangle.m_MyKey, hexTiangle2.m_MyKey, hexTiangle.m_CenterPoint, centerPoint2, cellKey, nextCellKey);
                    }
                    else
                    {
                        CheckWallBetweenPoints(true, hexTiangle2.m_MyKey, hexTiangle.m_MyKey, centerPoint2, hexTiangle.m_CenterPoint, nextCellKey, cellKey);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts border segments, not wall objects, which may be capped lower in CreateWallsObjects.
    /// </summary>
    public int GetWallsCount()
    {
        return m_WallsFromPoint.Count;
    }

    /// <summary>
    /// All three m_WallsFromPoint edits tell the GUI that the wall count changed.
    /// </summary>
    private void AddWallFromPoint(int key, WallInfo info)
    {
        m_WallsFromPoint.Add(key, info);
        GUIEventManager.OnWallCountChg();
    }
    
    private void RemoveWallFromPoint(int  key)
    {
        m_WallsFromPoint.Remove(key);
        GUIEventManager.OnWallCountChg();
    }
    
    private void ClearWallFromPoint()
    {
        m_WallsFromPoint.Clear();
        GUIEventManager.OnWallCountChg();
    }

    /// <summary>
    /// With available set, it adds a segment for a start corner not yet stored, putting its center
    /// at the scaled midpoint of the two corners and filing it in both maps. Otherwise it releases
    /// the wall prefab of the stored segment and removes it from both maps.
    /// </summary>
    private void CheckWallBetweenPoints(bool available, int fromKey, int toKey,
        Vector3 point1,
        Vector3 point2, int inCell, int outCell)
    {
        if (available)
        {
            if (!this.m_WallsFromPoint.ContainsKey(fromKey))
            {
                WallInfo wallInfo = new WallInfo();
                wallInfo.m_Wall = null;
                wallInfo.m_FromKey = fromKey;
                wallInfo.m_ToKey = toKey;
                wallInfo.m_FromPoint = point1;
                wallInfo.m_ToPoint = point2;
                wallInfo.m_CellKey = inCell;
                wallInfo.m_CellKeyForward = outCell;
                wallInfo.m_CenterPoint = ((point1 + point2) / 2f)*this.m_HexGrid.m_PlanetRadius;
                AddWallFromPoint(fromKey, wallInfo);
                this.m_WallsToPoint.Add(toKey, wallInfo);
            }
        }
        else if (this.m_WallsFromPoint.ContainsKey(fromKey))
        {
            if (this.m_WallsFromPoint[fromKey].m_Wall != null)
            {
                PrefabsBuffer.LetPrefabGo(this.m_WallsFromPoint[fromKey].m_Wall, null, false);
            }
            RemoveWallFromPoint(fromKey);
            this.m_WallsToPoint.Remove(toKey);
        }
    }

    /// <summary>
    /// Listeners are only added; this class gives no way to remove them.
    /// </summary>
    public void AddListenersForBuildersCount(OnBuildersCountChangedEvent ev)
    {
        m_BuildersCountChanged += ev;
    }

    /// <summary>
    /// Each assignment, even to the same value, calls the listeners and
    /// GUIEventManager.OnBuilderChange; m_BuildersCount++ goes through this setter too.
    /// </summary>
    public int m_BuildersCount
    {
        set
        {
            _BuildersCount = value;
            if (m_BuildersCountChanged != null)
            {
                m_BuildersCountChanged(_BuildersCount);
            }
            GUIEventManager.OnBuilderChange();
        }
        get
        {
            return _BuildersCount;
        }
    }

    /// <summary>
    /// No bounds are checked, so unbalanced apply and free calls push it off the real count; the
    /// setter tells the GUI every time.
    /// </summary>
    public int BusyBuildersCount
    {
        get
        {
            return m_BusyBuildersCount;
        }
        set
        {
            m_BusyBuildersCount = value;
            GUIEventManager.OnBusyBuilderCountChangClbck();
        }
    }

    /// <summary>
    /// Each timed construction started on the client adds one busy builder; FreeBuilderFromBuilding
    /// below removes it.
    /// </summary>
    public virtual void ApplyBuilderForBuilding(BuildingBase building)
    {
        BusyBuildersCount += 1;
        BuildersLogicAnimation.ApplyBuilderForBuilding(building);
    }

    public virtual void FreeBuilderFromBuilding(BuildingBase building)
    {
        BusyBuildersCount -= 1;
        BuildersLogicAnimation.FreeBuilderFromBuilding(building);
    }

    /// <summary>
    /// Main house working level minus one, never below zero: level 1 gives 0, level 4 gives 3, and
    /// no main house gives 0.
    /// </summary>
    public int GetMyLevel()
    {
        if (m_MainHouse == null)
        {
            return 0;
        }
        return Mathf.Max(this.m_MainHouse.GetWorkingLevel() - 1, 0);
    }

    public int GetMainHouseLevel()
    {
        return m_MainHouse == null ? 0 : m_MainHouse.GetWorkingLevel();
    }

    /// <summary>
    /// True only when a main house exists and its working level is not 0.
    /// </summary>
    public bool isMainHouseReady()
    {
        if (m_MainHouse == null)
        {
            return false;
        }
        if (m_MainHouse.GetWorkingLevel() == 0)
        {
            return false;
        }
        return true;
	}

    /// <summary>
    /// Same test for the creatures portal.
    /// </summary>
    public bool isCreaturesPortalReady()
    {
        if (m_CreaturesPortal == null)
        {
            return false;
        }
        if (m_CreaturesPortal.GetWorkingLevel() == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Setting a non-null building also copies its position into m_SelectedPosition; the GUI is
    /// told only when the reference really changes.
    /// </summary>
    public BaseObject m_SelectedBuilding
    {
        get
        {
            return _SelectedBuilding;
        }
        set
        {
            var before = _SelectedBuilding;
            _SelectedBuilding = value;
            if (_SelectedBuilding != null)
            {
                m_SelectedPosition = _SelectedBuilding.m_BuildPosition;
            }
            if (_SelectedBuilding != before)
            {
                GUIEventManager.OnSelectedBuildingChg();
            }
        }
    }

    /// <summary>
    /// Needs a selected building. The building first frees its old cells and marks the new ones. If
    /// it moved, the old mask is removed, unless the old key is 0 or a road, and the new one
    /// painted. This happens before SaveThisPositionAsGood, so the old taken position is still
    /// there to compare.
    /// </summary>
    public void SavePositionAsGood()
    {
        m_LastGoodBuildingPosition = m_SelectedBuilding.m_Transform.position;
        m_SelectedBuilding.FreeOldCellsAndMarkNew();
        if (m_SelectedBuilding.m_BuildPosition != m_SelectedBuilding.m_TakenPosition)
        {
            if (m_SelectedBuilding.m_TakenPosition.m_Key != 0 &&  
                !IsCellRoad(m_SelectedBuilding.m_TakenPosition.m_Key))
            {
                RemoveMaskFromPosition(m_SelectedBuilding.m_TakenPosition);
            }
            // A selection that is not a BuildingBase gives null here, which PutMaskForBuilding
            // ignores.
            PutMaskForBuilding(m_SelectedBuilding as BuildingBase, true);
        }
        m_SelectedBuilding.SaveThisPositionAsGood();
    }

    /// <summary>
    /// A non-null building is switched to the Selected state; null puts the current selection back
    /// to Normal. The selection field itself is not set here.
    /// </summary>
    public void SelectBuilding(BaseObject building)
    {
        if (building != null)
        {
            building.SetBuildingState(BaseObject.BuildingState.Selected);
        }
        else if (m_SelectedBuilding != null)
        {
            m_SelectedBuilding.SetBuildingState(BaseObject.BuildingState.Normal);
        }
    }

    /// <summary>
    /// Landing is refused only on cells with the blocked bit set.
    /// </summary>
    public bool CanLandAtPoint(int key)
    {
        if (IsCellMountainOrFakeMountain(key))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Looks up the info for the building's current type and level, then charges its price through
    /// the other overload.
    /// </summary>
    public InstanceErrors TryToBuildObject(BuildingBase building)
    {
        var info = BuildingsInfo.GetInfoForLevel(building.m_BuildingType, building.m_Level);
        if (info == null)
        {
            return InstanceErrors.BuildingInfoNotFound;
        }
        return TryToBuildObject(info);
    }

    /// <summary>
    /// Only magic is handled, and only when a landlord exists; other price types are ignored.
    /// </summary>
    public void GiveResources(PriceType type, int amount)
    {
        switch (type)
        {
            case PriceType.Magic:
            {
                if(m_MyGameManager.m_LandLord != null)
                m_MyGameManager.m_LandLord.AddMagic(amount);
                break;
            }
            default:
            {
                //То же самое, и для других ресурсов, в случае необходимости
                break;
            }
        }
    }

    public PlayerInfo GetPlayerInfo()
    {
        return m_MyGameManager.GetPlayerInfo(null);
    }

    /// <summary>
    /// Adds back the "magic" amount from the JSON when that key is there and a landlord exists.
    /// </summary>
    public void RefundResourcesOnTheClient(JSONClass json)
    {
        if (json.ContainsKey("magic") && m_MyGameManager.m_LandLord != null)
        {
            m_MyGameManager.m_LandLord.AddMagic(json["magic"].AsInt);
        }
    }

    /// <summary>
    /// Charges the info's price from the landlord and returns its error code; needs a landlord.
    /// </summary>
    public InstanceErrors TryToBuildObject(BuildingsInfo.BuildingInfoCommon info)
    {
        return m_MyGameManager.m_LandLord.TryToTakeResources(info.m_Price);
    }

	/// <summary>
	/// Null when no planet JSON is loaded or it has no "underConstruction" key.
	/// </summary>
	public JSONArray GetUnderConstructionJson()
	{
	    return m_PlanetJson != null && m_PlanetJson.ContainsKey("underConstruction")
	        ? m_PlanetJson["underConstruction"].AsArray
	        : null;
	}

	/// <summary>
	/// Removes the first entry whose "id" matches the building's instance id and clears the
	/// building's flag; logs an error when the array or the entry is missing.
	/// </summary>
	public void ConstructionFinished(BuildingBase building)
	{
	    var array = GetUnderConstructionJson();
		if (array == null)
		{
			Debug.LogError("ConstructionFinished: no buildings under construction");
			return;
		}
	    for (int i = 0, count = array.Count; i < count; i++)
		{
			if (array[i]["id"].AsInt == building.m_InstanceId)
			{
				array.Remove(i);
				building.m_UnderConstruction = false;
				return;
			}
		}
	    Debug.LogError("ConstructionFinished: no building with id " + building.m_InstanceId);
	}

	/// <summary>
	/// An upgrade is recorded the same way as a new construction.
	/// </summary>
	public void UpgradeStarted(BuildingBase building, long updateTime)
	{
		ConstructionStarted(building, updateTime);
	}

	/// <summary>
	/// Makes the array on first use, then appends {id, update} and marks the building. Each call
	/// appends a new entry; ConstructionFinished removes one per call.
	/// </summary>
	public void ConstructionStarted(BuildingBase building, long updateTime)
	{
	    var array = GetUnderConstructionJson();
		if (array == null)
		{
			m_PlanetJson["underConstruction"] = array = new JSONArray();
		}

		var obj = new JSONClass();
		obj["id"].AsInt = building.m_InstanceId;
		obj["update"].AsLong = updateTime;
        building.m_UnderConstruction = true;
        building.SetLastUpdateTime(updateTime);
        array.Add(obj);
    }

	/// <summary>
	/// A rejected construction is handled like a finished one: the entry and the flag are dropped.
	/// </summary>
	public void ConstructionRejected(BuildingBase building)
	{
		ConstructionFinished(building);
	}

	/// <summary>
	/// Snaps the world position to the nearest hex, builds there with a new instance id under the
	/// builder rules, and shows the placement marker as valid or invalid for that spot.
	/// </summary>
	public BuildingBase ConstructBuilding(BuildingsInfo.BuildingInfoCommon info, Vector3 position)
	{
		var pointInfo = GetClosestPoint(position) as HexGridSphere.PointInfo;
	    BuildingPosition pos = new BuildingPosition(pointInfo.m_MyKey, GetPosition, GetRotation);
        BuildingBase newBuilding = ConstructBuildingInPosition(info, pos, m_MyGameManager.RequestInstanceId(), false);
        if (newBuilding != null)
        {
            ApplyHex(pointInfo as HexGridSphereWithSkirts.PointInfoSkirt, newBuilding.IsPossitionAppropriate(pos));
        }
        return newBuilding;
	}

    /// <summary>
    /// Builds from arena JSON only when it has a "p" player id that the game manager knows;
    /// otherwise it returns null.
    /// </summary>
    public BuildingBase ConstructBuildingForArena(ushort id, BuildingType type, JSONClass json)
    {
        int lvl = json["l"].AsInt;
        BuildingPosition pos = new BuildingPosition(json, GetPosition, GetRotation);
        if (json.ContainsKey("p"))
        {
            GamePlayer gamePlayer = m_MyGameManager.GetPlayerById((ushort)json["p"].AsInt);
            if (gamePlayer != null)
            {
                var newBuilding = ConstructBuildingInPosition(type, lvl, pos, id, 0, gamePlayer, true);
                if (newBuilding is DefenseBuilding)
                {
                    DefenseBuilding defBuilding = newBuilding as DefenseBuilding;
                    defBuilding.ChangeParentCreator(gamePlayer);
                }
                return newBuilding;
            }
        }
        return null;
    }

    /// <summary>
    /// Instance id 0 keeps the component's own id, as the guard in the last
    /// ConstructBuildingInPosition overload shows.
    /// </summary>
    public BuildingBase ConstructBuildingForArena(BuildingType bType, int level, Vector3 position, GamePlayer player)
    {
        var pointInfo = GetClosestPoint(position) as HexGridSphere.PointInfo;
        BuildingPosition pos = new BuildingPosition(pointInfo.m_MyKey, GetPosition, GetRotation);
        BuildingBase newBuilding = ConstructBuildingInPosition(bType, level, pos, 0, 0, player, true);
        ApplyHex(pointInfo as HexGridSphereWithSkirts.PointInfoSkirt, newBuilding.IsPossitionAppropriate(pos));
        return newBuilding;
    }

    /// <summary>
    /// Needs a player, which gives the team tag and, for defensive buildings, the creator. A
    /// nonzero netId attaches a network view owned by the server player.
    /// </summary>
    public BuildingBase ConstructBuildingInPosition(BuildingType bType, int level, BuildingPosition pos, ushort instanceId, ushort netId, GamePlayer player, bool fromServer = false)
    {
        if (player == null)
        {
            Debug.LogError("NO player forund for construction");
            return null;
        }
        var info = BuildingsInfo.GetInfoForLevel(bType, level);
        if (info == null)
        {
            return null;
        }
        BuildingBase building = ConstructBuildingInPosition(info, pos, instanceId, m_Walls, m_Transform, fromServer);
        if (building != null)
        {
            building.mobTag = player.mobTag;
            if (building is DefenseBuilding)
            {
                DefenseBuilding defBuilding = building as DefenseBuilding;
                defBuilding.ChangeParentCreator(player);
            }
            if (netId != 0)
            {
                UnnyNet.AssignNetViewId(building, UnnyNet.m_ServerPlayer, netId);
            }
        }
        return building;
    }

    public void AddFlagToCellsNoNormalize(short cellX, short cellY, SphereOrientation orientation, ushort flag)
    {
    }

    /// <summary>
    /// ORs the bits in; a cell with flags 8 and flag 4 ends with 12. The key must already be in
    /// m_CellFlags.
    /// </summary>
    public void AddFlagToCells(int key, ushort flag)
    {
        m_CellFlags[key] |= flag;
    }

    /// <summary>
    /// Clears only the given bits; 12 with flag 4 leaves 8.
    /// </summary>
    public void RemoveFlagFromCells(int key, ushort flag)
    {
        m_CellFlags[key] &= (ushort)~flag;
    }

    /// <summary>
    /// Changes every connected hex but not the cell itself; a key missing from the grid does
    /// nothing.
    /// </summary>
    public void AddFlagToNeighbors(int key, ushort flag)
    {
        HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt = this.m_HexGrid.GetHexForKey(key) as HexGridSphereWithSkirts.PointInfoSkirt;
        if (pointInfoSkirt != null)
        {
            for (int i = 0, count = pointInfoSkirt.m_ConnectedHex.Length; i < count; i++)
            {
                AddFlagToCells(pointInfoSkirt.m_ConnectedHex[i].m_MyKey, flag);
            }
        }
    }

    public void RemoveFlagToNeighbors(int key, ushort flag)
    {
        HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt = this.m_HexGrid.GetHexForKey(key) as HexGridSphereWithSkirts.PointInfoSkirt;
        if (pointInfoSkirt != null)
        {
            for (int i = 0, count = pointInfoSkirt.m_ConnectedHex.Length; i < count; i++)
            {
                RemoveFlagFromCells(pointInfoSkirt.m_ConnectedHex[i].m_MyKey, flag);
            }
        }
    }

    /// <summary>
    /// True when any bit of flag is set: flags 8 tested with 69 give false, and flags 12 give true.
    /// </summary>
    protected bool IsCellAndKey(int key, int flag)
    {
        return (m_CellFlags[key] & flag) != 0;
    }

    public bool IsCellMountainOrFakeMountain(int key)
    {
        return IsCellAndKey(key, c_CellBlocked);
    }

    public virtual bool IsCellRoad(int key)
    {
        return IsCellAndKey(key, c_CellRoad);
    }

    /// <summary>
    /// Adds up only the magic part of the repair price of each broken trap.
    /// </summary>
    public Price GetRepairAllPrice()
    {
        int price = 0;
        foreach (var building in m_AllBuildings)
        {
            if (building.Value is TrapBuilding)
            {
                var trap = building.Value as TrapBuilding;
                if (trap.IsBroken())
                {
                    price += trap.GetRepairPrice().GetMagicCountInPrice();
                }
            }
        }
        return new Price(PriceType.Magic, price);
    }

    /// <summary>
    /// Completes the repair of every trap that is still broken.
    /// </summary>
    private void FinishRepariAll()
    {
        foreach (var building in m_AllBuildings)
        {
            if (building.Value is TrapBuilding)
            {
                var trap = building.Value as TrapBuilding;
                if (trap.IsBroken())
                {
                    trap.FinishRepair();
                }
            }
        }
    }

    private void TrapsRepairAllResponse(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            FinishRepariAll();
        }
    }

    /// <summary>
    /// Magic is taken on the client first, and the server is asked next; the traps only show as
    /// repaired when the server answers with success.
    /// </summary>
    public InstanceErrors RepairAllTraps()
    {
        var error = m_MyGameManager.m_LandLord.TryToTakeResources(GetRepairAllPrice());
        if (error != InstanceErrors.NoError)
        {
            return error;
        }
        m_MyGameManager.m_RequestManager.RepairAllTraps(TrapsRepairAllResponse);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// A cell counts as free town when it has the town bit and none of the exclusive bits.
    /// </summary>
    private bool IsCellHasNoBuilding(HexGridSphereWithSkirts.PointInfoSkirt point)
    {
        return IsCellAndKey(point.m_MyKey, c_CellTown) && !IsCellAndKey(point.m_MyKey, c_ExclusiveBuilding);
    }

    /// <summary>
    /// Only the blocked and building bits stop walking; obstacle, road and town bits do not.
    /// </summary>
    public bool CanWalkInCell(HexGridSphereWithSkirts.PointInfoSkirt point)
    {
        return !IsCellAndKey(point.m_MyKey, c_CellBlocked | c_CellBuilding);
    }

    public bool IsCellFreeToBuildDefence(int key)
    {
        return !IsCellAndKey(key, c_DefenceBuilding);
    }

    public bool IsCellFreeToBuildExclusiveBuilding(int key)
    {
        return !IsCellAndKey(key, c_ExclusiveBuilding);
    }

    /// <summary>
    /// Uses the defensive rule, so all six c_DefenceBuilding bits must be clear.
    /// </summary>
    public bool IsCellFreeToBuild(int key)
    {
        return IsCellFreeToBuildDefence(key);
    }

    /// <summary>
    /// The landscape may change on any cell without the building bit.
    /// </summary>
    public bool CanChangeLandscape(HexGridSphereWithSkirts.PointInfoSkirt point)
    {
        return !IsCellAndKey(point.m_MyKey, c_CellBuilding);
    }

    public bool IsCellTown(HexGridSphereWithSkirts.PointInfoSkirt point)
    {
        return IsCellTown(point.m_MyKey);
    }

    public bool IsCellTown(int key)
    {
        return IsCellAndKey(key, c_CellTown);
    }

	/// <summary>
	/// A mine cell needs the mine bit and no exclusive bits; IsCellFreeToBuildHeroHouse below does
	/// the same with the altar bit.
	/// </summary>
	public bool IsCellFreeToBuildMine(int key)
	{
		return IsCellAndKey(key, c_CellMine) && IsCellFreeToBuildExclusiveBuilding(key);
	}

	public bool IsCellFreeToBuildHeroHouse(int key)
	{
		return IsCellAndKey(key, c_CellAltar) && IsCellFreeToBuildExclusiveBuilding(key);
	}


	public bool IsCellFreeToGo(short cellX, short cellY, SphereOrientation orientation)
    {
        return true;
    }

    //Getting free cell for construction, bfs
    private int GetClosestAvailableCell(BuildingType type, int key, CheckHexForConstruction checker)
    {
        // Breadth-first search out from key, one ring at a time; the first cell that passes the
        // checker is returned, with ties going to neighbour order. 0 means no cell was found, and
        // callers treat 0 as failure.
        Dictionary<int, int> used = new Dictionary<int, int>();
        List<int> currentCellKeys = new List<int>();
        List<int> nextCellKeys = new List<int>();
        currentCellKeys.Add(key);
        used.Add(key, 0);
        while (currentCellKeys.Count > 0)
        {
            for (int i = 0; i < currentCellKeys.Count; ++i)
            {
                if (checker(currentCellKeys[i], this))
                {
                    return currentCellKeys[i];
                }
                HexGridSphereWithSkirts.PointInfoSkirt hexForKey = this.m_HexGrid.GetHexForKey(currentCellKeys[i]) as HexGridSphereWithSkirts.PointInfoSkirt;
                for (int j = 0; j < hexForKey.m_PointsCount; ++j)
                {
                    int neighbourKey = hexForKey.m_ConnectedHex[j].m_MyKey;
                    // used marks every queued cell, so each cell is tested at most once.
                    if (used.ContainsKey(neighbourKey))
                    {
                        continue;
                    }
                    nextCellKeys.Add(neighbourKey);
                    used.Add(neighbourKey, 0);
                }
            }
            // The emptied current list becomes the buffer for the next ring, so no new list is
            // made per ring.
            currentCellKeys.Clear();        // Swap-n-clean!
            List<int> temporary = nextCellKeys;
            nextCellKeys = currentCellKeys;
            currentCellKeys = temporary;
        }
        return 0;
    }

    //Проверка можно ли строить здание по конкретному типу в заданной пользователем клетке
    public static CheckHexForConstruction GetAppropriateConstructionCheckMethod(BuildingType type)
    {
        // The order decides overlaps: hero houses, then gates, then defensive types, then mines,
        // and anything else uses the base check.
        if (BuildingManager.IsHeroHouse(type))
        {
            return BuildingHeroHouse.IsPossitionAppropriateForConstruction;
        }
        else if (type == BuildingType.Gates)
        {
            return BuildingGate.IsPossitionAppropriateForConstruction;
        }
        else if (BuildingManager.CanBeBuiltAnywhere(type))
        {
            return DefenseBuilding.IsPossitionAppropriateForConstruction;
        }
        else if (type == BuildingType.MagicMine)
        {
            return BuildingMine.IsPossitionAppropriateForConstruction;
        }
        return BuildingBase.IsPossitionAppropriateForConstruction;
    }

	public int GetClosestAvailableCellForBuilding(BuildingType type)
	{
        // The search starts at the main house cell, so a main house must exist; when a cell is
        // found the camera moves to it.
        int key = GetClosestAvailableCell(type, m_MainHouse.m_BuildPosition.m_Key, GetAppropriateConstructionCheckMethod(type));
        if (key != 0)
        {
            InputControllerBuildings.m_Instance.SetCameraAtPoint(GetPosition(key), true);
        }
		return key;
	}

    public BuildingBase ConstructBuildingFromJson(ushort id, JSONClass json, bool loadInfo = true)
    {
        return ConstructBuildingFromJson(id, json, m_Walls, m_Transform, loadInfo);
    }

    public BuildingBase ConstructBuildingFromJson(ushort id, BuildingType type, JSONClass json)
    {
        return ConstructBuildingFromJson(id, type, json, m_Walls, m_Transform, false);
    }

    /// <summary>
    /// Unknown type or level: logs the JSON and passes the id to the game manager's instance count,
    /// then returns null. Otherwise it builds with fromServer true and paints the mask without an
    /// instant update, leaving the redraw to UpdateAllMasks.
    /// </summary>
    private BuildingBase ConstructBuildingFromJson(ushort id, BuildingType type, JSONClass json, Transform obstaclesTrm,
        Transform buildingsTrm, bool loadInfo = true)
    {
        int level = json["l"].AsInt;
        BuildingsInfo.BuildingInfoCommon info = BuildingsInfo.GetInfoForLevel(type, level);
        if (info == null)
        {
            Debug.LogError("Building wasn't found " + json.ToString());
            m_MyGameManager.ApplyInstanceCountIfNecessary(id);
            return null;
        }

        BuildingPosition pos = new BuildingPosition(json, GetPosition, GetRotation);
        BuildingBase building = ConstructBuildingInPosition(info, pos, id, obstaclesTrm, buildingsTrm, true);
        PutMaskForBuilding(building, false);
        return building;
    }

    /// <summary>
    /// An entry without "type" is built as an Obstacle; with loadInfo set, its JSON is queued so
    /// LoadInfoFromServer runs after all buildings exist.
    /// </summary>
    public BuildingBase ConstructBuildingFromJson(ushort id, JSONClass json, Transform obstaclesTrm, Transform buildingsTrm, bool loadInfo = true)
    {
        BuildingType type;
        if (json.ContainsKey("type"))
        {
            type = EnumHelper.ParseEnum<BuildingType>((string)json["type"]);
        }
        else
        {
            type = BuildingType.Obstacle;
        }

        BuildingBase building = ConstructBuildingFromJson(id, type, json, obstaclesTrm, buildingsTrm, loadInfo);
        if (loadInfo && building != null)
        {
            AddBuildingToLoadInfoLater(building, json);
        }
        return building;
    }

    public bool AreThereAnyBuildersAvailable(BuildingsInfo.BuildingInfoCommon info)
    {
        // Instant buildings never need a builder; otherwise busy must be below total, so 2 busy of
        // 2 gives false.
        if (info!= null && info.m_BuildTime == 0)
        {
            return true;
        }
        return BusyBuildersCount < m_BuildersCount;
    }

	public BuildingBase ConstructBuildingInPosition(BuildingsInfo.BuildingInfoCommon info, BuildingPosition pos, ushort instanceId, bool fromServer = false)
	{
        return ConstructBuildingInPosition(info, pos, instanceId, m_Walls, m_Transform, fromServer);
    }

    /// <summary>
    /// Makes a holder object under parentTrm with the given pose and scale, puts the wall prefab
    /// under it with an identity local transform so it takes on that scale, and adds a BuildingWall
    /// with the level's info and the given id.
    /// </summary>
    public BuildingWall ConstructBuildingWall(int level, Vector3 position, Quaternion rot, Vector3 scale, ushort instanceId, Transform parentTrm)
    {
        GameObject prefab = null;
        GameObject posGameObject = new GameObject();
        Transform posTrm = posGameObject.transform;
        posTrm.parent = parentTrm;
        posTrm.localPosition = position;
        posTrm.localScale = scale;
        posTrm.localRotation = rot;

		BuildingsInfo.BuildingInfoCommon info = BuildingsInfo.GetInfoForLevel(BuildingType.Wall, level);
		prefab = BuildingsInfo.GetBuildingPrefabFromInfo(info, this);
		if (prefab != null)
		{
			var trm = prefab.transform;
		    trm.parent = posTrm;
		    trm.localPosition = Vector3.zero;
		    trm.localRotation = Quaternion.identity;
		    trm.localScale = Vector3.one;
		}
        BuildingWall walls = posGameObject.AddComponent<BuildingWall>();
		walls.m_MyGameManager = m_MyGameManager;
		walls.ApplyBaseBuildingInfo(info);
		walls.m_InstanceId = instanceId;
        walls.m_RealGameObject = prefab;
        return walls;
    }

    /// <summary>
    /// Holder parent, prefab child and a type-specific component, as in ConstructBuildingWall.
    /// Obstacles go under obstaclesTrm and the rest under buildingsTrm. Types that have a
    /// single-instance field above also update that field.
    /// </summary>
    public BuildingBase ConstructBuildingInPosition(BuildingsInfo.BuildingInfoCommon info, BuildingPosition pos, ushort instanceId,
        Transform obstaclesTrm, Transform buildingsTrm, bool fromServer = false)
    {
        // While any building is selected, timed constructions are refused and give null.
        if (m_SelectedBuilding != null && info.m_BuildTime > 0)
        {
            return null;
        }

        // Builds started on the client need a free builder and show an error message otherwise;
        // builds from server data skip this check.
        if (!fromServer && !AreThereAnyBuildersAvailable(info))
        {
            GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("bld_allbusy"), FENNOVO.GUICanvasMessage.Kind.Error);
            return null;
        }
        Vector3 position = pos.m_Position;
        GameObject prefab = null;
        GameObject posGameObject = new GameObject();
        Transform posTrm = posGameObject.transform;
        if (info.m_Type == BuildingType.Obstacle)
        {
            posTrm.parent = obstaclesTrm;
        }
        else
        {
            posTrm.parent = buildingsTrm;
        }
        posTrm.localPosition = position;
        prefab = BuildingsInfo.GetBuildingPrefabFromInfo(info, this);
        if (prefab != null)
        {
            var trm = prefab.transform;
            trm.parent = posTrm;
            trm.localPosition = Vector3.zero;
            trm.localRotation = Quaternion.identity;
            trm.localScale = Vector3.one;
        }
        BuildingBase newBuilding;
        switch (info.m_Type)
        {
            case BuildingType.MagicMine:
                {
                    newBuilding = posGameObject.AddComponent<BuildingMine>();
                    m_Mines.Add(newBuilding as BuildingMine);
                    break;
                }
            case BuildingType.PVP_Gold:
            case BuildingType.PVP_Platinum:
            case BuildingType.PVP_Champion:
                {
                    newBuilding = posGameObject.AddComponent<BuildingPVP>();
                    break;
                }
            case BuildingType.MagicCore:
                {
                    m_MagicCore = posGameObject.AddComponent<BuildingMineCore>();
                    newBuilding = m_MagicCore;
                    break;
                }
            case BuildingType.House:
                {
                    newBuilding = posGameObject.AddComponent<BuildingHouse>();
                    break;
                }
            case BuildingType.CreaturesPortal:
                {
                    BuildingCreaturesPortal creaturesPortal = posGameObject.AddComponent<BuildingCreaturesPortal>();
                    m_CreaturesPortal = creaturesPortal;
                    newBuilding = creaturesPortal;
                    break;
                }
            case BuildingType.MagicWall:
                {
                    newBuilding = posGameObject.AddComponent<BuildingMagicWall>();
                    break;
                }
            case BuildingType.MainHouse:
                {
                    BuildingMainHouse mainHouse = posGameObject.AddComponent<BuildingMainHouse>();
                    newBuilding = mainHouse;
                    m_MainHouse = mainHouse;
                    if (m_MyGameManager.IsOnMyPlanet())
                    {
                        m_MyPlanetMainHouseId = instanceId;
                    }
                    break;
                }
            case BuildingType.MailBox:
                {
                    BuildingMailBox mailBox = posGameObject.AddComponent<BuildingMailBox>();
                    newBuilding = mailBox;
                    m_MailBox = mailBox;
                    break;
                }
            case BuildingType.LandingPoint:
                {
                    var lPoint = posGameObject.AddComponent<LandingPoint>();
                    newBuilding = lPoint;
                    m_LandingPoint = lPoint;
                    break;
                }
            case BuildingType.Market:
                {
                    BuildingStore store = posGameObject.AddComponent<BuildingStore>();
                    newBuilding = store;
                    break;
                }
            case BuildingType.HeroAltar:
                {
                    BuildingHeroAltar heroAltar = posGameObject.AddComponent<BuildingHeroAltar>();
                    m_HeroAltar = heroAltar;
                    newBuilding = heroAltar;
                    break;
                }
            case BuildingType.Laboratory:
                {
                    BuildingLaboratory lab = posGameObject.AddComponent<BuildingLaboratory>();
                    newBuilding = lab;
                    break;
                }
            case BuildingType.ArenaPortal:
                {
                    BuildingArenaPortal arenaPortal = posGameObject.AddComponent<BuildingArenaPortal>();
                    newBuilding = arenaPortal;
                    m_ArenaPortal = arenaPortal;
                    break;
                }
            case BuildingType.Rocket:
                {
                    BuildingRocket rocket = posGameObject.AddComponent<BuildingRocket>();
                    m_Rocket = rocket;
                    newBuilding = rocket;
                    break;
                }
            case BuildingType.Tower:
                {
                    newBuilding = posGameObject.AddComponent<TowerBallBase>();
                    break;
                }
            case BuildingType.FrostTower:
                {
                    newBuilding = posGameObject.AddComponent<TowerFrostBall>();
                    break;
                }
            case BuildingType.Mortair:
                {
                    newBuilding = posGameObject.AddComponent<TowerMortair>();
                    break;
                }
            case BuildingType.Gates:
                {
                    newBuilding = posGameObject.AddComponent<BuildingGate>();
                    break;
                }
            case BuildingType.TowerBasement:
                {
                    newBuilding = posGameObject.AddComponent<BuildingBasement>();
                    break;
                }
            case BuildingType.MOBA_Base:
                {
                    newBuilding = posGameObject.AddComponent<MOBA_MainBase>();
                    break;
                }
            case BuildingType.MOBA_Tower:
                {
                    newBuilding = posGameObject.AddComponent<MOBA_Tower>();
                    break;
                }
            case BuildingType.Team_Boss:
                {
                    newBuilding = posGameObject.AddComponent<Team_Boss>();
                    break;
                }
			case BuildingType.AntimageHouse:
			case BuildingType.FireHouse:
			case BuildingType.WaterHouse:
			case BuildingType.EarthHouse:
			case BuildingType.AirHouse:
				{
					newBuilding = posGameObject.AddComponent<BuildingHeroHouse>(); 
					break;
				}
			case BuildingType.Trap_Spikes:
				{
                    newBuilding = posGameObject.AddComponent<TrapSpikes>();
					break;
				}
			case BuildingType.Trap_Bomb:
				{
                    newBuilding = posGameObject.AddComponent<TrapBomb>();
                    break;
				}
			case BuildingType.Trap_Trampoline:
				{
                    newBuilding = posGameObject.AddComponent<TrapTrampoline>();
                    break;
				}
			case BuildingType.Trap_Trap:
				{
                    newBuilding = posGameObject.AddComponent<TrapTrap>();
                    break;
				}
			default:
				{
                    newBuilding = posGameObject.AddComponent<BuildingBase>();
                    break;
				}
		}
        if (newBuilding != null)
		{
			newBuilding.m_MyGameManager = m_MyGameManager;
			newBuilding.ApplyBaseBuildingInfo(info);
			newBuilding.m_BuildPosition = pos;
			// Id 0 leaves the component's default id alone.
			if (instanceId != 0)
			{
				newBuilding.m_InstanceId = instanceId;
			}
            // A timed build started on the client takes a builder; server-loaded or instant
            // buildings get their level parameters at once.
            if (info.m_BuildTime > 0 && !fromServer)
            {
                ApplyBuilderForBuilding(newBuilding);
            }
            else
            {
                BuildingsInfo.ApplyParametersForBuilding(newBuilding);
            }
            newBuilding.m_RealGameObject = prefab;
            return newBuilding;
		}
		return null;
	}

    /// <summary>
    /// Calls PrepareForAttack on every registered trap.
    /// </summary>
    public void PrepareTraps()
    {
        foreach (var building in m_AllBuildings)
        {
            if (building.Value is TrapBuilding)
            {
                var trap = building.Value as TrapBuilding;
                trap.PrepareForAttack();
            }
        }
    }

    /// <summary>
    /// Only the main house, gates and defensive buildings get HP bars, and only when m_ShowHPBar is
    /// set.
    /// </summary>
    public void ShowBarsForAllBuildings()
    {
        foreach (var building in m_AllBuildings)
        {
            if (building.Value.m_BuildingType == BuildingType.MainHouse || building.Value.m_BuildingType == BuildingType.Gates ||
                building.Value is DefenseBuilding)
            {
                if (building.Value.m_ShowHPBar)
                {
                    building.Value.CreateInfoAboveTheObject(true, true);
                }
            }
        }
    }

    /// <summary>
    /// Reads the arena's "remove_cells" list of comma-separated cell keys and clears the
    /// high-detail model of the tree in each; entries that are not numbers are skipped, and missing
    /// trees or LOD scripts are logged.
    /// </summary>
    public void HideEnvironenmentForTheCameraView()
    {
        var arenaInfo = ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName()).AsObject;
        if (arenaInfo.ContainsKey("remove_cells"))
        {
            string laa =(string)arenaInfo["remove_cells"];
            string[] arr = laa.Split(',');
            for (int i = 0; i < arr.Length; ++i)
            {
                int key;
                if (int.TryParse(arr[i], out key))
                {
                    GameObject obj = GetTreeInCell(key);
                    if (obj != null)
                    {
                        var lod = obj.GetComponent<LODObject>();
                        if (lod != null)
                            lod.ClearHD();
                        else
                            Debug.LogError("No LOD script on " + obj);
                    }
                    else
                    {
                        Debug.LogError("No such hex in Arena " + key + " = " + m_MyGameManager.GetLevelName());
                    }
                }
            }
        }
    }

    public BaseObject GetBuildingAtPosition(int key)
    {
        // The selected building is checked first, so a building being moved wins over one already
        // standing on that cell.
        if (m_SelectedBuilding != null && m_SelectedBuilding.m_BuildPosition.m_Key == key)
        {
            return m_SelectedBuilding as BuildingBase;
        }
        foreach (var elem in m_AllBuildings)
        {
            if (elem.Value.m_BuildPosition.m_Key == key)
            {
                return elem.Value;
            }
        }
        return null;
    }

    public BaseObject GetBuildingAtPosition(int key, Vector3 point)
    {
        // IsStandingAtPoint lets a building covering several cells match any of them; point is not
        // used in the test.
        if (m_SelectedBuilding != null && m_SelectedBuilding.IsStandingAtPoint(key))
        {
            return m_SelectedBuilding;
        }
        foreach (var elem in m_AllBuildings)
        {
            if (elem.Value.IsStandingAtPoint(key))
            {
                return elem.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the live dictionary; changing it while it is being enumerated throws.
    /// </summary>
    public Dictionary<ushort, BuildingBase> GetAllBuildings()
    {
        return m_AllBuildings;
    }

    public BuildingBase GetBuilding(ushort id)
    {
        BuildingBase building;
        m_AllBuildings.TryGetValue(id, out building);
        return building;
    }

    /// <summary>
    /// Returns the first match in dictionary order; GetBuilding(type) below does the same without a
    /// level.
    /// </summary>
    public BuildingBase GetBuilding(BuildingType type, int level)
    {
        foreach (var elem in m_AllBuildings)
        {
            if (elem.Value.m_BuildingType == type && elem.Value.m_Level == level)
            {
                return elem.Value;
            }
        }
        return null;
    }

    public BuildingBase GetBuilding(BuildingType type)
    {
        foreach (var elem in m_AllBuildings)
        {
            if (elem.Value.m_BuildingType == type)
            {
                return elem.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// With onlyConstructed, a building counts when its previous level already reaches level, or it
    /// is at level and not under construction. For level 3: a level 4 being upgraded counts, a
    /// level 3 still building does not, and a finished level 3 does.
    /// </summary>
    public int GetBuildingsCount(BuildingType type, int level, int count, bool onlyConstructed)
    {
        int result = 0;
        foreach (var elem in m_AllBuildings)
        {
            if (elem.Value.m_BuildingType == type)
            {
                if (onlyConstructed)
                {
                    if (elem.Value.m_Level - 1 >= level || (elem.Value.m_Level >= level &&
                        !elem.Value.m_UnderConstruction))
                    {
                        ++result;
                    }
                }
                else
                {
                    if (elem.Value.m_Level >= level) ++result;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Same counting rule as GetBuildingsCount, applied to all five hero house types.
    /// </summary>
    public int GetHeroHousesCount(int level, int count, bool onlyConstructed)
    {
        int result = 0;
        foreach (var elem in m_AllBuildings)
        {
            if (IsHeroHouse(elem.Value.m_BuildingType))
            {
                if (onlyConstructed)
                {
                    if (elem.Value.m_Level - 1 >= level || (elem.Value.m_Level >= level &&
                        !elem.Value.m_UnderConstruction))
                    {
                        ++result;
                    }
                }
                else
                {
                    if (elem.Value.m_Level >= level) ++result;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Same rule as GetBuildingsCount, but it stops once count matches are found; count 0 is met by
    /// the first building of the type even if that building fails the level test.
    /// </summary>
    public bool DoIHaveBuilding(BuildingType type, int level, int count, bool onlyConstructed)
    {
        int cnt = 0;
        foreach (var elem in m_AllBuildings)
        {
            if (elem.Value.m_BuildingType == type)
            {
                if (onlyConstructed)
                {
                    if (elem.Value.m_Level - 1 >= level || (elem.Value.m_Level >= level &&
                        !elem.Value.m_UnderConstruction))
                    {
                        ++cnt;
                    }
                }
                else
                {
                    if (elem.Value.m_Level >= level) ++cnt;
                }

                if (cnt >= count)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Hero house version of the same early-exit check.
    /// </summary>
    public bool DoIHaveHeroHouses(int level, int count, bool onlyConstructed)
    {
        int cnt = 0;
        foreach (var elem in m_AllBuildings)
        {
            if (IsHeroHouse(elem.Value.m_BuildingType))
            {
                if (onlyConstructed)
                {
                    if (elem.Value.m_Level - 1 >= level || (elem.Value.m_Level >= level &&
                        !elem.Value.m_UnderConstruction))
                    {
                        ++cnt;
                    }
                }
                else
                {
                    if (elem.Value.m_Level >= level) ++cnt;
                }

                if (cnt >= count)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses GetWorkingLevel rather than m_Level, so any building that has not reached level yet
    /// does not count.
    /// </summary>
    public bool DoIHaveBuilding(BuildingType type, int level, int count = 1)
    {
        int curCount = 0;
        foreach (var elem in m_AllBuildings)
        {
            if (elem.Value.m_BuildingType == type && elem.Value.GetWorkingLevel() >= level)
            {
                ++curCount;
                if (curCount >= count)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool DoIHaveHeroHouses(int level, int count = 1)
    {
        int curCount = 0;
        foreach (var elem in m_AllBuildings)
        {
            if (IsHeroHouse(elem.Value.m_BuildingType) && elem.Value.GetWorkingLevel() >= level) 
            {
                ++curCount;
                if (curCount >= count)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Heroes listed here need their element house at the altar level from GetAltarLvlToCreateHero;
    /// any other hero gives false, even one that has a house in GetBuildingType.
    /// </summary>
    public bool DoIHaveBuildingForHero(HeroType type)
	{
    	var houseType = GetBuildingType(type);
    	switch (type)
		{
			case HeroType.Destruction:
			case HeroType.Electric:
			case HeroType.Frost:
			case HeroType.Monk:
			case HeroType.Blood:
			case HeroType.Mage:
			case HeroType.Druid:
			case HeroType.Archer:
			case HeroType.Warrior:
			case HeroType.Ninja:
			case HeroType.AirMaster:
				return DoIHaveBuilding(houseType, GetAltarLvlToCreateHero(type), 1);
			default:
				return false;
		}
	}

	public static int GetAltarLvlToCreateHero(HeroType type)
	{
		switch (type)
		{
			case HeroType.Destruction:
			case HeroType.Monk:
			case HeroType.Mage:
			case HeroType.Ninja:
			case HeroType.AirMaster:
				return 1;
            case HeroType.Electric:
            case HeroType.Frost:
            case HeroType.Blood:
            case HeroType.Druid:
            case HeroType.Archer:
            case HeroType.Warrior:
				return 3;
			default:
				return 1;
		}
	}

    /// <summary>
    /// Both overloads return a new array, so changes to it do not touch the registry.
    /// </summary>
    public BuildingBase[] GetBuildings(BuildingType type, int level)
    {
        List<BuildingBase> buildingsTemp = new List<BuildingBase>();
        foreach (var elem in m_AllBuildings)
        {
            if (elem.Value.m_BuildingType == type && elem.Value.m_Level == level)
            {
                buildingsTemp.Add(elem.Value);
            }
        }
        return buildingsTemp.ToArray();
    }

    public BuildingBase[] GetBuildings(BuildingType type)
    {
        List<BuildingBase> buildingsTemp = new List<BuildingBase>();
        foreach (var elem in m_AllBuildings)
        {
            if (elem.Value.m_BuildingType == type)
            {
                buildingsTemp.Add(elem.Value);
            }
        }
        return buildingsTemp.ToArray();
    }

    /// <summary>
    /// The three cell lookups give null when the cell has no record.
    /// </summary>
    public ObjectsInCell GetObjectsInCell(int key)
    {
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            return m_AllObjectsByKeys[key];
        }
        return null;
    }

    public GameObject GetTreeInCell(int key)
    {
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            return m_AllObjectsByKeys[key].GetEnvironment();
        }
        return null;
    }

    public BuildingBase GetBuildingAtHex(int key)
    {
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            return m_AllObjectsByKeys[key].m_Building;
        }
        return null;
    }

    /// <summary>
    /// A cell holds one environment object; AddEnvironment replaces the reference without releasing
    /// the old one, so callers remove a tree first, as ChangeEnvironmentTree does.
    /// </summary>
    protected void AddTreeForTrace(int key, GameObject tree, BuildingPosition pos)
    {
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            m_AllObjectsByKeys[key].AddEnvironment(tree, pos);
        }
        else
        {
            ObjectsInCell info = new ObjectsInCell();
            info.AddEnvironment(tree, pos);
            m_AllObjectsByKeys.Add(key, info);
        }
    }

    protected void RemoveTreeFromTrace(int key, bool removeMask = true)
    {
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            m_AllObjectsByKeys[key].RemoveEnvironment(this, removeMask);
        }
    }

    /// <summary>
    /// Filed under the item's own cell key; RemoveItemFromTrace looks it up by the same key, so the
    /// key must not change in between.
    /// </summary>
    public void AddItemForTrace(ItemOnTheFloor item)
    {
        var itemKey = item.m_CellKey;
        if (m_AllObjectsByKeys.ContainsKey(itemKey))
        {
            m_AllObjectsByKeys[itemKey].AddItem(item);
        }
        else
        {
            ObjectsInCell info = new ObjectsInCell();
            info.AddItem(item);
            m_AllObjectsByKeys.Add(itemKey, info);
        }
    }

    public void RemoveItemFromTrace(ItemOnTheFloor item)
    {
        int itemKey = item.m_CellKey;
        if (m_AllObjectsByKeys.ContainsKey(itemKey))
        {
            m_AllObjectsByKeys[itemKey].RemoveItem(item);
        }
    }

    public void AddArenaObjectForTrace(ArenaObject item, int key)
    {
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            m_AllObjectsByKeys[key].AddArenaObject(item);
        }
        else
        {
            ObjectsInCell info = new ObjectsInCell();
            info.AddArenaObject(item);
            m_AllObjectsByKeys.Add(key, info);
        }
    }

    protected void AddWallForTrace(WallInfo info)
    {
        int key = info.m_CellKey;
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            m_AllObjectsByKeys[key].AddWall(info);
        }
        else
        {
            ObjectsInCell ocInfo = new ObjectsInCell();
            ocInfo.AddWall(info);
            m_AllObjectsByKeys.Add(key, ocInfo);
        }
    }

    protected void AddAdditionalObjectForTrace(int key, GameObject obj)
    {
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            m_AllObjectsByKeys[key].AddAdditionalObject(obj);
        }
        else
        {
            ObjectsInCell info = new ObjectsInCell();
            info.AddAdditionalObject(obj);
            m_AllObjectsByKeys.Add(key, info);
        }
    }

    /// <summary>
    /// Replaces whatever building the cell had; ClearBuildingLocation clears the cell no matter
    /// which building is passed.
    /// </summary>
    public void SetBuildingLocation(int key, BuildingBase building)
    {
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            m_AllObjectsByKeys[key].m_Building = building;
        }
        else
        {
            ObjectsInCell info = new ObjectsInCell();
            info.m_Building = building;
            m_AllObjectsByKeys.Add(key, info);
        }
    }

    public void ClearBuildingLocation(int key, BuildingBase building)
    {
        if (m_AllObjectsByKeys.ContainsKey(key))
        {
            m_AllObjectsByKeys[key].m_Building = null;
        }
    }

    /// <summary>
    /// A duplicate id is ignored, keeping the first building registered under it.
    /// </summary>
    public void AddConstructedBuilding(BuildingBase building)
    {
        if (m_AllBuildings.ContainsKey(building.m_InstanceId))
        {
            return;
        }
        m_AllBuildings.Add(building.m_InstanceId, building);
    }

    private struct EnvGroup
    {
        public BuildingPosition m_Position;

        public GameObject m_Group;
    }

    /// <summary>
    /// Fills only the room left in storage (MagicMax - Magic): from the magic core first, then
    /// mines in list order, skipping any under construction. With room 300, core 120, mine A 50 and
    /// mine B 500, it takes 120, 50 and 130, for 300. Stored values are cut to whole numbers. Needs
    /// m_MagicCore.
    /// </summary>
    public int CollectMagicResources()
    {
        if (m_MyGameManager.m_LandLord == null)
        {
            return 0;
        }
        //Определили на сколько можем до полнить storage
        int delta = m_MyGameManager.m_LandLord.MagicMax - m_MyGameManager.m_LandLord.Magic;
        int result = 0;
        if (m_MagicCore.m_StorageResources >= delta)
        {
            result = delta;
            m_MagicCore.m_StorageResources -= delta;
        }
        else
        {
            result = (int)m_MagicCore.m_StorageResources;
            m_MagicCore.m_StorageResources -= result;
            delta -= result;
            for (int i = 0; i < m_Mines.Count; ++i)
            {
                if (m_Mines[i].m_UnderConstruction)
                    continue;
                if (m_Mines[i].m_StorageResources >= delta)
                {
                    result += delta;
                    m_Mines[i].m_StorageResources -= delta;
                    break;
                }
                else
                {
                    int delt = (int)m_Mines[i].m_StorageResources;
                    m_Mines[i].m_StorageResources -= delt;
                    result += delt;
                    delta -= delt;
                }
            }
        }
        // Nothing collected means no magic is added and no request or event is sent.
        if (result == 0)
        {
            return result;
        }
        // The magic is credited on the client before the server request, which passes no
        // callbacks.
        m_MyGameManager.m_LandLord.AddMagic(result);
        m_MyGameManager.m_RequestManager.CollectResources(null, null);
        EventManager.OnCollectMagic(m_MyGameManager.m_LandLord, result);
        return result;
    }

    /// <summary>
    /// Removes the building from the registry, destroys it and recounts the per-type totals.
    /// </summary>
    public void DestroyBuilding(BuildingBase building)
    {
	    m_AllBuildings.Remove(building.m_InstanceId);
        building.DestroyObject();
        UpdateBuildingsInfo();
    }

    /// <summary>
    /// Walls are destroyed at once and the per-type totals are not recounted.
    /// </summary>
    public void DestroyBuildingWall(BuildingWall building)
    {
        m_AllBuildings.Remove(building.m_InstanceId);
        building.DestroyObjectInstantly();
    }

    /// <summary>
    /// Resets every count, then counts each registered building with a nonzero level under its type
    /// index; nothing happens before Init has allocated the array.
    /// </summary>
    public void UpdateBuildingsInfo()
    {
        if (m_CurrentBuildingsCount != null)
        {
            for (int i = 0; i < m_CurrentBuildingsCount.Length; ++i)
            {
                m_CurrentBuildingsCount[i] = 0;
            }
            foreach (var building in m_AllBuildings)
            {
                var bas = building.Value;
                if (bas.m_Level != 0)
                {
                    ++m_CurrentBuildingsCount[(int)bas.m_BuildingType];
                }
            }
        }
    }

    /// <summary>
    /// Checks in this order: a next-level info exists, a builder is free, then the price is
    /// charged. The landlord's error code is returned.
    /// </summary>
    public InstanceErrors UpdgradeBuilding(BuildingBase building)
    {
        BuildingsInfo.BuildingInfoCommon nextInfo = BuildingsInfo.GetUpgradeInfo(building);
        if (nextInfo == null)
        {
            return InstanceErrors.BuildingInfoNotFound;
        }
        if (!AreThereAnyBuildersAvailable(nextInfo))
        {
            GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("bld_allbusy"), FENNOVO.GUICanvasMessage.Kind.Error);
            return InstanceErrors.AllBuildersAreBusy;
        }


        return m_MyGameManager.m_LandLord.TryToTakeResources(nextInfo.m_Price);
    }

    public bool IsPlanetReady()
    {
        return m_IsPlanetReady;
    }

    /// <summary>
    /// First edge length times 1.1 for pentagons and 1.3 otherwise, used as a collider radius in
    /// unit-sphere space.
    /// </summary>
    public static float GetSphereScale(HexGridSphere.PointInfo sk)
    {
        return (sk.m_PointsAround[1] - sk.m_PointsAround[0]).magnitude*(sk.m_PointsCount == 5 ? 1.1f : 1.3f);
    }

    /// <summary>
    /// Mountain colliders keyed by hex key, all on one holder object.
    /// </summary>
    private Dictionary<int, SphereCollider> m_CollidersList;

    private GameObject m_CollidersObject;

    /// <summary>
    /// Destroys the collider component; the dictionary entry is kept.
    /// </summary>
    public bool TryToDestroyCollider(int key)
    {
        if (m_CollidersList.ContainsKey(key))
        {
            Destroy(m_CollidersList[key]);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Landscape value i belongs to the i-th sorted grid key, so the array must not be longer than
    /// the key list. Each cell with nonzero height gets a sphere collider on one holder that
    /// replaces the previous one. The holder is scaled by the radius, so the centers are on the
    /// unit sphere, pushed out by bias; radius 100 gives 1.015, which is 1.5 world units.
    /// </summary>
    public virtual void CreateCollidersForMountains(JSONArray jArr)
    {
        m_CollidersList = new Dictionary<int, SphereCollider>();
        if (m_CollidersObject != null)
        {
            Destroy(m_CollidersObject);
        }
        GameObject go = new GameObject();
        Transform trm = go.transform;
        trm.parent = m_HexGrid.transform.parent;
        trm.localPosition = Vector3.zero;
        trm.localScale = Vector3.one*m_HexGrid.m_PlanetRadius;
        float bias = (m_HexGrid.m_PlanetRadius + 1.5f) / m_HexGrid.m_PlanetRadius;
        List<int> keys = m_HexGrid.GetSortedKeys();
        for (int i = 0; i < jArr.Count; ++i)
        {
            int value = jArr[i].AsInt;
            var hexSk = m_HexGrid.GetHexForKey(keys[i]);

            int h = HexGridEditable.GetHeight(value);
            if (h != 0)
            {
                var collider = go.AddComponent<SphereCollider>();
                collider.center = hexSk.m_NormalPoint * bias;
                collider.radius = GetSphereScale(hexSk);
                m_CollidersList.Add(hexSk.m_MyKey, collider);
            }
        }
        m_CollidersObject = go;
    }

    public virtual float GetGatesSize()
    {
        return 13f;
    }
    
    //Применяем информации при загрузке зданий
    protected void ApplyBuildingsUnderConstruction()
    {
        var array = GetUnderConstructionJson();
        if (array != null)
        {
            for (int i = 0, count = array.Count; i < count; i++)
            {
                var building = GetBuilding((ushort)array[i]["id"].AsInt);
                if (building != null)
                {
                    if (m_MyGameManager.IsPlanetAttack() && building is TrapBuilding)
                    {
                        continue;
                    }
                    building.m_UnderConstruction = true;
                    building.SetLastUpdateTime(array[i]["update"].AsLong);
                }
            }
        }
        for (int i = 0; i < m_LoadInfoForBuildings.Count; ++i)
        {
            m_LoadInfoForBuildings[i].m_Building.LoadInfoFromServer(m_LoadInfoForBuildings[i].m_Json);
        }
        m_LoadInfoForBuildings.Clear();
        m_LoadInfoForBuildings = null;
    }

    /// <summary>
    /// A building paired with the JSON to load into it once every building exists.
    /// </summary>
    protected struct LoadInfoForBuildings
    {
        public BuildingBase m_Building;

        public JSONNode m_Json;
    }

    /// <summary>
    /// Exists only from the start of PlaceBuildingsFromJson until ApplyBuildingsUnderConstruction.
    /// </summary>
    protected List<LoadInfoForBuildings> m_LoadInfoForBuildings;

    private void AddBuildingToLoadInfoLater(BuildingBase building, JSONNode json)
    {
        if (m_LoadInfoForBuildings != null)
        {
            LoadInfoForBuildings info;
            info.m_Building = building;
            info.m_Json = json;
            m_LoadInfoForBuildings.Add(info);
        }
    }

    /// <summary>
    /// Called at the end of PlaceBuildingsFromJson, after colliders are built.
    /// </summary>
    public Action OnPlaceBuildings;

    /// <summary>
    /// Needs the planet JSON, a landing point and a main house. Builds the buildings, leaving gates
    /// for CreateGates. Then it flags isolated cells, rebuilds walls and gates, restores
    /// construction state and loads queued info. Finally it computes the landing path, waits for
    /// the buildings to finish setting up, adds mountain colliders and calls OnPlaceBuildings.
    /// </summary>
    protected virtual void PlaceBuildingsFromJson()
    {
        if (m_PlanetJson == null)
        {
            return;
        }
        BusyBuildersCount = 0;
        m_BuildersCount = Mathf.Max(1, m_PlanetJson["builders"].AsInt);

        BuildingBase first = null;
        Dictionary<string, JSONNode> dictionary = m_PlanetJson["buildings"].AsObject.GetDictionary();
        // The instance counter restarts at 0 before stored ids are loaded.
        m_MyGameManager.SetInstanceCount(0);
        m_LoadInfoForBuildings = new List<LoadInfoForBuildings>();
        string typeForgates = BuildingType.Gates.ToString();
        // In an attack, entries marked "kill" = 1 are not built, and the per-type counts are not
        // recomputed.
        if (m_MyGameManager.IsPlanetAttack())
        {
            foreach (var elem in dictionary)
            {
                string type = (string)elem.Value["type"];
                if (string.Equals(type, typeForgates))
                {
                    m_Gates.Add(elem.Key);
                    continue;
                }
                JSONClass param = elem.Value.AsObject;
                if (param.ContainsKey("kill") && param["kill"].AsInt == 1)
                {
                    continue;
                }
                ushort key = ushort.Parse(elem.Key);
                BuildingBase building = ConstructBuildingFromJson(key, elem.Value.AsObject, true); 
                //Last parameter - if it is true we should not initialize obj, because it is not loaded yet
                if (first == null && building != null)
                {
                    //We need one building to know when all objects are inited
                    first = building;
                }
            }
        }
        else
        {
            foreach (var elem in dictionary)
            {
                string type = (string)elem.Value["type"];
                if (string.Equals(type, typeForgates))
                {
                    m_Gates.Add(elem.Key);
                    continue;
                }
                ushort key = ushort.Parse(elem.Key);
                BuildingBase building = ConstructBuildingFromJson(key, elem.Value.AsObject); //Last parameter - if it is true we should not initialize obj, because it is not loaded yet
                if (first == null && building != null)
                {
                    //We need one building to know when all objects are inited
                    first = building;
                }
            }
            UpdateBuildingsInfo();
        }

        JSONArray toCheck = m_PlanetJson["landscape"].AsArray;
        Dictionary<int, int> connectedCells;
        // Cells missing from connectedCells are flagged isolated by MakeIsolatedCells.
        HexGridEditable.AreAllBuildingsWithWeightConnected(toCheck, this, out connectedCells);
        MakeIsolatedCells(connectedCells);
        // Walls use the current m_AvailableCells, so the town cells must be set before this step.
        CreateWalls(GetAvailableCells());


        // Runs after CreateWalls, because CreateGates queues gate info into the list this step
        // processes and then sets to null.
        ApplyBuildingsUnderConstruction();

        (m_HexGrid as HexGridEditable).CalculatePath(m_LandingPoint.m_BuildPosition.m_Key, m_MainHouse.m_BuildPosition.m_Key);
        // One building is enough to watch: the coroutine waits until it is set up before finishing
        // planet start-up.
        if (first != null)
        {
            StartCoroutine(WaitForAllBuildingsToInit(first));
        }


        CreateCollidersForMountains(m_PlanetJson["landscape"].AsArray);
        if (OnPlaceBuildings != null)
        {
            OnPlaceBuildings();
        }
	}

    /// <summary>
    /// Needs the magic core; marks each neighbour of its cell green where a mine may go and red
    /// elsewhere.
    /// </summary>
    public void ShowMineHelper()
    {
        HideAllHelpers();
        HexGridSphereWithSkirts.PointInfoSkirt hexForKey = this.m_HexGrid.GetHexForKey(m_MagicCore.m_BuildPosition.m_Key) as HexGridSphereWithSkirts.PointInfoSkirt;
        for (int i = 0, count = hexForKey.m_ConnectedHex.Length; i < count; i++)
        {
            this.AddTownPoint(hexForKey.m_ConnectedHex[i], IsCellFreeToBuildMine(hexForKey.m_ConnectedHex[i].m_MyKey));
        }
    }

    /// <summary>
    /// Marks every free pentagon (five corners) green and its occupied neighbours red; an occupied
    /// pentagon is marked red.
    /// </summary>
    public void ShowPentagonsHelper()
    {
        HideAllHelpers();
        foreach (KeyValuePair<int, HexGridSphere.PointInfo> allHex in this.m_HexGrid.GetAllHexes())
        {
            HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt = allHex.Value as HexGridSphereWithSkirts.PointInfoSkirt;
            if (pointInfoSkirt.m_PointsCount != 5)
            {
                continue;
            }
            if (this.IsCellFreeToBuild(allHex.Key))
            {
                this.AddTownPoint(pointInfoSkirt, true);
                for (int i = 0; i < pointInfoSkirt.m_PointsCount; i++)
                {
                    if (this.IsCellFreeToBuild(pointInfoSkirt.m_ConnectedHex[i].m_MyKey))
                    {
                        continue;
                    }
                    this.AddTownPoint(pointInfoSkirt.m_ConnectedHex[i], false);
                }
            }
            else
            {
                this.AddTownPoint(pointInfoSkirt, false);
            }
        }
    }

    /// <summary>
    /// Needs the hero altar; marks its neighbours by the hero house rule.
    /// </summary>
    public void ShowAltarHelper()
    {
        HideAllHelpers();
        HexGridSphereWithSkirts.PointInfoSkirt hexForKey = this.m_HexGrid.GetHexForKey(m_HeroAltar.m_BuildPosition.m_Key) as HexGridSphereWithSkirts.PointInfoSkirt;
        for (int i = 0, count = hexForKey.m_ConnectedHex.Length; i < count; i++)
        {
            this.AddTownPoint(hexForKey.m_ConnectedHex[i], IsCellFreeToBuildHeroHouse(hexForKey.m_ConnectedHex[i].m_MyKey));
        }
    }

    public void HideAllHelpers()
    {
        if (this.m_TownHelper.Count == 0)
        {
            return;
        }
        for (int i = 0; i < this.m_TownHelper.Count; i++)
        {
            PrefabsBuffer.LetPrefabGo(this.m_TownHelper[i].gameObject, null, false);
        }
        this.m_TownHelper.Clear();
    }
    
    /// <summary>
    /// Adds red markers on top of any already shown; call HideAllHelpers first to replace them.
    /// </summary>
    public void ShowRedHelpers(List<int> cells)
    {
        for (int i = 0; i < cells.Count; i++)
        {
            this.AddTownPoint(this.m_HexGrid.GetHexForKey(cells[i]) as HexGridSphereWithSkirts.PointInfoSkirt, false);
        }
    }
    
    private void AddTownPoint(HexGridSphereWithSkirts.PointInfoSkirt p, bool available)
    {
        // The selected building's own cell is shown green even when occupied, since it is in use
        // by that building.
        if (!available && m_SelectedBuilding != null && m_SelectedBuilding.m_BuildPosition.m_Key == p.m_MyKey)
        {
            available = true;
        }
        GameObject clientOnlyPrefab = PrefabManager.GetClientOnlyPrefab(available ? PrefabPlayerClient.BuildHelper : PrefabPlayerClient.BuildHelperRed, true);
        clientOnlyPrefab.transform.localScale = this.m_HexGrid.transform.localScale;
        HexHelperCell component = clientOnlyPrefab.GetComponent<HexHelperCell>();
        this.m_TownHelper.Add(component);
        component.ApplyHex(this.m_HexGrid, p, true);
    }

    /// <summary>
    /// Creates the landing point object once; a later call clears the building bit from its old
    /// cell. It then places the point 0.1 above the surface along the cell normal (100.1 from the
    /// center with radius 100) and sets the building bit on the new cell.
    /// </summary>
    protected virtual void PlaceLandingPoint(int key)
    {
        if (m_LandingPoint == null)
        {
            GameObject lpGameObject = new GameObject("LandingPoint");
            GameObject lpPrefab = PrefabManager.GetBuildingPrefab(BuildingType.LandingPoint, 1, GetSkin(SkinType.Buildings));
            var lpPrefTrm = lpPrefab.transform;
            lpPrefTrm.parent = lpGameObject.transform;
            lpPrefTrm.localPosition = Vector3.zero;
            lpPrefTrm.localRotation = Quaternion.identity;
            m_LandingPoint = lpGameObject.AddComponent<LandingPoint>();
            m_LandingPoint.m_BuildingType = BuildingType.LandingPoint;
            m_LandingPoint.m_RealGameObject = lpPrefab;
        }
        else
        {
            RemoveFlagFromCells(m_LandingPoint.m_BuildPosition.m_Key, c_CellBuilding);
        }

        HexGridSphere.PointInfo hexForKey = this.m_HexGrid.GetHexForKey(key);
        Vector3 normalPoint = hexForKey.m_NormalPoint;
        Vector3 position = normalPoint*this.m_Physics.m_PlanetRadius + normalPoint*0.1f;
        BuildingPosition pos = new BuildingPosition(key, GetPosition, GetRotation);
        Transform tTrans = m_LandingPoint.transform;
        tTrans.parent = m_Transform;
        tTrans.localPosition = position;
        tTrans.up = normalPoint;
        m_LandingPoint.m_BuildPosition = pos;
        AddFlagToCells(key, c_CellBuilding);
    }

    public event PlanetReadyCallback m_PlanetReadyCallback;

    /// <summary>
    /// Waits until the watched building is set up or destroyed, and until a landlord exists. Then
    /// it starts the builders, tells the GUI, creates story characters once in building mode, and
    /// reports the map as ready to the arena manager.
    /// </summary>
    private IEnumerator WaitForAllBuildingsToInit(BuildingBase building)
    {
        while (building != null && !building.m_Initialized)
        {
            yield return PrefabManager.Coroutine_WaitForSeconds;
        }
        while (m_MyGameManager.m_LandLord == null)
        {
            yield return PrefabManager.Coroutine_WaitForSeconds;
        }
        BuildersLogicAnimation.InitBuilders(this);
        GUIEventManager.OnAllAttackBuildingsInit();
        if (m_MyGameManager.IsPlanetBuilding() && m_StoryCharacters == null)
        {
            m_StoryCharacters = new StoryCharacters();
            m_StoryCharacters.InitCharacters(this);
        }
        m_MyGameManager.m_ArenaManager.MapWasFullyInitialized();
    }

    /// <summary>
    /// Places a level 1 building at the closest valid cell around the main house and confirms it at
    /// once; a missing cell or info is only logged.
    /// </summary>
    private void AutoconstructBuilding(BuildingType type)
    {
        var key = GetClosestAvailableCellForBuilding(type);
        if (key != 0)
        {
            var info = BuildingsInfo.GetInfoForLevel(type, 1);
            if (info != null)
            {
                var building = ConstructBuilding(info, GetPosition(key));
                building.SetBuildingState(BaseObject.BuildingState.Construction);
                building.ConfirmConstruction();
            }
            else
            {
                Debug.LogError("No Building Info for " + type);
            }
        }
        else
        {
            Debug.LogError("Couldn't place for " + type);
        }
    }

    /// <summary>
    /// Builds a mailbox only when none exists.
    /// </summary>
    private void CheckMailBox()
    {
        if (m_MailBox != null)
        {
            return;
        }
        AutoconstructBuilding(BuildingType.MailBox);
    }

    /// <summary>
    /// Waits one frame, then prepares the visual environment from the JSON "seed".
    /// </summary>
    private IEnumerator WaitFrameToPlaceEnvironment()
    {
        yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        if (m_PlanetEnvironment != null)
        {
            m_PlanetEnvironment.PrepareVisualEnvironment(m_PlanetJson["seed"].AsInt);
        }
    }

    public void ChangePosOnTree(HexGridSphereWithSkirts.PointInfoSkirt sk)
    {
        if (this.m_AllObjectsByKeys.ContainsKey(sk.m_MyKey))
        {
            this.m_AllObjectsByKeys[sk.m_MyKey].UpdatePositionOfTree(GetPosition(sk as HexGridSphere.PointInfo));
        }
    }

    /// <summary>
    /// Swaps the tree in a cell for a model of the given type in world space, removing the old one
    /// without its mask and painting the group mask for the new type; the obstacle bit is not
    /// changed.
    /// </summary>
    public void ChangeEnvironmentTree(int key, int type)
    {
        if (IsOptimizedPlanetContent())
        {
            return;
        }
        GameObject rocksGo = PrefabManager.GetRocksPrefabLR(type, GetSkin(SkinType.Planet));
        Transform rocksTrm = rocksGo.transform;
        BuildingPosition pos = new BuildingPosition(key, GetPosition, GetRotation);
        rocksTrm.position = pos.m_Position;
        rocksTrm.rotation = pos.m_LocalRotation;
        rocksTrm.localScale = Vector3.one*this.GetHexSize(key);
        RemoveTreeFromTrace(key, false);
        AddTreeForTrace(key, rocksGo, pos);
        PutMaskForTheEnvGroup(pos, type);
    }

    //Adding tree to the client
    public void AddEnvironmentTrees(int key, int type, bool update)
    {
        // Visuals are skipped in optimized mode, but the obstacle bit is set either way, so
        // placement rules stay the same.
        if (!IsOptimizedPlanetContent())
        {
            GameObject rocksGo = PrefabManager.GetRocksPrefabLR(type, GetSkin(SkinType.Planet));
            Transform rocksTrm = rocksGo.transform;
            BuildingPosition pos = new BuildingPosition(key, GetPosition, GetRotation);
            rocksTrm.parent = m_Walls;
            rocksTrm.localPosition = pos.m_Position;
            rocksTrm.localRotation = pos.m_LocalRotation;
            rocksTrm.localScale = Vector3.one*this.GetHexSize(key);
            AddTreeForTrace(key, rocksGo, pos);
            PutMaskForTheEnvGroup(pos, type, update);
        }
        AddFlagToCells(key, c_CellObstacle);
    }

    /// <summary>
    /// The obstacle bit is cleared whether or not a visual existed.
    /// </summary>
    public void RemoveEnvironmentTrees(int key, bool removeMask = true)
    {
        if (!IsOptimizedPlanetContent())
        {
            RemoveTreeFromTrace(key, removeMask);
        }
        RemoveFlagFromCells(key, c_CellObstacle);
    }

    /// <summary>
    /// Only tells the camera tracker that a new map was loaded.
    /// </summary>
    private void PlaceEnvGroups()
    {
        if (CameraTracker.m_Instance != null)
        {
            CameraTracker.m_Instance.NewMapWasLoaded(m_MyGameManager);
        }
    }

    /// <summary>
    /// Runs once the game is ready. It places buildings, then the environment (next frame), redraws
    /// masks, sets fog and background from the planet skin, and finally marks the planet ready.
    /// </summary>
    private void ConstructMinesAndBuildings()
    {
        this.PlaceBuildingsFromJson();
        if (!m_MyGameManager.IsArena())
        {
            PlaceEnvGroups();
        }
        this.StartCoroutine(this.WaitFrameToPlaceEnvironment());
        this.UpdateAllMasks();

        RenderSettings.fog = true;
        RenderSettings.fogColor = ShopParameters.GetPlanetSkinByName(GetSkinRealName(SkinType.Planet)).Color;
        CameraTracker.m_Camera.backgroundColor = Color.black;
        string skin = GetSkin(SkinType.Planet);
        m_HexGrid.GetComponent<MeshRenderer>().sharedMaterial = PrefabManager.GetPlanetMat(skin);

        // The ready callback fires once and is then cleared; code subscribing after this point
        // must check IsPlanetReady.
        m_IsPlanetReady = true;
        if (m_PlanetReadyCallback != null)
        {
            m_PlanetReadyCallback();
            m_PlanetReadyCallback = null;
        }
    }

    private int GetTreeTypeFromPosition(int x, int y, SphereOrientation s)
    {
        switch (s)
        {
            case SphereOrientation.Positive_Y:
                return (int)(SunnyRandom.GetRandom(1, 4) + 0.5f);
            case SphereOrientation.Negative_Y:
                return (int)(SunnyRandom.GetRandom(4, 7) + 0.5f);
            default:
                return (int)(SunnyRandom.GetRandom(7, 21) + 0.5f);
        }
    }

    /// <summary>
    /// Init allocates the per-type counts before construction, which waits until the game reports
    /// ready.
    /// </summary>
    protected void PreConstructMinesAndBuildings()
    {
        Init();
        GameHelper.m_Instance.AddCallbackWhenGameIsReady(ConstructMinesAndBuildings);
    }

    protected virtual void MeshWasGenerated()
    {
        // Buildings load only in planet building, attack and attack replay modes.
        if (m_MyGameManager.IsPlanetBuilding() || m_MyGameManager.IsPlanetAttack() || m_MyGameManager.IsPlanetAttackReplay())
        {
            PreConstructMinesAndBuildings();
        }
    }

    /// <summary>
    /// A new environment is created only when none is passed in.
    /// </summary>
    private void GeneratePlanet(PlanetEnvironment pEnv = null)
    {
        MeshWasGenerated();
        if (pEnv == null)
        {
            m_PlanetEnvironment = new PlanetEnvironment(this, m_PlanetJson, m_HexGrid.transform);
        }
    }
    
    /// <summary>
    /// Returns the live list; editing it bypasses the town bit and the wall rebuild.
    /// </summary>
    public List<int> GetAvailableCells()
    {
        return this.m_AvailableCells;
    }

    /// <summary>
    /// True when the cell is a built gate's cell or one of its neighbours.
    /// </summary>
    public bool IsCellConnectedToGates(int cell)
    {
        for (int i = 0; i < m_ConstructedGates.Count; ++i)
        {
            HexGridSphereWithSkirts.PointInfoSkirt point = m_HexGrid.GetHexForKey(m_ConstructedGates[i].m_BuildPosition.m_Key) as HexGridSphereWithSkirts.PointInfoSkirt;
            if (point.m_MyKey == cell)
            {
                return true;
            }
            for (int j = 0; j < point.m_PointsCount; ++j)
            {
                if (point.m_ConnectedHex[j].m_MyKey == cell)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsHexAvailable(int key)
    {
        return this.m_AvailableCells.Contains(key);
    }

    /// <summary>
    /// Sets the town bit and appends the key without checking for duplicates; with makeWalls set,
    /// the whole border is rebuilt at once.
    /// </summary>
    public void AddAvailableCell(int newCell, bool makeWalls)
    {
        AddFlagToCells(newCell, c_CellTown);
        this.m_AvailableCells.Add(newCell);
        if (makeWalls)
        {
            CreateWalls(GetAvailableCells(), false, 0);
        }
    }

    /// <summary>
    /// Clears the town bit and removes one copy of the key, with the same optional rebuild.
    /// </summary>
    public void RemoveAvailableCell(int newCell, bool makeWalls)
    {
        RemoveFlagFromCells(newCell, c_CellTown);
        this.m_AvailableCells.Remove(newCell);
        if (makeWalls)
        {
            CreateWalls(GetAvailableCells(), false, 0);
        }
    }

    private IEnumerator WaitForHexGridToInit(JSONClass json, PlayerInfo info)
    {
        if (m_HexGrid == null)
        {
            Debug.LogWarning("WaitForHexGridToInit: HexGrid is null");
        }
        // Polls until the grid reports it is set up, then loads the planet and generates it.
        while (!m_HexGrid.IsInitialized())
        {
            yield return PrefabManager.Coroutine_WaitForSeconds;
        }
        HexWasGeneratedLoadPlanet(m_PlanetJson, info);
        GeneratePlanet(null);
    }

    protected virtual void HexWasGeneratedLoadPlanet(JSONClass json, PlayerInfo info)
    {
    }

    /// <summary>
    /// Loads the landscape into the editable grid, then sets the editor energy once a landlord
    /// exists.
    /// </summary>
    public virtual void PrepareSceneInfo(HexGridEditable hEdit, JSONClass json)
    {
        hEdit.LoadPlanetJson(json["landscape"].AsArray, this);
        StartCoroutine(SaveEnergyWhenLordIsReady(hEdit));
    }

    private IEnumerator SaveEnergyWhenLordIsReady(HexGridEditable hEdit)
    {
        while (m_MyGameManager.m_LandLord == null)
        {
            yield return PrefabManager.Coroutine_WaitForSeconds;
        }
        hEdit.SetInitialEnergy(m_MyGameManager.m_LandLord);
    }

    public int GetEditorEnergyForPurchase()
    {
        // The amount bought is always the full editor energy maximum.
        return GetMaxPlanetEditorEnergy();
    }

    private void EditorEnergyWasBought(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            AnalyticsEvents.EditorEnergyWasBought(GetPlanetEditorEnergy(),
                CommonParameters.GetPlanetEditorInfo().GetPriceForEnergy(GetEditorEnergyForPurchase()).GetCrystalsCountInPrice(),
                m_MyGameManager.m_LandLord.Crystals, GetMainHouseLevel());
        }
    }

    /// <summary>
    /// An amount of zero is refused. Crystals are taken and energy added on the client before the
    /// server request; the callback only sends analytics.
    /// </summary>
    public InstanceErrors BuyEnergy()
    {
        int energy = GetEditorEnergyForPurchase();
        if (energy == 0)
        {
            return InstanceErrors.WrongAmountOfResources;
        }
        int price = CommonParameters.GetPlanetEditorInfo().GetPriceForEnergy(energy).GetCrystalsCountInPrice();
        InstanceErrors err = m_MyGameManager.m_LandLord.TryToTakeCrystals(price);
        if (err != InstanceErrors.NoError)
        {
            return err;
        }
        m_MyGameManager.m_LandLord.AddEditorEnergy(energy);
        m_MyGameManager.m_RequestManager.BuyEditorEnergy(EditorEnergyWasBought);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// Sends the current landscape array to the server and sets the new energy on the client right
    /// away.
    /// </summary>
    public void UpdateLandscapeOnClient(int newEnergy, BaseRequest.EventCallback guiCallback)
    {
        m_MyGameManager.m_RequestManager.ChangeLandscape(m_PlanetJson["landscape"].AsArray, guiCallback);
        Debug.LogWarning("UpdateLandscapeOnClient " + newEnergy);
        SetPlanetEditorEnergy(newEnergy);
    }

    /// <summary>
    /// Both path checks test the landscape for a path between the landing point and the main house,
    /// with one end moved to a new cell.
    /// </summary>
    public InstanceErrors CheckPathFromLandingPoint(int mhNewPosition)
    {
        List<int> path;
        return HexGridEditable.CheckPathMNandLP(m_PlanetJson["landscape"].AsArray, this, out path, m_LandingPoint.m_BuildPosition.m_Key, mhNewPosition);
    }

    public InstanceErrors CheckPathToMainHouse(int lpNewPosition)
    {
        List<int> path;
        return HexGridEditable.CheckPathMNandLP(m_PlanetJson["landscape"].AsArray, this, out path, lpNewPosition, m_MainHouse.m_BuildPosition.m_Key);
    }

    /// <summary>
    /// The result of the path check is ignored; only the path list is returned.
    /// </summary>
    public List<int> GetPathFromLandingPointToMainHouse()
    {
        List<int> path;
        HexGridEditable.CheckPathMNandLP(m_PlanetJson["landscape"].AsArray, this, out path, m_LandingPoint.m_BuildPosition.m_Key, m_MainHouse.m_BuildPosition.m_Key);
        return path;
    }

    /// <summary>
    /// Largest numeric key among the buildings; keys that are not numbers are skipped, and no
    /// buildings gives 0.
    /// </summary>
    public static int GetMaxBuildingId(JSONClass planetJson)
    {
        int maxId = 0;
        Dictionary<string, JSONNode> dictionary = planetJson["buildings"].AsObject.GetDictionary();
        foreach (var elem in dictionary)
        {
            int id;
            if (int.TryParse(elem.Key, out id) && id > maxId)
            {
                maxId = id;
            }
        }
        return maxId;
    }

    /// <summary>
    /// Every grid key missing from cCells gets the isolated bit and every other key loses it; null
    /// changes nothing.
    /// </summary>
    public void MakeIsolatedCells(Dictionary<int, int> cCells)
    {
        if (cCells != null)
        {
            List<int> keys = m_HexGrid.GetSortedKeys();
            for (int i = 0; i < keys.Count; ++i)
            {
                int key = keys[i];
                bool isolated = !cCells.ContainsKey(key);
                if (isolated)
                {
                    AddFlagToCells(key, c_CellIsolated);
                }
                else
                {
                    RemoveFlagFromCells(key, c_CellIsolated);
                }
            }
        }
    }

    /// <summary>
    /// Stores the JSON, gives the editable grid the surface collider, loads the landscape and
    /// starts the wait for the grid; a grid that is not editable is only logged.
    /// </summary>
    public virtual void PreparePlanetFromJson(JSONClass json, PlayerInfo info = null)
    {
        m_PlanetJson = json;
        HexGridEditable hEdit = m_HexGrid as HexGridEditable;
        if (hEdit != null)
        {
            hEdit.SetCollider(m_MyGameManager.m_PhysicsManager.m_SurfaceCollider);
            PrepareSceneInfo(hEdit, json);
        }
        else
        {
            Debug.LogError("?!ERROR : no HexGrid yet " + m_HexGrid);
        }
        StartCoroutine(WaitForHexGridToInit(json, info));
    }

    public void SetPlanetEditorEnergy(int energy)
    {
        m_MyGameManager.m_LandLord.EditorEnergy = energy;
    }

    public int GetPlanetEditorEnergy()
    {
        return m_MyGameManager.m_LandLord.EditorEnergy;
    }

    public int GetMaxPlanetEditorEnergy()
    {
        return m_MyGameManager.m_LandLord.EditorEnergyMax;
    }

    public int GetPlanetEditorEnergyMissing()
    {
        // Missing editor energy, never below zero.
        return Math.Max(0, GetMaxPlanetEditorEnergy() - GetPlanetEditorEnergy());
    }

    /// <summary>
    /// Hides the player's planet and environment and builds the visited planet under a new
    /// VisitManager, using the environment it returns.
    /// </summary>
    public void VisitPlanetFromJson(JSONClass json)
    {
        gameObject.SetActive(false);
        m_PlanetEnvironment.m_Transform.gameObject.SetActive(false);
        GameObject visitGameObject = new GameObject();
        visitGameObject.name = "VisitManager";
        visitGameObject.transform.parent = m_MyGameManager.m_Transform;
        VisitManager visitManager = visitGameObject.AddComponent<VisitManager>();
        PlanetEnvironment environment = visitManager.Init(m_MyGameManager, json);
        GeneratePlanet(environment);
    }

    /// <summary>
    /// Shows the player's planet again and destroys the visit manager.
    /// </summary>
    public void ReturnToYourPlanet()
    {
        gameObject.SetActive(true);
        m_PlanetEnvironment.m_Transform.gameObject.SetActive(true);
        VisitManager.m_Instance.ReturnToMyPlanet();
        Destroy(VisitManager.m_Instance.gameObject);
    }

    public void VisitPlanetFromVisitMode(JSONClass json)
    {
        // Goes from one visited planet to another by closing the current visit before opening the
        // next.
        VisitManager.m_Instance.ReturnToMyPlanet();
        Destroy(VisitManager.m_Instance.gameObject);
        GameObject visitGameObject = new GameObject();
        visitGameObject.name = "VisitManager";
        visitGameObject.transform.parent = m_MyGameManager.m_Transform;
        VisitManager visitManager = visitGameObject.AddComponent<VisitManager>();
        PlanetEnvironment environment = visitManager.Init(m_MyGameManager, json);
        GeneratePlanet(environment);
    }

    protected void LoadTestPlanet()
    {
        PreparePlanetFromJson(SceneLoader.GetPlanetScene(), null);
    }

    /// <summary>
    /// Makes the "AllWalls" parent at the manager's origin before anything is built.
    /// </summary>
    protected virtual void Awake()
    {
        m_Transform = transform;
        GameObject go = new GameObject();
        go.name = "AllWalls";
        m_Walls = go.transform;
        m_Walls.parent = m_Transform;
        m_Walls.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Copies the grid's block-state changes into the blocked bit.
    /// </summary>
    private void CellBlockStateWasChanged(int key, bool blocked)
    {
        if (blocked)
        {
            AddFlagToCells(key, c_CellBlocked);
        }
        else
        {
            RemoveFlagFromCells(key, c_CellBlocked);
        }
    }

    /// <summary>
    /// Every hex starts with no flags; from then on this class follows the grid's block-state
    /// changes.
    /// </summary>
    private void CreateCells()
    {
        m_CellFlags = new Dictionary<int, int>();
        foreach (KeyValuePair<int, HexGridSphere.PointInfo> hex in m_HexGrid.GetAllHexes())
        {
            m_CellFlags.Add(hex.Key, 0);
        }
        m_HexGrid.m_CellBlockStateWasChanged += CellBlockStateWasChanged;
    }

    protected virtual void PrepareHexGrid()
    {
        // Flat grids keep the physics radius; cell flags are made now, or when the grid reports
        // that its hexes are ready.
        if (m_HexGrid != null)
        {
            if (!(m_HexGrid is HexGridFlat))
            {
                m_Physics.m_PlanetRadius = m_HexGrid.m_PlanetRadius;
            }
            if (m_HexGrid.AreHexesGenerated())
            {
                CreateCells();
            }
            else
            {
                m_HexGrid.m_HexesReadyCallback += CreateCells;
            }
        }
    }

    /// <summary>
    /// Must run before any planet loading, since it sets the managers and the grid that everything
    /// else reads.
    /// </summary>
    public void Initialize(GameManager manager)
    {
        m_Physics = manager.m_PhysicsManager;
        m_MyGameManager = manager;
        m_HexGrid = m_Physics.GetComponentInChildren<HexGridSphereWithSkirts>();
        PrepareHexGrid();
    }

    protected virtual void Start()
    {
    }

    private void Init()
    {
        PlanetAmbientSounds.Init(m_MyGameManager);
        // Indexed by building type value, so every type counted by UpdateBuildingsInfo must be
        // below its length.
        m_CurrentBuildingsCount = new short[41];
    }

    public void UpdateVisualEnvironmentVisibility(float distance)
    {
        if (m_PlanetEnvironment != null)
        {
            m_PlanetEnvironment.ChangeAlphaOfSmallObjects(distance);
        }
    }

    /// <summary>
    /// One border segment between two grid corners: keys and unit-sphere points for both ends, a
    /// center scaled by the radius, the inner cell m_CellKey and the outer cell m_CellKeyForward.
    /// m_Wall stays null until CreateWallsObjects builds it, or for good when the wall limit is
    /// reached.
    /// </summary>
    public class WallInfo
    {
        public GameObject m_Wall;

        public int m_FromKey;

        public int m_ToKey;

        public Vector3 m_FromPoint;

        public Vector3 m_ToPoint;

        public Vector3 m_CenterPoint;

        public int m_CellKey;

        public int m_CellKeyForward;
    }

    /// <summary>
    /// Everything in one cell: at most one building and one environment object, plus lists that are
    /// made on first use.
    /// </summary>
    public class ObjectsInCell
    {
        public BuildingBase m_Building;     //Реальное здание на карте

        public List<WallInfo> m_Walls;      //Стены для ворот

        public List<GameObject> m_AdditionalObjecs;

        public List<ItemOnTheFloor> m_Items;

        public List<ArenaObject> m_ArenaObjects;

        public GameObject m_Environment;

        private BuildingPosition m_Pos;

        private LODObject m_LODObject;

        public bool IsTheATree()
        {
            return m_Environment != null;
        }

        public bool IsThereATreeOrABuilding()
        {
            return IsTheATree() || m_Building != null;
        }

        public void AddWall(WallInfo info)
        {
            if (m_Walls == null)
            {
                m_Walls = new List<WallInfo>();
            }
            m_Walls.Add(info);
        }

        public void AddAdditionalObject(GameObject obj)
        {
            if (m_AdditionalObjecs == null)
            {
                m_AdditionalObjecs = new List<GameObject>();
            }
            m_AdditionalObjecs.Add(obj);
        }

        /// <summary>
        /// Optionally removes the ground mask, drops the high-detail model and gives the object
        /// back to the prefab buffer; the tree must have had a LODObject when it was added.
        /// </summary>
        public void RemoveEnvironment(BuildingManager manager, bool removeMask)
        {
            if (m_Environment != null)
            {
                if (removeMask)
                {
                    manager.RemoveMaskFromPosition(m_Pos);
                }
                m_LODObject.ClearHD();
                PrefabsBuffer.LetPrefabGo(m_Environment, null, false);
                m_Environment = null;
            }
        }

        public void AddEnvironment(GameObject obj, BuildingPosition pos)
        {
            m_Environment = obj;
            m_Pos = pos;
            m_LODObject = obj.GetComponent<LODObject>();
        }

        public void AddItem(ItemOnTheFloor item)
        {
            if (m_Items == null)
            {
                m_Items = new List<ItemOnTheFloor>();
            }
            m_Items.Add(item);
        }

        /// <summary>
        /// The list is set to null once it is empty, so other code can treat null as no items.
        /// </summary>
        public void RemoveItem(ItemOnTheFloor item)
        {
            if (m_Items != null)
            {
                m_Items.Remove(item);
                if (m_Items.Count == 0)
                {
                    m_Items = null;
                }
            }                
        }

        public void AddArenaObject(ArenaObject item)
        {
            if (m_ArenaObjects == null)
            {
                m_ArenaObjects = new List<ArenaObject>();
            }
            m_ArenaObjects.Add(item);
        }

        public void RemoveArenaObject(ArenaObject item)
        {
            m_ArenaObjects.Remove(item);
            if (m_ArenaObjects.Count == 0)
            {
                m_ArenaObjects = null;
            }
        }

        public GameObject GetEnvironment()
        {
            return m_Environment;
        }

        /// <summary>
        /// Sets the local position, so pos must be relative to the tree's parent.
        /// </summary>
        public void UpdatePositionOfTree(Vector3 pos)
        {
            if (m_Environment != null)
            {
                m_Environment.transform.localPosition = pos;
            }
        }
    }

    public struct OrientationCells
    {
        public ushort[,] m_CellState;
    }

    public enum SkinType
    {
        Planet,

        Buildings,

        StoryCharacters,

        Monsters,

        Count
    }

    /// <summary>
    /// Called with the builder total after a successful builder purchase.
    /// </summary>
    public EventBuilderWasBoughtCallBackHandler m_EventBuilderWasBoughtCallBackHandler;

    /// <summary>
    /// Goes through the m_BuildersCount setter, so listeners and the GUI are told.
    /// </summary>
    public void AddBuilders(int count)
    {
        m_BuildersCount += count;
    }

    /// <summary>
    /// Price of the next builder; 0 means none is priced. Crystals are taken and the builder added
    /// on the client first, and the server reply later sets both values.
    /// </summary>
    public InstanceErrors BuyNextBuilder()
    {
        ushort price = CommonParameters.GetBuildersInfo().GetPrice(m_BuildersCount + 1);
        if (price == 0)
        {
            return InstanceErrors.WrongPriceType;
        }
        if (m_MyGameManager.m_LandLord == null)
        {
            return InstanceErrors.NoLandlord;
        }
        InstanceErrors err = m_MyGameManager.m_LandLord.TryToTakeCrystals(price);
        if (err == InstanceErrors.NoError)
        {
            m_BuildersCount++;
            m_MyGameManager.m_RequestManager.BuyNextBuilder(BuilderWasBoughtCallback);
        }
        return err;
    }

    /// <summary>
    /// A reply with "Crystals" sets both crystals and builders from the server. The purchase
    /// handler runs only on success, and the GUI is told in every case.
    /// </summary>
    private void BuilderWasBoughtCallback(BaseRequest request)
    {
        if (request.m_Responce.ContainsKey("Crystals"))
        {
            m_MyGameManager.m_LandLord.Crystals = request.m_Responce["Crystals"].AsInt;
            m_BuildersCount = request.m_Responce["builders"].AsInt;
        }

        if (request.m_Status == RequestStatus.Success && m_EventBuilderWasBoughtCallBackHandler != null)
        {
            m_EventBuilderWasBoughtCallBackHandler(m_BuildersCount);
        }
        GUIEventManager.OnBuilderBuy(request.m_Status);
    }

    /// <summary>
    /// Refuses skins already owned or unknown, charges the price, and sends the request;
    /// PlanetSkinWasBought runs before guiCallback in the combined callback.
    /// </summary>
    public InstanceErrors BuyPlanetSkin(string skinName, BaseRequest.EventCallback guiCallback = null)
    {
        PlayerInfo info = GetPlayerInfo();
        var JsonInPlanet = info.PlanetInfo.Skins;
        if (JsonInPlanet.ContainsKey(skinName))
        {
            return InstanceErrors.YouAlreadyHaveThisSkin;
        }
        PlanetSkinInfo planetSkin = ShopParameters.GetPlanetSkinByName(skinName);
        if (planetSkin == null)
        {
            //There is no skin with this name
            return InstanceErrors.NoSuchSkin;
        }
        InstanceErrors err = info.TryToTakeResources(planetSkin.Price);
        if (err != InstanceErrors.NoError)
        {
            return err;
        }
        m_MyGameManager.m_RequestManager.BuyPlanetSkinRequest(m_MyGameManager.GetPlayerInfo(null).CurChar, skinName,
            new BaseRequest.EventCallback(PlanetSkinWasBought) + guiCallback);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// On success, records the skin as owned and current, shows the loader, sends analytics and
    /// reconnects to the planet scene so it reloads with the new skin.
    /// </summary>
    private void PlanetSkinWasBought(BaseRequest request)
    {
        string skinName = (string)request.m_Request["skin"];
        if (request.m_Status == RequestStatus.Success)
        {
            var info = GetPlayerInfo();
            info.PlanetInfo.Skins[skinName] = new JSONClass();
            info.PlanetInfo.CurrentSkin = skinName;
            FENNOVO.GUIManager.ShowLoader(PrefabUnsorted.LoaderSplash2, false);
            var skin = ShopParameters.GetPlanetSkinByName(skinName);
            if (skin != null)
            {
                AnalyticsEvents.SkinWasBought(skinName, skin.Price.m_Value, info.Crystals, GetMainHouseLevel());
            }
            BaseNetwork.m_Instance.ConnectToRoom("PlanetScene", m_MyGameManager.m_MyCharacterId, true);
        }
    }

    /// <summary>
    /// Gives a "planet/" path only during an attack or on the player's own planet, and only when a
    /// skin is set; otherwise null.
    /// </summary>
    public virtual string GetSkin(SkinType type)
    {
        if (type == SkinType.Planet)
        {
            if (m_MyGameManager.IsPlanetAttack() || m_MyGameManager.IsOnMyPlanet())
            {
                string skin = m_MyGameManager.GetPlayerInfo(null).PlanetInfo.CurrentSkin;
                if (!string.IsNullOrEmpty(skin))
                {
                    return "planet/" + skin;
                }
            }
        }
        return null;
    }

    public virtual string GetSkinRealName(SkinType type)
    {
        if (type == SkinType.Planet)
        {
            if (m_MyGameManager.IsPlanetAttack() || m_MyGameManager.IsOnMyPlanet())
            {
                return m_MyGameManager.GetPlayerInfo(null).PlanetInfo.CurrentSkin;
            }
        }
        return null;
    }

	public virtual void ApplyInitialCamera(GamePlayer player)
    {
	    
    }

	public virtual bool AttachEnvironmentToParent()
	{
		return false;
	}

	public virtual void ModeWasChangedToWalking() {}

    /// <summary>
    /// Maps each hero to its element house, three heroes per house; any other hero gets
    /// BuildingType.Count.
    /// </summary>
    public static BuildingType GetBuildingType(HeroType htype)
    {
        switch (htype)
        {
            case HeroType.Archer:
            case HeroType.Warrior:
            case HeroType.Ninja:
                return BuildingType.AntimageHouse;
            case HeroType.Frost:
            case HeroType.Monk:
            case HeroType.Blood:
                return BuildingType.WaterHouse;
            case HeroType.Destruction:
            case HeroType.Electric:
            case HeroType.Glitch:
                return BuildingType.FireHouse;
            case HeroType.Mage:
            case HeroType.Druid:
            case HeroType.Summoner:
                return BuildingType.EarthHouse;
            case HeroType.AirMaster:
            case HeroType.Telekinesis:
            case HeroType.Smoke:
                return BuildingType.AirHouse;
            default:
                return BuildingType.Count;
        }
    }
    
    private void OnDestroy()
    {
        _SelectedBuilding = null;
    }
}
