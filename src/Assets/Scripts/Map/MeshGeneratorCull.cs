/*
 * Fills the caller's lists with a chunk's ground, appending without clearing them. For each of the
 * width × width cells it decodes the packed cell int and adds a top quad at its height through
 * CellMeshGenerator.Quad. It then checks the four neighbours, reading across chunk borders through
 * ChunkMgr, and adds a wall from the neighbour's height up to this cell's height only where the
 * neighbour is lower. GetCellColor picks the colour by type in play mode, and by selection or lock
 * in editor mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Farmland
{
    /// <summary>
    /// Builds a chunk's ground mesh (also its MeshCollider) from its cells: one top quad per cell at its height,
    /// and side walls only where a neighbouring cell is lower; faces that cannot be seen are left out.
    /// Cell bits: type 0x000000ff, height 0x0000ff00, lock 0x00ff0000, editor selection 1 &lt;&lt; 24.
    /// </summary>
    public static class MeshGeneratorCull
    {
        /// <summary>
        /// The selection flag lies just above the lock byte.
        /// </summary>
        private const int SelectedFlag = 1 << 24;

        public static void GenerateMesh(List<Vector3> vertices, List<int> indexes, List<Vector2> uvs, List<Color> colors,
            Chunk chunk, int width, float cellSize, float overlap)
        {
            float step = World.Instance.CellHeightStep;

            for (int x = 0; x < width; ++x)
            {
                for (int z = 0; z < width; ++z)
                {
                    int cell = chunk.GetCellInfoSimple(x, z);
                    // A height byte of 3 with a CellHeightStep of 0.5 gives y = 1.5.
                    float y = ((cell & 0x0000ff00) >> 8) * step;
                    Color c = GetCellColor(cell);

                    // Only the top quad's near edge is extended by overlap; the walls below use
                    // the unextended z0.
                    CellMeshGenerator.Quad(vertices, indexes, uvs, colors, y, c, cellSize, x, z, overlap);

                    float x0 = (x - 0.5f) * cellSize;
                    float x1 = (x + 0.5f) * cellSize;
                    float z0 = (z - 0.5f) * cellSize;
                    float z1 = (z + 0.5f) * cellSize;

                    float yn = NeighbourHeight(chunk, width, x, z - 1) * step;
                    // The comparison is strict, so cells of equal height get no wall, and a higher
                    // neighbour builds its own wall down to this cell. A drop of several steps is
                    // still one face. The vertices run bottom-left, top-left, top-right as seen
                    // from the lower side, so each wall faces outward.
                    if (yn < y)
                        CellMeshGenerator.Face(vertices, indexes, uvs, colors,
                            new Vector3(x0, yn, z0), new Vector3(x0, y, z0), new Vector3(x1, y, z0), new Vector3(x1, yn, z0), c);

                    yn = NeighbourHeight(chunk, width, x, z + 1) * step;
                    if (yn < y)
                        CellMeshGenerator.Face(vertices, indexes, uvs, colors,
                            new Vector3(x1, yn, z1), new Vector3(x1, y, z1), new Vector3(x0, y, z1), new Vector3(x0, yn, z1), c);

                    yn = NeighbourHeight(chunk, width, x - 1, z) * step;
                    if (yn < y)
                        CellMeshGenerator.Face(vertices, indexes, uvs, colors,
                            new Vector3(x0, yn, z1), new Vector3(x0, y, z1), new Vector3(x0, y, z0), new Vector3(x0, yn, z0), c);

                    yn = NeighbourHeight(chunk, width, x + 1, z) * step;
                    if (yn < y)
                        CellMeshGenerator.Face(vertices, indexes, uvs, colors,
                            new Vector3(x1, yn, z0), new Vector3(x1, y, z0), new Vector3(x1, y, z1), new Vector3(x1, yn, z1), c);
                }
            }
        }

        /// <summary>
        /// Edit-mode colour of a cell without lock, by its type.
        /// </summary>
        public static Color GetEditCellLock(CellType ct)
        {
            switch (ct)
            {
                case CellType.free:
                    return World.Instance.m_cellEditFree;
                case CellType.unavailable:
                    return World.Instance.m_cellEditUnavailable;
                default:
                    // Any type other than free or unavailable gets the occupied colour.
                    return World.Instance.m_cellOccupied;
            }
        }

        private static Color GetCellColor(int cell)
        {
            CellType ct = (CellType)(cell & 0x000000ff);

            // In play mode only the type decides the colour; the lock and selection bits are
            // ignored.
            if (!Core.Instance.m_editorMode)
            {
                switch (ct)
                {
                    case CellType.free:
                        return World.Instance.m_cellFree;
                    case CellType.unavailable:
                        return World.Instance.m_cellUnavailable;
                    default:
                        return World.Instance.m_cellOccupied;
                }
            }

            // The selection colour takes precedence over the lock colour.
            if ((cell & SelectedFlag) != 0)
                return World.Instance.m_cellSelect;

            int lockVal = (cell & 0x00ff0000) >> 16;
            // Lock value n uses entry n - 1, so lock 1 takes m_listClrLock[0].
            return lockVal > 0 ? World.Instance.m_listClrLock[lockVal - 1] : GetEditCellLock(ct);
        }

        // height of a cell given in this chunk's coordinates; cells beyond its border are read from the neighbouring chunk (0 past the island)
        private static int NeighbourHeight(Chunk chunk, int width, int x, int z)
        {
            if (x >= 0 && x < width && z >= 0 && z < width)
                return chunk.GetCellHeightSimple(x, z);

            // cx and cz are -1, 0 or 1. With width 16, x = 16 gives cx = 1, and the neighbour
            // chunk is read at local x = 0, while x = -1 reads local x = 15.
            int cx = x < 0 ? -1 : (x >= width ? 1 : 0);
            int cz = z < 0 ? -1 : (z >= width ? 1 : 0);
            Chunk other = ChunkMgr.Instance.GetChunk(chunk.PosX + cx, chunk.PosZ + cz);
            // Where no chunk exists, the height is taken as 0, so raised cells on the island's
            // edge get an outer wall.
            if (other == null)
                return 0;
            return other.GetCellHeightSimple(x - cx * width, z - cz * width);
        }
    }
}
