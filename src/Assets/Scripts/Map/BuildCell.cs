/*
 * Builds a flat overlay of coloured quads over the footprint of the building currently selected in
 * BuildingMgr, so placement validity shows cell by cell. GenerateMesh walks the footprint, finds
 * each cell's chunk through ChunkMgr and appends one quad per loaded cell to four shared lists.
 * _UpdateMesh then uploads those lists to the mesh and collider and empties them for the next
 * call, and ClearMesh hides the overlay. Start must have run first, since it caches the mesh and
 * collider that the other methods use.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland.Data;

namespace Farmland
{
public class BuildCell : MonoBehaviour
{
	private Mesh				m_mesh;
	private MeshCollider		m_meshCollider;
	private	List<Vector3>		m_vertices = new List<Vector3>();
	private List<int>			m_indexes = new List<int>();
	private List<Vector2>		m_uvs = new List<Vector2>();
	private List<Color>			m_colors = new List<Color>();

	public Build				build
	{
		get { return BuildingMgr.Instance.CurrentSelectBuilding; }
	}
	public BuildingData			buildData
	{
		get 
		{ 
			if(null != build)
			{
				return build.buildData;
			}
			return null;
		}
	}

	// Use this for initialization
	void Start () 
	{
		m_mesh = GetComponent<MeshFilter>().mesh;
		m_meshCollider = GetComponent<MeshCollider>();
	}
		
	/// <summary>
	/// Needs a selected building, because build and buildData are dereferenced here without null
	/// checks.
	/// </summary>
	public void GenerateMesh()
	{
		float cellSize = World.Instance.CellSize;
		int startX = build.GetStartX();
		int startZ = build.GetStartZ();

		bool heightValid = build.isHeightValid;
		int h = build.GetBuildCellHeight();
		// The footprint is gridSizeX by gridSizeZ world cells from the build's start cell. For
		// example, a 2x3 building starting at (10,4) covers x 10–11 and z 4–6.
		for(int i = 0; i < buildData.m_cfgData.gridSizeX; ++i)
		{
			for(int j = 0; j < buildData.m_cfgData.gridSizeZ; ++j)
			{
				int x = startX + i;
				int z = startZ + j;

				int chunkX = build.GetChunkX(x);
				int chunkZ = build.GetChunkZ(z);
				Chunk  chunk = ChunkMgr.Instance.GetChunk(chunkX, chunkZ);
				// A cell whose chunk is not loaded gets no quad, so it shows as a gap rather than
				// as red.
				if(null != chunk)
				{
					int cellX = build.GetCellX(x);
					int cellZ = build.GetCellZ(z);

					Color c = Color.red;
					//的在陆地上的 还没被占用的还没有被锁住的 才是可以造造造的
					if(heightValid && chunk.IsCellFree(cellX,cellZ) && !chunk.IsCellLock(cellX,cellZ))
					{
						c = Color.green;
					}

					// Every quad uses the same height, taken from the build's cell height, so the
					// overlay stays flat even over uneven ground.
					float height = h * World.Instance.CellHeightStep;
					height += 0.01f;           //avoid z fighting
					CellMeshGenerator.Quad(m_vertices,m_indexes,m_uvs,m_colors, height,c,cellSize,x,z,0);
				}
			}
		}	

		_UpdateMesh();
	}

	void _UpdateMesh()
	{		
		m_mesh.Clear();
		if(m_vertices.Count > 0)
		{
			m_mesh.SetVertices(m_vertices);
			m_mesh.SetTriangles(m_indexes,0);
			m_mesh.SetUVs(0,m_uvs);
			m_mesh.SetColors(m_colors);
			m_mesh.RecalculateNormals();
		}
			
		m_meshCollider.sharedMesh = m_mesh;

		m_vertices.Clear();
		m_indexes.Clear();
		m_uvs.Clear();
		m_colors.Clear();
	}

	public void ClearMesh()
	{
		m_mesh.Clear();
		m_meshCollider.sharedMesh = null;
	}
}

} // namespace Farmland
