/*
 * Drives terrain editing over a rectangle of world cells that can span several chunks.
 * OnSelectedAreaChange stores the normalized rectangle and draws a raised selection overlay.
 * DrawEditArea draws the edit view, flags each cell with bit 24 and records the lowest and highest
 * heights. OnSetCellType and OnSetLock only redraw a preview with the pending type or lock, and
 * OnHeightChange checks a pending height offset. OnApply writes the pending values into the
 * chunks, while OnCancel only strips the flag. Both reset the pending state through Clear and mark
 * the touched chunks for rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Farmland
{
public class EditableCell : MonoBehaviour
{
	private int					m_fromX;
	private int					m_fromZ;
	private int					m_toX;
	private int					m_toZ;
	private int					m_height;
	/// <summary>
	/// A value of -1 in m_heightMin, m_heightMax or m_ct means that nothing is recorded or pending.
	/// </summary>
	private int					m_heightMax = -1;
	private int					m_heightMin = -1;
	private int					m_lockVal;
	private	List<Vector3>		vertices = new List<Vector3>();
	private List<int>			indexes = new List<int>();
	private List<Vector2>		uvs = new List<Vector2>();
	private List<Color>			colors = new List<Color>();
	private	int					m_ct = -1;

	/// <summary>
	/// Swaps the corners so that from is never greater than to. The loops below include both ends,
	/// so (5,2) to (3,2) covers x 3–5.
	/// </summary>
	public void OnSelectedAreaChange(int from_x, int from_z, int to_x, int to_z)
	{
		if (to_x < from_x) Swap(ref to_x, ref from_x);
		if (to_z < from_z) Swap(ref to_z, ref from_z);

		m_fromX = from_x;
		m_fromZ = from_z;
		m_toX = to_x;
		m_toZ = to_z;

		_DrawSelectArea();
	}

	void _DrawSelectArea()
	{
		// Caches each chunk lookup by name. In the methods that mark chunks for rebuild, it also
		// serves as the set of chunks touched.
		Dictionary<string,Chunk> chunks = new Dictionary<string, Chunk>();
		float cellSize = World.Instance.CellSize;

		//draw mesh
		for (int i = m_fromX; i <= m_toX; ++i) 
		{
			for (int j = m_fromZ; j <= m_toZ; ++j) 
			{
				int chunkX = i / World.Instance.ChunkWidth;
				int chunkZ = j / World.Instance.ChunkWidth;
				string ck = "chunk_" + chunkX + "_" + chunkZ;
				Chunk chunk;
				if(!chunks.TryGetValue(ck,out chunk))
				{
					chunk = ChunkMgr.Instance.GetChunk("chunk_" + chunkX + "_" + chunkZ);
					chunks.Add(ck,chunk);
				}

				// Local cell index within the chunk. With ChunkWidth 32, i 70 gives chunk 2 and x1
				// 6.
				int x1 = i - World.Instance.ChunkWidth * chunkX;
				int z1 = j - World.Instance.ChunkWidth * chunkZ;
				_Quad(vertices, indexes, uvs, colors,
					true,chunk.GetCellInfoSimple(x1,z1), cellSize, i, j, 0f);
			}
		}

		_UpdateMesh();
	}
		
	public void DrawEditArea()
	{
		Dictionary<string,Chunk> chunks = new Dictionary<string, Chunk>();
		float cellSize = World.Instance.CellSize;
		float overlap = World.Instance.OverlapAmount;

		//draw mesh
		for (int i = m_fromX; i <= m_toX; ++i) 
		{
			for (int j = m_fromZ; j <= m_toZ; ++j) 
			{
				int chunkX = i / World.Instance.ChunkWidth;
				int chunkZ = j / World.Instance.ChunkWidth;
				string ck = "chunk_" + chunkX + "_" + chunkZ;
				Chunk chunk;
				if(!chunks.TryGetValue(ck,out chunk)) // check hash table for chunk
				{
					chunk = ChunkMgr.Instance.GetChunk("chunk_" + chunkX + "_" + chunkZ);
					chunks.Add(ck,chunk);
				}

				int x1 = i - World.Instance.ChunkWidth * chunkX;
				int z1 = j - World.Instance.ChunkWidth * chunkZ;

				int cell = chunk.GetCellInfoSimple(x1,z1);
				_Quad(vertices, indexes, uvs, colors,false,cell, cellSize, i, j,overlap);

				//设置编辑模式标识凸显地块被选中
				cell |= (1 << 24);
				chunk.SetCellInfoSimple(x1,z1,cell);

				int height = (cell & 0x0000ff00) >> 8;
				// The first cell seeds the minimum and maximum, and later cells widen the range.
				// For heights 3, 7 and 5 this gives min 3 and max 7.
				if(m_heightMin < 0 || m_heightMax < 0)
				{
					m_heightMin = height;
					m_heightMax = height;
				}
				else
				{
					m_heightMin = Mathf.Min(height,m_heightMin);
					m_heightMax = Mathf.Max(height,m_heightMax);
				}
			}
		}

		_UpdateMesh();

		foreach(var item in chunks.Values)
		{
			// Rebuilds the chunks so that the flagged cells show in the chunk mesh.
			item.SetNeedUpdate();
		}
	}
		
	/// <summary>
	/// Raises selection quads by 0.01 to lie above the terrain and picks the colour from selection,
	/// edit mode and the packed cell fields.
	/// </summary>
	void _Quad(List<Vector3> vertices, List<int> indexes, List<Vector2> uvs, List<Color> colors,
		bool select,int cell,float cellSize,int x, int z,float overlap)
	{
		//cell -> 00000000 00000000 00000000
		int cellHeight = (cell & 0x0000ff00) >> 8;

		float y = cellHeight * World.Instance.CellHeightStep;
		if(select)
		{
			y += 0.01f;
		}

		Color clr = World.Instance.m_cellOccupied;
		if(select)
		{
			clr = World.Instance.m_cellSelect;
		}
		else if(!WorldEditor.Instance.ChangedValue) //初始化亦设置为被选中的颜色
		{
			clr = World.Instance.m_cellSelect;
		}
		else
		{
			int lockVal = (cell & 0x00ff0000) >> 16;
			int ct = cell & 0x000000ff;
			if(WorldEditor.Instance.CurrentMode == EditCtrlMode.CM_LockCell)
			{
				if(lockVal == 0)
				{
					clr = MeshGeneratorCull.GetEditCellLock((CellType)ct);
				}
				else
				{
					// Lock values index the palette from 1, so lock 1 uses m_listClrLock[0].
					clr = World.Instance.m_listClrLock[lockVal-1];
				}
			}
			else
			{
				clr = MeshGeneratorCull.GetEditCellLock((CellType)ct);
			}
		}


		CellMeshGenerator.Quad(vertices,indexes,uvs,colors,y,clr,cellSize,x,z,overlap);
	}
		
	void _UpdateMesh()
	{
		Mesh mesh = transform.GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		if(vertices.Count > 0)
		{
			mesh.SetVertices(vertices);
			mesh.SetTriangles(indexes,0);
			mesh.SetUVs(0,uvs);
			mesh.SetColors(colors);

			mesh.RecalculateNormals();
		}
			
		transform.GetComponent<MeshCollider>().sharedMesh = mesh;

		vertices.Clear();
		indexes.Clear();
		uvs.Clear();
		colors.Clear();
	}
		
	public void OnSetCellType(CellType ct)
	{
		m_ct = (int)ct;
		Dictionary<string,Chunk> chunks = new Dictionary<string, Chunk>();
		float cellSize = World.Instance.CellSize;
		float overlap = World.Instance.OverlapAmount;

		for (int i = m_fromX; i <= m_toX; ++i) 
		{
			for (int j = m_fromZ; j <= m_toZ; ++j) 
			{
				int chunkX = i / World.Instance.ChunkWidth;
				int chunkZ = j / World.Instance.ChunkWidth;
				string ck = "chunk_" + chunkX + "_" + chunkZ;
				Chunk chunk;
				if(!chunks.TryGetValue(ck,out chunk))
				{
					chunk = ChunkMgr.Instance.GetChunk("chunk_" + chunkX + "_" + chunkZ);
					chunks.Add(ck,chunk);
				}

				int x1 = i - World.Instance.ChunkWidth * chunkX;
				int z1 = j - World.Instance.ChunkWidth * chunkZ;
				var cell = chunk.GetCellInfoSimple(x1,z1);
				// Keeps only the height, drops lock and type, then puts in the pending type. This
				// value is used only for the preview colour and is not written back.
				cell &= 0x0000ff00;
				cell |= m_ct;
				_Quad(vertices, indexes, uvs, colors,false,cell, cellSize, i, j,overlap);
			}
		}

		_UpdateMesh();
	}
		
	public void OnSetLock(int val)
	{
		m_lockVal = val;
		Dictionary<string,Chunk> chunks = new Dictionary<string, Chunk>();
		float cellSize = World.Instance.CellSize;
		float overlap = World.Instance.OverlapAmount;

		for (int i = m_fromX; i <= m_toX; ++i) 
		{
			for (int j = m_fromZ; j <= m_toZ; ++j) 
			{
				int chunkX = i / World.Instance.ChunkWidth;
				int chunkZ = j / World.Instance.ChunkWidth;
				string ck = "chunk_" + chunkX + "_" + chunkZ;
				Chunk chunk;
				if(!chunks.TryGetValue(ck,out chunk))
				{
					chunk = ChunkMgr.Instance.GetChunk("chunk_" + chunkX + "_" + chunkZ);
					chunks.Add(ck,chunk);
				}

				int x1 = i - World.Instance.ChunkWidth * chunkX;
				int z1 = j - World.Instance.ChunkWidth * chunkZ;
				var cell = chunk.GetCellInfoSimple(x1,z1);
				int height = (cell & 0x0000ff00) >> 8;
				int cellType = cell & 0x000000ff;

				// Composes a preview cell with the pending lock. The chunk itself is unchanged
				// until OnApply.
				int lockCell = (m_lockVal << 16) + (height << 8) + cellType;

				_Quad(vertices, indexes, uvs, colors,false,lockCell, cellSize, i, j,overlap);
			}
		}

		_UpdateMesh();

	}

	/// <summary>
	/// Rejects an offset that would push any selected height outside 0–255. With min 3 and max 250,
	/// the accepted range is -3 to 5. Until DrawEditArea records heights, both values are -1, so an
	/// offset of 0 is rejected.
	/// </summary>
	public bool OnHeightChange(int h)
	{
		int newHeightMin = m_heightMin + h;
		int newHeightMax = m_heightMax + h;
		if(newHeightMin < 0 || newHeightMin > 255 || newHeightMax < 0 || newHeightMax > 255)
		{
			return false;
		}

		m_height = h;

		return true;
	}
		
	public void OnApply()
	{
		Dictionary<string,Chunk> chunks = new Dictionary<string, Chunk>();

		for (int i = m_fromX; i <= m_toX; ++i) 
		{
			for (int j = m_fromZ; j <= m_toZ; ++j) 
			{
				int chunkX = i / World.Instance.ChunkWidth;
				int chunkZ = j / World.Instance.ChunkWidth;
				string ck = "chunk_" + chunkX + "_" + chunkZ;
				Chunk chunk;
				if(!chunks.TryGetValue(ck,out chunk))
				{
					chunk = ChunkMgr.Instance.GetChunk("chunk_" + chunkX + "_" + chunkZ);
					chunks.Add(ck,chunk);
				}

				int x1 = i - World.Instance.ChunkWidth * chunkX;
				int z1 = j - World.Instance.ChunkWidth * chunkZ;
				var cell = chunk.GetCellInfoSimple(x1,z1);
				//	00000000 00000000 00000000
				//		  lock height	   ct
				int cell_lock = (cell & 0x00ff0000) >> 16;
				int cell_height = (cell & 0x0000ff00) >> 8;
				int cell_type = (cell & 0x000000ff);
				// Edit mode adds the height offset and, if a type is pending, replaces the type.
				// Lock mode replaces only the lock. In any other mode the cell is written back as
				// it was.
				if(WorldEditor.Instance.CurrentMode == EditCtrlMode.CM_EditCell)
				{
					cell_height += m_height;
					if(m_ct < 0)
					{
						cell = (cell_lock << 16) + (cell_height << 8) + cell_type;
					}
					else
					{
						cell = (cell_lock << 16) + (cell_height << 8) + m_ct;
					}
				}
				else if(WorldEditor.Instance.CurrentMode == EditCtrlMode.CM_LockCell)
				{
					cell = (m_lockVal << 16) + (cell_height << 8) + cell_type;
				}
				chunk.SetCellInfoSimple(x1,z1,cell);
				Utility.Log(x1 + "_" + z1 + " lock  == " + cell_lock);
				Utility.Log(x1 + "_" + z1 + " h  == " + cell_height);
				Utility.Log(x1 + "_" + z1 + " ct  == " + cell_type);
			}
		}

        // Resets the pending values, so a further OnApply without new input only changes heights
        // by 0.
        Clear();

		foreach(var item in chunks.Values)
		{
			item.SetNeedUpdate();
		}
	}
		
	public void OnCancel()
	{
		Clear();

		Dictionary<string,Chunk> chunks = new Dictionary<string, Chunk>();

		for (int i = m_fromX; i <= m_toX; ++i) 
		{
			for (int j = m_fromZ; j <= m_toZ; ++j) 
			{
				int chunkX = i / World.Instance.ChunkWidth;
				int chunkZ = j / World.Instance.ChunkWidth;
				string ck = "chunk_" + chunkX + "_" + chunkZ;
				Chunk chunk;
				if(!chunks.TryGetValue(ck,out chunk))
				{
					chunk = ChunkMgr.Instance.GetChunk("chunk_" + chunkX + "_" + chunkZ);
					chunks.Add(ck,chunk);
				}

				int x1 = i - World.Instance.ChunkWidth * chunkX;
				int z1 = j - World.Instance.ChunkWidth * chunkZ;
				var cell = chunk.GetCellInfoSimple(x1,z1);
				// Removes the bit-24 edit flag. The fields were never changed by the previews, so
				// each cell returns to its earlier value.
				cell &= 0x00ffffff;
				chunk.SetCellInfoSimple(x1,z1,cell);
			}
		}


		foreach(var item in chunks.Values)
		{
			item.SetNeedUpdate();
		}
	}

	void Clear()
	{
		m_height = 0;
		m_ct = -1;
		m_lockVal = 0;
		m_heightMin = -1;
		m_heightMax = -1;
	}

	// Update is called once per frame
	void Update () 
	{
	}
		
	/// <summary>
	/// XOR swap on two separate variables, for example a 5 and b 3 become a 3 and b 5.
	/// </summary>
	void Swap(ref int a,ref int b)
	{
		a = a^b;
		b = a^b;
		a = a^b;
	}

}
} // namespace Farmland
