/*
 * Builds one grass mesh for a lock area. For each cell that ChunkMgr lists for the lock index, it
 * plants m_bladesPerCell randomly placed blades, and each blade is a double-sided vertical quad.
 * The four shared lists collect the geometry, which is copied into the MeshFilter's mesh and then
 * cleared, so each GenerateGrass call replaces the previous grass. HeightCor then moves the whole
 * object straight down.
 */
using System.Collections.Generic;
using Farmland;
using UnityEngine;

/// <summary>
/// The tall grass covering a locked area of the island (LockArea.m_grass).
/// GenerateGrass(lockIndex) plants blades on every free cell carrying that lock value;
/// HeightCor (0 to 1) sinks the grass into the ground while LockArea plays the unlock animation.
/// </summary>
public class AutoGenerateLockAreaGrass : MonoBehaviour
{
    public int m_bladesPerCell = 3;
    public float m_minHeight = 0.5f;
    public float m_maxHeight = 1f;
    public float m_halfWidth = 0.1f;

    public Color m_bottom = Color.green;
    public Color m_top = Color.yellow;

    private float m_heightCor;

    private readonly List<Vector3> vertices = new List<Vector3>();
    private readonly List<int> indexes = new List<int>();
    private readonly List<Vector2> uvs = new List<Vector2>();
    private readonly List<Color> colors = new List<Color>();

    public float HeightCor
    {
        get { return m_heightCor; }
        set
        {
            m_heightCor = value;
            // The setter writes an absolute world position, so x and z are forced to 0 and only y
            // varies. For example, HeightCor 0.5 with m_maxHeight 1 gives (0, -0.5, 0), and at
            // HeightCor 1 even the tallest blade's tip sits at its root's old height.
            transform.position = Vector3.down * (m_maxHeight * m_heightCor);
        }
    }

    public void GenerateGrass(int lockIndex)
    {
        float cellSize = World.Instance.CellSize;
        List<KeyValuePair<int, int>> cells = ChunkMgr.Instance.GetLockAreaCellList(lockIndex);

        for (int i = 0; i < cells.Count; ++i)
        {
            Vector3 cellPos = ChunkMgr.Instance.GetWorldPos(cells[i].Key, cells[i].Value);
            for (int n = 0; n < m_bladesPerCell; ++n)
            {
                // The root is offset by up to half a cell in x and z, so it stays inside the
                // square centred on cellPos. With cellSize 2, each offset falls in [-1, 1].
                Vector3 root = cellPos + new Vector3(Random.Range(-0.5f, 0.5f) * cellSize, 0f, Random.Range(-0.5f, 0.5f) * cellSize);
                Blade(root, Random.Range(m_minHeight, m_maxHeight));
            }
        }

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        // An empty lock area leaves the cleared mesh with no geometry.
        if (vertices.Count > 0)
        {
            mesh.SetVertices(vertices);
            mesh.SetTriangles(indexes, 0);
            mesh.SetUVs(0, uvs);
            mesh.SetColors(colors);
            mesh.RecalculateNormals();
        }

        // The lists are emptied after upload because Blade takes its base index from
        // vertices.Count, so the next call must start again at vertex 0.
        vertices.Clear();
        indexes.Clear();
        uvs.Clear();
        colors.Clear();

        // This places the object at the origin, and the vertices are in world coordinates, so the
        // blades sit on their cells.
        HeightCor = 0f;
    }

    // one upright blade facing -z, seen from both sides
    private void Blade(Vector3 root, float height)
    {
        int v = vertices.Count;
        vertices.Add(root + new Vector3(-m_halfWidth, 0f, 0f));
        vertices.Add(root + new Vector3(-m_halfWidth, height, 0f));
        vertices.Add(root + new Vector3(m_halfWidth, height, 0f));
        vertices.Add(root + new Vector3(m_halfWidth, 0f, 0f));

        // The first two triangles wind one way and the last two repeat them reversed, so the blade
        // is visible from both sides under back-face culling.
        indexes.Add(v);
        indexes.Add(v + 1);
        indexes.Add(v + 2);
        indexes.Add(v);
        indexes.Add(v + 2);
        indexes.Add(v + 3);
        indexes.Add(v);
        indexes.Add(v + 2);
        indexes.Add(v + 1);
        indexes.Add(v);
        indexes.Add(v + 3);
        indexes.Add(v + 2);

        uvs.Add(new Vector2(0f, 0f));
        uvs.Add(new Vector2(0f, 1f));
        uvs.Add(new Vector2(1f, 1f));
        uvs.Add(new Vector2(1f, 0f));

        // The root vertices get m_bottom and the tip vertices get m_top, so the colour blends up
        // the blade.
        colors.Add(m_bottom);
        colors.Add(m_top);
        colors.Add(m_top);
        colors.Add(m_bottom);
    }
}
