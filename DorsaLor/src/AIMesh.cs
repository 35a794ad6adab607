/*
 * Builds and queries a grid of Point cells for path searches, where each cell carries a one-byte
 * adjacency mask whose bits tell in which of eight directions a step may leave it. In flat
 * physics, BuildMesh fills m_deck once: from a per-level binary asset, or, when that asset is
 * missing, from a default where only the grid border blocks outward steps. GetCellOnSurface,
 * IsCellFreeToGo and TryToAdjustCell map positions to cells, test them and look for a nearby free
 * one. Static helpers map offsets and indices to direction bits and names, and remap directions
 * crossing SphereOrientation faces. Grid and cell sizes are static, so the latest BuildMesh sets
 * them for all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/**
    Main component of pathfinding system.
*/
public class AIMesh
{
    #region Public Data

    /** Game manager. */
    public GameManager              m_MyGameManager;

    /// <summary>
    /// Must be a BoxCollider. The constructor casts it with as and reads its bounds at once, and
    /// BuildMesh sizes the flat grid from those bounds.
    /// </summary>
    public BoxCollider              m_Collider;
    /// <summary>
    /// Lower corner of the collider bounds minus the manager's position at construction. Cell
    /// centres and GetCellOnSurface both measure x and z from this point, so positions are handled
    /// as offsets from the manager.
    /// </summary>
    private Vector3                 m_LocalColliderMin;

    /// <summary>
    /// Indexed [row, column]. The row follows world z, which is the mask's Up/Down axis with Up
    /// meaning row + 1. The column follows world x, the Left/Right axis.
    /// </summary>
    public Point[,]                 m_deck;

    /// <summary>
    /// Reset to 0 by the sphere branch of BuildMesh.
    /// </summary>
    public static byte              c_OrientCellCount;

    /// <summary>
    /// Collider width and depth, truncated to whole units by BuildMesh.
    /// SetPlanetPointCurrPermission also uses c_flatSizeX as the column offset per orientation
    /// value.
    /// </summary>
    public static ushort            c_flatSizeX;
    public static ushort            c_flatSizeZ;
    /// <summary>
    /// World length of a cell edge, set in BuildMesh to 1 / 0.66 ≈ 1.515 units. Cells are therefore
    /// larger than one unit, and each grid dimension is about 0.66 times the truncated collider
    /// size.
    /// </summary>
    private static float            c_cellSize;
    private const float             c_FlatGranularity   = 0.66f;

    #endregion
    #region Constants

    /// <summary>
    /// Direction bits for a cell's adjacency mask. Straight moves use the low four bits and
    /// diagonals the high four, so StateStrait is 15, StateCross is 240 and StateAll is 255, while
    /// StateLocked (0) marks a cell with no allowed direction. Bit value 1 &lt;&lt; i matches index
    /// i of IndexToState.
    /// </summary>
    public const byte               StateLocked             = byte.MinValue,
                                    StateUp                 = 1,
                                    StateDown               = 2,
                                    StateLeft               = 4,
                                    StateRight              = 8,
                                    StateUpLeft             = 16,
                                    StateUpRight            = 32,
                                    StateDownRight          = 64,
                                    StateDownLeft           = 128,
                                    StateStrait             = StateLeft | StateRight | StateUp | StateDown,
                                    StateCross              = StateUpLeft | StateUpRight | StateDownRight | StateDownLeft,
                                    StateAll                = StateStrait | StateCross;

    #endregion
    #region Private Data

    /// <summary>
    /// Number of cells TryToAdjustCell may expand before giving up. It counts dequeued cells, not
    /// BFS rings.
    /// </summary>
    private const int               c_FIND_DEPTH            = 15;
    
    #endregion
    #region Constructors

    /// <summary>
    /// Leaves every field unset; m_deck stays null until BuildMesh.
    /// </summary>
    public AIMesh() { }

    /// <summary>
    /// m_MyGameManager is not assigned here, and it must be set before BuildMesh or any query,
    /// since they all read it. The manager argument only supplies the position subtracted from the
    /// bounds.
    /// </summary>
    public AIMesh(Collider collider, GameManager manager)
    {
        m_Collider          = collider as BoxCollider;
        m_LocalColliderMin  = m_Collider.bounds.min - manager.m_Transform.position;
    }

    #endregion
    #region Static & Public Functions

