/*
 * Runs the explore map for one level: it indexes the map's cells into a grid, places bubble areas
 * and fixed spawners, and then keeps adding, polling and freezing spawners on a rectangular ring
 * of cells around the player. EnterLevel must run before exploring starts, because it builds
 * everything Update reads: the level config, the grid, the start and exit cells, the spawn root
 * and the path finder. Each Update, while exploring and the dinosaur is available, first refreshes
 * the player's cell and then serves one queued path request. After that it advances the intensity
 * level, polls one spawner, runs the periodic per-type limit check and fires due timed spawn
 * requests. It also offers world/grid conversion, A* paths and nav-position queries to other
 * objects.
 */
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;

public class GOISys : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so Instance is null until a GOISys has awoken and then refers to the most
    /// recently awoken one.
    /// </summary>
    private static GOISys m_instance = null;
    public static GOISys Instance { get { return m_instance; } }

    [SerializeField]
    private CellDbgInfoType m_cellDbgInfo = CellDbgInfoType.none;
    public CellDbgInfoType CellDbgInfo { get { return m_cellDbgInfo; } }

    /// <summary>
    /// Text style for per-cell debug labels, built once in Init and exposed through
    /// CellDbgGUIStyle.
    /// </summary>
    private GUIStyle m_cellDbgGUIStyle;
    public GUIStyle CellDbgGUIStyle { get { return m_cellDbgGUIStyle; } }

    private GUIStyle m_dbgInfoGUIStyle;
    private Rect m_dbgInfoRect;

    /// <summary>
    /// Init must run here, before any EnterLevel call, because EnterLevel clears the collections
    /// that Init creates.
    /// </summary>
    void Awake()
    {
        m_instance = this;
        Init();
    }

    /// <summary>
    /// Half-extents of the spawn ring in cells for an unrotated map; CalcMapDir swaps them for 90
    /// and 270 degree maps, so defaults 2 and 4 become radius X 4 and radius Z 2.
    /// </summary>
    public int defaultSpawnRingX = 2;
    public int defaultSpawnRingZ = 4;

    /// <summary>
    /// Effective ring half-extents in grid axes, set by CalcMapDir during InitGrid; every ring walk
    /// and ring test uses these, not the defaults.
    /// </summary>
    private int m_spawnRadiusX;
    private int m_spawnRadiusZ;

    // --- map info
    private Transform m_mapRoot;
    /// <summary>
    /// Current level data taken from ExploreMgr in EnterLevel; LeaveLevel sets it back to null.
    /// </summary>
    private MapData m_config;
    /// <summary>
    /// Indexed [x, z] from each MapCellInfo's own x and z; the loops that scan every cell expect
    /// all sizeX by sizeZ slots to be filled.
    /// </summary>
    private MapCellInfo[,] m_mapCellGrid;
    private int m_size;             //(x==z)
    private int m_sizeX;
    private int m_sizeZ;

    /// <summary>
    /// Lookup caches: the probability table is loaded whole on the first lookup, spawner and
    /// spawnable rows are cached one id at a time, and ids the database does not return are not
    /// cached.
    /// </summary>
    private Dictionary<int, MapSpawnerProbData> m_spawnProbDataDict;
    private Dictionary<int, MapSpawnerData> m_spawnDataDict;
    private Dictionary<int, MapSpawnableData> m_spawnableDataDict;

    /// <summary>
    /// Rotation queue of ring spawners; _UpdateDefaultSpawner polls the head each frame and
    /// requeues it at the tail.
    /// </summary>
    private List<Spawner> m_spawnerList;
    /// <summary>
    /// Reused buffer that GetComponentsInChildren refills on every limit check, to avoid allocating
    /// a new list each time.
    /// </summary>
    private List<Spawnable> m_spawnableTempList;

    // --- spawn and generate system
    private List<SpawnRequest> m_spawnRequestList;
    /// <summary>
    /// Per-type total of spawner weights from the database; EnterLevel does not clear it, so it
    /// persists across levels.
    /// </summary>
    private Dictionary<int, int> m_goiTypeTotalWeightDict;

    /// <summary>
    /// FIFO of movers waiting for a path; one entry is served per frame.
    /// </summary>
    private List<MoveProxy> m_proxyFindPathRequestList;
    /// <summary>
    /// Cells flagged is_nav, in the order InitGrid found them; FindNearByNavPos and
    /// RandSelectNavPos pick from it.
    /// </summary>
    private List<MapCellInfo> m_navGridList;

    private Transform m_spawnRoot;
    /// <summary>
    /// Copied from the map builder: true compares cells by Manhattan distance from the start cell,
    /// false by A* path result.
    /// </summary>
    private bool m_spawnerSortByGridDist;
    private PathFinding.SimpleAStar m_PathFinder;

    private int m_limitCheckFrameCount;
    /// <summary>
    /// Seconds between spawn-limit checks (from utility config) and the countdown toward the next
    /// check; a zero countdown makes the first check run at once.
    /// </summary>
    private float m_limitCheckWaitTime;
    private float m_limitCheckTimer;

    /// <summary>
    /// One scheduled ring spawn: time is in seconds since the current intensity level began, and
    /// count is the 1-based position of this spawn in its type's chain.
    /// </summary>
    private class SpawnRequest
    {
        public int goiType = 0;
        public float time = 0f;
        public int count = 0;
        public SpawnRequest(int g, int c, float t)
        {
            goiType = g;
            count = c;
            time = t;
        }
    }

    /// <summary>
    /// Debug display modes selectable in the inspector through m_cellDbgInfo.
    /// </summary>
    public enum CellDbgInfoType
    {
        none = 0,
        bubble_type = 1,
        bubble_area = 2,
        collider = 3,
        grid = 4,
        spawner = 5,
        spawn_ring = 6,
        nav_pos = 7,
        zone = 8,
    }

    #region UniImpl

    /// <summary>
    /// Creates every collection and the A* instance once per component; EnterLevel only clears and
    /// refills them.
    /// </summary>
    private void Init()
    {
        m_cellDbgGUIStyle = new GUIStyle();
        m_cellDbgGUIStyle.alignment = TextAnchor.MiddleCenter;
        m_cellDbgGUIStyle.fontSize = 15;
        m_cellDbgGUIStyle.normal.textColor = Color.black;

        m_dbgInfoGUIStyle = new GUIStyle();
        // Integer arithmetic gives 2 percent of screen height rounded down, for example 1080 * 2 /
        // 100 = 21.
        m_dbgInfoGUIStyle.fontSize = Screen.height * 2 / 100;
        m_dbgInfoGUIStyle.normal.textColor = Color.cyan;
        m_dbgInfoRect = new Rect(0, 200, 100, 100);

        m_spawnProbDataDict = new Dictionary<int, MapSpawnerProbData>();
        m_spawnDataDict = new Dictionary<int, MapSpawnerData>();
        m_spawnableDataDict = new Dictionary<int, MapSpawnableData>();

        m_goiTypeTotalWeightDict = new Dictionary<int, int>();

        m_spawnerList = new List<Spawner>();
        m_spawnableTempList = new List<Spawnable>();
        m_spawnRequestList = new List<SpawnRequest>();

        m_navGridList = new List<MapCellInfo>();
        m_proxyFindPathRequestList = new List<MoveProxy>();

        m_PathFinder = new PathFinding.SimpleAStar();
    }

    /// <summary>
    /// Gated on loading, on location and on the dinosaur controller, so nothing below runs during
    /// load screens or outside exploration.
    /// </summary>
    private void Update()
    {
        if (Core.Instance.IsLoading) return;
        if (Core.Instance.gameLocation != GameLocation.Explore) return;
        if (ExploreMgr.Instance.DinoCtrller.IsUnavailable()) return;

        // The player cell must be refreshed first because the intensity, spawner, ring and limit
        // steps below all read m_playerX and m_playerZ.
        GetGridByPos(ExploreMgr.Instance.CurrentDinosaurGO.transform.position, out m_playerX, out m_playerZ);

        _UpdateFindPathRequest();
        _UpdateIntensity();
        _UpdateDefaultSpawner();
        _UpdateSpawnLimit();
        _UpdateSpawnRequest();
    }

    #endregion

    #region Intensity And Spawn Control

    /// <summary>
    /// Intensity changes linearly by the level's speed each frame; the level's direction decides
    /// whether crossing the threshold upward or downward advances the level. For example, speed
    /// 0.5, threshold 10 and increasing advance after 20 seconds from 0. At most one level change
    /// happens per frame.
    /// </summary>
    private void _UpdateIntensity()
    {
        m_curIntensityLevelTime += Time.deltaTime;
        m_intensityCur += m_intensityIncSpd * Time.deltaTime;
        if (m_isIntensityIncreasing)
        {
            if (m_intensityCur > m_nextIntensityThreshold)
            {
                _EnterNextIntensityLevel();
            }
        }
        else
        {
            if (m_intensityCur < m_nextIntensityThreshold)
            {
                _EnterNextIntensityLevel();
            }
        }
    }

    /// <summary>
    /// Levels are 1-based and the config lists are 0-based; level 0 exists only briefly inside
    /// InitIntensity.
    /// </summary>
    public int CurIntensityIndex { get { return m_intensityLevel - 1; } }

    /// <summary>
    /// After the last configured level it wraps back to level 1: with three goals, level 3 goes to
    /// 1 and level 0 goes to 1. The current intensity value is not reset, so it carries over into
    /// the new level. The timer restarts at zero and the spawn plan is rebuilt for the new level.
    /// </summary>
    private void _EnterNextIntensityLevel()
    {
        if (m_intensityLevel >= m_config.intensityGoalValue.Count)
        {
            m_intensityLevel = 1;
        }
        else
        {
            ++m_intensityLevel;
        }
        m_intensityIncSpd = m_config.intensityIncreaseSpeed[CurIntensityIndex];
        //  1: increase, -1: decrease
        m_isIntensityIncreasing = (m_config.intensityGoalDirection[CurIntensityIndex] > 0) ? true : false;
        m_nextIntensityThreshold = m_config.intensityGoalValue[CurIntensityIndex];
        m_curIntensityLevelTime = 0f;

        _PrepareSpawnPlan();
    }

    /// <summary>
    /// Drops all pending requests and schedules the first spawn (count 1) for each timed type
    /// allowed at this level, at a random time between the section's two bounds measured from the
    /// level start.
    /// </summary>
    private void _PrepareSpawnPlan()
    {
        m_spawnRequestList.Clear();

        List<float> section = null;
        for (int i = 0; i < m_config.timeSpawnGoiType.Count; ++i)
        {
            //  skip not allowed spawn (count is zero)
            if (m_config.timeSpawnCount[i][CurIntensityIndex] == 0) continue;

            section = m_config.timeSpawnIntervalSection[i][CurIntensityIndex];
            // Entries whose interval section does not hold exactly two values get no request for
            // this level.
            if (section.Count == 2)
            {
                m_spawnRequestList.Add(new SpawnRequest(m_config.timeSpawnGoiType[i], 1, Random.Range(section[0], section[1])));
            }
        }
        if (m_spawnRequestList.Count > 0)
        {
            // Sorting ascending lets _UpdateSpawnRequest stop at the first request that is not yet
            // due.
            m_spawnRequestList.Sort((A, B) => { return A.time.CompareTo(B.time); });
        }
    }

    /// <summary>
    /// Schedules the next spawn in a type's chain, using only the first config entry with that
    /// type. With a max count of 3, requests 1, 2 and 3 are made; after 3 finishes, 3 &lt; 3 is
    /// false and the chain ends. The next time is the current level time plus a fresh random
    /// interval.
    /// </summary>
    private void _OnSpawnRequestDone(int goiType, int lastCount)
    {
        List<float> section = null;
        int maxCount = 0;
        for (int i = 0; i < m_config.timeSpawnGoiType.Count; ++i)
        {
            if (goiType == m_config.timeSpawnGoiType[i])
            {
                maxCount = m_config.timeSpawnCount[i][CurIntensityIndex];
                //  negative: unlimited spawn, positive: limit count
                if (maxCount < 0 || (lastCount < maxCount))
                {
                    section = m_config.timeSpawnIntervalSection[i][CurIntensityIndex];
                    if (section.Count == 2)
                    {
                        SpawnRequest sr = new SpawnRequest(goiType, lastCount + 1, m_curIntensityLevelTime + Random.Range(section[0], section[1]));

                        // Inserting before the first strictly later request keeps the list sorted;
                        // a request with an equal time goes after the existing ones.
                        for (int m = 0; m < m_spawnRequestList.Count; ++m)
                        {
                            if (sr.time < m_spawnRequestList[m].time)
                            {
                                m_spawnRequestList.Insert(m, sr);
                                return;
                            }
                        }

                        m_spawnRequestList.Add(sr);
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Intensity state: a 1-based level, the current value, its change per second, the threshold
    /// that ends this level, and seconds since the level began.
    /// </summary>
    private bool m_isIntensityIncreasing = true;
    private int m_intensityLevel;
    private float m_intensityCur;
    private float m_intensityIncSpd;  // /s
    private float m_nextIntensityThreshold;
    private float m_curIntensityLevelTime;

    #endregion

    #region Spawner Control

    /// <summary>
    /// Polls one spawner per frame in round-robin order, so with N spawners each is checked every N
    /// frames. A spawner whose CheckSpawn returns false leaves the rotation and is not requeued.
    /// </summary>
    private void _UpdateDefaultSpawner()
    {
        if (m_spawnerList.Count > 0)
        {
            Spawner s = m_spawnerList[0];
            m_spawnerList.RemoveAt(0);
            if (s.CheckSpawn()) m_spawnerList.Add(s);
        }
    }

    /// <summary>
    /// Counts down and, once it reaches zero, resets the timer and compares each configured type's
    /// live spawnables inside the player's rectangle with that level's maximum. Below the maximum
    /// it adds at most one ring spawner, and only if the ring holds fewer than the allowed spawners
    /// of that type. At or above the maximum it freezes that type's ring spawners.
    /// </summary>
    private void _UpdateSpawnLimit()
    {
        if (m_limitCheckTimer > 0)
        {
            m_limitCheckTimer -= Time.deltaTime;
        }
        else
        {
            m_limitCheckTimer = m_limitCheckWaitTime;
            m_spawnRoot.GetComponentsInChildren<Spawnable>(m_spawnableTempList);

            List<Spawnable> sl = null;

            for (int i = 0; i < m_config.goiType.Count; ++i)
            {
                // CheckInsideSpawnRing tests the whole rectangle including its interior, while
                // spawners are counted only on the perimeter.
                sl = m_spawnableTempList.FindAll(X => { return X.m_goiType == m_config.goiType[i] && CheckInsideSpawnRing(X.transform.position); });

                //  sl.Count > m_config.goiMaxNum[i][CurIntensityIndex] => too many spawnables spawned by spawners => freeze spawners
                //  sl.Count < m_config.goiMaxNum[i][CurIntensityIndex] => spawnables are not enough => add more spawn on spawn ring
                if (sl.Count < m_config.goiMaxNum[i][CurIntensityIndex])
                {
                    if(CountSpawnerOnSpawnRing(m_config.goiType[i]) < m_config.goiMaxSpawner[i][CurIntensityIndex])
                        AddSpawnerOnSpawnRing(m_config.goiType[i]);
                }
                else
                {
                    //  goi is too many, freeze spawners
                    FreezeSpawnerOnSpawnRing(m_config.goiType[i]);
                }
            }
        }
    }

    /// <summary>
    /// Fires every request whose time has passed, so several can fire in one frame after a long
    /// frame.
    /// </summary>
    private void _UpdateSpawnRequest()
    {
        while(m_spawnRequestList.Count > 0)
        {
            if(m_curIntensityLevelTime > m_spawnRequestList[0].time)
            {
                // If no free ring cell qualifies, nothing is added, but the request is still
                // consumed and chained.
                AddSpawnerOnSpawnRing(m_spawnRequestList[0].goiType);

                int goiType = m_spawnRequestList[0].goiType;
                int lastCount = m_spawnRequestList[0].count;

                // Removing the head before chaining matters, because _OnSpawnRequestDone may
                // insert the next request at index 0.
                m_spawnRequestList.RemoveAt(0);

                _OnSpawnRequestDone(goiType, lastCount);
            }
            else
            {
                break;
            }
        }
    }
    
    /// <summary>
    /// Serves one path request per frame to spread A* cost; null entries are discarded without a
    /// search.
    /// </summary>
    private void _UpdateFindPathRequest()
    {
        if(m_proxyFindPathRequestList.Count > 0)
        {
            MoveProxy p = m_proxyFindPathRequestList[0];
            if (p != null) p.FindPathByGOI();
            m_proxyFindPathRequestList.RemoveAt(0);
        }
    }
    
    /// <summary>
    /// Picks a free ring cell for a new spawner of the given type. The free cells are rotated to
    /// start at a random point, for example five cells with offset 2 give the order c2, c3, c4, c0,
    /// c1. The first cell farther from the start cell than the player is gets a randomly chosen
    /// spawner. A cell whose spawner selection returns null is passed over for the next one.
    /// </summary>
    private void AddSpawnerOnSpawnRing(int goiType)
    {
        List<MapCellInfo> freeCellList = GetFreeSpawnerCellOnSpawnRing();
        if (freeCellList.Count < 1) return;

        int randomOffset = RandomTool.Range(0, freeCellList.Count - 1);
        List<MapCellInfo> cList = new List<MapCellInfo>();
        cList.AddRange(freeCellList.GetRange(randomOffset, freeCellList.Count - randomOffset));
        cList.AddRange(freeCellList.GetRange(0, randomOffset));

        int distOffSet = 0;
        if (m_spawnerSortByGridDist)
        {
            // Manhattan distance example: start (0,0) and player (3,4) give 7; a cell at (5,4)
            // scores 9, which is greater than 7, so it qualifies.
            distOffSet = Mathf.Abs(m_playerX - m_startX) + Mathf.Abs(m_playerZ - m_startZ);
            for (int i = 0; i < cList.Count; ++i)
            {
                MapCellInfo mi = cList[i];
                if ((Mathf.Abs(mi.x - m_startX) + Mathf.Abs(mi.z - m_startZ)) > distOffSet)
                {
                    MapSpawnerData sd = RandomSelectSpawner(goiType);
                    if (sd != null)
                    {
                        // A positive spawner_id makes the cell no longer free and lets the ring
                        // counting and freezing helpers find this spawner.
                        mi.spawner_id = sd.id;
                        Spawner sp = AddSpawner(sd, mi.gameObject, m_spawnRoot);
                        if (sp != null)
                        {
                            sp.Init();
                            m_spawnerList.Add(sp);
                        }

                        break;
                    }
                }
            }
        }
        else
        {
            // Uses the A* result as the distance; every candidate cell runs its own search, which
            // costs more than the Manhattan branch.
            distOffSet = CalcCellPathFindingDist(m_startX, m_startZ, m_playerX, m_playerZ);
            for (int i = 0; i < cList.Count; ++i)
            {
                MapCellInfo mi = cList[i];
                if (CalcCellPathFindingDist(m_startX, m_startZ, mi.x, mi.z) > distOffSet)
                {
                    MapSpawnerData sd = RandomSelectSpawner(goiType);
                    if (sd != null)
                    {
                        mi.spawner_id = sd.id;
                        Spawner sp = AddSpawner(sd, mi.gameObject, m_spawnRoot);
                        if (sp != null)
                        {
                            sp.Init();
                            m_spawnerList.Add(sp);
                        }

                        break;
                    }
                }
            }
        }
    }

    public void LeaveExplore()
    {

    }

    #endregion

    #region Map Initialization

    /// <summary>
    /// The order matters. InitIntensity needs m_config. InitGrid sets the origin, cell sizes and
    /// direction that GetGridByPos uses in the start, exit and bubble steps. InitFixedSpawner
    /// creates the spawn root. The path finder is built last from the finished grid. If no Respawn
    /// object exists, the start cell keeps its previous values.
    /// </summary>
    public void EnterLevel()
    {
        // Counter that gives each dynamic spawner object a distinct name within the level.
        m_dynamicSpawnerCount = 0;

        m_spawnerList.Clear();
        m_spawnableTempList.Clear();

        m_spawnRequestList.Clear();
        m_proxyFindPathRequestList.Clear();
        m_navGridList.Clear();

        m_config = ExploreMgr.Instance.CurLevel;

        //  check spawn limit interval
        m_limitCheckWaitTime = Singleton<UtilityDataMgr>.Instance.ConfigData.Spawn_Limit_Check_Interval;

        InitIntensity();

        InitGrid();
        InitStartPoint();
        InitExitPoint();
        InitBubble();

        InitFixedSpawner();

        m_PathFinder.Init(m_sizeX, m_sizeZ, m_mapCellGrid);
    }

    /// <summary>
    /// Drops the level references; later calls that read the grid or config need a new EnterLevel
    /// first.
    /// </summary>
    public void LeaveLevel()
    {
        m_config = null;
        m_mapCellGrid = null;
        m_spawnRoot = null;
    }

    /// <summary>
    /// Only shifts the value; the threshold test waits for the next _UpdateIntensity, which can
    /// change at most one level per frame.
    /// </summary>
    public void ChangeIntensity(float d)
    {
        m_intensityCur += d;
    }

    /// <summary>
    /// Reads the map geometry from the builder on the "MapRoot" object and indexes every
    /// MapCellInfo under "biome". Collider cells are marked -1 and every other cell is marked 0 and
    /// becomes a bubble candidate. A moisture-weighted draw then marks up to candidateBubbleNum of
    /// those candidates as 1.
    /// </summary>
    private void InitGrid()
    {
        m_navGridList.Clear();

        GameObject go = GameObject.FindGameObjectWithTag("MapRoot");
        Transform root = go.transform;
        DynamicMapBuilder builder = go.GetComponent<DynamicMapBuilder>();

        m_mapRoot = builder.m_mapRoot;

        m_orig = builder.m_firstBlockPos;
        m_cellSizeX = builder.m_cellSizeX;
        m_cellSizeZ = builder.m_cellSizeZ;
        m_sizeX = builder.m_mapSizeX;
        m_sizeZ = builder.m_mapSizeZ;

        m_spawnerSortByGridDist = builder.m_spawnerSortByGrid;

        // The yaw is truncated to an int before being bucketed into quarter turns.
        CalcMapDir((int)m_mapRoot.localEulerAngles.y);

        Transform grid = m_mapRoot.Find("biome");

        MapCellInfo[] infoList = grid.GetComponentsInChildren<MapCellInfo>();
        m_mapCellGrid = new MapCellInfo[m_sizeX, m_sizeZ];

        MapCellInfo mi = null;
        List<MapCellInfo> canBubbleList = new List<MapCellInfo>();
        int sumMoisture = 0;

        for (int i = 0; i < infoList.Length; ++i)
        {
            mi = infoList[i];
            m_mapCellGrid[mi.x, mi.z] = mi;

            if (mi.is_collider)
            {
                mi.moisture_for_bubble_state = -1;
            }
            else
            {
                mi.moisture_for_bubble_state = 0;//  not used state

                canBubbleList.Add(mi);
                sumMoisture += mi.moisture;
            }
            //  nav info collect
            if (mi.is_nav)
            {
                m_navGridList.Add(mi);
            }
        }
        
        int needMax = m_config.candidateBubbleNum;
        int selected = 0;
        // Roulette draw without replacement: the roll is reduced by each cell's moisture until it
        // reaches zero or below. With moistures 3, 5 and 2 (sum 10) and a roll of 6, the result is
        // 6 - 3 = 3 and then 3 - 5 = -2, so the second cell is picked. The chosen cell's weight is
        // removed from the sum.
        while (needMax > 0 && canBubbleList.Count > 0)
        {
            //  roll
            selected = RandomTool.Roll(sumMoisture);
            for (int i = 0; i < canBubbleList.Count; ++i)
            {
                selected -= canBubbleList[i].moisture;
                if (selected <= 0)
                {
                    sumMoisture -= canBubbleList[i].moisture;
                    needMax--;

                    canBubbleList[i].moisture_for_bubble_state = 1;
                    canBubbleList.RemoveAt(i);

                    // Once the remaining weight is spent there is nothing left to draw, so the
                    // shortfall is logged and the loop ends.
                    if (sumMoisture <= 0 && needMax > 0)
                    {
                        Utility.LogErrorFormat("not enough moisture area for bubble, need {0} more", needMax);
                        needMax = 0;
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// The start cell is the reference for the "farther than the player" test in
    /// AddSpawnerOnSpawnRing.
    /// </summary>
    private void InitStartPoint()
    {
        GameObject go = GameObject.FindGameObjectWithTag("Respawn");
        if (go != null)
        {
            GetGridByPos(go.transform.position, out m_startX, out m_startZ);
        }
    }

    /// <summary>
    /// The exit cell's neighbourhood is kept free of ring spawners by _CheckCellSpawnerFree.
    /// </summary>
    private void InitExitPoint()
    {
        GameObject go = GameObject.FindGameObjectWithTag("PortalBoard");
        if (go != null)
        {
            GetGridByPos(go.transform.position, out m_exitX, out m_exitZ);
        }
        else
        {
            Utility.LogError("PortalBoard not found");
        }
    }

    /// <summary>
    /// Slides each configured W by H window over the grid in turn. A window is accepted when it
    /// touches no collider or existing bubble cell and covers at least the required number of
    /// candidate cells. Each accepted bubble adds its required number to the budget count, and a
    /// prefab is placed at its center cell. The scan direction on each axis and an axis swap are
    /// randomized, so bubbles are not always biased toward one corner.
    /// </summary>
    private void InitBubble()
    {
        Transform root = m_mapRoot.Find("bubble");
        if (root == null)
        {
            GameObject go = new GameObject("bubble");
            go.transform.parent = m_mapRoot;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            root = go.transform;
        }

        int bubbleCount = 0;
        int bubbleW;
        int bubbleH;

        int idxI, idxJ, tmpI;
        bool isTransXY = false;
        int idxI_Dir;
        int idxJ_Dir;

        // GetIdx scans forward when these equal 1 and mirrored otherwise.
        idxI_Dir = RandomTool.Range(0, 1);
        idxJ_Dir = RandomTool.Range(0, 1);

        isTransXY = ((RandomTool.Range(0, 1) >= 1) ? true : false);
        int rangeXMax = m_sizeX;
        int rangeZMax = m_sizeZ;

        // With the axes swapped, the scan runs in swapped space and each index pair is swapped
        // back before the grid is accessed.
        if (isTransXY)
        {
            tmpI = rangeXMax;
            rangeXMax = rangeZMax;
            rangeZMax = tmpI;
        }

        for (int order = 0; order < m_config.bubbleScanerPara.Count; ++order)
        {
            // The scanner list is processed in order, and the first one whose requirement would
            // exceed bubbleNum ends placement, so later scanners are skipped.
            if (bubbleCount + m_config.bubbleScanerRequireNum[order] > m_config.bubbleNum)
                break;

            bubbleW = m_config.bubbleScanerPara[order].Key;
            bubbleH = m_config.bubbleScanerPara[order].Value;

            if (isTransXY)
            {
                tmpI = bubbleW;
                bubbleW = bubbleH;
                bubbleH = tmpI;
            }

            // The bounds keep the whole window inside the grid: a size of 10 and a width of 3 give
            // start positions 0 to 7.
            for (int rangeX = 0; rangeX < rangeXMax - (bubbleW - 1); ++rangeX)
            {
                for (int rangeZ = 0; rangeZ < rangeZMax - (bubbleH - 1); ++rangeZ)
                {
                    int scanPassed = 0;
                    int scanBlocked = 0;

                    for (int i = 0; i < bubbleW && scanBlocked < 1; ++i)
                    {
                        for (int j = 0; j < bubbleH && scanBlocked < 1; ++j)
                        {
                            idxI = GetIdx(rangeX + i, rangeXMax, idxI_Dir);
                            idxJ = GetIdx(rangeZ + j, rangeZMax, idxJ_Dir);

                            if (isTransXY)
                            {
                                tmpI = idxI;
                                idxI = idxJ;
                                idxJ = tmpI;
                            }

                            if (m_mapCellGrid[idxI, idxJ].moisture_for_bubble_state == -1
                                || m_mapCellGrid[idxI, idxJ].is_bubble)
                            {
                                scanBlocked++;
                            }
                            else if (m_mapCellGrid[idxI, idxJ].moisture_for_bubble_state == 1)
                            {
                                scanPassed++;
                            }

                        }
                    }

                    // The budget is checked again here because earlier windows of the same scanner
                    // may already have used it up.
                    if (scanBlocked < 1 && scanPassed >= m_config.bubbleScanerRequireNum[order]
                        && bubbleCount + m_config.bubbleScanerRequireNum[order] <= m_config.bubbleNum)
                    {
                        bubbleCount += m_config.bubbleScanerRequireNum[order];
                        for(int i = 0; i < bubbleW; ++i)
                        {
                            for (int j = 0; j < bubbleH; ++j)
                            {
                                idxI = GetIdx(rangeX + i, rangeXMax, idxI_Dir);
                                idxJ = GetIdx(rangeZ + j, rangeZMax, idxJ_Dir);

                                if (isTransXY)
                                {
                                    tmpI = idxI;
                                    idxI = idxJ;
                                    idxJ = tmpI;
                                }

                                m_mapCellGrid[idxI, idxJ].is_bubble = true;
                                m_mapCellGrid[idxI, idxJ].bubble_type = bubbleW + "x" + bubbleH;

                                //  center
                                if (i == bubbleW / 2 && j == bubbleH / 2)
                                {
                                    // Gives 1 to 100, so a first pattern weight of 30 picks
                                    // pattern 1 on rolls 1 to 30, about 30 percent of the time.
                                    int ampRand = Random.Range(1, 101);
                                    GameObject p = null;
                                    if (ampRand > ExploreMgr.Instance.CurDifLevel.bubblePatternWeight[0])
                                    {
                                        p = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(m_config.bubblePattern2[order]) as GameObject;
                                    }
                                    else
                                    {
                                        p = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(m_config.bubblePattern1[order]) as GameObject;
                                    }

                                    GameObject bubbleGo = Instantiate(p);
                                    bubbleGo.name = "bubble_" + order + "_" + m_mapCellGrid[idxI, idxJ].bubble_type;
                                    bubbleGo.transform.parent = root;
                                    bubbleGo.transform.position = m_mapCellGrid[idxI, idxJ].transform.position;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A dir of 1 keeps the index and anything else mirrors it: size 10 and idx 2 give 7.
    /// </summary>
    private int GetIdx(int idx, int size, int dir)
    {
        if (dir == 1)
            return idx;
        else
            return size - 1 - idx;
    }

    /// <summary>
    /// Creates a fresh spawn root at world origin and builds a spawner on every cell authored with
    /// a positive spawner id. These spawners are initialized but not put into m_spawnerList, so the
    /// round-robin poll does not visit them.
    /// </summary>
    private void InitFixedSpawner()
    {
        m_spawnRoot = null;

        GameObject go = new GameObject("_SpawnRoot_");
        go.transform.parent = null;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        m_spawnRoot = go.transform;

        float prob = 0;
        for (int i = 0; i < m_sizeX; ++i)
        {
            for (int j = 0; j < m_sizeZ; ++j)
            {
                if (m_mapCellGrid[i, j].spawner_id > 0)
                {
                    //  spawn prob
                    if (m_mapCellGrid[i, j].spawner_chanceId > 0)
                    {
                        // The weight acts as a probability from 0 to 1: with weight 0.3 and a draw
                        // of 0.5 the spawner is skipped.
                        prob = GetSpawnerProb(m_mapCellGrid[i, j].spawner_chanceId).weight;
                        if (prob < Random.Range(0f, 1f))
                        {
                            // A negated id marks the spawner as suppressed; ids of zero or below
                            // count as free for ring spawners.
                            m_mapCellGrid[i, j].spawner_id *= -1;
                            continue;
                        }
                    }

                    MapSpawnerData sd = GetSpawnerData(m_mapCellGrid[i, j].spawner_id);
                    if (sd == null)
                    {
                        Utility.LogErrorFormat("spawner {0} not exist", m_mapCellGrid[i, j].spawner_id);
                        continue;
                    }

                    Spawner sp = AddSpawner(sd, m_mapCellGrid[i, j].gameObject, m_spawnRoot);
                    if (sp != null) sp.Init();
                }
            }
        }
    }

    /// <summary>
    /// Starting from level 0 makes the first _EnterNextIntensityLevel land on level 1, the first
    /// config entry.
    /// </summary>
    private void InitIntensity()
    {
        m_intensityLevel = 0;
        m_intensityCur = 0f;
        _EnterNextIntensityLevel();
    }

    /// <summary>
    /// Queries by id string on a cache miss; a null result is returned uncached, so it is queried
    /// again next time.
    /// </summary>
    public MapSpawnerData GetSpawnerData(int id)
    {
        if (!m_spawnDataDict.ContainsKey(id))
        {
            MapSpawnerData sd = Singleton<DataMgr>.Instance.GenericSelect<MapSpawnerData>(DBQueryAction.select_spawner, id.ToString());
            if (sd != null)
                m_spawnDataDict.Add(id, sd);
            else
                return null;
        }

        return m_spawnDataDict[id];
    }

    public MapSpawnableData GetSpawnableData(int id)
    {
        if (!m_spawnableDataDict.ContainsKey(id))
        {
            MapSpawnableData sd = Singleton<DataMgr>.Instance.GenericSelect<MapSpawnableData>(DBQueryAction.select_spawnable, id);
            if (sd != null)
                m_spawnableDataDict.Add(id, sd);
            else
                return null;
        }

        return m_spawnableDataDict[id];
    }

    /// <summary>
    /// Inclusive rectangle test around the player cell: radii 2 and 4 cover 5 by 9 cells.
    /// </summary>
    private bool CheckInsideSpawnRing(Vector3 pos)
    {
        int x = 0, z = 0;
        GetGridByPos(pos, out x, out z);
        if (Mathf.Abs(x - m_playerX) <= m_spawnRadiusX && Mathf.Abs(z - m_playerZ) <= m_spawnRadiusZ)
        {
            return true;
        }

        return false;
    }

    private MapCellInfo FindFreeCellOnSpawnRing()
    {
        return null;
    }

    /// <summary>
    /// Walks the ring perimeter in four half-open runs (bottom, right, top, left) so each corner is
    /// visited once, giving 4 * (radiusX + radiusZ) cells, for example 24 for radii 2 and 4. Cells
    /// off the grid are skipped by the helper.
    /// </summary>
    private int CountSpawnerOnSpawnRing(int type)
    {
        int sum = 0;

        for (int i = m_playerX - m_spawnRadiusX; i < m_playerX + m_spawnRadiusX; ++i)
        {
            if (_CheckCellSpawnerByType(i, m_playerZ - m_spawnRadiusZ, type))
                ++sum;
        }
        for (int j = m_playerZ - m_spawnRadiusZ; j < m_playerZ + m_spawnRadiusZ; ++j)
        {
            if (_CheckCellSpawnerByType(m_playerX + m_spawnRadiusX, j, type))
                ++sum;
        }
        for (int i = m_playerX + m_spawnRadiusX; i > m_playerX - m_spawnRadiusX; --i)
        {
            if (_CheckCellSpawnerByType(i, m_playerZ + m_spawnRadiusZ, type))
                ++sum;
        }
        for (int j = m_playerZ + m_spawnRadiusZ; j > m_playerZ - m_spawnRadiusZ; --j)
        {
            if (_CheckCellSpawnerByType(m_playerX - m_spawnRadiusX, j, type))
                ++sum;
        }

        return sum;
    }

    /// <summary>
    /// Uses the same perimeter walk as the counter, so the list comes out in ring order, which is
    /// what the random rotation in AddSpawnerOnSpawnRing relies on.
    /// </summary>
    private List<MapCellInfo> GetFreeSpawnerCellOnSpawnRing()
    {
        List<MapCellInfo> list = new List<MapCellInfo>();

        for (int i = m_playerX - m_spawnRadiusX; i < m_playerX + m_spawnRadiusX; ++i)
        {
            if (_CheckCellSpawnerFree(i, m_playerZ - m_spawnRadiusZ))
                list.Add(m_mapCellGrid[i, m_playerZ - m_spawnRadiusZ]);
        }
        for (int j = m_playerZ - m_spawnRadiusZ; j < m_playerZ + m_spawnRadiusZ; ++j)
        {
            if (_CheckCellSpawnerFree(m_playerX + m_spawnRadiusX, j))
                list.Add(m_mapCellGrid[m_playerX + m_spawnRadiusX, j]);
        }
        for (int i = m_playerX + m_spawnRadiusX; i > m_playerX - m_spawnRadiusX; --i)
        {
            if (_CheckCellSpawnerFree(i, m_playerZ + m_spawnRadiusZ))
                list.Add(m_mapCellGrid[i, m_playerZ + m_spawnRadiusZ]);
        }
        for (int j = m_playerZ + m_spawnRadiusZ; j > m_playerZ - m_spawnRadiusZ; --j)
        {
            if (_CheckCellSpawnerFree(m_playerX - m_spawnRadiusX, j))
                list.Add(m_mapCellGrid[m_playerX - m_spawnRadiusX, j]);
        }

        return list;
    }

    /// <summary>
    /// Uses the same perimeter walk, freezing matching spawners and removing them from the rotation
    /// queue.
    /// </summary>
    private void FreezeSpawnerOnSpawnRing(int type)
    {
        for (int i = m_playerX - m_spawnRadiusX; i < m_playerX + m_spawnRadiusX; ++i)
        {
            _FreezeSpawnerByType(i, m_playerZ - m_spawnRadiusZ, type);
        }
        for (int j = m_playerZ - m_spawnRadiusZ; j < m_playerZ + m_spawnRadiusZ; ++j)
        {
             _FreezeSpawnerByType(m_playerX + m_spawnRadiusX, j, type);
        }
        for (int i = m_playerX + m_spawnRadiusX; i > m_playerX - m_spawnRadiusX; --i)
        {
             _FreezeSpawnerByType(i, m_playerZ + m_spawnRadiusZ, type);
        }
        for (int j = m_playerZ + m_spawnRadiusZ; j > m_playerZ - m_spawnRadiusZ; --j)
        {
             _FreezeSpawnerByType(m_playerX - m_spawnRadiusX, j, type);
        }
    }

    /// <summary>
    /// Spawners live as components on the cell objects themselves, and GetComponent&lt;Spawner&gt;
    /// also finds the derived spawner types that AddSpawner adds.
    /// </summary>
    private bool _CheckCellSpawnerByType(int x, int z, int type)
    {
        if (x < 0 || x >= m_sizeX || z < 0 || z >= m_sizeZ)
            return false;

        MapCellInfo ci = m_mapCellGrid[x, z];
        Spawner sp = (ci.spawner_id > 0) ? ci.GetComponent<Spawner>() : null;
        if (sp != null && sp.m_spawnerType == type)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A cell is free if it lies on the grid, is not blocked by a collider or foliage, and has no
    /// active spawner.
    /// </summary>
    private bool _CheckCellSpawnerFree(int x, int z)
    {
        if (x < 0 || x >= m_sizeX || z < 0 || z >= m_sizeZ)
            return false;

        // This excludes a cross-shaped band rather than a square: with the exit at (5,5), the cell
        // (5,20) is rejected because its x is within 1 of the exit.
        if (Mathf.Abs(x - m_exitX) < 2 || Mathf.Abs(z - m_exitZ) < 2)
            return false;

        if (!m_mapCellGrid[x, z].is_collider && !m_mapCellGrid[x, z].is_foliage 
            && m_mapCellGrid[x, z].spawner_id <= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// List.Remove does nothing if the spawner is not queued, so fixed spawners can be frozen
    /// safely here.
    /// </summary>
    private void _FreezeSpawnerByType(int x, int z, int type)
    {
        if (x < 0 || x >= m_sizeX || z < 0 || z >= m_sizeZ)
            return;

        MapCellInfo ci = m_mapCellGrid[x, z];
        if (ci.spawner_id > 0)
        {
            var s = ci.GetComponent<Spawner>();
            if (s != null && s.m_spawnerType == type)
            {
                s.Freeze();
                m_spawnerList.Remove(s);
            }
        }


    }

    /// <summary>
    /// Adds the spawner variant that matches the GOI type to the given object and copies the
    /// limits, interval, radius and loot from the data row. An unknown type logs an error and
    /// returns null without adding a component.
    /// </summary>
    private Spawner AddSpawner(MapSpawnerData sd, GameObject obj, Transform root = null)
    {
        Spawner its = null;
        switch ((GOIType)sd.goiType)
        {
            case GOIType.flower:
            case GOIType.treasure:
            case GOIType.treasure_ex:
                    its = obj.AddComponent<SupervisorSpawner>();
                break;
            case GOIType.item:
            case GOIType.power_up:
            case GOIType.trap:
            case GOIType.destructible:
            case GOIType.specific_trap:
                    its = obj.AddComponent<Spawner>();
                break;
            case GOIType.small_enemy:
            case GOIType.small_enemy_fast:
            case GOIType.large_enemy:
            case GOIType.specific_enemy:
                    its = obj.AddComponent<AnimalSpawner>();
                break;
            default:
                Utility.LogErrorFormat("unknown goitype: {0}", sd.goiType.ToString());
                return null;
        }

        its.m_spawnRoot = root;
        its.m_spawnerType = sd.goiType;
        its.m_minSpawnLimit = sd.initNumber;
        its.m_maxSpawnLimit = sd.maxNumber;
        its.m_spawnInterval = sd.interval;
        its.m_radius = sd.radius;
        its.m_loot = sd.lootID;

        return its;
    }

    private int m_dynamicSpawnerCount = 0;
    /// <summary>
    /// Creates a standalone spawner at a world position, unrelated to the grid, with loot id
    /// spawn_id and radius 3, and makes it spawn at once. It is not queued for polling and its type
    /// is not set.
    /// </summary>
    public void DynamicAddSpawner(Vector3 pos, int spawn_id)
    {
        GameObject go = new GameObject("spawner_" + m_dynamicSpawnerCount++);
        go.transform.position = pos;

        Spawner sp = go.AddComponent<Spawner>();
        sp.m_spawnRoot = m_spawnRoot;
        sp.m_maxSpawnLimit = 0;
        sp.m_radius = 3f;
        sp.m_loot = spawn_id;
        sp.Init();
        sp.Spawn();
    }

    #endregion

    #region coordinates

    /// <summary>
    /// Returns false while the dinosaur is unavailable; otherwise tests whether the position's cell
    /// is on the ring perimeter.
    /// </summary>
    public bool CheckSpawner(Vector3 pos)
    {
        if (ExploreMgr.Instance.DinoCtrller.IsUnavailable())
            return false;

        int x = 0, z = 0;
        GetGridByPos(pos, out x, out z);

        return CheckOnSpawnRing(x, z); 
    }

    /// <summary>
    /// Perimeter-only test: with the player at (10,10) and radii 2 and 4, (12,7) is on the ring (x
    /// distance 2, z distance 3) but (11,10) is not.
    /// </summary>
    public bool CheckOnSpawnRing(int x, int z)
    {
        int xDist = Mathf.Abs(x - m_playerX);
        int zDist = Mathf.Abs(z - m_playerZ);
        if ((xDist == m_spawnRadiusX && zDist <= m_spawnRadiusZ) || (zDist == m_spawnRadiusZ && xDist <= m_spawnRadiusX))
        {
            return true;
        }

        return false;
    }

    #endregion

    #region loot

    /// <summary>
    /// Fills the caller's list with loot rows matching the loot id, the level tag and the current
    /// difficulty, and returns their summed weight for a weighted pick. If the query returns null,
    /// the list stays empty and 0 is returned.
    /// </summary>
    public int GetSpawnTargetList(int loot_id, List<MapLootData> list)
    {
        list.Clear();
        List<MapLootData> tmp = Singleton<DataMgr>.Instance.GenericSelectAll<MapLootData>(DBQueryAction.select_sp_lootlist_with_tag_level_limit, loot_id, m_config.tag, ExploreMgr.Instance.CurDifLevel.difficultyLevel);

        if (tmp == null)
        {
            Utility.LogErrorFormat("loot id: {0}, tag: {1}", loot_id, m_config.tag);
            return 0;
        }

        list.AddRange(tmp);

        int totalWeight = 0;
        foreach (var t in list)
            totalWeight += t.weight;

        return totalWeight;
    }

    #endregion

    #region UIDataGetter
    /// <summary>
    /// Rolls against the cached total weight for the type and passes the type twice and the roll to
    /// the random-spawner query, which returns the chosen row or null.
    /// </summary>
    private MapSpawnerData RandomSelectSpawner(int goiType)
    {
        int totalWeight = 0;
        if (m_goiTypeTotalWeightDict.ContainsKey(goiType))
        {
            totalWeight = m_goiTypeTotalWeightDict[goiType];
        }
        else
        {
            totalWeight = Singleton<DataMgr>.Instance.QueryIntValue<MapSpawnerData>(DBQueryAction.select_sp_goitype_totalweight, goiType.ToString());
            m_goiTypeTotalWeightDict.Add(goiType, totalWeight);
        }

        int roll = RandomTool.Roll(totalWeight);
        var spawner = Singleton<DataMgr>.Instance.GenericSelect<MapSpawnerData>(DBQueryAction.select_sp_random_spawner, goiType.ToString(), goiType.ToString(), roll.ToString());

        return spawner;
    }

    /// <summary>
    /// Loads the whole probability table into the cache on first use; if the table is empty, every
    /// call queries again. Unknown ids return null.
    /// </summary>
    private MapSpawnerProbData GetSpawnerProb(int id)
    {
        if (m_spawnProbDataDict.Count < 1)
        {
            List<MapSpawnerProbData> li = Singleton<DataMgr>.Instance.GenericSelectAll<MapSpawnerProbData>(DBQueryAction.select_map_spawner_prob);
            foreach (var d in li)
            {
                m_spawnProbDataDict.Add(d.id, d);
            }
        }

        if (m_spawnProbDataDict.ContainsKey(id))
        {
            return m_spawnProbDataDict[id];
        }

        return null;
    }

    #endregion

    #region Space Alogorithm

    /// <summary>
    /// Grid cells of the Respawn and PortalBoard objects, set in EnterLevel.
    /// </summary>
    private int m_startX;
    private int m_startZ;
    private int m_exitX;
    private int m_exitZ;

    /// <summary>
    /// Player cell, refreshed at the start of every Update.
    /// </summary>
    private int m_playerX;
    private int m_playerZ;

    /// <summary>
    /// Quarter-turn index 0 to 3 of the map root's yaw; it selects the axis mapping in GetGridByPos
    /// and GetPosByGrid.
    /// </summary>
    private int m_mapDir;
    private Vector3 m_orig;
    private float m_cellSizeX;
    private float m_cellSizeZ;
    private int m_curPathfindingDist;

    /// <summary>
    /// Brings the yaw into 0 to 359 and buckets it, swapping the ring radii at 90 and 270 degrees.
    /// For example, -90 becomes 270, giving dir 3.
    /// </summary>
    private void CalcMapDir(int yaw)
    {
        for (; yaw < 0; yaw += 360) { }
        for (; yaw >= 360; yaw -= 360) { }

        if (yaw >= 270)
        {
            m_mapDir = 3;
            m_spawnRadiusX = defaultSpawnRingZ;
            m_spawnRadiusZ = defaultSpawnRingX;
        }
        else if (yaw >= 180)
        {
            m_mapDir = 2;
            m_spawnRadiusX = defaultSpawnRingX;
            m_spawnRadiusZ = defaultSpawnRingZ;
        }
        else if (yaw >= 90)
        {
            m_mapDir = 1;
            m_spawnRadiusX = defaultSpawnRingZ;
            m_spawnRadiusZ = defaultSpawnRingX;
        }
        else
        {
            m_mapDir = 0;
            m_spawnRadiusX = defaultSpawnRingX;
            m_spawnRadiusZ = defaultSpawnRingZ;
        }
    }

    /// <summary>
    /// Maps a world position to a grid cell according to m_mapDir; adding 0.5 before the int cast
    /// rounds non-negative values to the nearest cell. With dir 0 and cell size 2, offset x 3.2
    /// gives (int)2.1 = 2, and offset z -4 gives z = (int)2.5 = 2.
    /// </summary>
    public void GetGridByPos(Vector3 pos, out int x, out int z)
    {
        Vector3 offset = pos - m_orig;

        if (m_mapDir == 0)
        {
            x = (int)(offset.x / m_cellSizeX + 0.5f);
            z = (int)(-offset.z / m_cellSizeZ + 0.5f);
        }
        else if (m_mapDir == 1)
        {
            z = (int)(-offset.x / m_cellSizeX + 0.5f);
            x = (int)(-offset.z / m_cellSizeZ + 0.5f);
        }
        else if (m_mapDir == 2)
        {
            x = (int)(-offset.x / m_cellSizeX + 0.5f);
            z = (int)(offset.z / m_cellSizeZ + 0.5f);
        }
        else
        {
            z = (int)(offset.x / m_cellSizeX + 0.5f);
            x = (int)(offset.z / m_cellSizeZ + 0.5f);
        }
    }

    /// <summary>
    /// Maps a cell back to a world point on the grid plane, with the same per-direction axis swaps
    /// and signs as GetGridByPos, offset by m_orig.
    /// </summary>
    public Vector3 GetPosByGrid(int x, int z)
    {
        if (m_mapDir == 0)
        {
            return new Vector3(x * m_cellSizeX, 0f, -z * m_cellSizeZ) + m_orig;
        }
        else if (m_mapDir == 1)
        {
            return new Vector3(-z * m_cellSizeZ, 0f, -x * m_cellSizeX) + m_orig;
        }
        else if (m_mapDir == 2)
        {
            return new Vector3(-x * m_cellSizeX, 0f, z * m_cellSizeZ) + m_orig;
        }
        else
        {
            return new Vector3(z * m_cellSizeZ, 0f, x * m_cellSizeX) + m_orig;
        }
    }

    /// <summary>
    /// Foliage covers a rectangle whose signed size on the origin cell gives its direction:
    /// foliage_x -2 and foliage_z 3 at (5,5) clear x 5 to 4 and z 5 to 7. The whole rectangle must
    /// lie inside the grid, and each cleared cell becomes walkable unless it is a collider.
    /// </summary>
    public void OnFoliageDestroy(int cur_x, int cur_z)
    {
        var curCell = m_mapCellGrid[cur_x, cur_z];
        if (!curCell.is_foliage) return;

        int size_x = Mathf.Abs(curCell.foliage_x);
        int size_z = Mathf.Abs(curCell.foliage_z);
        int dir_x = curCell.foliage_x > 0 ? 1 : -1;
        int dir_z = curCell.foliage_z > 0 ? 1 : -1;

        int i, j;
        for (j = 0; j < size_z; ++j)
        {
            for (i = 0; i < size_x; ++i)
            {
                int top_x = cur_x + i * dir_x;
                int top_z = cur_z + j * dir_z;

                m_mapCellGrid[top_x, top_z].is_foliage = false;
                m_PathFinder.SetWalkable(top_x, top_z, (!m_mapCellGrid[top_x, top_z].is_collider && !m_mapCellGrid[top_x, top_z].is_foliage));
            }
        }
    }

    /// <summary>
    /// Only queued here; the path search happens later through FindPathByGOI when
    /// _UpdateFindPathRequest reaches this entry.
    /// </summary>
    public void FindPathRequest(MoveProxy m)
    {
        m_proxyFindPathRequestList.Add(m);
    }

    /// <summary>
    /// Returns the path finder's integer result for the search; the path list is built only to
    /// satisfy FindPath and is then discarded.
    /// </summary>
    private int CalcCellPathFindingDist(int from_x, int from_z, int to_x, int to_z)
    {
        List<KeyValuePair<int, int>> path = new List<KeyValuePair<int,int>>();
        return m_PathFinder.FindPath(from_x, from_z, to_x, to_z, path);
    }

    /// <summary>
    /// Converts both points to cells and returns the cell path filled by the A* search.
    /// </summary>
    public List<KeyValuePair<int, int>> FindPath(Vector3 from, Vector3 to)
    {
        int start_x, start_z;
        GetGridByPos(from, out start_x, out start_z);

        int end_x, end_z;
        GetGridByPos(to, out end_x, out end_z);

        List<KeyValuePair<int, int>> path = new List<KeyValuePair<int, int>>();
        m_PathFinder.FindPath(start_x, start_z, end_x, end_z, path);

        return path;
    }

    /// <summary>
    /// Compares the zone of the position's cell with the zone of the player's cell; the position
    /// must map to a cell inside the grid.
    /// </summary>
    public bool IsInPlayerZone(Vector3 pos)
    {
        int x, z;
        GetGridByPos(pos, out x, out z);

        if(m_mapCellGrid[m_playerX, m_playerZ].zone == m_mapCellGrid[x, z].zone)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first nav cell, in list order, within gridDiff cells of self on both axes whose
    /// flattened direction from self is within angle degrees of fromChaser and that lies more than
    /// 0.5 units away (squared 0.25). If none matches, it falls back to a random nav cell, or to
    /// Vector3.zero when the list is empty.
    /// </summary>
    public Vector3 FindNearByNavPos(Vector3 self, Vector3 fromChaser, float angle, int gridDiff)
    {
        int self_x, self_z;
        GetGridByPos(self, out self_x, out self_z);

        Vector3 dir = Vector3.zero;
        int rnd = m_navGridList.FindIndex(X => {
            if(Mathf.Abs(X.x - self_x) <= gridDiff && Mathf.Abs(X.z - self_z) <= gridDiff)
            {
                dir = X.transform.position - self;
                dir.y = 0f;
                if (Vector3.Angle(dir, fromChaser) < angle && Vector3.SqrMagnitude(X.transform.position - self) > 0.25f)
                {
                    return true;
                }
            }
            return false;
        } );

        if(rnd < 0)
        {
            if (m_navGridList.Count < 1) return Vector3.zero;
            rnd = RandomTool.Range(0, m_navGridList.Count - 1);
        }

        return m_navGridList[rnd].transform.position;
    }

    /// <summary>
    /// Picks uniformly from all nav cells, since the int Random.Range excludes its upper bound; it
    /// returns Vector3.zero when there are none.
    /// </summary>
    public Vector3 RandSelectNavPos()
    {
        if (m_navGridList.Count < 1) return Vector3.zero;

        return m_navGridList[Random.Range(0, m_navGridList.Count)].transform.position;
    }

    #endregion
}
