// Replacement of the path-finding package: nodes and the searches over the grid, written from
// their callers. Lengths are in thousandths of a unit of path, as the callers pass them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class GraphNode
    {
        public Vector3 position;
        internal readonly List<GraphNode> neighbours = new List<GraphNode>();
    }

    public struct NNInfo
    {
        public GraphNode node;
    }

    public class NNConstraint
    {
        public static readonly NNConstraint Default = new NNConstraint();
    }

    public abstract class Path
    {
        internal Vector3 start;
        internal readonly List<Vector3> vectorPath = new List<Vector3>();

        internal abstract void Search(AstarPath graph);

        /// <summary>Every node reachable from the start within the limit, with its path cost and the node it was reached from.</summary>
        protected static Dictionary<GraphNode, (int cost, GraphNode from)> Explore(GraphNode start, int limit)
        {
            Dictionary<GraphNode, (int cost, GraphNode from)> tree = new Dictionary<GraphNode, (int, GraphNode)> { [start] = (0, null) };
            PriorityQueue<GraphNode, int> open = new PriorityQueue<GraphNode, int>();
            open.Enqueue(start, 0);
            while (open.TryDequeue(out GraphNode node, out int cost))
            {
                if (cost > tree[node].cost) continue;
                foreach (GraphNode next in node.neighbours)
                {
                    int nextCost = cost + (int)((next.position - node.position).magnitude * 1000);
                    if (nextCost > limit || (tree.TryGetValue(next, out var known) && known.cost <= nextCost)) continue;
                    tree[next] = (nextCost, node);
                    open.Enqueue(next, nextCost);
                }
            }
            return tree;
        }

        /// <summary>Fills the path with the nodes from the start to the end.</summary>
        protected void Trace(Dictionary<GraphNode, (int cost, GraphNode from)> tree, GraphNode end)
        {
            for (GraphNode node = end; node != null; node = tree[node].from) vectorPath.Insert(0, node.position);
        }

        protected static GraphNode Pick(List<GraphNode> candidates) => candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }

    /// <summary>Ends at a random node about length away along the graph; spread widens the pick.</summary>
    public class RandomPath : Path
    {
        public int spread;
        protected int length;

        public static RandomPath Construct(Vector3 start, int length) => new RandomPath { start = start, length = length };

        internal override void Search(AstarPath graph)
        {
            var tree = Explore(graph.GetNearest(start, NNConstraint.Default).node, length + spread);
            List<GraphNode> candidates = new List<GraphNode>();
            int farthest = 0;
            foreach (var pair in tree)
            {
                farthest = Math.Max(farthest, pair.Value.cost);
                if (pair.Value.cost >= length) candidates.Add(pair.Key);
            }
            if (candidates.Count == 0) candidates = new List<GraphNode>(tree.Keys).FindAll(n => tree[n].cost == farthest);
            Trace(tree, Pick(candidates));
        }
    }

    /// <summary>Ends at a node within length along the graph that lies far from the point to avoid.</summary>
    public class FleePath : RandomPath
    {
        Vector3 avoid;

        public static FleePath Construct(Vector3 start, Vector3 avoid, int length) => new FleePath { start = start, avoid = avoid, length = length };

        internal override void Search(AstarPath graph)
        {
            var tree = Explore(graph.GetNearest(start, NNConstraint.Default).node, length);
            float farthest = 0;
            foreach (GraphNode node in tree.Keys) farthest = Math.Max(farthest, (node.position - avoid).magnitude);
            Trace(tree, Pick(new List<GraphNode>(tree.Keys).FindAll(n => (n.position - avoid).magnitude >= farthest - spread * 0.001f)));
        }
    }

    /// <summary>The shortest way to a point, ending at the point itself.</summary>
    internal class DestinationPath : Path
    {
        internal Vector3 end;

        internal override void Search(AstarPath graph)
        {
            var tree = Explore(graph.GetNearest(start, NNConstraint.Default).node, int.MaxValue);
            GraphNode last = graph.GetNearest(end, NNConstraint.Default).node;
            if (tree.ContainsKey(last)) Trace(tree, last);
            vectorPath.Add(end);
        }
    }
}