    /// <summary>
    /// Maps a one-step offset to its direction bit, with dy = +1 as Up and dx = +1 as Right. For
    /// example, (1, -1) gives StateDownRight (64).
    /// </summary>
    public static byte DispToState(int dx, int dy)
    {
        switch (dx)
        {
            case 0:
                if (dy == 0)
                    return AIMesh.StateLocked;
                else if (dy == -1)
                    return AIMesh.StateDown;
                else if (dy == 1)
                    return AIMesh.StateUp;
                break;

            case 1:
                if (dy == 0)
                    return AIMesh.StateRight;
                else if (dy == -1)
                    return AIMesh.StateDownRight;
                else if (dy == 1)
                    return AIMesh.StateUpRight;
                break;

            case -1:
                if (dy == 0)
                    return AIMesh.StateLeft;
                else if (dy == -1)
                    return AIMesh.StateDownLeft;
                else if (dy == 1)
                    return AIMesh.StateUpLeft;
                break;
        }

        // Reached for (0, 0) never, since that returns above, but reached for dx outside -1..1 and
        // for any dy outside -1..1, which break out of their case.
        return AIMesh.StateLocked;
    }

    /// <summary>
    /// Name for the direction index used by IndexToState; any index outside 0..7 reads as Locked.
    /// </summary>
    public static string IndexToStateName(int index)
    {
        switch (index)
        {
            case 0:
                return "Up";
            case 1:
                return "Down";
            case 2:
                return "Left";
            case 3:
                return "Right";
            case 4:
                return "Up Left";
            case 5:
                return "Up Right";
            case 6:
                return "Down Right";
            case 7:
                return "Down Left";
            default:
                return "Locked";
        }
    }

    /// <summary>
    /// Returns 1 &lt;&lt; index for index 0..7, in the order Up, Down, Left, Right, Up Left, Up
    /// Right, Down Right, Down Left. Looping the index over 0..7 therefore visits each bit of a
    /// mask once; any other value gives StateLocked.
    /// </summary>
    public static byte IndexToState(int index)
    {
        switch (index)
        {
            case 0:
                return AIMesh.StateUp;
            case 1:
                return AIMesh.StateDown;
            case 2:
                return AIMesh.StateLeft;
            case 3:
                return AIMesh.StateRight;
            case 4:
                return AIMesh.StateUpLeft;
            case 5:
                return AIMesh.StateUpRight;
            case 6:
                return AIMesh.StateDownRight;
            case 7:
                return AIMesh.StateDownLeft;
            default:
                return AIMesh.StateLocked;
        }
    }

