/*
 * Turns a Chunk's cell grid into its render and collision mesh. BuildChunk fills the four lists
 * through MeshGeneratorCull, and UpdateChunk copies them into the chunk's MeshFilter mesh, assigns
 * that mesh to its MeshCollider and clears the lists. The two must run in that order, which is how
 * Chunk.LateUpdate calls them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Farmland
{

//工程类
public class ChunkBuilder
{
    private	Chunk					m_chunk;
    private	List<Vector3>			vertices = new List<Vector3>();
    private List<int>				indexes = new List<int>();
    private List<Vector2>			uvs = new List<Vector2>();
    private List<Color>				colors = new List<Color>();

    public ChunkBuilder(Chunk chunk)
    {
        m_chunk = chunk;
    }

	private void _BuildChunkMesh()
	{
		MeshGeneratorCull.GenerateMesh(vertices,indexes,uvs,colors,
			m_chunk,World.Instance.ChunkWidth,World.Instance.CellSize,World.Instance.OverlapAmount);
	}

	private void _BuildFacility()
	{
	}

	public void BuildChunk()
	{
		_BuildChunkMesh();
		_BuildFacility();
	}

	public void UpdateChunk()
	{
		Mesh mesh = m_chunk.transform.GetComponent<MeshFilter>().mesh;
		mesh.Clear();

		// With no vertices, the mesh stays cleared and the collider gets an empty mesh.
		if(vertices.Count > 0)
		{
			mesh.SetVertices(vertices);
			mesh.SetTriangles(indexes,0);
			mesh.SetUVs(0,uvs);
			mesh.SetColors(colors);

			mesh.RecalculateNormals();
		}
			
		m_chunk.transform.GetComponent<MeshCollider>().sharedMesh = mesh;

		vertices.Clear();
		indexes.Clear();
		uvs.Clear();
		colors.Clear();
	}
}

} // namespace Farmland
