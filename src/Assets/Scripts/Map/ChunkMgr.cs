/*
 * Manages the grid of Chunk objects under the current island's chunk root, named "chunk_x_z" and
 * found again by that name. It spawns and places chunks and converts world cell indices into a
 * chunk plus a local cell. It also scans chunks for lock values, and saves and loads each chunk as
 * a flat file of Int32 cells under a folder per island. GetCellData stitches every chunk's grid
 * into one occupancy array, cropped to two boundary markers in the scene. Chunk counts for the
 * world come from the current island's truncX and truncZ.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Farmland
{

public class ChunkMgr : MonoBehaviour
{

	private static ChunkMgr _instance;

	public GameObject				m_chunkPrefab;

	/// <summary>
	/// Returns the instance set in Awake, or finds one in the scene on first use if Awake has not
	/// run yet.
	/// </summary>
	public static ChunkMgr			Instance
	{
		get
		{
			if(null == _instance)
			{
				_instance = FindObjectOfType<ChunkMgr>();
			}

			return _instance;
		}
	}

	public Transform				ChunkRoot
	{
		get { return Core.Instance.CurrentIsland.m_chunkRoot; }
	}

	/// <summary>
	/// Each chunk file is stored here under its chunk name, for example &lt;storage
	/// root&gt;/&lt;island id&gt;/chunk_1_2.
	/// </summary>
	public string					RootPath
	{
		get { return Path.Combine(Platform.GetWorldStorageRoot(),Singleton<IslandDataMgr>.Instance.CurrentIsland.id.ToString()); }
	}

	// Use this for initialization
	void Awake () 
	{
		if(null == _instance)
		{
			_instance = this;
		}

	}

	/// <summary>
	/// Places the chunk at chunk index times the chunk's world size. With CellSize 1 and ChunkWidth
	/// 32, chunk (2,1) sits at local (64, 0, 32).
	/// </summary>
	private Chunk SpawnChunkObject(int x, int z)
	{
		float cw = World.Instance.CellSize * World.Instance.ChunkWidth;
        GameObject go = GameObject.Instantiate(m_chunkPrefab) as GameObject;
        go.name = "chunk_" + x + "_" + z;
		go.transform.parent = ChunkRoot;
        go.transform.localPosition = new Vector3(cw * x, 0f, cw * z);
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;

        Chunk chunk = go.GetComponent<Chunk>();
		// Init runs before Start so the builder exists immediately, and SetNeedUpdate queues the
		// first mesh build for the next LateUpdate.
		chunk.Init();
		chunk.SetChunkPos(x, z);
		chunk.SetChunkSize(World.Instance.ChunkWidth);
		chunk.SetNeedUpdate();

		return chunk;
	}
		
	public Chunk GetChunk(Vector3 pos)
	{
		int chunkX = (int)(pos.x / World.Instance.ChunkWidth);
		int chunkZ = (int)(pos.z / World.Instance.ChunkWidth);

		return GetChunk(chunkX,chunkZ);
	}
		
	/// <summary>
	/// Uses the bounds-checked GetCellInfo and returns 0 when no chunk is found.
	/// </summary>
	public int	GetCellData(Vector3 pos)
	{
		Chunk chunk = GetChunk(pos);
		if(null != chunk)
		{
			int cellX = (int)(pos.x % World.Instance.ChunkWidth);
			int cellZ = (int)(pos.z % World.Instance.ChunkWidth);

			return chunk.GetCellInfo(cellX,cellZ);
		}

		return 0;
	}
		
	void GetCellIndex(Vector3 pos,out int cellX,out int cellZ)
	{
		pos = pos / 2;
		Chunk chunk = GetChunk(pos);		
		if(null != chunk)
		{
			cellX = (int)(pos.x % World.Instance.ChunkWidth);
			cellZ = (int)(pos.z % World.Instance.ChunkWidth);
		}
		else
		{
			cellX = 0;
			cellZ = 0;
		}
	}

		
	/// <summary>
	/// Builds a 0/1 occupancy grid (0 for free cells) covering the cells between the "lu" and "rd"
	/// markers under IslandBoundary. It also returns both marker positions. xr and yr are always
	/// set to 0, and the method returns null when there are no chunks.
	/// </summary>
	public int[,] GetCellData(out int xr,out int yr,out Vector3 lu,out Vector3 rd)
	{
		xr = 0;
		yr = 0;
		lu = Vector3.zero;
		rd = Vector3.zero;
			
		if(ChunkRoot.childCount == 0) 
		{
			return null;
		}

		List<int[,]> all = new List<int[,]>();
		for(int i = 0; i < ChunkRoot.childCount; ++i)
		{
			Chunk chunk = ChunkRoot.GetChild(i).GetComponent<Chunk>();
			if(null != chunk)
			{
				all.Add(chunk.GetCellData());
			}
		}

		// The chunk counts per axis come from the last child's name. Children are expected in
		// x-major order, as LoadWorld spawns them, so "chunk_2_3" gives X 3 and Z 4.
		string name = ChunkRoot.GetChild(ChunkRoot.childCount - 1).name;
		string[] strArray = name.Split('_');
		int X = System.Convert.ToInt32(strArray[strArray.Length - 2]) + 1;
		int Z = System.Convert.ToInt32(strArray[strArray.Length - 1]) + 1;

		int totalX = 0,totalZ = 0;

		for(int i = 0; i < X; ++i)
		{
			totalX += all[i].GetLength(0);
		}
			
		// Steps through one chunk per x column, because with x-major order index cx*Z is the chunk
		// at z 0.
		for(int i = 0; i < X * Z; i += X)
		{
			totalZ += all[i].GetLength(1);
		}

		int startX = 0,startZ = 0;
		int endX = 0,endZ = 0;
		Transform islandBoundary = GameObject.Find("IslandBoundary").transform;
		Transform boundary = islandBoundary.Find("lu");
		lu = boundary.position;
		GetCellIndex(boundary.position,out startX,out startZ);
		boundary = islandBoundary.Find("rd");
		rd = boundary.position;
		GetCellIndex(boundary.position,out endX,out endZ);
		// Each size is the full span minus the cells before the start marker and after the end
		// marker. With ChunkWidth 32, X 2, startX 3 and endX 10, this gives 64-3-(32-10-1) = 40,
		// that is 29 cells from the first chunk plus 11 from the last.
		int[,] result = new int[totalX - startX - (all[X - 1].GetLength(0) - endX - 1),totalZ - startZ - (all[all.Count - 1].GetLength(1) - endZ - 1)];
		for(int i = 0; i < all.Count; ++i)
		{
			// The corner chunks are cropped on two sides and the others on at most one. Offsets
			// shift local cells so that the start-marker cell lands at result index 0.
			if( i == 0)
			{
				SetArrayValue(result,all[i],startX,all[i].GetLength(0),startZ,all[i].GetLength(1)   
					,-startX,-startZ);
			}
			else if( i == (X - 1) * Z)
			{
				SetArrayValue(result,all[i],0,endX + 1,startZ,all[i].GetLength(1)   
					,totalX - startX - all[X - 1].GetLength(0),-startZ);
			}
			else if( i == Z - 1)
			{
				SetArrayValue(result,all[i],startX,all[i].GetLength(0),0,endZ + 1   
					,-startX,totalZ - startZ - all[all.Count - 1].GetLength(1));
			}
			else if( i == X * Z - 1)
			{
				SetArrayValue(result,all[i],0,endX + 1,0,endZ + 1   
					,totalX - startX - all[X - 1].GetLength(0),totalZ - startZ - all[all.Count - 1].GetLength(1));
			}
			else
			{
				// Recovers chunk coordinates from the list index. With Z 4, index 6 is chunk
				// (1,2).
				int cx = i / Z, cz = i % Z;
				SetArrayValue(result,all[i],cx == 0 ? startX : 0,cx == X - 1 ? endX + 1 : all[i].GetLength(0),cz == 0 ? startZ : 0,cz == Z - 1 ? endZ + 1 : all[i].GetLength(1)
					,cx * all[i].GetLength(0) - startX,cz * all[i].GetLength(1) - startZ);
			}
		}

		return result;
	}
		
	/// <summary>
	/// Copies cells from [xs,xe) by [ys,ye) into result at the given offset. Only the type byte is
	/// read: free becomes 0 and any other type becomes 1.
	/// </summary>
	void SetArrayValue(int[,] result,int[,] data,int xs,int xe,int ys,int ye,
						int xo,int yo)
	{
		for(int i = xs; i < xe; ++i)
		{
			for(int j = ys; j < ye; ++j)
			{
				CellType ct = (CellType)(data[i,j] & 0x000000ff);
				if(ct == CellType.free)
				{
					result[xo + i,yo + j] = 0;
				}
				else
				{
					result[xo + i,yo + j] = 1;
				}
			}
		}
	}
		

	/// <summary>
	/// Returns null when no chunk with that name is under ChunkRoot.
	/// </summary>
	public Chunk GetChunk(int x, int z)
	{
		string name = "chunk_" + x + "_" + z;
		return GetChunk(name);
	}

	public Chunk GetChunk(string name)
	{
		Transform child = ChunkRoot.Find(name);
		if(null != child)
		{
			return child.GetComponent<Chunk>();
		}
		return null;
	}
		
	/// <summary>
	/// Splits a world cell index into a chunk and a local cell. With ChunkWidth 32, worldX 70 gives
	/// chunk 2 and cell 6, and its height byte times CellHeightStep becomes y.
	/// </summary>
	public Vector3 GetWorldPos(int worldX, int worldZ)
	{
		int chunkX = worldX / World.Instance.ChunkWidth;
		int chunkZ = worldZ / World.Instance.ChunkWidth;

		Chunk chunk = GetChunk(chunkX, chunkZ);

		int cellX = worldX % World.Instance.ChunkWidth;
		int cellZ = worldZ % World.Instance.ChunkWidth;

		float h = chunk.GetCellHeightSimple(cellX, cellZ) * World.Instance.CellHeightStep;

		//世界坐标 = 在世界中逻辑上的坐标 * cellSize
		return new Vector3(worldX * World.Instance.CellSize, h, worldZ * World.Instance.CellSize);
	}

	/// <summary>
	/// Collects world cell coordinates (x, z) of cells that have this lock value and are free.
	/// </summary>
	public List<KeyValuePair<int,int>> GetLockAreaCellList(int lockVal)
	{
		List<KeyValuePair<int,int>> ret = new List<KeyValuePair<int, int>>();
		
		string name = string.Empty;
		int chunkCountX = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncX;
		int chunkCountZ = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncZ;
		int cellInfo = 0;
		for(int i = 0; i < chunkCountX; ++i)
		{
			for(int j = 0; j < chunkCountZ; ++j)
			{
				name = "chunk_" + i + "_" + j;
				Chunk chunk = ChunkRoot.Find(name).GetComponent<Chunk>();

				for(int p = 0; p < World.Instance.ChunkWidth; ++p)
				{
					for(int q = 0; q < World.Instance.ChunkWidth; ++q)
					{
						cellInfo = chunk.GetCellInfoSimple(p, q);
						// Tests the lock field (bits 16–23) and the type field (bits 0–7) straight
						// from the packed int.
						if(((cellInfo & 0x00ff0000) >> 16) == lockVal && (cellInfo & 0x000000ff) == (int)CellType.free)
						{
							ret.Add(new KeyValuePair<int, int>(World.Instance.ChunkWidth * i + p, World.Instance.ChunkWidth * j + q));
						}
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Chunks missing under ChunkRoot are skipped.
	/// </summary>
	public void	UnlockArea(int lockVal)
	{
		string name = string.Empty;
		int chunkCountX = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncX;
		int chunkCountZ = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncZ;

		for(int i = 0; i < chunkCountX; ++i)
		{
			for(int j = 0; j < chunkCountZ; ++j)
			{
				name = "chunk_" + i + "_" + j;
				Transform child = ChunkRoot.Find(name);
				if(null != child)
				{
					Chunk chunk = child.GetComponent<Chunk>();
					chunk.UnlockArea(lockVal);
				}

			}
		}
	}
		
	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so the children are still present
	/// right after this loop.
	/// </summary>
	void Clear()
	{
		for(int i = ChunkRoot.childCount - 1; i >= 0; i--)
		{
			GameObject.Destroy(ChunkRoot.GetChild(i).gameObject);
		}
	}
		
	/// <summary>
	/// Creates the island folder if needed, then writes one file per chunk.
	/// </summary>
	public void SaveWorld()
	{
		Directory.CreateDirectory(RootPath);

		string name = string.Empty;
		int chunkCountX = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncX;
		int chunkCountZ = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncZ;

		for(int i = 0; i < chunkCountX; ++i)
		{
			for(int j = 0; j < chunkCountZ; ++j)
			{
				name = "chunk_" + i + "_" + j;
				Chunk chunk = ChunkRoot.Find(name).GetComponent<Chunk>();
				SaveChunk(chunk, Path.Combine(RootPath, name));
			}
		}
	}
		
	public void LoadWorld()
	{
		Clear();

		string name = string.Empty;
		int chunkCountX = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncX;
		int chunkCountZ = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncZ;

		for(int i = 0; i < chunkCountX; ++i)
		{
			for(int j = 0; j < chunkCountZ; ++j)
			{
				name = "chunk_" + i + "_" + j;
				Chunk chunk = SpawnChunkObject(i, j);
				LoadChunk(chunk, Path.Combine(RootPath, name));
			}
		}
	}
		
	public bool SaveChunk( Chunk chunk, string fullPath )
	{
		BinaryWriter writer = null;
		try
		{
			writer = new BinaryWriter(File.Open(fullPath, FileMode.Create));
			int[,] cells = chunk.GetCellData();
			for (int i = 0; i < World.Instance.ChunkWidth; ++i)
			{
				for (int j = 0; j < World.Instance.ChunkWidth; ++j)
				{
                    // In editor mode, occupied cells are turned free. Because cells is the chunk's
                    // live array, the value written just below already has that change, and the
                    // chunk in memory is changed too.
                    int celltype = chunk.GetCellType(i, j);
                    if (Core.Instance.m_editorMode && celltype == (int)CellType.occupied)
                    {
                        chunk.SetCellType(i, j, CellType.free);
                    }

					// Writes ChunkWidth squared Int32 values in i-then-j order, the same order
					// that LoadChunk reads back.
					writer.Write(cells[i, j]);
				}
			}
			writer.Flush();
		}
		catch (Exception e)
		{
			Utility.Log(e.Message);
			return false;
		}
		finally
		{
			if (writer != null) writer.Close();
		}
		return true;
	}
		
	/// <summary>
	/// A missing file is logged and returns false, and the spawned chunk keeps its zeroed grid.
	/// </summary>
	public bool LoadChunk(Chunk chunk, string fullPath)
	{
		if (!File.Exists(fullPath))
		{
			Utility.Log("chunk data not found " + fullPath);
			return false;
		}

		BinaryReader reader = null;
		try
		{
			reader = new BinaryReader(File.OpenRead(fullPath));

			// Allocates a fresh grid so that the file fills a clean array. A short file throws on
			// ReadInt32, which is logged and returns false, leaving the grid partly filled.
			chunk.SetChunkSize(World.Instance.ChunkWidth);

			int[,] cells = chunk.GetCellData();
			for (int i = 0; i < World.Instance.ChunkWidth; ++i)
			{
				for (int j = 0; j < World.Instance.ChunkWidth; ++j)
				{
					cells[i, j] = reader.ReadInt32();
				}
			}
			chunk.SetNeedUpdate();
		}
		catch (Exception e)
		{
			Utility.Log(e.Message);
			return false;
		}
		finally
		{
			if (reader != null) reader.Close();
		}

		return true;
	}
}

} // namespace Farmland