    /// <summary>
    /// Re-expresses one direction bit in the frame of face to when a step leaves face from. Only
    /// the listed (from, to, state) combinations yield a direction, returned either unchanged or
    /// remapped. Every other case returns StateLocked: from == to, opposite faces, directions not
    /// listed for that pair, and combined masks such as StateStrait, because each test compares for
    /// equality with a single bit.
    /// </summary>
    public static byte GetTransitionFromOrient(SphereOrientation from, SphereOrientation to, byte state)
    {
        switch (from)
        {
            // From Positive_X every accepted direction comes back unchanged; the target face only
            // decides which three directions are accepted.
            case SphereOrientation.Positive_X:
                switch (to)
                {
                    case SphereOrientation.Negative_Z:
                        if (state == AIMesh.StateLeft || state == AIMesh.StateUpLeft || state == AIMesh.StateDownLeft)
                            return state;
                        break;
                    case SphereOrientation.Positive_Z:
                        if (state == AIMesh.StateRight || state == AIMesh.StateUpRight || state == AIMesh.StateDownRight)
                            return state;
                        break;
                    case SphereOrientation.Positive_Y:
                        if (state == AIMesh.StateDown || state == AIMesh.StateDownLeft || state == AIMesh.StateDownRight)
                            return state;
                        break;
                    case SphereOrientation.Negative_Y:
                        if (state == AIMesh.StateUp || state == AIMesh.StateUpLeft || state == AIMesh.StateUpRight)
                            return state;
                        break;
                }
                break;

            // Toward the Z faces directions pass unchanged. Toward the Y faces both axes flip, so
            // UpLeft becomes DownRight and DownRight becomes UpLeft.
            case SphereOrientation.Negative_X:
                switch (to)
                {
                    case SphereOrientation.Negative_Z:
                        if (state == AIMesh.StateRight || state == AIMesh.StateUpRight || state == AIMesh.StateDownRight)
                            return state;
                        break;
                    case SphereOrientation.Positive_Z:
                        if (state == AIMesh.StateLeft || state == AIMesh.StateUpLeft || state == AIMesh.StateDownLeft)
                            return state;
                        break;
                    case SphereOrientation.Positive_Y:
                        if (state == AIMesh.StateDown)
                        {
                            return AIMesh.StateUp;
                        }
                        else if (state == AIMesh.StateDownLeft)
                        {
                            return AIMesh.StateUpRight;
                        }
                        else if (state == AIMesh.StateDownRight)
                        {
                            return AIMesh.StateUpLeft;
                        }
                        break;
                    case SphereOrientation.Negative_Y:
                        if (state == AIMesh.StateUp)
                        {
                            return AIMesh.StateDown;
                        }
                        else if (state == AIMesh.StateUpLeft)
                        {
                            return AIMesh.StateDownRight;
                        }
                        else if (state == AIMesh.StateUpRight)
                        {
                            return AIMesh.StateDownLeft;
                        }
                        break;
                }
                break;

            case SphereOrientation.Positive_Y:
                switch (to)
                {
                    case SphereOrientation.Positive_X:
                        if (state == AIMesh.StateUp || state == AIMesh.StateUpLeft || state == AIMesh.StateUpRight)
                            return state;
                        break;
                    case SphereOrientation.Negative_X:
                        if (state == AIMesh.StateDown)
                        {
                            return AIMesh.StateUp;
                        }
                        else if (state == AIMesh.StateDownLeft)
                        {
                            return AIMesh.StateUpRight;
                        }
                        else if (state == AIMesh.StateDownRight)
                        {
                            return AIMesh.StateUpLeft;
                        }
                        break;
                    // Toward the Z faces the direction turns a quarter. Left becomes Up here,
                    // Right becomes Up toward Positive_Z, and the diagonals turn the same way.
                    case SphereOrientation.Negative_Z:
                        if (state == AIMesh.StateLeft)
                        {
                            return AIMesh.StateUp;
                        }
                        else if (state == AIMesh.StateUpLeft)
                        {
                            return AIMesh.StateUpRight;
                        }
                        else if (state == AIMesh.StateDownLeft)
                        {
                            return AIMesh.StateUpLeft;
                        }
                        break;
                    case SphereOrientation.Positive_Z:
                        if (state == AIMesh.StateRight)
                        {
                            return AIMesh.StateUp;
                        }
                        else if (state == AIMesh.StateDownRight)
                        {
                            return AIMesh.StateUpRight;
                        }
                        else if (state == AIMesh.StateUpRight)
                        {
                            return AIMesh.StateUpLeft;
                        }
                        break;
                    default:
                        return AIMesh.StateLocked;
                }
                break;

            case SphereOrientation.Negative_Y:
                switch (to)
                {
                    case SphereOrientation.Positive_X:
                        if (state == AIMesh.StateDown || state == AIMesh.StateDownLeft || state == AIMesh.StateDownRight)
                            return state;
                        break;
                    case SphereOrientation.Negative_X:
                        if (state == AIMesh.StateUp)
                        {
                            return AIMesh.StateDown;
                        }
                        else if (state == AIMesh.StateUpLeft)
                        {
                            return AIMesh.StateDownRight;
                        }
                        else if (state == AIMesh.StateUpRight)
                        {
                            return AIMesh.StateDownLeft;
                        }
                        break;
                    // Mirror of the Positive_Y quarter turns, ending on the Down side. Left
                    // becomes Down here, and Right becomes Down toward Positive_Z.
                    case SphereOrientation.Negative_Z:
                        if (state == AIMesh.StateLeft)
                        {
                            return AIMesh.StateDown;
                        }
                        else if (state == AIMesh.StateDownLeft)
                        {
                            return AIMesh.StateDownRight;
                        }
                        else if (state == AIMesh.StateUpLeft)
                        {
                            return AIMesh.StateDownLeft;
                        }
                        break;
                    case SphereOrientation.Positive_Z:
                        if (state == AIMesh.StateRight)
                        {
                            return AIMesh.StateDown;
                        }
                        else if (state == AIMesh.StateDownRight)
                        {
                            return AIMesh.StateDownLeft;
                        }
                        else if (state == AIMesh.StateUpRight)
                        {
                            return AIMesh.StateDownRight;
                        }
                        break;
                    default:
                        return AIMesh.StateLocked;
                }
                break;

            case SphereOrientation.Positive_Z:
                switch (to)
                {
                    case SphereOrientation.Positive_X:
                        if (state == AIMesh.StateLeft || state == AIMesh.StateUpLeft || state == AIMesh.StateDownLeft)
                            return state;
                        break;
                    case SphereOrientation.Negative_X:
                        if (state == AIMesh.StateRight || state == AIMesh.StateUpRight || state == AIMesh.StateDownRight)
                            return state;
                        break;
                    // Toward the Y faces the direction turns a quarter onto the Left side, so Up
                    // becomes Left here and Down becomes Left toward Positive_Y.
                    case SphereOrientation.Negative_Y:
                        if (state == AIMesh.StateUp)
                        {
                            return AIMesh.StateLeft;
                        }
                        else if (state == AIMesh.StateUpLeft)
                        {
                            return AIMesh.StateDownLeft;
                        }
                        else if (state == AIMesh.StateUpRight)
                        {
                            return AIMesh.StateUpLeft;
                        }
                        break;
                    case SphereOrientation.Positive_Y:
                        if (state == AIMesh.StateDown)
                        {
                            return AIMesh.StateLeft;
                        }
                        else if (state == AIMesh.StateDownLeft)
                        {
                            return AIMesh.StateUpLeft;
                        }
                        else if (state == AIMesh.StateDownRight)
                        {
                            return AIMesh.StateDownLeft;
                        }
                        break;
                    default:
                        return AIMesh.StateLocked;
                }
                break;

            case SphereOrientation.Negative_Z:
                switch (to)
                {
                    case SphereOrientation.Positive_X:
                        if (state == AIMesh.StateRight || state == AIMesh.StateUpRight || state == AIMesh.StateDownRight)
                            return state;
                        break;
                    case SphereOrientation.Negative_X:
                        if (state == AIMesh.StateLeft || state == AIMesh.StateUpLeft || state == AIMesh.StateDownLeft)
                            return state;
                        break;
                    // Same quarter turn as from Positive_Z but onto the Right side, so Up becomes
                    // Right here and Down becomes Right toward Positive_Y.
                    case SphereOrientation.Negative_Y:
                        if (state == AIMesh.StateUp)
                        {
                            return AIMesh.StateRight;
                        }
                        else if (state == AIMesh.StateUpLeft)
                        {
                            return AIMesh.StateUpRight;
                        }
                        else if (state == AIMesh.StateUpRight)
                        {
                            return AIMesh.StateDownRight;
                        }
                        break;
                    case SphereOrientation.Positive_Y:
                        if (state == AIMesh.StateDown)
                        {
                            return AIMesh.StateRight;
                        }
                        else if (state == AIMesh.StateDownLeft)
                        {
                            return AIMesh.StateDownRight;
                        }
                        else if (state == AIMesh.StateDownRight)
                        {
                            return AIMesh.StateUpRight;
                        }
                        break;
                    default:
                        return AIMesh.StateLocked;
                }
                break;
        }

        // Reached for any pair or direction not accepted above, including inner tests that failed
        // and broke out.
        return AIMesh.StateLocked;
    }

