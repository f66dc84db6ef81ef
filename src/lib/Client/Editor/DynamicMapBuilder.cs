/*
 * Turns map data into Unity map content in two directions. ParseXML reads a local XML map file
 * into a raw grid of RawMapData. The Get*String methods then export that grid as JSON row arrays
 * for the spreadsheet web service, whose addresses the Get*Url methods build. BuildMap takes the
 * JSON the service returns and parses its CSV text layers into the MapCellInfo grid, setting
 * grass, collider, walkable, zone and moisture values. SetFilePath and ReadXML must run before any
 * export call. GenerateOceanSkirt uses the sizes that the last BuildMap set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using SimpleJSON;

public class DynamicMapBuilder : MonoBehaviour {

	public Transform m_mapRoot;
	public float m_cellSizeX;
	public float m_cellSizeZ;
	public Vector3 m_firstBlockPos = Vector3.zero;

	public string m_docUrl;
	public string m_biomeSheet;
	public string m_largePrefabSheet;
	public string m_overGroundSheet;
	public string m_grassSheet;
	public string m_moistureSheet;
    public string m_colliderSheet;
    public string m_passableSheet;
	public string m_connectivitySheet = "Connectivity";

	public MapBlockHolder m_blockHolder;

	/// <summary>
	/// Keyed by the lower-cased block name, so GetBlock lookups ignore case.
	/// </summary>
	private Dictionary<string, MapBlock> m_blockDict = new Dictionary<string, MapBlock>();
	private string m_range;

	private const string m_webServiceUrl = "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec";

	/// <summary>
	/// Index i enables edges whose river attribute equals i+1; ParseXML turns the set flags into an
	/// XPath condition for grass.
	/// </summary>
	[HideInInspector]
	public bool[] m_grassRiverFilter = new bool[4];

	/// <summary>
	/// Same layout as the grass filter, but the matching cells get a random tree name.
	/// </summary>
	[HideInInspector]
	public bool[] m_treeRiverFilter = new bool[4];

	public bool[] GrassFilter {
		get { return m_grassRiverFilter; }
	}

	public bool[] TreeFilter {
		get { return m_treeRiverFilter; }
	}

	public Material skirtMat;
	[Range(1, 8)]
	public int skirtSmoothness = 4;
	/// <summary>
	/// The skirt width is relative to cell size
	/// </summary>
	[Range(0f, 0.25f)]
	public float skirtWidth = 0.2f;

	private BuildOceanSkirt skirtBuilder;

	/// <summary>
	/// Reuses or creates the "skirt" child, gives it a MeshFilter and an unshadowed MeshRenderer,
	/// then builds the mesh around the cells found under m_mapRoot. The skirt width is the smaller
	/// cell side times skirtWidth, e.g. cells of 4 by 6 with 0.2 give 0.8. It relies on
	/// m_mapSizeX/Z having been set by BuildMap.
	/// </summary>
	public void GenerateOceanSkirt() {
		Transform node = CheckAndGenerateNode( "skirt" );
		if( !node.GetComponent<MeshFilter>() ) {
			node.gameObject.AddComponent<MeshFilter>();
		} 
		MeshRenderer rdr = node.GetComponent<MeshRenderer>();
		if( rdr == null ) {
			rdr = node.gameObject.AddComponent<MeshRenderer>();
		}
		rdr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		rdr.receiveShadows = false;
		rdr.sharedMaterial = skirtMat;

		if( skirtBuilder == null ) {
			skirtBuilder = new BuildOceanSkirt();
		}
		skirtBuilder.Build( m_mapSizeX,
		                   m_mapSizeZ, 
		                   m_cellSizeX, 
		                   m_cellSizeZ, 
		                   skirtSmoothness, 
		                   Mathf.Min(m_cellSizeX,m_cellSizeZ)*skirtWidth,
		                   m_mapRoot.GetComponentsInChildren<MapCellInfo>(),
		                   node.gameObject
		                  );
	}

	public void SaveOceanSkirt(string path) {
	}

	private string m_filePath;

	public string GetFilePath() {
		return m_filePath;
	}

	public void SetFilePath( string path ) {
		m_filePath = path;
	}

	/// <summary>
	/// The range covers the whole raw grid, e.g. 30 by 20 cells gives "A1:AD20", so it needs
	/// ReadXML first.
	/// </summary>
	public string GetUrlForUpload() {
		string ssid = _ParseSpreadsheetId(m_docUrl);
		return DynamicMapBuilder.m_webServiceUrl + "?ssid=" + ssid + "&range=" + GetGridRange( this.m_mapSizeRawX, this.m_mapSizeRawY );
	}

	public string GetUrl() {
		string ssid = _ParseSpreadsheetId(m_docUrl);
		return DynamicMapBuilder.m_webServiceUrl + "?ssid=" + ssid;
	}
	
	/// <summary>
	/// Each query parameter names the sheet that the service should read for that layer; the reply
	/// is the JSON that BuildMap parses.
	/// </summary>
	public string GetUrlForDownload() {
		string ssid = _ParseSpreadsheetId(m_docUrl);
		return  DynamicMapBuilder.m_webServiceUrl + "?ssid=" + ssid
			+ "&biome=" + m_biomeSheet
			+ "&largeprefab=" + m_largePrefabSheet
			+ "&overground=" + m_overGroundSheet
			+ "&grass=" + m_grassSheet
			+ "&moisture=" + m_moistureSheet
            + "&collider=" + m_colliderSheet
            + "&passable=" + m_passableSheet
			+ "&connectivity=" + m_connectivitySheet;
	}
    
    /// <summary>
    /// One XML center cell: biome name, moisture as a percentage string, a grass flag and a tree
    /// name that is empty when no tree is set.
    /// </summary>
    public class RawMapData {
		public bool grass = false;
		public string name = string.Empty;
		public string moisture = string.Empty;
		public string tree = string.Empty;
    }
    
    private XmlDocument m_xmlDoc;
    /// <summary>
    /// Indexed [x, y]; ParseXML fills it from the XML and sizes it from the width and height
    /// attributes.
    /// </summary>
    private RawMapData[,] m_mapGridRaw;

    private int m_mapSizeRaw;

    private int m_mapSizeRawX;
    private int m_mapSizeRawY;

    /// <summary>
    /// Indexed [x, z] and sized from the config entry that _Imp reads; every layer pass reads and
    /// writes these entries.
    /// </summary>
    private MapCellInfo[,] m_mapGrid;
    
    private int m_mapSize;
    public int m_mapSizeX;
    public int m_mapSizeZ;

    public bool m_spawnerSortByGrid = false;

    /// <summary>
    /// Writes one JSON array per row y, each holding the row's cell names in x order; e.g. a 2 by 3
    /// grid gives 3 arrays of 2. Every raw cell must have been filled by ParseXML.
    /// </summary>
    public string GetBiomesString()
    {
        JSONArray jsonArrayHolder = new JSONArray();
        for (int i = 0; i < m_mapSizeRawY; ++i)
        {
            JSONArray jsonArray = new JSONArray();

            for (int j = 0; j < m_mapSizeRawX; ++j)
            {
                jsonArray.Add( m_mapGridRaw[j, i].name );
            }

            jsonArrayHolder.Add( jsonArray );
        }

        Utility.Log( jsonArrayHolder.ToString() );
        return jsonArrayHolder.ToString();
    }

    public string GetMoistureString()
    {
        JSONArray jsonArrayHolder = new JSONArray();

        for (int i = 0; i < m_mapSizeRawY; ++i)
        {
            JSONArray jsonArray = new JSONArray();

            for (int j = 0; j < m_mapSizeRawX; ++j)
            {
                jsonArray.Add( m_mapGridRaw[j, i].moisture );
            }

            jsonArrayHolder.Add( jsonArray );
        }

        Utility.Log( jsonArrayHolder.ToString() );
        return jsonArrayHolder.ToString();
    }

	/// <summary>
	/// bool.ToString yields "True" or "False", which bool.TryParse in GenerateGrass reads back.
	/// </summary>
	public string GetGrassString()
	{
		JSONArray jsonArrayHolder = new JSONArray();
		
		for (int i = 0; i < m_mapSizeRawY; ++i)
		{
			JSONArray jsonArray = new JSONArray();
			
			for (int j = 0; j < m_mapSizeRawX; ++j)
			{
				jsonArray.Add( m_mapGridRaw[j, i].grass.ToString() );
			}
			
			jsonArrayHolder.Add( jsonArray );
		}
		
		Utility.Log( jsonArrayHolder.ToString() );
		return jsonArrayHolder.ToString();
	}

	public string GetTreeString()
	{
		JSONArray jsonArrayHolder = new JSONArray();
		
		for (int i = 0; i < m_mapSizeRawY; ++i)
		{
			JSONArray jsonArray = new JSONArray();
			
			for (int j = 0; j < m_mapSizeRawX; ++j)
			{
				// A cell with no tree is written as the literal "FALSE", so every entry is a
				// string.
				if( string.IsNullOrEmpty(m_mapGridRaw[j, i].tree) ) {
					jsonArray.Add( "FALSE" );
				} else {
					jsonArray.Add( m_mapGridRaw[j, i].tree.ToString() );
				}
			}
			
			jsonArrayHolder.Add( jsonArray );
		}
		
		Utility.Log( jsonArrayHolder.ToString() );
		return jsonArrayHolder.ToString();
	}
    
    /// <summary>
    /// One row holding width, height and three key=value pairs copied from the /map attributes;
    /// m_xmlDoc must already be loaded and carry all three.
    /// </summary>
    public string GetConfigString(){
        XmlNode node = m_xmlDoc.SelectSingleNode("/map");
        JSONArray jsonArrayHolder = new JSONArray();
        JSONArray jsonArray = new JSONArray();
        
        jsonArray.Add( m_mapSizeRawX.ToString() );
        jsonArray.Add( m_mapSizeRawY.ToString() );
        jsonArray.Add( "shape=" + node.Attributes.GetNamedItem("shape").Value );
        jsonArray.Add( "islandType=" + node.Attributes.GetNamedItem("islandType").Value );
        jsonArray.Add( "pointType=" + node.Attributes.GetNamedItem("pointType").Value );

        jsonArrayHolder.Add(jsonArray);
        Utility.Log( jsonArrayHolder.ToString() );
        return jsonArrayHolder.ToString();
    }

    public void ReadXML(){
        ParseXML(m_filePath);
    }

    /// <summary>
    /// Any exception is logged by its message only, so a failing layer leaves the nodes and grid as
    /// built so far.
    /// </summary>
    public void BuildMap(string content){
        try
        {
            _Imp( content );
        }
        catch (Exception ex)
        {
			Utility.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Clears the old nodes, rebuilds the block lookup, sizes the grid from the first two
    /// comma-separated config values, then applies each layer in turn. A config value that fails to
    /// parse gives 0, which leaves an empty grid and loops that do nothing.
    /// </summary>
    private void _Imp( string content )
    {
		Clear();
		PrepareBlockData();
		JSONNode json = JSON.Parse(content);
		
		string biome = (string)json["biome"];
		string largePrefab = (string)json["largeprefab"];
		string overGround = (string)json["overground"];
		string grass = (string)json["grass"];
		string collider = (string)json["collider"];
        string passable = (string)json["passable"];
		string zone = (string)json["connectivity"];
		string moisture = (string)json["moisture"];
		string config = (string)json["config"];

		// Each layer string is CSV text: rows split on any newline style give z, and commas give
		// x. A layer with fewer rows or columns than the grid throws, and BuildMap catches it.
		string[] array_config = config.Split(new char[]{','});

		int.TryParse( array_config[0], out m_mapSizeX );
		int.TryParse( array_config[1], out m_mapSizeZ );

		m_mapGrid = new MapCellInfo[ m_mapSizeX, m_mapSizeZ ];

		GenerateSceneBlock( biome );
		GenerateLargePrefab( largePrefab );
		GenerateOverground( overGround );
		GenerateGrass( grass );
		GenerateCollider( collider );
        UpdatePassable( passable );
		UpdateZone( zone );
		UpdateMoisture( moisture );
    }

    /// <summary>
    /// The "biome", "largeprefab", "overground", "grass" and "collider" nodes are recreated by the
    /// layer passes, and "skirt" by GenerateOceanSkirt.
    /// </summary>
    public void Clear()
    {
		_CheckAndRemoveNode( "skirt" );
		_CheckAndRemoveNode( "biome" );
		_CheckAndRemoveNode( "largeprefab" );
		_CheckAndRemoveNode( "overground" );
		_CheckAndRemoveNode( "grass" );
		_CheckAndRemoveNode( "collider" );
    }

	private MapBlock GetBlock(string block) {
		if( this.m_blockDict.ContainsKey(block.ToLower() ) ) {
			return this.m_blockDict[block.ToLower()];
		}
		return null;
	}
    
    /// <summary>
    /// With no holder assigned it logs and returns, leaving the previous lookup in place. When
    /// names differ only by case, the first one in the list wins.
    /// </summary>
    private void PrepareBlockData(){
		if( m_blockHolder == null ) {
			Utility.LogError( "block holder not assigned" );
			return;
		}

		m_blockDict.Clear();

		for( int i = 0; i < m_blockHolder.m_blockList.Count; ++i ) {
			MapBlock p = m_blockHolder.m_blockList[i];
			if( m_blockDict.ContainsKey( p.name.ToLower() ) ) {
				Utility.LogWarning( "duplicated block: " + p.name );
				continue;
			}
			m_blockDict.Add( p.name.ToLower(), p );
		}
    }
    
    /// <summary>
    /// Find only looks at direct children of m_mapRoot; a new node sits at the root's local origin
    /// with unit scale.
    /// </summary>
    private Transform CheckAndGenerateNode( string node ) {
		Transform go = m_mapRoot.Find(node);
		if( go == null ) {
			GameObject node_root = new GameObject(node);
			node_root.transform.parent = m_mapRoot;
			node_root.transform.localPosition = Vector3.zero;
			node_root.transform.localScale = Vector3.one;

			go = node_root.transform;
		}

		return go;
    }

	private void _CheckAndRemoveNode( string node ) {
		Transform partNode = m_mapRoot.Find(node);
		if( partNode != null ) {
			// Destroy is deferred in play mode, so the node is detached first; a later Find in the
			// same call, such as in CheckAndGenerateNode, then no longer returns the dying node.
			partNode.parent = null;
			if( Application.isPlaying ) {
				GameObject.Destroy( partNode.gameObject );
			} else {
				GameObject.DestroyImmediate( partNode.gameObject );
			}
		}
	}
    
    private void GenerateSceneBlock( string input ) {
		Transform parent = CheckAndGenerateNode("biome");
		string[] stringReader = Regex.Split(input, "\r\n|\r|\n");
		bool flag = false;
		bool flag2 = false;
		float num = 0f;
		string name = string.Empty;
		string[] array = null;
		
		for (int z_i = 0; z_i < m_mapSizeZ; z_i++)
		{
			string str3 = stringReader[z_i];
			string[] strArray3 = str3.Split(new char[]{','});
			
			for (int col_j = 0; col_j < m_mapSizeX; col_j++)
			{
			}
		}
    }
    
    private void GenerateLargePrefab(string input){
        Transform transform = CheckAndGenerateNode("largeprefab");
        string[] strArray2 = null;
        string[] strArray = Regex.Split(input, "\r\n|\r|\n");
        
        for (int i = 0; i < m_mapSizeZ; ++i)
        {
            string str2 = strArray[i];
            string[] strArray3 = str2.Split(new char[]{','});
            for (int j = 0; j < m_mapSizeX; ++j){
            }
        }
    }
    
    private void GenerateOverground(string input){
        Transform node = CheckAndGenerateNode("overground");
        int up = 0;
        int uaa = 0;
        string[] node_array = null;
        string[] stringReader = Regex.Split(input, "\r\n|\r|\n");
        
        for (int z_i = 0; z_i < m_mapSizeZ; z_i++)
        {
            string str3 = stringReader[z_i];
            string[] strArray3 = str3.Split(new char[]{','});
            
            for (int col_j = 0; col_j < m_mapSizeX; col_j++)
            {
            }
        }
    }

	/// <summary>
	/// Marks a rectangle that starts at the current cell and grows in the sign direction of each
	/// size. E.g. cur (5,5) with size (-2,3) marks x 5 and 4 for z 5, 6 and 7. A size of zero marks
	/// nothing, because its absolute value is the loop bound.
	/// </summary>
	private void _UpdateGridFoliageArea( int cur_x, int cur_z, int size_x, int size_z )
	{
		int abs_x = Mathf.Abs( size_x );
		int abs_z = Mathf.Abs( size_z );
		
		int sign_x = (size_x > 0 ? 1 : -1);
		int sign_z = (size_z > 0 ? 1 : -1);

		for( int i = 0; i < abs_z; ++i )
		{
			for( int j = 0; j < abs_x; ++j )
			{
				m_mapGrid[cur_x + j*sign_x, cur_z + i*sign_z ].is_foliage = true;
			}
		}
	}

    /// <summary>
    /// Any non-empty entry makes the cell walkable; empty entries leave is_walkable as it already
    /// was.
    /// </summary>
    private void UpdatePassable( string input ) {
		string[] array = Regex.Split(input, "\r\n|\r|\n");
		
		for (int z_i = 0; z_i < m_mapSizeZ; z_i++)
		{
			string str3 = array[z_i];
			string[] strArray3 = str3.Split(new char[]{','});
			
			for (int col_j = 0; col_j < m_mapSizeX; col_j++)
			{
				if ( !string.IsNullOrEmpty(strArray3[col_j]) )
				{
                    m_mapGrid[col_j, z_i].is_walkable = true;
                }
            }
        }

    }
    
    /// <summary>
    /// The first pass maps nonzero entries to 0, meaning not yet labelled, and zero or empty
    /// entries to -1, meaning blocked. Int32.Parse throws on non-numeric text.
    /// </summary>
    private void UpdateZone(string input){
        string[] array = Regex.Split(input, "\r\n|\r|\n");
        int num = 0;
        
        for (int z_i = 0; z_i < m_mapSizeZ; z_i++)
        {
            string str = array[z_i];
            string[] strArray = str.Split(new char[]{','});
            
            for (int col_j = 0; col_j < m_mapSizeX; col_j++)
            {
                if ( !string.IsNullOrEmpty(strArray[col_j]) )
                {
                    num = Int32.Parse(strArray[col_j]);
                    if (num != 0){
                        m_mapGrid[col_j, z_i].zone = 0;
                    }else{
                        m_mapGrid[col_j, z_i].zone = -1;
                    }
                }else{
                    m_mapGrid[col_j, z_i].zone = -1;
                }
            }
        }
        
        // Flood fill with 8-way connectivity: each still-unlabelled cell starts a new zone id
        // counting from 1, and list works as a FIFO queue. Cells are labelled when queued, so none
        // is queued twice. E.g. the single row "1,0,1" gives zones 1, -1, 2, while two cells
        // touching only diagonally share one zone.
        int val = 0;
        List<MapCellInfo> list = new List<MapCellInfo>();
        
        for( int i = 0; i < m_mapSizeZ; ++i ){

            for( int j = 0; j < m_mapSizeX; ++j ){
                
                MapCellInfo info;
                info = m_mapGrid[j,i];
                
                if (info.zone != 0)
                    continue;
                
                info.zone = ++val;
                list.Add(info);
                while(list.Count > 0){
                    info = list[0];
                    // Neighbours are found from the cell's own x and z fields, so these must match
                    // its grid index.
                    _AddPassablePureCellToList(list,val,_GetCell(info.x, info.z - 1));
                    _AddPassablePureCellToList(list,val,_GetCell(info.x - 1, info.z - 1));
                    _AddPassablePureCellToList(list,val,_GetCell(info.x - 1, info.z));
                    _AddPassablePureCellToList(list,val,_GetCell(info.x - 1, info.z + 1));
                    _AddPassablePureCellToList(list,val,_GetCell(info.x, info.z + 1));
                    _AddPassablePureCellToList(list,val,_GetCell(info.x + 1, info.z + 1));
                    _AddPassablePureCellToList(list,val,_GetCell(info.x + 1, info.z));
                    _AddPassablePureCellToList(list,val,_GetCell(info.x + 1, info.z - 1));
                    list.RemoveAt(0);
                }
            }
        }
    }
    /// <summary>
    /// Out-of-range neighbours arrive as null from _GetCell and are skipped, as are cells that are
    /// blocked or already labelled.
    /// </summary>
    private void _AddPassablePureCellToList(List<MapCellInfo> list, int zoneId, MapCellInfo info){
        if ((info!= null) && (info.zone == 0))
        {
            info.zone = zoneId;
            list.Add(info);
        }
    }

    private MapCellInfo _GetCell(int x, int z){
        if ((x < 0) || (x >= m_mapSizeX) || (z < 0) || (z >= m_mapSizeZ)){
            return null;
        }
        return m_mapGrid[x, z];
    }
    
    private void UpdateMoisture(string input){
        int num = 0;
        string[] strArray = Regex.Split(input, "\r\n|\r|\n");
        for (int i = 0; i < m_mapSizeZ; i++)
        {
            string str2 = strArray[i];
            string[] strArray3 = str2.Split(new char[]{','});
            for (int j = 0; j < m_mapSizeX; j++)
            {
                // TryParse sets num to 0 on failure, so an empty or bad entry gives moisture 0 and
                // not the previous cell's value.
                Int32.TryParse(strArray3[j], out num);
                m_mapGrid[j, i].moisture = num;
            }
        }
    }
    private void GenerateGrass( string input ){
		Transform parent = CheckAndGenerateNode("grass");
		MapBlock holder = GetBlock("logic_grass");
		bool flag = false;
		string[] stringReader = Regex.Split(input, "\r\n|\r|\n");
		
		for (int z_i = 0; z_i < m_mapSizeZ; z_i++)
		{
			string str3 = stringReader[z_i];
			string[] strArray3 = str3.Split(new char[]{','});
			
			for (int col_j = 0; col_j < m_mapSizeX; col_j++)
			{
				// bool.TryParse ignores case and accepts "True" or "FALSE"; any other text leaves
				// flag false.
				bool.TryParse(strArray3[col_j], out flag);
				m_mapGrid[col_j, z_i].is_grass = flag;
			}
		}
    }
    
    private void GenerateCollider( string input ){
        Transform parent = CheckAndGenerateNode("collider");
        MapBlock holder = GetBlock("logic_collider");
        string[] array = Regex.Split(input, "\r\n|\r|\n");
        
		for (int z_i = 0; z_i < m_mapSizeZ; z_i++)
		{
			string str3 = array[z_i];
			string[] strArray3 = str3.Split(new char[]{','});
            
			for (int col_j = 0; col_j < m_mapSizeX; col_j++)
			{
				if( !String.IsNullOrEmpty(strArray3[col_j]) )
				{
                    m_mapGrid[col_j, z_i].is_collider = true;
                }
            }
        }

		// A collider cell is a real collider only if at least one of its 8 neighbours is not a
		// collider. E.g. in a 3 by 3 block of colliders on open ground, the 8 rim cells are real
		// and the centre is not.
		for( int i = 0; i < m_mapSizeZ; ++i ) {
			for( int j = 0; j < m_mapSizeX; ++j ) {
				if( m_mapGrid[j, i].is_collider ) {

					if( CheckCellCollider( j-1, i ) &&
						CheckCellCollider( j+1, i ) &&
						CheckCellCollider( j, i-1 ) &&
						CheckCellCollider( j, i+1 ) &&
						CheckCellCollider( j-1, i-1 ) &&
						CheckCellCollider( j+1, i-1 ) &&
						CheckCellCollider( j-1, i+1 ) &&
						CheckCellCollider( j+1, i+1 ) ) 
					{
						m_mapGrid[j, i].real_collider = false;
					} else {
						m_mapGrid[j, i].real_collider = true;
					}

				} else {
					m_mapGrid[j, i].real_collider = false;
				}
			}
		}
    }

	/// <summary>
	/// Treats cells outside the grid as colliders, so the map border alone never makes an edge cell
	/// real.
	/// </summary>
	private bool CheckCellCollider( int x, int z )
	{
		if( x < 0 || x >= m_mapSizeX || z < 0 || z >= m_mapSizeZ) {
			return true;
		}

		return m_mapGrid[x, z].is_collider;
	}

	/// <summary>
	/// Converts the column count to spreadsheet letters in bijective base 26. For 30: 30%26=4 gives
	/// D and rest (30-4)/26=1 gives A, so "AD". For 52: the remainder 0 becomes 26 (Z), the rest 1
	/// gives A, so "AZ". A width of 0 gives no letters.
	/// </summary>
	private string GetGridRange( int width, int height ) {
		int resolution = 26;

		StringBuilder indexstr = new StringBuilder();
		int restWidth = width;
		while (restWidth > 0)
		{
			int colIndex = restWidth % resolution;
			if (colIndex == 0)
			{
				colIndex = resolution;
			}
			restWidth = (restWidth - colIndex)/resolution;
			indexstr.Insert(0, GetChar(colIndex));
		}

		indexstr.Append(height);
		indexstr.Insert(0, "A1:");
		
		Utility.Log(indexstr.ToString());

		return indexstr.ToString();
	}

	/// <summary>
	/// Maps 1 to 'A' through 26 to 'Z'.
	/// </summary>
	private char GetChar(int num) {
		return (char)(64+num);
	}

	/// <summary>
	/// Returns the ID segment that follows "spreadsheets/d/" in the document address, or an empty
	/// string when there is no match.
	/// </summary>
	private string _ParseSpreadsheetId( string str )
	{
		string p = @"spreadsheets/d/([a-zA-Z0-9-_]+)";
		Regex reg=new Regex(p);
		Match m=reg.Match(str);
		if(m.Success) {
			return m.Groups[1].Value;
		}

		return string.Empty;
	}

    private void ParseXML( string path ){
		m_xmlDoc = new XmlDocument();
		// With no resolver, any external resources that the XML refers to are not fetched while
		// Load runs.
		m_xmlDoc.XmlResolver = null;
		// A missing file only logs; m_xmlDoc is left empty while the raw grid keeps its earlier
		// contents.
		if (!System.IO.File.Exists(path))
		{
			Utility.Log( "no such file : " + path );
			return;
		}
		
		m_xmlDoc.Load( path );

		m_mapSizeRaw = int.Parse(m_xmlDoc.SelectSingleNode("/map/@height").Value);
		Utility.LogFormat( "map orig size : {0}", this.m_mapSizeRaw );
		XmlNode node = m_xmlDoc.SelectSingleNode("/map/@width");
		XmlNode node2 = m_xmlDoc.SelectSingleNode("/map/@height");

		int.TryParse(node.Value, out m_mapSizeRawX);
		int.TryParse(node2.Value, out m_mapSizeRawY);

		m_mapGridRaw = new RawMapData[m_mapSizeRawX, m_mapSizeRawY];

		// Centers fill the grid column by column: i / height gives x and i % height gives y. E.g.
		// with height 20, center 45 goes to (2, 5). Cells past the last center stay null.
		XmlNodeList list = m_xmlDoc.SelectNodes("/map/centers/child::*");
		for (int i = 0; i < list.Count; i++)
		{
			int index = i / m_mapSizeRawY;
			int num3 = i % m_mapSizeRawY;
			
			m_mapGridRaw[index, num3] = new RawMapData();
			
			m_mapGridRaw[index, num3].name = list[i].Attributes.GetNamedItem("biome").Value;

			// Moisture is scaled to a percentage and rounded by "####", e.g. 0.4567 gives "46"; a
			// value that rounds to 0 gives an empty string.
			m_mapGridRaw[index, num3].moisture = (float.Parse(list[i].Attributes.GetNamedItem("moisture").Value) * 100f).ToString("####");
		}

		// Only edges whose river value is enabled in the filter count, and each non-water center
		// on either side gets grass; with no flag set, the step is skipped.
		string query_grass = this._buildQueryCondition( "river", this.m_grassRiverFilter, 4 );
		Utility.Log( "query_grass " + query_grass );
		if( !string.IsNullOrEmpty( query_grass ) ) {
			list = m_xmlDoc.SelectNodes( string.Format("/map/edges/edge[{0}]", query_grass) );
			for (int i = 0; i < list.Count; i++)
			{
				string id1= list[i].Attributes.GetNamedItem("center0").Value;
				if( CheckNotWater(id1) ) {
					SetGrass( id1 );
				}
				
				id1 = list[i].Attributes.GetNamedItem("center1").Value;
				if( CheckNotWater(id1) ) {
					SetGrass( id1 );
				}
			}
		}

		// Same edge selection as for grass, using the tree filter; a center reached by several
		// edges rolls a new tree each time, and the last roll stays.
		string query_tree = this._buildQueryCondition( "river", this.m_treeRiverFilter, 4 );
		if( !string.IsNullOrEmpty( query_tree ) ) {
			list = m_xmlDoc.SelectNodes( string.Format("/map/edges/edge[{0}]", query_tree) );
			for (int i = 0; i < list.Count; i++)
			{
				string id1= list[i].Attributes.GetNamedItem("center0").Value;
				if( CheckNotWater(id1) ) {
					SetTree( id1 );
				}
				
				id1 = list[i].Attributes.GetNamedItem("center1").Value;
				if( CheckNotWater(id1) ) {
					SetTree( id1 );
				}
			}
		}
    }

	private string _buildQueryCondition( string p, bool[] filter, int max ) {
		string ret = string.Empty;
		for( int i = 0; i < max; ++i ) {
			if( !filter[i] ) {
				continue;
			}

			if( ret.Length > 0 ) {
				ret += " or ";
			}
			ret += "@" + p + "=" + (i+1).ToString();
		}

		return ret;
	}

	/// <summary>
	/// True only when a center with this id exists and its water attribute is exactly 'false'.
	/// </summary>
	private bool CheckNotWater( string id ) {
		return (m_xmlDoc.SelectSingleNode("/map/centers/center[@id='"+id+"' and @water='false']") != null);
	}

	/// <summary>
	/// Uses the same column-major id-to-cell rule as the center loop in ParseXML; an unparsable id
	/// falls to 0, cell (0,0).
	/// </summary>
	private void SetGrass( string id_str ) {
		int id = 0;
		int.TryParse( id_str, out id );
		int index = id / m_mapSizeRawY;
		int num3 = id % m_mapSizeRawY;
		
		m_mapGridRaw[index, num3].grass = true;
	}

	private void SetTree( string id_str ) {
		int id = 0;
		int.TryParse( id_str, out id );
		int index = id / m_mapSizeRawY;
		int num3 = id % m_mapSizeRawY;

        // Each of the four variants has an equal chance, e.g. a roll of 0.6 gives "Tree03_-1".
        string tree_str = "Tree";
		float randomNum = UnityEngine.Random.Range(0f, 1f);
		if (randomNum < 0.25f)
		{
            tree_str += "01";
		}
		else
		{
			if (randomNum < 0.5f)
			{
                tree_str += "02";
            }
            else
            {
				if (randomNum < 0.75f)
				{
                    tree_str += "03";
                }
                else
                {
                    tree_str += "04";
                }
			}
		}

		tree_str += "_-1";

		m_mapGridRaw[index,num3].tree = tree_str;
	}
}
