// Replacement of the path-finding package that the computer balls use, written from its callers:
// the scene's grid graph, scanned onto the ground, and its nearest-node query.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    /// <summary>The grid: width by depth nodes, nodeSize apart, around center.</summary>
    public Vector3 center;
    public int width = 16;
    public int depth = 16;
    public float nodeSize = 1;

    internal readonly List<GraphNode> nodes = new List<GraphNode>();

    void Awake()
    {
        active = this;
        Scan();
    }

    /// <summary>Puts a node where a downward ray from each grid point meets the Ground layer, linked to its eight neighbours.</summary>
    public void Scan()
    {
        nodes.Clear();
        GraphNode[,] grid = new GraphNode[width, depth];
        int ground = 1 << LayerMask.NameToLayer("Ground");
        for (int z = 0; z < depth; z++)
        {
            for (int x = 0; x < width; x++)
            {
                Vector3 top = center + new Vector3((x - (width - 1) * 0.5f) * nodeSize, 50, (z - (depth - 1) * 0.5f) * nodeSize);
                if (!Physics.Raycast(top, Vector3.down, out RaycastHit hit, 100, ground)) continue;
                grid[x, z] = new GraphNode { position = hit.point };
                nodes.Add(grid[x, z]);
                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dz = -1; dz <= 0 && z + dz >= 0; dz++)
                    {
                        if ((dz == 0 && dx >= 0) || x + dx < 0 || x + dx >= width || grid[x + dx, z + dz] == null) continue;
                        grid[x, z].neighbours.Add(grid[x + dx, z + dz]);
                        grid[x + dx, z + dz].neighbours.Add(grid[x, z]);
                    }
                }
            }
        }
    }

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        GraphNode best = null;
        foreach (GraphNode node in nodes)
        {
            if (best == null || (node.position - position).magnitude < (best.position - position).magnitude) best = node;
        }
        return new NNInfo { node = best };
    }
}
