/*
 * Finds grid paths with jump point search over the AIMesh deck, a 2D array of Point cells indexed
 * [y, x] whose adjacency byte must have a direction's bit set before a step that way is taken.
 * FindPath turns world positions into cells, validates them, handles start equal to end, and runs
 * FindJumpRoute. FindJumpRoute pops points from the shared static heap, prunes neighbours with
 * ResolveNeighbour, scans ahead with Jump until a forced neighbour or the end appears, and then
 * walks parentPos links in TracePath. In Sphere physics a cell's x is shifted by c_flatSizeX times
 * its orient, both to index the deck and to measure distances across faces. InitHeap must run
 * before any search; JumpPointsPath repeats the search as a timed coroutine that places marker
 * primitives in the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal static class JumpPoints
{
	/// <summary>
	/// Shared by FindPath and JumpPointsPath, and each clears it when it starts, so a running
	/// JumpPointsPath coroutine and a FindPath call must not overlap or they will corrupt each
	/// other's open set.
	/// </summary>
	private static AStarHeap m_Heap;

    /// <summary>
    /// Direction flags, one bit each, so an adjacency byte can hold any set of open directions and
    /// a single direction is tested with &amp;. UP raises y and RIGHT raises x, as
    /// GetNeighbourPoint shows.
    /// </summary>
    private const byte C_UP = 1;
    private const byte C_DOWN = 2;
    private const byte C_LEFT = 4;
    private const byte C_RIGHT = 8;
    private const byte C_UP_LEFT = 16;
    private const byte C_UP_RIGHT = 32;
    private const byte C_DOWN_RIGHT = 64;
    private const byte C_DOWN_LEFT = 128;
    /// <summary>
    /// Equals 240 (16+32+64+128); Jump tests a state against it to tell a diagonal move from a
    /// straight one.
    /// </summary>
    private const byte C_DIAGONAL_MASK = C_UP_LEFT | C_UP_RIGHT | C_DOWN_RIGHT | C_DOWN_LEFT;

    /// <summary>
    /// Creates the shared heap only once; later calls keep the first heap and ignore their size
    /// argument, so the first caller decides the capacity.
    /// </summary>
    public static void InitHeap(int size)
    {
        if (m_Heap != null)
        {
            return;
        }
        m_Heap = new AStarHeap(size);
    }


    /// <summary>
    /// Decides whether a search is worth starting. In Flat physics both cells must lie inside the
    /// deck and have at least one open direction; in Sphere physics the check always passes.
    /// </summary>
    private static bool isValidPath(sVector2 start, sVector2 end, AIMesh aimesh)
    {
        if (aimesh.m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Flat)
        {
            // y is compared with dimension 0 and x with dimension 1 because the deck is indexed
            // [y, x]. A cell with adjacency 0 has no open direction, so it can neither start nor
            // end a path.
            if (
                start.y < aimesh.m_deck.GetLength(0) &&
                start.x < aimesh.m_deck.GetLength(1) &&
                end.y < aimesh.m_deck.GetLength(0) &&
                end.x < aimesh.m_deck.GetLength(1) &&
                aimesh.m_deck[start.y, start.x].adjacency > 0 &&
                aimesh.m_deck[end.y, end.x].adjacency > 0)
            {
                return true;
            }
        }
        else if (aimesh.m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
        {
            // Sphere cells are accepted without bounds or adjacency checks.
            return true;
        }

        // Any other physics type makes every path invalid.
        return false;
    }


	/// <summary>
	/// Coroutine for watching the search step by step. It runs the same loop as FindJumpRoute, but
	/// waits time seconds per expansion, prints points and spawns primitives at the start, end and
	/// each queued jump point. On reaching the end it only logs; no path list is built. m_Heap must
	/// already exist through InitHeap.
	/// </summary>
	public static IEnumerator JumpPointsPath(Vector3 st, Vector3 en, AIMesh aimesh, float time)
	{
        sVector2 start = aimesh.GetCellOnSurface(st);
        sVector2 end = aimesh.GetCellOnSurface(en);

        // Stops when AIMesh.CheckOrientAvailable rejects this pair of orients, the same test Jump
        // applies to every step it takes.
        if (!AIMesh.CheckOrientAvailable(start.orient, end.orient))
        {
            yield break;
        }

        if (!(isValidPath(start, end, aimesh)))
        {
			Debug.LogError("invalid");
			yield break;
		}

        // Reset before the markers are placed and the search begins, because m_Heap and the mesh's
        // path data are shared with FindPath and may still hold an earlier search.
        m_Heap.Clear();
        aimesh.ClearPathData();

        Vector2 tmp = new Vector2();
        // A capsule marks the start cell and a cylinder marks the end cell. Their colliders are
        // destroyed so the markers stay visual only.
        GameObject gobj = GameObject.CreatePrimitive(PrimitiveType.Capsule);
        gobj.transform.position = aimesh.m_deck[start.y, start.x].worldPos;
        GameObject.Destroy(gobj.GetComponent<Collider>());

        gobj = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        gobj.transform.position = aimesh.m_deck[end.y, end.x].worldPos;
        GameObject.Destroy(gobj.GetComponent<Collider>());

        // The end cell in deck-wide x: its face-local x plus c_flatSizeX times its orient. It is
        // used for h whenever a point sits on a different face from the end.
        sVector2 endGlob = end;
        endGlob.x = (short)(endGlob.x + AIMesh.c_flatSizeX * (byte)endGlob.orient);

        m_Heap.Insert(aimesh.m_deck[start.y, start.x]);

		while (m_Heap.m_heapSize > 0)
		{
			var least = m_Heap.ExtractMin();
            // Pauses after each pop so the expansion order can be watched; Print(true) then
            // reports the point being expanded.
            yield return new WaitForSeconds(time);

            least.Print(true);
            
            int dispX, dispY;
            // The direction of arrival is rebuilt from parentPos to pos. When the two lie on
            // different faces, both x values are shifted to deck-wide form first so the difference
            // is measured in one coordinate space.
            if (least.parentPos.orient != least.pos.orient)
            {
                sVector2 ptGlob = least.pos;
                ptGlob.x = (short)(ptGlob.x + AIMesh.c_flatSizeX * (byte)ptGlob.orient);
                sVector2 leastGlob = least.parentPos;
                leastGlob.x = (short)(leastGlob.x + AIMesh.c_flatSizeX * (byte)leastGlob.orient);
                int disp = ptGlob.x - leastGlob.x;
                // A sign function that never divides by zero. Traced: disp 5 gives 5/5 = 1, disp
                // -3 gives -3/3 = -1, and disp 0 gives 0/Max(0,1) = 0, so each component ends as
                // -1, 0 or 1 however far the jump was.
                dispX = disp / Mathf.Abs(disp >= 0 ? Mathf.Max(disp, 1) : disp);
                disp = ptGlob.y - leastGlob.y;
                dispY = disp / Mathf.Abs(disp >= 0 ? Mathf.Max(disp, 1) : disp);
            }
            else
            {
                int disp = least.pos.x - least.parentPos.x;
                dispX = disp / Mathf.Abs(disp >= 0 ? Mathf.Max(disp, 1) : disp);
                disp = least.pos.y - least.parentPos.y;
                dispY = disp / Mathf.Abs(disp >= 0 ? Mathf.Max(disp, 1) : disp);
            }
            // Packs the unit displacement into one of the direction flags. ResolveNeighbour
            // switches on it to decide which neighbours are natural or forced.
            byte transitionState = AIMesh.DispToState(dispX, dispY);

            byte currState;
            // Tries all eight directions. A direction is considered only if least's adjacency has
            // its bit set and CheckExclusiveTransition allows it.
            for (int i = 0; i < 8; ++i)
            {
                Point pt = null;
                currState = AIMesh.IndexToState(i);
                if (((least.adjacency & currState) != 0) && CheckExclusiveTransition(ref least, currState, aimesh))
                {
                    pt = GetNeighbourPoint(least, currState, aimesh);

                    if (pt == null || pt.closed)
                    {
                        continue;
                    }

                    // Prunes the neighbour by the jump point rules; pt becomes null when this
                    // direction needs no scan from least.
                    ResolveNeighbour(least, ref pt, transitionState, currState);

                    if (pt == null)
                    {
                        continue;
                    }

                    short depthStep = 0;

                    // The scan starts at least, not at pt; pt only served the pruning test. Jump
                    // may rewrite currState when it crosses a face, but currState is reloaded from
                    // IndexToState on the next pass.
                    pt = Jump(least, ref currState, ref depthStep, ref start.orient, ref end, ref aimesh);

                    if (pt == null)
                    {
                        continue;
                    }
                    if (pt.closed)
                    {
                        continue;
                    }

                    // Sets the end point's parent and ends the coroutine without tracing a path;
                    // the log entry is the only outcome.
                    if (pt.pos.Equals(end))
                    {
                        pt.parentPos = least.pos;
                        Debug.LogError("Found end point");
                        yield break;
                    }

                    float g, h;
                    // g is least.g plus the straight-line length of the jump, and h is the
                    // straight-line distance to the end. In Sphere physics, cross-face pairs are
                    // measured in deck-wide x. For example, a jump 3 right and 4 up adds 5 to g.
                    if (aimesh.m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
                    {
                        if (pt.pos.orient != least.pos.orient)
                        {
                            sVector2 leastGlob = least.pos;
                            leastGlob.x = (short)(leastGlob.x + AIMesh.c_flatSizeX * (byte)leastGlob.orient);
                            sVector2 ptGlob = pt.pos;
                            ptGlob.x = (short)(ptGlob.x + AIMesh.c_flatSizeX * (byte)ptGlob.orient);
                            dispX = ptGlob.x - leastGlob.x;
                            dispY = ptGlob.y - leastGlob.y;
                            tmp.x = dispX;
                            tmp.y = dispY;
                        }
                        else
                        {
                            tmp.x = (pt.pos.x - least.pos.x);
                            tmp.y = (pt.pos.y - least.pos.y);
                        }

                        g = least.g + tmp.magnitude;

                        if (end.orient == pt.pos.orient)
                        {
                            tmp.x = (end.x - pt.pos.x);
                            tmp.y = (end.y - pt.pos.y);
                        }
                        else
                        {
                            sVector2 ptGlob = pt.pos;
                            ptGlob.x = (short)(ptGlob.x + AIMesh.c_flatSizeX * (byte)ptGlob.orient);
                            tmp.x = (endGlob.x - ptGlob.x);
                            tmp.y = (endGlob.y - ptGlob.y);
                        }

                        h = tmp.magnitude;
                    }
                    else
                    {
                        tmp.x = (pt.pos.x - least.pos.x);
                        tmp.y = (pt.pos.y - least.pos.y);
                        g = least.g + tmp.magnitude;

                        tmp.x = (end.x - pt.pos.x);
                        tmp.y = (end.y - pt.pos.y);
                        h = tmp.magnitude;
                    }

                    // A heapInd above zero is treated as already queued: its entry is re-parented
                    // and re-keyed only if the new g is strictly lower. Otherwise the point gets
                    // its costs and parent and is inserted.
                    if (pt.heapInd > 0)
                    {
                        if (pt.g > g)
                        {
                            pt.parentPos = least.pos;
                            pt.g = g;
                            pt.h = h;
                            m_Heap.DecreaseKey(pt.heapInd, pt);
                        }
                    }
                    else
                    {
                        pt.g = g;
                        pt.h = h;
                        pt.parentPos = least.pos;

                        m_Heap.Insert(pt);
                        pt.Print(false);
                    }

                    // Drops a collider-free cylinder on every jump point that was queued or
                    // improved.
                    gobj = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                    gobj.transform.position = pt.worldPos;

                    GameObject.Destroy(gobj.GetComponent<Collider>());
                }
            }
        }
        // Reached only when the heap empties without touching the end cell.
        Debug.Log("Over ;(");
        yield break;
    }


    /// <summary>
    /// Produces a one-point path when the start and end cells are equal, leaving path null
    /// otherwise. In Sphere physics x is shifted to deck-wide form before indexing, because start
    /// arrives in face-local form.
    /// </summary>
    private static void TryToReturnEqualPath(sVector2 start, sVector2 end, ref List<Point> path, AIMesh aimesh)
    {
        if (start.Equals(end))
        {
            if (aimesh.m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
            {
                start.x = (short)(start.x + AIMesh.c_flatSizeX * (byte)start.orient);
            }
            path = new List<Point>();
            path.Add(aimesh.m_deck[start.y, start.x]);
        }
    }


    /// <summary>
    /// With no mesh every point counts as free; otherwise the question goes to the mesh.
    /// </summary>
    public static bool IsPointFreeToGo(Vector3 point, AIMesh aimesh)
    {
        if (aimesh == null)
        {
            return true;
        }
        return aimesh.IsPointFreeToGo(point);
    }

	/// <summary>
	/// Entry point for pathing between two world positions. It returns the list filled by
	/// TracePath, ordered from the end cell back to the start, a one-point list when both positions
	/// fall in the same cell, or null when no mesh, deck or heap exists, the orients are rejected,
	/// the cells are invalid or no route is found.
	/// </summary>
	public static List<Point> FindPath(Vector3 _start, Vector3 _end, AIMesh aimesh)
	{
        // Only a game manager that is responsible for decisions may build the AI on demand.
        // Without that, a null mesh simply makes the call return null.
        if (aimesh == null && GameManager.GetGameManager().IsResponsibleForDecisions())
        {
            GameManager.GetGameManager().InitAI();
            aimesh = GameManager.GetGameManager().m_AIMesh;
        }

        if (aimesh == null || aimesh.m_deck == null || m_Heap == null)
        {
            return null;
        }

        // Both resets must come before the search, because the heap is static and the mesh's
        // points carry state from the previous call.
        m_Heap.Clear();

        aimesh.ClearPathData();

        sVector2 start = aimesh.GetCellOnSurface(_start);
        sVector2 end = aimesh.GetCellOnSurface(_end);

        if (!AIMesh.CheckOrientAvailable(start.orient, end.orient))
        {
            return null;
        }

        List<Point> path = null;

        if (isValidPath(start, end, aimesh))
        {
            // The equal-cell case is handled first, so FindJumpRoute never starts on a point that
            // is already the goal.
            TryToReturnEqualPath(start, end, ref path, aimesh);
            if (path != null)
            {
                return path;
            }
            if (FindJumpRoute(start, end, ref path, aimesh))
            {
                return path;
            }
        }
        else
        {
            return null;
        }
        return null;
	}

    
	/// <summary>
	/// Builds the path end-first by following parentPos from last. The loop stops after adding a
	/// point whose parentPos equals its own pos, so the start point of a route must be its own
	/// parent or the walk will not end there.
	/// </summary>
	private static void TracePath(Point last, ref List<Point> path, AIMesh aimesh)
	{
        path = new List<Point>();
        Point current = null;
        sVector2 tracer = last.pos;

        do
        {
            // parentPos holds face-local x, so in Sphere physics each step is shifted by
            // c_flatSizeX times orient before indexing the deck.
            if (aimesh.m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
            {
                tracer.x = (short)(tracer.x + AIMesh.c_flatSizeX * (byte)tracer.orient);
            }

            current = aimesh.m_deck[tracer.y, tracer.x];
            path.Add(current);
            tracer = current.parentPos;
        }
        while (!tracer.Equals(current.pos));
	}




    /// <summary>
    /// Returns the deck cell one step from parent in the given direction. Traced: C_UP_LEFT from (x
    /// 4, y 7) looks up (x 3, y 8). A state that matches no case leaves the position unchanged and
    /// returns the parent's own cell.
    /// </summary>
    private static Point GetNeighbourPoint(Point parent, byte state, AIMesh aimesh)
    {

        sVector2 pos = parent.pos;
        switch (state)
        {
            case C_UP:
                pos.y++;
                break;
            case C_DOWN:
                pos.y--;
                break;
            case C_LEFT:
                pos.x--;
                break;
            case C_RIGHT:
                pos.x++;
                break;
            case C_UP_LEFT:
                pos.x--;
                pos.y++;
                break;
            case C_UP_RIGHT:
                pos.x++;
                pos.y++;
                break;
            case C_DOWN_RIGHT:
                pos.x++;
                pos.y--;
                break;
            case C_DOWN_LEFT:
                pos.x--;
                pos.y--;
                break;
        }


        // The offset is applied in face-local coordinates using the parent's orient and only then
        // shifted to deck-wide x, so the neighbour is looked up on the parent's face.
        if (aimesh.m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
        {
            pos.x = (short)(pos.x + AIMesh.c_flatSizeX * (byte)pos.orient);
        }

        return aimesh.m_deck[pos.y, pos.x];
    }


    /// <summary>
    /// Core A*-style loop with jump point pruning. It returns true and fills path when the end is
    /// reached, and false when the heap empties first. Costs are Euclidean distances between jump
    /// points, not per-cell steps.
    /// </summary>
    private static bool FindJumpRoute(sVector2 start, sVector2 end, ref List<Point> path, AIMesh aimesh)
    {
        Vector2 tmp = new Vector2();
        float g, h;
        sVector2 endGlob = end;
        // Computed for every physics type, but read only in the Sphere branch, when a point sits
        // on a different face from the end.
        endGlob.x = (short)(endGlob.x + AIMesh.c_flatSizeX * (byte)endGlob.orient);

        if (aimesh.m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
        {
            // Only start is shifted, for the deck lookup below. end stays face-local because it is
            // compared with pt.pos and passed to Jump, and start.orient is unchanged by the shift.
            start.x = (short)(start.x + AIMesh.c_flatSizeX * (byte)start.orient);
        }

        m_Heap.Insert(aimesh.m_deck[start.y, start.x]);

        bool found = false;

        while (m_Heap.m_heapSize > 0)
        {
            var least = m_Heap.ExtractMin();

            int dispX, dispY;
            // Cross-face parents are compared in deck-wide x so the direction of arrival has the
            // right sign.
            if (least.parentPos.orient != least.pos.orient)
            {
                sVector2 ptGlob = least.pos;
                ptGlob.x = (short)(ptGlob.x + AIMesh.c_flatSizeX * (byte)ptGlob.orient);
                sVector2 leastGlob = least.parentPos;
                leastGlob.x = (short)(leastGlob.x + AIMesh.c_flatSizeX * (byte)leastGlob.orient);
                int disp = ptGlob.x - leastGlob.x;
                // Reduces each displacement component to -1, 0 or 1; a zero difference divides by
                // 1, never by 0.
                dispX = disp / Mathf.Abs(disp >= 0 ? Mathf.Max(disp, 1) : disp);
                disp = ptGlob.y - leastGlob.y;
                dispY = disp / Mathf.Abs(disp >= 0 ? Mathf.Max(disp, 1) : disp);
            }
            else
            {
                int disp = least.pos.x - least.parentPos.x;
                dispX = disp / Mathf.Abs(disp >= 0 ? Mathf.Max(disp, 1) : disp);
                disp = least.pos.y - least.parentPos.y;
                dispY = disp / Mathf.Abs(disp >= 0 ? Mathf.Max(disp, 1) : disp);
            }
            // Packs the arrival direction into a flag. When parentPos equals pos, as for a
            // self-parented start, both components are 0.
            byte transitionState = AIMesh.DispToState(dispX, dispY);

            Point pt;
            byte currState;
            for (int i = 0; i < 8; ++i)
            {
                pt = null;
                currState = AIMesh.IndexToState(i);
                // Both the adjacency bit and CheckExclusiveTransition must allow the direction
                // before the neighbour is fetched.
                if (((least.adjacency & currState) != 0) && CheckExclusiveTransition(ref least, currState, aimesh))
                {
                    pt = GetNeighbourPoint(least, currState, aimesh);

                    if (pt == null || pt.closed)
                    {
                        continue;
                    }

                    // Keeps pt only if the direction is natural or forced for the arrival
                    // direction, which keeps the search from rescanning cells the parent already
                    // covers.
                    ResolveNeighbour(least, ref pt, transitionState, currState);

                    if (pt == null)
                    {
                        continue;
                    }

                    short depthStep = 0;

                    // The scan runs from least along currState until Jump finds the end, a cell
                    // with a forced neighbour, or a dead end (null).
                    pt = Jump(least, ref currState, ref depthStep, ref start.orient, ref end, ref aimesh);

                    if (pt == null)
                    {
                        continue;
                    }
                    else
                    {
                        if (pt.closed)
                        {
                            continue;
                        }

                        // The end point is parented before tracing, so TracePath can step from it
                        // back through the jump points to the start.
                        if (pt.pos.Equals(end))
                        {
                            pt.parentPos = least.pos;
                            TracePath(pt, ref path, aimesh);
                            found = true;
                            // This break leaves only the direction loop; the found check after the
                            // loop leaves the heap loop.
                            break;
                        }

                        // In Sphere physics, jumps and heuristics that cross faces use deck-wide x
                        // on both sides. For example, x 9 on orient 0 and x 0 on orient 1 lie
                        // c_flatSizeX - 9 apart along x.
                        if (aimesh.m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
                        {
                            if (pt.pos.orient != least.pos.orient)
                            {
                                sVector2 leastGlob = least.pos;
                                leastGlob.x = (short)(leastGlob.x + AIMesh.c_flatSizeX * (byte)leastGlob.orient);
                                sVector2 ptGlob = pt.pos;
                                ptGlob.x = (short)(ptGlob.x + AIMesh.c_flatSizeX * (byte)ptGlob.orient);
                                dispX = ptGlob.x - leastGlob.x;
                                dispY = ptGlob.y - leastGlob.y;
                                tmp.x = dispX;
                                tmp.y = dispY;
                            }
                            else
                            {
                                tmp.x = (pt.pos.x - least.pos.x);
                                tmp.y = (pt.pos.y - least.pos.y);
                            }

                            g = least.g + tmp.magnitude;

                            if (end.orient == pt.pos.orient)
                            {
                                tmp.x = (end.x - pt.pos.x);
                                tmp.y = (end.y - pt.pos.y);
                            }
                            else
                            {
                                sVector2 ptGlob = pt.pos;
                                ptGlob.x = (short)(ptGlob.x + AIMesh.c_flatSizeX * (byte)ptGlob.orient);
                                tmp.x = (endGlob.x - ptGlob.x);
                                tmp.y = (endGlob.y - ptGlob.y);
                            }

                            // Straight-line distance to the end, so diagonal travel is not
                            // overestimated.
                            h = tmp.magnitude;
                        }
                        else
                        {
                            tmp.x = (pt.pos.x - least.pos.x);
                            tmp.y = (pt.pos.y - least.pos.y);
                            g = least.g + tmp.magnitude;

                            tmp.x = (end.x - pt.pos.x);
                            tmp.y = (end.y - pt.pos.y);
                            h = tmp.magnitude;
                        }

                        // Relaxation step: a queued point moves only for a strictly lower g, and
                        // DecreaseKey receives its current heap index so the heap can restore
                        // order.
                        if (pt.heapInd > 0)
                        {
                            if (pt.g > g)
                            {
                                pt.parentPos = least.pos;
                                pt.g = g;
                                pt.h = h;
                                m_Heap.DecreaseKey(pt.heapInd, pt);
                            }
                        }
                        else
                        {
                            pt.g = g;
                            pt.h = h;
                            pt.parentPos = least.pos;

                            m_Heap.Insert(pt);
                        }
                    }
                }
            }
            // Propagates the inner break out of the heap loop once the path has been traced.
            if (found)
            {
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// Jump point pruning on one neighbour: it nulls pt unless moving in currState is worth a scan
    /// after arriving in transitionState. A neighbour survives as forced when the orthogonal cell
    /// beside the arrival path is blocked but the way onward is open. With Natural true, natural
    /// continuations also survive; with Natural false only forced ones do. A transitionState
    /// outside these cases leaves pt untouched.
    /// </summary>
    private static void ResolveNeighbour(Point parent, ref Point pt, byte transitionState, byte currState, bool Natural = true)
    {
        switch (transitionState)
        {
            case C_DOWN_RIGHT:
                // If both orthogonal parts of the diagonal are blocked, the parent offers nothing
                // in this direction, so every neighbour is pruned.
                if ((parent.adjacency & C_DOWN) == 0 &&
                    (parent.adjacency & C_RIGHT) == 0)
                {
                    pt = null;
                }
                else

                if (currState == C_DOWN_LEFT)
                {
                    // DOWN_LEFT is forced only when LEFT is blocked and DOWN is open; if LEFT were
                    // open, the left cell would already be reachable from the parent's own parent.
                    if ((parent.adjacency & C_LEFT) != 0 ||
                        (parent.adjacency & C_DOWN) == 0)
                    {
                        pt = null;
                    }
                }
                else

                if (currState == C_UP_RIGHT)
                {
                    if ((parent.adjacency & C_UP) != 0 ||
                        (parent.adjacency & C_RIGHT) == 0)
                    {
                        pt = null;
                    }
                }
                else
                {
                    // Natural continuations of a down-right arrival are DOWN, RIGHT and
                    // DOWN_RIGHT. Any other direction is pruned, and with Natural false every
                    // remaining direction is pruned.
                    if (Natural)
                    {
                        if (currState != C_DOWN && currState != C_RIGHT &&
                            currState != C_DOWN_RIGHT)
                        {
                            pt = null;
                        }
                    }
                    else
                    {
                        pt = null;
                    }
                }
                break;

            case C_UP_LEFT:
                if ((parent.adjacency & C_UP) == 0 &&
                    (parent.adjacency & C_LEFT) == 0)
                {
                    pt = null;
                }
                else

                if (currState == C_DOWN_LEFT)
                {
                    if ((parent.adjacency & C_DOWN) != 0 ||
                        (parent.adjacency & C_LEFT) == 0)
                    {
                        pt = null;
                    }
                }
                else

                if (currState == C_UP_RIGHT)
                {
                    if ((parent.adjacency & C_RIGHT) != 0 ||
                        (parent.adjacency & C_UP) == 0)
                    {
                        pt = null;
                    }
                }
                else
                {
                    if (Natural)
                    {
                        if (currState != C_UP && currState != C_LEFT &&
                            currState != C_UP_LEFT)
                        {
                            pt = null;
                        }
                    }
                    else
                    {
                        pt = null;
                    }
                }
                break;

            case C_UP_RIGHT:
                if ((parent.adjacency & C_UP) == 0 &&
                    (parent.adjacency & C_RIGHT) == 0)
                {
                    pt = null;
                }
                else
                

                if (currState == C_UP_LEFT)
                {
                    if ((parent.adjacency & C_LEFT) != 0 ||
                        (parent.adjacency & C_UP) == 0)
                    {
                        pt = null;
                    }
                }
                else

                if (currState == C_DOWN_RIGHT)
                {
                    if ((parent.adjacency & C_DOWN) != 0 ||
                        (parent.adjacency & C_RIGHT) == 0)
                    {
                        pt = null;
                    }
                }
                else
                {
                    if (Natural)
                    {
                        if (currState != C_UP && currState != C_RIGHT &&
                            currState != C_UP_RIGHT)
                        {
                            pt = null;
                        }
                    }
                    else
                    {
                        pt = null;
                    }
                }
                break;

            case C_DOWN_LEFT:
                if ((parent.adjacency & C_DOWN) == 0 &&
                    (parent.adjacency & C_LEFT) == 0)
                {
                    pt = null;
                }
                else

                if (currState == C_UP_LEFT)
                {
                    if ((parent.adjacency & C_UP) != 0 ||
                        (parent.adjacency & C_LEFT) == 0)
                    {
                        pt = null;
                    }
                }
                else

                if (currState == C_DOWN_RIGHT)
                {
                    if ((parent.adjacency & C_RIGHT) != 0 ||
                        (parent.adjacency & C_DOWN) == 0)
                    {
                        pt = null;
                    }
                }
                else
                {
                    if (Natural)
                    {
                        if (currState != C_DOWN && currState != C_LEFT &&
                            currState != C_DOWN_LEFT)
                        {
                            pt = null;
                        }
                    }
                    else
                    {
                        pt = null;
                    }
                }
                break;

            // Straight arrivals use the same pattern: a blocked direction of travel prunes
            // everything, a diagonal turn survives only if the side it turns toward is blocked,
            // and only the direction of travel itself is natural.
            case C_RIGHT:
                if ((parent.adjacency & C_RIGHT) == 0)
                {
                    pt = null;
                }
                else

                if (currState == C_UP_RIGHT)
                {
                    // Traced: arriving RIGHT with RIGHT open, UP blocked and UP_RIGHT open, pt is
                    // kept as a forced neighbour.
                    if ((parent.adjacency & C_UP) != 0)
                    {
                        pt = null;
                    }
                }
                else

                if (currState == C_DOWN_RIGHT)
                {
                    if ((parent.adjacency & C_DOWN) != 0)
                    {
                        pt = null;
                    }
                }
                else
                {
                    if (Natural)
                    {
                        if (currState != C_RIGHT)
                        {
                            pt = null;
                        }
                    }
                    else
                    {
                        pt = null;
                    }
                }
                break;

            case C_LEFT:
                if ((parent.adjacency & C_LEFT) == 0)
                {
                    pt = null;
                }
                else

                if (currState == C_UP_LEFT)
                {
                    if ((parent.adjacency & C_UP) != 0)
                    {
                        pt = null;
                    }
                }
                else

                if (currState == C_DOWN_LEFT)
                {
                    if ((parent.adjacency & C_DOWN) != 0)
                    {
                        pt = null;
                    }
                }
                else
                {
                    if (Natural)
                    {
                        if (currState != C_LEFT)
                        {
                            pt = null;
                        }
                    }
                    else
                    {
                        pt = null;
                    }
                }
                break;

            case C_UP:
                if ((parent.adjacency & C_UP) == 0)
                {
                    pt = null;
                }
                else

                if (currState == C_UP_LEFT)
                {
                    if ((parent.adjacency & C_LEFT) != 0)
                    {
                        pt = null;
                    }
                }
                else

                if (currState == C_UP_RIGHT)
                {
                    if ((parent.adjacency & C_RIGHT) != 0)
                    {
                        pt = null;
                    }
                }
                else
                {
                    if (Natural)
                    {
                        if (currState != C_UP)
                        {
                            pt = null;
                        }
                    }
                    else
                    {
                        pt = null;
                    }
                }
                break;

            case C_DOWN:
                if ((parent.adjacency & C_DOWN) == 0)
                {
                    pt = null;
                }
                else

                if (currState == C_DOWN_LEFT)
                {
                    if ((parent.adjacency & C_LEFT) != 0)
                    {
                        pt = null;
                    }
                }
                else

                if (currState == C_DOWN_RIGHT)
                {
                    if ((parent.adjacency & C_RIGHT) != 0)
                    {
                        pt = null;
                    }
                }
                else
                {
                    if (Natural)
                    {
                        if (currState != C_DOWN)
                        {
                            pt = null;
                        }
                    }
                    else
                    {
                        pt = null;
                    }
                }
                break;


            // Arrival state 0: each diagonal is kept unless both orthogonals it passes between are
            // blocked, while straight directions return early with pt unchanged. Each test uses &,
            // but the states from IndexToState carry a single bit, so each test matches one
            // direction.
            case 0:
                if ((currState & C_UP_RIGHT) != 0)
                {
                    if ((parent.adjacency & C_UP) == 0 &&
                        (parent.adjacency & C_RIGHT) == 0)
                    {
                        pt = null;
                    }
                }
                else

                if ((currState & C_UP_LEFT) != 0)
                {
                    if ((parent.adjacency & C_UP) == 0 &&
                        (parent.adjacency & C_LEFT) == 0)
                    {
                        pt = null;
                    }
                }
                else

                if ((currState & C_DOWN_LEFT) != 0)
                {
                    if ((parent.adjacency & C_DOWN) == 0 &&
                        (parent.adjacency & C_LEFT) == 0)
                    {
                        pt = null;
                    }
                }
                else

                if ((currState & C_DOWN_RIGHT) != 0)
                {
                    if ((parent.adjacency & C_DOWN) == 0 &&
                        (parent.adjacency & C_RIGHT) == 0)
                    {
                        pt = null;
                    }
                }
                else
                {
                    return;
                }
                break;
        }         
    }

    /// <summary>
    /// Scans from pt one cell at a time in state and returns the first jump point, or null if the
    /// scan hits a blocked cell or a disallowed orient. It recurses once per cell, so a long open
    /// run means deep recursion. Because state is passed by ref, the caller sees any direction
    /// remapped when the scan crosses to another face.
    /// </summary>
    private static Point Jump(Point pt, ref byte state, ref short depth, ref SphereOrientation iniOrient, 
        ref sVector2 end, ref AIMesh aimesh)
    {
        Point newPoint = MakeStep(pt, state, aimesh);


        // Every step is checked against the orient the search started from, so a scan can't wander
        // onto faces CheckOrientAvailable rejects.
        if (newPoint == null || 
            !(AIMesh.CheckOrientAvailable(iniOrient, newPoint.pos.orient)))
        {
            return null;
        }

        // Crossing a face edge can change what the same grid direction means, so the state is
        // remapped before any further step or forced-neighbour test.
        if (newPoint.pos.orient != pt.pos.orient)
        {
            state = AIMesh.GetTransitionFromOrient(pt.pos.orient, newPoint.pos.orient, state);
        }

        // The end cell and any cell with a forced neighbour are jump points and end the scan here.
        if (newPoint.pos.Equals(end) || FindForced(newPoint, state, aimesh))
        {
            return newPoint;
        }

        byte state1, state2;
        // A diagonal step is also a jump point if a straight scan along either of its parts finds
        // one. Each inner scan gets its own copy of the state and depth, so it can't change the
        // diagonal's direction.
        if ((state & C_DIAGONAL_MASK) != 0)
        {
            state1 = 0;
            state2 = 0;
            switch (state)
            {
                case C_UP_LEFT:
                    state1 = C_UP;
                    state2 = C_LEFT;
                    break;

                case C_UP_RIGHT:
                    state1 = C_UP;
                    state2 = C_RIGHT;
                    break;

                case C_DOWN_LEFT:
                    state1 = C_DOWN;
                    state2 = C_LEFT;
                    break;

                case C_DOWN_RIGHT:
                    state1 = C_DOWN;
                    state2 = C_RIGHT;
                    break;
            }

            Point tmpPoint;
            short tmp;
            for (int i = 0; i < 2; ++i)
            {
                byte tmpState = (i == 0 ? state1 : state2);
                tmp = 0;
                tmpPoint = Jump(newPoint, ref tmpState, ref tmp, ref iniOrient,
                    ref end, ref aimesh);
                if (tmpPoint != null)
                {
                    return newPoint;
                }
            }
        }

        // Nothing found at this cell, so the scan continues one more step in the same, possibly
        // remapped, direction.
        ++depth;
        return Jump(newPoint, ref state, ref depth, ref iniOrient, ref end, ref aimesh);
    }

    /// <summary>
    /// One step in state, allowed only when the adjacency bit is set and CheckExclusiveTransition
    /// agrees; otherwise it returns null, which ends a Jump scan.
    /// </summary>
    private static Point MakeStep(Point pt, byte state, AIMesh aimesh)
    {
        if (((pt.adjacency & state) != 0) && CheckExclusiveTransition(ref pt, state, aimesh))
        {
            return GetNeighbourPoint(pt, state, aimesh);
        }
        return null;
    }

    /// <summary>
    /// Reports whether parent has at least one forced neighbour for the arrival direction. Natural
    /// false makes ResolveNeighbour drop every natural continuation, so a non-null survivor can
    /// only be forced.
    /// </summary>
    private static bool FindForced(Point parent, byte transitionState, AIMesh aimesh)
    {
        byte state;
        Point pt = null;
        for (int i = 0; i < 8; ++i)
        {
            state = AIMesh.IndexToState(i);
            if (((parent.adjacency & state) != 0) && CheckExclusiveTransition(ref parent, state, aimesh))
            {
                pt = GetNeighbourPoint(parent, state, aimesh);
                // A null from GetNeighbourPoint stays null through ResolveNeighbour, so a missing
                // deck cell never counts as forced.
                ResolveNeighbour(parent, ref pt, transitionState, state, false);
                if (pt != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// In Flat physics every direction is allowed. In Sphere physics it blocks the single diagonal
    /// that points outward from each of a face's four corner cells, where x and y both sit at 0 or
    /// m_PlanetCellsCount - 1; all other moves pass.
    /// </summary>
    private static bool CheckExclusiveTransition(ref Point pt, byte state, AIMesh aimesh)
    {
        if (aimesh.m_MyGameManager.m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Flat)
        {
            return true;
        }
        // Traced: at (0, 0) DOWN_LEFT would lower both x and y past the corner, so it is refused,
        // while DOWN or LEFT from the same cell still pass here.
        if (pt.pos.x == 0 && pt.pos.y == 0 && state == C_DOWN_LEFT)
        {
            return false;
        }
        if (pt.pos.x == 0 && pt.pos.y == aimesh.m_MyGameManager.m_PhysicsManager.m_PlanetCellsCount - 1 && state == C_UP_LEFT)
        {
            return false;
        }
        if (pt.pos.x == aimesh.m_MyGameManager.m_PhysicsManager.m_PlanetCellsCount - 1 && pt.pos.y == 0 && state == C_DOWN_RIGHT)
        {
            return false;
        }
        if (pt.pos.x == aimesh.m_MyGameManager.m_PhysicsManager.m_PlanetCellsCount - 1 &&
            pt.pos.y == aimesh.m_MyGameManager.m_PhysicsManager.m_PlanetCellsCount - 1 && state == C_UP_RIGHT)
        {
            return false;
        }
        return true;
    }
}