    /// <summary>
    /// Returns false only when to is the face opposite from. Any other pair, including from == to,
    /// counts as available.
    /// </summary>
    public static bool CheckOrientAvailable(SphereOrientation from, SphereOrientation to)
    {
        switch (from)
        {
            case SphereOrientation.Positive_X:
                if (to == SphereOrientation.Negative_X)
                    return false;
                break;

            case SphereOrientation.Positive_Y:
                if (to == SphereOrientation.Negative_Y)
                    return false;
                break;

            case SphereOrientation.Positive_Z:
                if (to == SphereOrientation.Negative_Z)
                    return false;
                break;

            case SphereOrientation.Negative_X:
                if (to == SphereOrientation.Positive_X)
                    return false;
                break;

            case SphereOrientation.Negative_Y:
                if (to == SphereOrientation.Positive_Y)
                    return false;
                break;

            case SphereOrientation.Negative_Z:
                if (to == SphereOrientation.Positive_Z)
                    return false;
                break;

        }

        return true;
    }
    #endregion
    #region Private Functions

    /// <summary>
    /// Reads the level's obstacle map from Resources at AIMesh/ plus the level name. The map holds
    /// one byte per cell, row by row along z and then column by column along x, and each byte
    /// becomes that cell's adjacency mask. Returns false when no such asset exists, leaving every
    /// entry null for SetFlatFullMeshControl. An asset with fewer bytes than cells makes ReadByte
    /// throw EndOfStreamException.
    /// </summary>
    private bool LoadObstaclesFromFile()
    {
        string filename = "AIMesh/" + m_MyGameManager.GetLevelName();
        TextAsset levelMap = Resources.Load(filename) as TextAsset;
        if (levelMap != null)
        {
            Stream stream = new MemoryStream(levelMap.bytes);
            if (stream != null)
            {
                BinaryReader reader = new BinaryReader(stream);
                if (reader != null)
                {
                    // Every cell gets the same height: half a cell edge (≈0.76) plus the 0.05
                    // lift, independent of the collider's own height.
                    float z_offset = AIMesh.c_cellSize / 2.0f;
                    // Byte counters suffice because BuildMesh casts both grid dimensions to byte.
                    for (byte i = 0; i < m_deck.GetLength(0); i++)
                    {
                        for (byte j = 0; j < m_deck.GetLength(1); j++)
                        {
                            m_deck[i, j] = new Point((short)j, (short)i, reader.ReadByte());
                            m_deck[i, j].worldPos = new Vector3();
                            // Cell centre along x. With cellSize ≈ 1.515, column 0 lies ≈0.76
                            // units and column 2 ≈3.79 units past m_LocalColliderMin.x.
                            m_deck[i, j].worldPos.x = m_LocalColliderMin.x + (j + 0.5f) * AIMesh.c_cellSize;
                            m_deck[i, j].worldPos.y = z_offset + 0.05f; // 0.05 to raise above surface to avoid z-fight
                            m_deck[i, j].worldPos.z = m_LocalColliderMin.z + (i + 0.5f) * AIMesh.c_cellSize;
                        }
                    }

                    return true;
                }
            }
        }

        return false;
    }

