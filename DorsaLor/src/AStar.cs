using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Path finding on the scene's AI mesh for hints and tests. The search itself is the jump-point
/// A* of JumpPoints over AStarHeap; this sizes the heap for the mesh and turns a path into points
/// to walk.
/// </summary>
public static class AStar
{
    /// <summary>
    /// Returns the path end-first, or null when there is none (see JumpPoints.FindPath).
    /// </summary>
    public static List<Point> FindPath(Vector3 start, Vector3 end, AIMesh aimesh)
    {
        AIMesh mesh = aimesh;
        if (mesh == null && GameManager.GetGameManager() != null)
            mesh = GameManager.GetGameManager().m_AIMesh;
        if (mesh != null && mesh.m_deck != null)
            JumpPoints.InitHeap(mesh.m_deck.Length + 1);
        return JumpPoints.FindPath(start, end, aimesh);
    }

    /// <summary>
    /// World positions from start to end, keeping every step-th cell of the path and always both
    /// ends. A null path gives null.
    /// </summary>
    public static List<Vector3> SmoothPath(List<Point> path, int step)
    {
        if (path == null)
            return null;
        List<Vector3> points = new List<Vector3>();
        if (step < 1)
            step = 1;
        for (int i = path.Count - 1; i >= 0; i -= step)
            points.Add(path[i].worldPos);
        if (path.Count > 1 && (path.Count - 1) % step != 0)
            points.Add(path[0].worldPos);
        return points;
    }
}
