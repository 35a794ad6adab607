/*
 * Finds the cheapest walkable path between two points of a hex graph with Dijkstra's algorithm,
 * using a linear scan to pick the closest open node. Working tables and found paths are kept in a
 * static cache for each graph name, so repeated queries on a named graph reuse both. The name
 * Planet_BattleRoyale never reads or stores cached paths. The result lists keys from the finish
 * back towards the start, leaving the start out.
 */
using System.Collections.Generic;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class Dijkstras
    {
        /// <summary>
        /// Working tables reused by every search on one graph name, plus that name's path cache
        /// keyed by start and finish.
        /// </summary>
        private class DijkstrasMeta
        {
            public readonly Dictionary<long, List<int>> Paths;
            public readonly Dictionary<int, int> Previous;
            public readonly Dictionary<int, int> Distances;
            public readonly List<int> Nodes;

            public DijkstrasMeta(int count)
            {
                Previous = new Dictionary<int, int>(count);
                Distances = new Dictionary<int, int>(count);
                Paths = new Dictionary<long, List<int>>(DEF_CAPACITY);
                Nodes = new List<int>(count);
            }

            public static int DEF_CAPACITY = 512;
        }

        /// <summary>
        /// Shared by all callers; each entry is sized from the vertex count seen on the first call
        /// for its name.
        /// </summary>
        private static readonly Dictionary<string, DijkstrasMeta> m_Meta = new Dictionary<string, DijkstrasMeta>();

        public Dijkstras()
        {
        }

        /// <summary>
        /// Returns null when the finish can't be reached, and an empty list when start and finish
        /// are the same key. Example: with points 1-2-3 linked in a row, each of cost 1, a search
        /// from 1 to 3 returns [3, 2]. A cached result is the stored list itself.
        /// </summary>
        public static List<int> FindPath(string name, Dictionary<int, HexGraphPoint> vertices, int startKey, int finishKey)
        {
            int count = vertices.Count;
            if (!m_Meta.ContainsKey(name)) m_Meta.Add(name, new DijkstrasMeta(count));
            DijkstrasMeta meta = m_Meta[name];
            // Packs start and finish into one cache key: start in the high 32 bits, finish in the
            // low 32 bits, so every pair gets its own key.
            long key = ((long)startKey << 32) | (uint)finishKey;
            if (!string.Equals(name, "Planet_BattleRoyale"))
                if (meta.Paths.ContainsKey(key)) return meta.Paths[key];

            // Both keys must exist in vertices, or the indexer throws.
            HexGraphPoint start = vertices[startKey];
            HexGraphPoint finish = vertices[finishKey];

            List<int> path = null;

            // Distances is not cleared because the loop below writes an entry for every vertex.
            meta.Nodes.Clear();
            meta.Previous.Clear();

            foreach (var pair in vertices)
            {
                if (pair.Key == start.GetKey())
                    meta.Distances[pair.Key] = 0;
                else
                    meta.Distances[pair.Key] = int.MaxValue;
                meta.Nodes.Add(pair.Key);
            }

            while (meta.Nodes.Count != 0)
            {
                // Picks the open node with the smallest distance by scanning all open nodes, so
                // the search is quadratic in the vertex count.
                int min = meta.Nodes[0];
                for (int i = 0, nodeCount = meta.Nodes.Count; i < nodeCount; i++)
                {
                    if (meta.Distances[meta.Nodes[i]] < meta.Distances[min])
                    {
                        min = meta.Nodes[i];
                    }
                }

                meta.Nodes.Remove(min);

                // Follows Previous back from the finish; the start has no entry, so the loop stops
                // there and the start is never added.
                if (min == finish.GetKey())
                {
                    path = new List<int>();
                    while (meta.Previous.ContainsKey(min))
                    {
                        path.Add(vertices[min].GetKey());
                        min = meta.Previous[min];
                    }

                    break;
                }

                // Every node still open is unreachable, so the search ends with path null; this
                // also stops int.MaxValue from having a cost added to it below and overflowing.
                if (meta.Distances[min] == int.MaxValue)
                {
                    break;
                }

                List<IGraphPoint> closest = vertices[min].GetRelations();

                // Every neighbour must be a HexGraphPoint and a key in vertices. The cost added is
                // the neighbour's own, so stepping onto a point that is not fully walkable costs
                // 2. Unwalkable neighbours are never entered, so an unwalkable finish yields null.
                foreach (IGraphPoint closestPoint in closest)
                {
                    HexGraphPoint point = (HexGraphPoint) closestPoint;
                    if (!point.IsWalkable()) continue;

                    int d = meta.Distances[min] + point.GetCost();

                    if (d < meta.Distances[point.GetKey()])
                    {
                        meta.Distances[point.GetKey()] = d;
                        meta.Previous[point.GetKey()] = min;
                    }
                }
            }

            // Null results are not cached, so an unreachable pair is searched again on every call.
            if (path != null && !string.Equals(name, "Planet_BattleRoyale"))
                meta.Paths.Add(key, path);

            return path;
        }
    }
}