    /**
        ! Depricated
    */
    public void SetPlanetRegionCurrPermission(int left, int right, int top, int bottom, SphereOrientation orient)
    {
    }

    /// <summary>
    /// For the cell of pt, ORs in the direction bit of each of the eight neighbours that
    /// BuildingManager reports free, looking neighbours up in pt's own face coordinates. The deck
    /// column is pt.pos.x + c_flatSizeX * (byte)orient, so with c_flatSizeX 10 and an orient value
    /// of 2, x = 3 maps to column 23. Bits are only ever added, so directions already set stay set.
    /// </summary>
    private void SetPlanetPointCurrPermission(Point pt)
    {
        //up
        sVector2 pos = pt.pos;
        ++pos.y;
        if (m_MyGameManager.m_BuildingManager.IsCellFreeToGo(pos.x, pos.y, pos.orient))
        {
            // Reload pt's position before offsetting, because pos still holds the neighbour's
            // coordinates and the bit belongs on pt's own cell.
            pos = pt.pos;
            pos.x = (short)(pos.x + AIMesh.c_flatSizeX * (byte)pos.orient);
            m_deck[pos.y, pos.x].adjacency |= AIMesh.StateUp;
        }
            
        //down
        pos = pt.pos;
        --pos.y;
        if (m_MyGameManager.m_BuildingManager.IsCellFreeToGo(pos.x, pos.y, pos.orient))
        {
            pos = pt.pos;
            pos.x = (short)(pos.x + AIMesh.c_flatSizeX * (byte)pos.orient);
            m_deck[pos.y, pos.x].adjacency |= AIMesh.StateDown;
        }
            
        //left
        pos = pt.pos;
        --pos.x;
        if (m_MyGameManager.m_BuildingManager.IsCellFreeToGo(pos.x, pos.y, pos.orient))
        {
            pos = pt.pos;
            pos.x = (short)(pos.x + AIMesh.c_flatSizeX * (byte)pos.orient);
            m_deck[pos.y, pos.x].adjacency |= AIMesh.StateLeft;
        }
        
        //right
        pos = pt.pos;
        ++pos.x;
        if (m_MyGameManager.m_BuildingManager.IsCellFreeToGo(pos.x, pos.y, pos.orient))
        {
            pos = pt.pos;
            pos.x = (short)(pos.x + AIMesh.c_flatSizeX * (byte)pos.orient);
            m_deck[pos.y, pos.x].adjacency |= AIMesh.StateRight;
        }
        
        //up left
        pos = pt.pos;
        --pos.x;
        ++pos.y;
        if (m_MyGameManager.m_BuildingManager.IsCellFreeToGo(pos.x, pos.y, pos.orient))
        {
            pos = pt.pos;
            pos.x = (short)(pos.x + AIMesh.c_flatSizeX * (byte)pos.orient);
            m_deck[pos.y, pos.x].adjacency |= AIMesh.StateUpLeft;
        }
        
        //up right
        pos = pt.pos;
        ++pos.x;
        ++pos.y;
        if (m_MyGameManager.m_BuildingManager.IsCellFreeToGo(pos.x, pos.y, pos.orient))
        {
            pos = pt.pos;
            pos.x = (short)(pos.x + AIMesh.c_flatSizeX * (byte)pos.orient);
            m_deck[pos.y, pos.x].adjacency |= AIMesh.StateUpRight;
        }
        
        //down right
        pos = pt.pos;
        ++pos.x;
        --pos.y;
        if (m_MyGameManager.m_BuildingManager.IsCellFreeToGo(pos.x, pos.y, pos.orient))
        {
            pos = pt.pos;
            pos.x = (short)(pos.x + AIMesh.c_flatSizeX * (byte)pos.orient);
            m_deck[pos.y, pos.x].adjacency |= AIMesh.StateDownRight;
        }
            
        //down left
        pos = pt.pos;
        --pos.x;
        --pos.y;
        if (m_MyGameManager.m_BuildingManager.IsCellFreeToGo(pos.x, pos.y, pos.orient))
        {
            pos = pt.pos;
            pos.x = (short)(pos.x + AIMesh.c_flatSizeX * (byte)pos.orient);
            m_deck[pos.y, pos.x].adjacency |= AIMesh.StateDownLeft;
        }

    }

