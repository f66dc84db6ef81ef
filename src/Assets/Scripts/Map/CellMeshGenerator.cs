using System.Collections.Generic;
using UnityEngine;

namespace Farmland
{
    /// <summary>
    /// Mesh pieces for the cell grid. Cell (x, z) is centred on (x * size, z * size), as buildings are placed
    /// (Build.WorldToRealPosX) and ChunkMgr.GetWorldPos reports it.
    /// </summary>
    public static class CellMeshGenerator
    {
        /// <summary>
        /// Adds the flat top of cell (x, z) at height y in colour c; its near (-z) edge is pushed out by overlap
        /// so it overlaps the cell in front of it.
        /// </summary>
        public static void Quad(List<Vector3> vertices, List<int> indexes, List<Vector2> uvs, List<Color> colors,
            float y, Color c, float size, int x, int z, float overlap)
        {
            float x0 = (x - 0.5f) * size;
            float x1 = (x + 0.5f) * size;
            float z0 = (z - 0.5f) * size - overlap;
            float z1 = (z + 0.5f) * size;

            Face(vertices, indexes, uvs, colors,
                new Vector3(x0, y, z0), new Vector3(x0, y, z1), new Vector3(x1, y, z1), new Vector3(x1, y, z0), c);
        }

        /// <summary>
        /// Adds the quad a-b-c-d (clockwise seen from its front: bottom-left, top-left, top-right, bottom-right).
        /// </summary>
        internal static void Face(List<Vector3> vertices, List<int> indexes, List<Vector2> uvs, List<Color> colors,
            Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color color)
        {
            int v = vertices.Count;
            vertices.Add(a);
            vertices.Add(b);
            vertices.Add(c);
            vertices.Add(d);

            indexes.Add(v);
            indexes.Add(v + 1);
            indexes.Add(v + 2);
            indexes.Add(v);
            indexes.Add(v + 2);
            indexes.Add(v + 3);

            uvs.Add(new Vector2(0f, 0f));
            uvs.Add(new Vector2(0f, 1f));
            uvs.Add(new Vector2(1f, 1f));
            uvs.Add(new Vector2(1f, 0f));

            colors.Add(color);
            colors.Add(color);
            colors.Add(color);
            colors.Add(color);
        }
    }
}
