/*
 * Holds one square chunk of the map as a width-by-width grid of packed ints and schedules its mesh
 * rebuilds. Each int keeps the cell type in bits 0–7, the height in bits 8–15 and the lock value
 * in bits 16–23, and the getters and setters pack and unpack these fields. SetNeedUpdate only
 * raises a flag, and LateUpdate turns that flag into a single ChunkBuilder rebuild, so many edits
 * in one frame cost one rebuild. SetChunkSize must run before any cell access, because the grid is
 * null until then.
 */
using UnityEngine;

namespace Farmland
{
public class Chunk : MonoBehaviour
{
    private	int[,]				m_cellData = null;
	private ChunkBuilder		m_builder = null;

	private bool				m_isInitialized = false;
	private int					m_posX = 0;
	private int					m_posZ = 0;
	private int					m_width = 0;
    private bool                m_isNeedUpdate;

    public int					PosX { get { return m_posX; } }
	public int					PosZ { get { return m_posZ; } }

    /// <summary>
    /// Init can be called more than once. ChunkMgr calls it right after spawning, and the later
    /// call from Start then returns early, so the chunk keeps a single builder.
    /// </summary>
    public void Init()
    {
        if (m_isInitialized) return;
        m_builder = new ChunkBuilder(this);

        m_isInitialized = true;
    }

    public void SetChunkPos( int x, int z )
    {
        m_posX  = x;
        m_posZ  = z;
    }

    public void SetChunkSize( int w )
    {
        m_width = w;
		// Reallocating discards all existing cell data, so every cell starts as 0 here.
		m_cellData = new int[m_width, m_width];

    }

	// Use this for initialization
	void Start () 
    {
        Init();
	}

    void LateUpdate()
    {
        // The flag is cleared before the rebuild, so a SetNeedUpdate made during the rebuild is
        // kept for the next frame.
        if(m_isNeedUpdate)
        {
            m_isNeedUpdate = false;
            m_builder.BuildChunk();
            m_builder.UpdateChunk();
        }
    }

    public void SetNeedUpdate()
    {
        m_isNeedUpdate = true;
    }

	/// <summary>
	/// Returns the live array rather than a copy, so callers such as ChunkMgr.LoadChunk write
	/// straight into the chunk.
	/// </summary>
	public int[,] GetCellData()
	{
		return m_cellData;
	}

	/// <summary>
	/// Out-of-range coordinates read as 0. The Simple variants skip this check and throw on bad
	/// indices.
	/// </summary>
	public int GetCellInfo(int x, int z)
	{
		if (x < 0 || z < 0 || x >= m_width || z >= m_width) return 0;

		return m_cellData[x, z];
	}

	public int GetCellInfoSimple(int x, int z)
	{
		return m_cellData[x, z];
	}

	public void SetCellInfoSimple(int x, int z, int c)
	{
		m_cellData[x, z] = c;
	}
		
	/// <summary>
	/// Out-of-range cells count as occupied, so IsCellFree is false for any cell outside the chunk.
	/// </summary>
	public int GetCellType(int x, int z)
	{
		if (x < 0 || z < 0 || x >= m_width || z >= m_width) return (int)CellType.occupied;

		// cellInfo = 00000000 00000000 00000000
		// 占位			  类型
		int cellInfo = m_cellData[x, z];
		int cellType = cellInfo & 0x000000ff;

		return cellType;
	}
		
	public int GetCellTypeSimple(int x, int z)
	{	
		return m_cellData[x, z] & 0x000000ff;
	}

	/// <summary>
	/// Rebuilds the int from its three fields, which drops any bits above 23, such as the edit flag
	/// that EditableCell sets in bit 24.
	/// </summary>
	public void SetCellType(int x, int z, CellType ct)
	{
		int cellInfo = GetCellInfoSimple(x,z);
		int cellLock = (cellInfo & 0x00ff0000) >> 16;
		int cellHeight = (cellInfo & 0x0000ff00) >> 8;
		int cellType = (int)ct;

		cellInfo = (cellLock << 16) + (cellHeight << 8) + cellType;
		SetCellInfoSimple(x,z,cellInfo);

		SetCellInfoSimple(x,z,cellInfo);

	}

	public int GetCellHeight(int x, int z)
	{
		if (x < 0 || z < 0 || x >= m_width || z >= m_width) return 0;

		// cellInfo = 00000000 00000000 00000000
		// 占位			   高度			类型
		int cellInfo = m_cellData[x, z];
		int cellHeight = (cellInfo & 0x0000FF00) >> 8;

		return cellHeight;
	}

	public int GetCellHeightSimple(int x, int z)
	{
		int cellInfo = GetCellInfoSimple(x,z);
		int cellHeight = (cellInfo & 0x0000FF00) >> 8;
		return cellHeight;
	}

	public bool IsCellFree(int x,int z)
	{
		int t = GetCellType(x,z);
		if(t == (int)CellType.free)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps height and type and replaces the lock field. As in SetCellType, bits above 23 are
	/// lost.
	/// </summary>
	public void SetCellLock(int x,int z,int lockVal)
	{
		int cellInfo = GetCellInfoSimple(x,z);
		int cellHeight = (cellInfo & 0x0000ff00) >> 8;
		int cellType = (cellInfo & 0x000000ff);


		cellInfo = (lockVal << 16) + (cellHeight << 8) + cellType;

		SetCellInfoSimple(x,z,cellInfo);
	}
	public int GetCellLock(int x,int z)
	{
		int cellInfo = GetCellInfoSimple(x,z);
		int cellLock = (cellInfo & 0x00ff0000) >> 16;
		return cellLock;
	}
	public bool IsCellLock(int x,int z)
	{
		return GetCellLock(x,z) > 0;
	}
		
	/// <summary>
	/// Clears only cells whose lock equals lockVal exactly. For example, UnlockArea(2) leaves cells
	/// locked with 1 or 3 untouched.
	/// </summary>
	public void UnlockArea(int lockVal)
	{
		for(int i = 0; i < m_width; ++i)
		{
			for(int j = 0; j < m_width; ++j)
			{
				if(GetCellLock(i,j) == lockVal)
				{
					SetCellLock(i,j,0);
				}
			}
		}
	}

}

} // namespace Farmland