    /// <summary>
    /// Default masks used when no obstacle file exists: every cell is walkable, and each border
    /// cell loses the three directions that would step off the grid. Row 0 (lowest z) drops the
    /// Down bits, giving 61. Row h - 1 drops the Up bits, giving 206. Middle rows drop the Left
    /// bits in column 0 (107) and the Right bits in column w - 1 (151).
    /// </summary>
    private void SetFlatFullMeshControl()
    {
        short h = (short) m_deck.GetLength(0);
        short w = (short) m_deck.GetLength(1);
        byte state = 0;

        for (short i = 0; i < h; i++)
        {
            for (short j = 0; j < w; j++)
            {
                if (i > 0 && i < h - 1 && j > 0 && j < w - 1)
                {
                    state = AIMesh.StateAll;
                }
                else
                {
                    if (i == 0)
                        state = (AIMesh.StateAll ^ AIMesh.StateDown ^ AIMesh.StateDownLeft ^ AIMesh.StateDownRight);
                    // With a single row both tests match, and this later value wins.
                    if (i == h - 1)
                        state = (AIMesh.StateAll ^ AIMesh.StateUp ^ AIMesh.StateUpLeft ^ AIMesh.StateUpRight);

                    if (i > 0 && i < h - 1)
                    {
                        if (j == 0)
                            state = (AIMesh.StateAll ^ AIMesh.StateLeft ^ AIMesh.StateUpLeft ^ AIMesh.StateDownLeft);
                        if (j == w - 1)
                            state = (AIMesh.StateAll ^ AIMesh.StateRight ^ AIMesh.StateUpRight ^ AIMesh.StateDownRight);
                    }
                }

                float z_offset = AIMesh.c_cellSize / 2.0f;

                // Null cells are created here with the same centre formula as
                // LoadObstaclesFromFile. Existing cells keep their position and only have the mask
                // replaced.
                if (m_deck[i, j] == null)
                {
                    m_deck[i, j] = new Point(j, i, state);
                    m_deck[i, j].worldPos.x = m_LocalColliderMin.x + (j + 0.5f) * AIMesh.c_cellSize;
                    m_deck[i, j].worldPos.y = z_offset + 0.05f; // 0.05 to raise above surface to avoid z-fight
                    m_deck[i, j].worldPos.z = m_LocalColliderMin.z + (i + 0.5f) * AIMesh.c_cellSize;
                }
                else
                {
                    m_deck[i, j].adjacency = state;
                }
            }
        }

        // Corners need their own pass because the row rules above removed only the Up or Down
        // side. For example, (0, 0) would still hold 61 with its Left bits; here it becomes
        // Right|UpRight|Up = 41, and the others become 21, 74 and 134. The bits are distinct, so
        // XOR equals OR. These writes need at least one row and one column.
        state = (AIMesh.StateRight ^ AIMesh.StateUpRight ^ AIMesh.StateUp);
        m_deck[0, 0].adjacency = state;
        
        state = (AIMesh.StateLeft ^ AIMesh.StateUpLeft ^ AIMesh.StateUp);
        m_deck[0, w- 1].adjacency = state;
        
        state = (AIMesh.StateRight ^ AIMesh.StateDownRight ^ AIMesh.StateDown);
        m_deck[h - 1, 0].adjacency = state;
        
        state = (AIMesh.StateLeft ^ AIMesh.StateDownLeft ^ AIMesh.StateDown);
        m_deck[h - 1, w - 1].adjacency = state;

    }

