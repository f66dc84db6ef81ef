/*
 * Builds a patch of grass blades as one mesh. A gridX by gridZ grid is sampled with Perlin noise,
 * each cell at or above the threshold gets a blade, and the result overwrites the MeshFilter's
 * shared mesh. Generation runs on Start and whenever inspector values change. While a solid Player
 * collider stays in this object's trigger, LateUpdate sends the material the current dinosaur
 * position and half-width, and any collider leaving switches that off.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrassBuilderEx : MonoBehaviour
{
    [Range(0, 1)]
    public float m_noizeThreshold = 0.5f;
    public float m_cellSize = 0.5f;

    public int m_seed;

    public float m_minHeight = 1f;
    public float m_maxHeight = 2f;

    public float m_halfWidth = 0.1f;

    public int m_gridX = 16;
    public int m_gridZ = 16;

    /// <summary>
    /// OnTriggerStay sets this while the player is inside, and OnTriggerExit clears it.
    /// </summary>
    private bool m_playerEnterArea;

    public Color m_bottom = Color.cyan;
    public Color m_top = Color.yellow;

    private Material m_mat;

    /// <summary>
    /// Build fills these buffers and UpdateMesh empties them after upload, so each generation
    /// starts from empty lists.
    /// </summary>
    private List<Vector3> vertices = new List<Vector3>();
    private List<Vector3> normals = new List<Vector3>();
    private List<int> indexes = new List<int>();
    private List<Vector2> uvs = new List<Vector2>();
    private List<Color> colors = new List<Color>();

    void Start()
    {
        GenerateGrass();
    }

    void GenerateGrass()
    {
        Build();
        UpdateMesh();

        // OnValidate also calls this in the editor, but m_mat is only fetched and set in play
        // mode.
        if (Application.isPlaying)
        {
            m_mat = GetComponent<MeshRenderer>().material;
            m_mat.SetFloat("_HalfWidth", m_halfWidth);
        }
    }

    void UpdateMesh()
    {
        // An existing shared mesh is reused, so regeneration overwrites it in place.
        var mesh = GetComponent<MeshFilter>().sharedMesh;

        if (null == mesh)
        {
            mesh = new Mesh();
            GetComponent<MeshFilter>().sharedMesh = mesh;
        }

        mesh.Clear();

        // If no cell passes the threshold, the mesh is left cleared and empty.
        if (vertices.Count > 0)
        {
            mesh.SetVertices(vertices);
            mesh.SetTriangles(indexes, 0);
            mesh.SetNormals(normals);
            mesh.SetUVs(0, uvs);
            mesh.SetColors(colors);
        }

        vertices.Clear();
        normals.Clear();
        indexes.Clear();
        uvs.Clear();
        colors.Clear();
    }

    void Build()
    {
        // Seeding makes the layout and heights repeat for the same m_seed, and it also resets
        // Unity's global random state.
        Random.seed = m_seed;

        float val = 0f;
        // A single random offset shifts the whole noise sampling window for the grid.
        float randomSampleOffset = Random.value;

        for (int i = 0; i < m_gridX; ++i)
        {
            for (int j = 0; j < m_gridZ; ++j)
            {
                // Coordinates span 0 to 1 across the grid, plus the offset; for example, i=8 of 16
                // with offset 0.3 samples x=0.8.
                val = Mathf.PerlinNoise((float)(i) / m_gridX + randomSampleOffset, (float)(j) / m_gridZ + randomSampleOffset);
                if(val < m_noizeThreshold)
                {
                    continue;
                }
                _Quad(vertices, normals, indexes, uvs, colors, m_cellSize, i, j);
            }
        }
    }

    void _Quad(List<Vector3> vertices, List<Vector3> normals, List<int> indexes, List<Vector2> uvs, List<Color> colors, float cellSize, int x, int z)
    {
        // This is the index base for this blade's four vertices.
        int vcount = vertices.Count;

        var z_rand = Random.Range(m_minHeight, m_maxHeight);
        // Jitters the row's z position by up to plus or minus halfWidth.
        float z_offset = Random.Range(-m_halfWidth, m_halfWidth) + m_cellSize * z;

        // Odd rows shift half a cell in x to stagger the blades; with a cell size of 0.5, odd rows
        // move by 0.25.
        float x_offset = m_cellSize * 0.5f * (z % 2);

        // All four vertices share one x/z point, two at ground level and two at the blade height.
        // Each pair differs only in uv.x (0 or 1), so the blade has no width in the mesh itself.
        vertices.Add(new Vector3(m_cellSize * x + x_offset, 0, z_offset));
        vertices.Add(new Vector3(m_cellSize * x + x_offset, 0, z_offset));
        vertices.Add(new Vector3(m_cellSize * x + x_offset, z_rand, z_offset));
        vertices.Add(new Vector3(m_cellSize * x + x_offset, z_rand, z_offset));

        normals.Add(Vector3.up);
        normals.Add(Vector3.up);
        normals.Add(Vector3.up);
        normals.Add(Vector3.up);

        // The two triangles 0-2-1 and 1-2-3 form the quad.
        indexes.Add(vcount + 0);
        indexes.Add(vcount + 2);
        indexes.Add(vcount + 1);
        indexes.Add(vcount + 1);
        indexes.Add(vcount + 2);
        indexes.Add(vcount + 3);

        // Colours grade from m_bottom at the root to m_top at the tip.
        colors.Add(m_bottom);
        colors.Add(m_bottom);
        colors.Add(m_top);
        colors.Add(m_top);

        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(1, 0));
        uvs.Add(new Vector2(0, 1));
        uvs.Add(new Vector2(1, 1));
    }

    void OnValidate()
    {
        GenerateGrass();
    }

    void LateUpdate()
    {
        // The parameters are pushed every frame while the player is inside, so the reference
        // position follows the moving dinosaur.
        if(m_playerEnterArea)
            UpdateMaterialParam(true);
    }

    void UpdateMaterialParam(bool enable)
    {
        if (enable)
        {
            // ExploreMgr's current dinosaur object must exist while the player is in the area.
            m_mat.SetVector("_RefPos", ExploreMgr.Instance.CurrentDinosaurGO.transform.position);
            m_mat.SetFloat("_HalfWidth", m_halfWidth);
            m_mat.SetFloat("_IsToggled", 1);
        }
        else
        {
            m_mat.SetFloat("_IsToggled", 0);
        }
    }

    void OnTriggerStay(Collider col)
    {
        // Trigger colliders are ignored; only a solid collider tagged Player counts.
        if (col.isTrigger)
        {
            return;
        }

        if(!col.CompareTag("Player"))
        {
            return;
        }

        m_playerEnterArea = true;
    }

    void OnTriggerExit(Collider col)
    {
        // This runs for any collider that leaves, not only the player, and switches the effect
        // off.
        m_playerEnterArea = false;

        UpdateMaterialParam(false);
    }
}