    /// <summary>
    /// Runs once: a non-null m_deck returns at once, so a rebuild needs m_deck cleared first.
    /// Physics types other than Flat and Sphere leave m_deck null.
    /// </summary>
    public void BuildMesh()
    {
        if (m_deck != null)
            return;
       
        if (m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Flat)
        {
            if (m_Collider == null)
            {
                Debug.LogError("Collider is null!");
                return;
            }

            // Worked sizes: a collider of 20.4 by 15.9 units gives c_flatSizeX 20 and c_flatSizeZ
            // 15. The grid then has (byte)(15 * 0.66) = 9 rows and (byte)(20 * 0.66) = 13 columns
            // of ≈1.515-unit cells, covering about 19.7 by 13.6 units.
            AIMesh.c_cellSize   = 1.0f / AIMesh.c_FlatGranularity;
            AIMesh.c_flatSizeX  = (byte)m_Collider.bounds.size.x; //floor
            AIMesh.c_flatSizeZ  = (byte)m_Collider.bounds.size.z;
            m_deck              = new Point[(byte)(AIMesh.c_flatSizeZ * AIMesh.c_FlatGranularity), (byte)(AIMesh.c_flatSizeX * AIMesh.c_FlatGranularity)];
            // The default masks are built only when no level asset was found.
            if (!LoadObstaclesFromFile())
                SetFlatFullMeshControl();

        }
        else if (m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
        {

            // Sphere mode keeps only a 1 x 1 deck whose single cell is left null; walkability
            // there comes from BuildingManager through IsCellFreeToGo.
            AIMesh.c_flatSizeX = AIMesh.c_flatSizeZ = 0;
            AIMesh.c_OrientCellCount = 0;
            m_deck              = new Point[1, 1];

        }
    }

    /// <summary>
    /// Calls ResetPoint on every cell in flat mode, relying on BuildMesh having filled every entry;
    /// in any other mode it does nothing.
    /// </summary>
    public void ClearPathData()
    {
        if (m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Flat)
        {
            for (short i = 0; i < m_deck.GetLength(0); i++)
            {
                for (short j = 0; j < m_deck.GetLength(1); j++)
                {
                    m_deck[i, j].ResetPoint();
                }
            }
        }
    }

    public bool IsPointFreeToGo(Vector3 point)
    {
        // Chains GetCellOnSurface and IsCellFreeToGo. Outside flat mode, the cell passed on has no
        // field set by GetCellOnSurface.
        return IsCellFreeToGo(GetCellOnSurface(point));
    }

    /// <summary>
    /// In flat mode, a cell is walkable when it lies inside m_deck and its mask has at least one
    /// direction bit, so a StateLocked cell is blocked. Other modes ask BuildingManager, passing
    /// the cell's face.
    /// </summary>
    public bool IsCellFreeToGo(sVector2 cell)
    {
        if (m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Flat)
        {
            if (cell.y < 0 || cell.y >= m_deck.GetLength(0)) { return false; }
            if (cell.x < 0 || cell.x >= m_deck.GetLength(1)) { return false; }
            if (m_deck[cell.y, cell.x].adjacency > 0) { return true; }
        }
        else
        {
            return m_MyGameManager.m_BuildingManager.IsCellFreeToGo(cell.x, cell.y, cell.orient);
        }

        return false;
    }
    
    /// <summary>
    /// Breadth-first search over the four straight neighbours for the closest walkable cell; cell
    /// itself is never tested, only its neighbours. frontier holds cells already expanded and
    /// frontierEx the ones waiting, and at most c_FIND_DEPTH cells are expanded, so at most 60
    /// neighbours are tested. On success isAdjust becomes true and that neighbour is returned;
    /// otherwise cell comes back and isAdjust keeps the caller's value.
    /// </summary>
    public sVector2 TryToAdjustCell(sVector2 cell, ref bool isAdjust)
    {
        var frontierEx = new Queue<sVector2>();
        var frontier = new Queue<sVector2>();
        frontierEx.Enqueue(cell);

        for (int i = 0; frontierEx.Count > 0 && i < AIMesh.c_FIND_DEPTH; i++)
        {
            //variables for BFS
            var currEx = frontierEx.Dequeue();
            frontier.Enqueue(currEx);

            sVector2 next = new sVector2();

            #region Check neighborhoods

            // Neighbours are tried as y - 1, y + 1, x - 1, x + 1, so among free cells at equal
            // distance the first in that order wins. Around a blocked (5, 5) with both (5, 4) and
            // (5, 6) free, (5, 4) is returned.
            for (int j = 0; j < 4; j++)
            {
                //set direction
                next = currEx;
                switch (j)
                {
                    case 0:
                        next.y -= 1;
                        break;

                    case 1:
                        next.y += 1;
                        break;

                    case 2:
                        next.x -= 1;
                        break;

                    case 3:
                        next.x += 1;
                        break;
                }
                //check wather vertex was visited
                if (frontier.Contains(next))
                    continue;

                if (IsCellFreeToGo(next))
                {
                    isAdjust = true;
                    return next;
                }
                // Blocked neighbours, including ones outside the grid, are queued once for later
                // expansion.
                if (!frontierEx.Contains(next))
                    frontierEx.Enqueue(next);
            }

            #endregion
        }

        return cell;
    }

    /// <summary>
    /// In flat mode, converts an offset from the manager, in the same frame as m_LocalColliderMin,
    /// into a cell by dividing by the cell edge and truncating. For example, 4.0 units past the
    /// lower corner gives 4.0 / 1.515 ≈ 2.64, which is column 2. The face is always Positive_Y;
    /// other modes return a new sVector2 with no field set here.
    /// </summary>
    public sVector2  GetCellOnSurface(Vector3 pos)
    {
        sVector2 vec;
        vec = new sVector2();

        if (m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Flat)
        {
            pos -= m_LocalColliderMin;

            // The clamp's upper bound is the grid length, not length - 1. A position past the far
            // edge therefore maps one beyond the last cell, which IsCellFreeToGo reports as not
            // free, while positions before the lower corner clamp to 0.
            vec.x = (short)Mathf.Clamp((pos.x / AIMesh.c_cellSize), 0, m_deck.GetLength(1));
            vec.y = (short)Mathf.Clamp((pos.z / AIMesh.c_cellSize), 0, m_deck.GetLength(0));
            vec.orient = SphereOrientation.Positive_Y;
        }

        return vec;
    }
    #endregion
/** ~~~ ~~~ ~~~ Helper Functions For Maps Editing ~~~ ~~~ ~~~*/
    #region Helper

    public bool isVector3InBox(Vector3 pos)
    {
        // Flat mode only: returns true when the truncated cell index falls inside m_deck, with no
        // clamping; other modes return false. Truncation goes toward zero, so a point within one
        // cell before the lower corner, such as -0.7 units giving -0.46, still counts as cell 0
        // and inside.
        if (m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Flat)
        {
            //calculate in 2Ds, y is same for all points
            pos -= m_LocalColliderMin;
            short x = (short)(pos.x / AIMesh.c_cellSize);
            short y = (short)(pos.z / AIMesh.c_cellSize);
            if (y < m_deck.GetLength(0) && x < m_deck.GetLength(1) && y >= 0 && x >= 0)
            {
                return true;
            }
        }
        
        return false;
    }

    #endregion
}
