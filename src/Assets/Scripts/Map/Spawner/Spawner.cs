/*
 * Component that spawns loot-driven objects around its position and takes them back when they are
 * collected. Each Update first runs CheckSpawn, which decides from the spawn count, limits,
 * interval and alive count whether to call Spawn. Spawn asks GOISys for the weighted loot list of
 * m_loot and rolls one entry, with talent bonuses for some spawner types. It then gets that many
 * objects from a pool or by instantiating, hides them and queues them. Update tries to place the
 * head of the queue at a random point within m_radius each frame, and SpawnOne activates it and
 * fills its Spawnable. UnSpawn and ForceUnSpawn lower the alive count, restart the interval timer
 * and return or destroy the object, with UnSpawn also granting the type's reward.
 */
using UnityEngine;
using Farmland.Data;
using System.Collections.Generic;

public class Spawner : MonoBehaviour
{
    #region var
    /// <summary>
    /// Parent given to every object placed by SpawnOne.
    /// </summary>
    public Transform m_spawnRoot;
    /// <summary>
    /// Below this count CheckSpawn spawns every frame with no wait; at or above m_maxSpawnLimit it
    /// stops spawning for good.
    /// </summary>
    public int m_minSpawnLimit = 1;
    public int m_maxSpawnLimit = 1;
    /// <summary>
    /// Seconds of real time, counted from the last Spawn or unspawn, before a spawn past the
    /// minimum may happen.
    /// </summary>
    public float m_spawnInterval = 1f;
    /// <summary>
    /// Selection weight read by SpawnMgr's weighted roll, not by this class.
    /// </summary>
    public int m_chanceOrWeight;
    /// <summary>
    /// Radius of the disk around the spawner where objects are placed; IsSpawnAreaLegal also adds
    /// it to the minimum distance.
    /// </summary>
    public float m_radius;
    public int m_spawnId; // for debug use
    /// <summary>
    /// Key handed to GOISys.GetSpawnTargetList to fetch the loot table.
    /// </summary>
    public int m_loot;
    public int m_spawnerType; // 0:enemy 1:flower 2:powerup 3:key 4:treasure 5:trap
    public bool m_randRot = true;
    public int m_spawnCheckLayer = -1;

    /// <summary>
    /// Counts Spawn calls, including ones whose roll produced nothing, and never decreases.
    /// </summary>
    protected int m_spawnCount;
    /// <summary>
    /// Raised for each queued object (non-pooled ones only if they carry a Spawnable) and lowered
    /// by UnSpawn and ForceUnSpawn; CheckSpawn waits for it to reach 0.
    /// </summary>
    protected int m_currentAliveCount;
    /// <summary>
    /// Real time of the last completed Spawn or of the last unspawn.
    /// </summary>
    protected float m_spawnRequestTime;
    /// <summary>
    /// Range passed to RandomTool.Roll in the loot rolls, taken from the value GOISys returns with
    /// the loot list.
    /// </summary>
    protected int m_totalWeight;
    protected bool m_initialized;
    private bool m_isFreezing;

    /// <summary>
    /// Hidden objects waiting for a free placement point; Update serves only the head, so they
    /// appear in order, at most one per frame.
    /// </summary>
    protected List<KeyValuePair<GameObject, MapSpawnableData>> m_spawnRequestList = new List<KeyValuePair<GameObject, MapSpawnableData>>();
    protected List<MapLootData> m_lootList = new List<MapLootData>();
    #endregion
    /// <summary>
    /// Only marks the spawner initialized; any later call returns early.
    /// </summary>
    public virtual void Init()
    {
        if (m_initialized)
        {
            return;
        }

        m_initialized = true;
    }

    void InitSpawnTargetList()
    {
        // Refills m_lootList from GOISys for the current m_loot and keeps the returned total; it
        // runs at each Spawn, so a changed m_loot, as SupervisorSpawner sets it, applies from the
        // next spawn.
        m_totalWeight = GOISys.Instance.GetSpawnTargetList(m_loot, m_lootList);
    }

    public bool IsInitialized()
    {
        return m_initialized;
    }

    /// <summary>
    /// Returns false only once the max is reached, otherwise true whether or not it spawned. With
    /// min 1 and max 3, the first frame spawns at once. Later spawns wait until more than
    /// m_spawnInterval real seconds have passed, nothing is alive and GOISys.CheckSpawner accepts
    /// the position. After the third Spawn every call returns false.
    /// </summary>
    public bool CheckSpawn()
    {
        if (m_spawnCount >= m_maxSpawnLimit)
        {
            return false;
        }

        if (m_spawnCount < m_minSpawnLimit)
        {
            Spawn();
        }
        else if ((Time.realtimeSinceStartup - m_spawnRequestTime) > m_spawnInterval &&
                0 == m_currentAliveCount &&
                GOISys.Instance.CheckSpawner(transform.position))
        {
            Spawn();
        }

        return true;
    }

    /// <summary>
    /// Tests the collider's shape at pos against the layer mask, offset by its center but with no
    /// rotation or scale. A capsule is tested as a sphere of its radius, and any other collider
    /// type counts as free.
    /// </summary>
    public virtual bool IsCollisionFreeArea(Collider col, Vector3 pos, int layer = -1)
    {
        if (col is BoxCollider)
        {
            BoxCollider bb = col as BoxCollider;
            // CheckBox takes half extents, hence size * 0.5.
            if (Physics.CheckBox(pos + bb.center, bb.size * 0.5f, Quaternion.identity, layer))
            {
                return false;
            }
        }
        else if (col is CapsuleCollider)
        {
            CapsuleCollider cc = col as CapsuleCollider;
            if (Physics.CheckSphere(pos + cc.center, cc.radius, layer))
            {
                return false;
            }
        }
        else if (col is SphereCollider)
        {
            SphereCollider sc = col as SphereCollider;
            if (Physics.CheckSphere(pos + sc.center, sc.radius, layer))
            {
                return false;
            }
        }

        return true;
    }

    public virtual void Update()
    {
        CheckSpawn();

        if (m_spawnRequestList.Count <= 0)
        {            
            return;
        }

        var kv = m_spawnRequestList[0];
        var col = kv.Key.GetComponent<Collider>();
        // Random point in a disk of m_radius on the XZ plane at the spawner's height; a blocked
        // point leaves the request queued, and a new point is tried next frame.
        Vector2 insideC2 = UnityEngine.Random.insideUnitCircle * m_radius;
        Vector3 target = new Vector3(insideC2.x, 0, insideC2.y) + transform.position;
        if (col.isTrigger)
        {
            if (IsCollisionFreeArea(col, target, SpawnMgr.Instance.GetGPOSpawnCheckLayer()))
            {
                SpawnOne(kv.Key, kv.Value, target);
                m_spawnRequestList.RemoveAt(0);
            }
        }
        else
        {
            if (IsCollisionFreeArea(col, target, SpawnMgr.Instance.GetGPOSpawnCheckLayer()))
            {
                SpawnOne(kv.Key, kv.Value, target);
                m_spawnRequestList.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// The horizontal distance to the current dinosaur must lie strictly between m_minSpawnRadius +
    /// m_radius and m_maxSpawnRadius, and squared lengths avoid a square root. E.g. with min 10,
    /// radius 2.5 and max 30, a distance of 12 fails, 20 passes and 30 fails.
    /// </summary>
    public virtual bool IsSpawnAreaLegal()
    {
        Vector3 distance = transform.position - ExploreMgr.Instance.CurrentDinosaurGO.transform.position;
        distance.y = 0;

        float min = SpawnMgr.Instance.m_minSpawnRadius + m_radius;
        float max = SpawnMgr.Instance.m_maxSpawnRadius;
        if (distance.sqrMagnitude > min * min &&
            distance.sqrMagnitude < max * max)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hidden until SpawnOne places and activates it, so a queued object is not seen where the pool
    /// or Instantiate left it.
    /// </summary>
    public virtual void AddToSpawnList(GameObject	 obj, MapSpawnableData sd)
    {
        // spawn loot at random pos
        obj.SetActive(false);
        m_spawnRequestList.Add(new KeyValuePair<GameObject, MapSpawnableData>(obj, sd));
    }

    /// <summary>
    /// Types 0, 4 and 1 use their talent-adjusted rolls, and the rest use a plain cumulative roll.
    /// With weights 30, 70 and a result of 50, the sums are 30 then 100, so the second entry is
    /// returned. Null comes back if no sum reaches the result, e.g. on an empty list.
    /// </summary>
    public virtual MapLootData RollLoot()
    {
        if (m_spawnerType == 0)
        {
            return RollLoot_Enemy_LootUp();
        }
        else if (m_spawnerType == 4)
        {
            return RollLoot_Treasure_LootUp();
        }
        else if (m_spawnerType == 1)
        {
            return RollLoot_Flower_LootUp();
        }

        int result = RandomTool.Roll(m_totalWeight);
        int sum = 0;
        for (int i = 0; i < m_lootList.Count; ++i)
        {
            sum += m_lootList[i].weight;
            if (sum >= result)
            {
                return m_lootList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Rolls as RollLoot does, then each Enemy_LootUp talent whose effectPara[0] matches the loot
    /// type adds effectPara[2] items when a roll of 100 falls below effectPara[1]. E.g. num 2 with
    /// two matching talents adding 1 and 3, both of whose chances pass, gives num 6. A copy is
    /// returned so the entry in m_lootList keeps its own num.
    /// </summary>
    private MapLootData RollLoot_Enemy_LootUp()
    {
        MapLootData originalLoot = null;
        int result = RandomTool.Roll(m_totalWeight);
        int sum = 0;
        for (int i = 0; i < m_lootList.Count; ++i)
        {
            sum += m_lootList[i].weight;
            if (sum >= result)
            {
                originalLoot = m_lootList[i];
                break;
            }
        }

        if (null != originalLoot)
        {
            // apply extra number
            int extraNum = 0;

            // 我方加成
            List<TalentEffectItemData> specialEffectItemList_my = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_talentEffectData.
                GetSpecialEffectItemDatas(TalentEffectType.Enemy_LootUp);
            if (null != specialEffectItemList_my)
            {
                for (int i = 0; i < specialEffectItemList_my.Count; ++i)
                {
                    // 判断是否战利品一类
                    if (specialEffectItemList_my[i].talentEffCfgData.effectPara[0] == originalLoot.lootTypeID)
                    {
                        // 判断概率
                        if (RandomTool.Roll(100) < specialEffectItemList_my[i].talentEffCfgData.effectPara[1])
                        {
                            extraNum += (int)specialEffectItemList_my[i].talentEffCfgData.effectPara[2];
                        }
                    }
                }
            }

            if (0 != extraNum)
            {
                MapLootData newLoot = new MapLootData();
                newLoot.lootID = originalLoot.lootID;    // this is debug info
                newLoot.itemID = originalLoot.itemID;
                newLoot.num = originalLoot.num + extraNum;
                newLoot.weight = originalLoot.weight;
                newLoot.lootTypeID = originalLoot.lootTypeID;   //default 0

                Utility.LogFormat("extra loot {0} num {1}", originalLoot.itemID, extraNum);
                return newLoot;
            }
        }

        return originalLoot;
    }

    /// <summary>
    /// Same as the enemy roll, but driven by Treasure_LootUp talents.
    /// </summary>
    private MapLootData RollLoot_Treasure_LootUp()
    {
        MapLootData originalLoot = null;
        int result = RandomTool.Roll(m_totalWeight);
        int sum = 0;
        for (int i = 0; i < m_lootList.Count; ++i)
        {
            sum += m_lootList[i].weight;
            if (sum >= result)
            {
                originalLoot = m_lootList[i];
                break;
            }
        }

        if (null != originalLoot)
        {
            // apply extra number
            int extraNum = 0;

            // 我方加成
            List<TalentEffectItemData> specialEffectItemList_my = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_talentEffectData.
                GetSpecialEffectItemDatas(TalentEffectType.Treasure_LootUp);
            if (null != specialEffectItemList_my)
            {
                for (int i = 0; i < specialEffectItemList_my.Count; ++i)
                {
                    // 判断是否战利品一类
                    if (specialEffectItemList_my[i].talentEffCfgData.effectPara[0] == originalLoot.lootTypeID)
                    {
                        // 判断概率
                        if (RandomTool.Roll(100) < specialEffectItemList_my[i].talentEffCfgData.effectPara[1])
                        {
                            extraNum += (int)specialEffectItemList_my[i].talentEffCfgData.effectPara[2];
                        }
                    }
                }
            }

            if (0 != extraNum)
            {
                MapLootData newLoot = new MapLootData();
                newLoot.lootID = originalLoot.lootID;    // this is debug info
                newLoot.itemID = originalLoot.itemID;
                newLoot.num = originalLoot.num + extraNum;
                newLoot.weight = originalLoot.weight;
                newLoot.lootTypeID = originalLoot.lootTypeID;   //default 0

                Utility.LogFormat("extra loot {0} num {1}", originalLoot.itemID, extraNum);
                return newLoot;
            }
        }

        return originalLoot;
    }

    /// <summary>
    /// Raises weights instead of counts: each Flower_LootUp talent matching an entry's loot type
    /// adds weight times effectPara[1] percent, truncated. E.g. weights 40 and 60 with a 50 talent
    /// on the first give 40+20 and 60, rolled over 100 + 20 = 120, and the first entry wins when
    /// the result is at most 60. The chosen entry is returned unchanged.
    /// </summary>
    private MapLootData RollLoot_Flower_LootUp()
    {
        List<int> extraWeightList = new List<int>();
        for (int i = 0; i < m_lootList.Count; ++i)
        {
            extraWeightList.Add(0);
        }

        List<TalentEffectItemData> specialEffectItemList = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_talentEffectData.
            GetSpecialEffectItemDatas(TalentEffectType.Flower_LootUp);
        if (null != specialEffectItemList)
        {
            for (int j = 0; j < specialEffectItemList.Count; ++j)
            {
                for (int i = 0; i < m_lootList.Count; ++i)
                {
                    if (specialEffectItemList[j].talentEffCfgData.effectPara[0] == m_lootList[i].lootTypeID)
                    {
                        extraWeightList[i] += (int)(m_lootList[i].weight * specialEffectItemList[j].talentEffCfgData.effectPara[1] * 0.01f);
                    }
                }
            }
        }

        int extraWeight = 0;
        for (int i = 0; i < extraWeightList.Count; ++i)
        {
            extraWeight += extraWeightList[i];
        }

        // final roll
        int result = RandomTool.Roll(m_totalWeight + extraWeight);
        int sum = 0;
        for (int i = 0; i < m_lootList.Count; ++i)
        {
            sum += (m_lootList[i].weight + extraWeightList[i]);
            if (sum >= result)
            {
                return m_lootList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Reparents the object and places it at pos, gives it a random yaw unless this is a flower
    /// spawner or m_randRot is off, resets its scale to one and activates it. If it has a
    /// Spawnable, type, GOI type, item id and param are copied from sd before OnSpawn.
    /// </summary>
    public virtual GameObject SpawnOne(GameObject obj, MapSpawnableData sd, Vector3 pos)
    {
        obj.transform.parent = m_spawnRoot;
        obj.transform.position = pos;
        // spawn loot for power up set as 0
        if (m_spawnerType != 1 && m_randRot)
        {
            float y = UnityEngine.Random.Range(0f, 360f);
            // Rotation is cleared first so only the yaw remains relative to the new parent.
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localEulerAngles = new Vector3(0,y,0);
        }
        obj.transform.localScale = Vector3.one;
        obj.SetActive(true);

        // set spawn properties
        Spawnable s = obj.GetComponent<Spawnable>();
        if (s != null)
        {
            s.m_type = (int)sd.spawnableType;
            s.m_goiType = (int)sd.goiType;
            s.m_spawnableId = sd.itemID;
            s.m_param = sd.para;

            OnSpawn(s);
        }

        return obj;
    }

    /// <summary>
    /// Virtual hook; the default hands this spawner to the Spawnable's OnSpawn.
    /// </summary>
    public virtual void OnSpawn(Spawnable s)
    {
        s.OnSpawn(this);
    }

    /// <summary>
    /// Increments m_spawnCount before any early return, so a roll that gives nothing or an unknown
    /// item still uses up one spawn of the max limit; m_spawnRequestTime is only updated when the
    /// method runs to its end.
    /// </summary>
    public virtual void Spawn()
    {
        m_spawnCount++;
        InitSpawnTargetList();

        //roll spawnable
        MapLootData lootData = RollLoot();
        if (lootData == null )
        {
            return;
        }

        if (lootData.itemID<=0)
        {
            return;
        }

        MapSpawnableData sd = GOISys.Instance.GetSpawnableData(lootData.itemID);
        if (sd == null)
        {
            return;
        }

        // Three sources for lootData.num objects: an existing named pool, a fresh instance when
        // the loaded prefab lacks Spawnable or Poolable, or a pool spawn using the prefab's
        // Poolable.
        if (PoolsMgr.Instance.HasPool(sd.name))
        {
            for (var idx = 0; idx < lootData.num; ++idx)
            {
                GameObject obj = PoolsMgr.Instance.Spawn(sd.name, null);
                m_currentAliveCount++;
                AddToSpawnList(obj, sd);
            }
        }
        else
        {
            GameObject goPrefab = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(sd.path) as GameObject;
            if (goPrefab != null)
            {
                Spawnable spawnable = goPrefab.GetComponent<Spawnable>();
                Poolable pool = goPrefab.GetComponent<Poolable>();
                if (!spawnable || !pool)  // non pool
                {
                    // no parent
                    for (var idx = 0; idx < lootData.num; ++idx)
                    {
                        GameObject obj = GameObject.Instantiate(goPrefab,Vector3.zero,Quaternion.identity) as GameObject;
                        if (spawnable) m_currentAliveCount++; // only a Spawnable is unspawned (and counted down) later
                        AddToSpawnList(obj, sd);
                    }
                }
                else
                {
                    for (var idx = 0; idx < lootData.num; ++idx)
                    {
                        GameObject obj = PoolsMgr.Instance.Spawn(sd.name, pool, null);
                        m_currentAliveCount++;
                        AddToSpawnList(obj, sd);
                    }
                }

            }
        }

        m_spawnRequestTime = Time.realtimeSinceStartup;
    }

    

    /// <summary>
    /// Removes an object with no reward: it lowers the alive count, restarts the interval timer,
    /// then returns the object to its pool when it has a Poolable and destroys it otherwise.
    /// </summary>
    public virtual void ForceUnSpawn(Spawnable s)
    {
        m_currentAliveCount--;
        m_spawnRequestTime = Time.realtimeSinceStartup;

        var p = s.gameObject.GetComponent<Poolable>();
        if (p != null)
        {
            PoolsMgr.Instance.UnSpawnObj(p, p.Pool);
        }
        else
        {
            GameObject.Destroy(s.gameObject);
        }
    }

    /// <summary>
    /// Works like ForceUnSpawn but first applies the spawnable's effect by type using m_param: a
    /// power-up for the current dinosaur, an explore reward, or, for a treasure, a new spawner at
    /// pos whose loot key is m_param. Flowers and animals give nothing here.
    /// </summary>
    public virtual void UnSpawn(Spawnable s, Vector3 pos)
    {
        m_currentAliveCount--;
        m_spawnRequestTime = Time.realtimeSinceStartup;

        switch ((SpawnerableType)s.m_type)
        {
            case SpawnerableType.flower:
            case SpawnerableType.animal:
                {
                    // do nothing
                    break;
                }
            case SpawnerableType.power_up:
                {
                    ExploreMgr.Instance.DinoCtrller.ReceivePowerUp(s.m_param);
                    break;
                }
            case SpawnerableType.item:
                {
                    RewardMgr.Instance.ClaimRewardInExplore(s.m_param);
                    break;
                }
            case SpawnerableType.treasure:
                {
                    // dynamic add a new spawn
                    GOISys.Instance.DynamicAddSpawner(pos, s.m_param);
                    break;
                }
        }

        var p = s.gameObject.GetComponent<Poolable>();
        if (p != null)
        {
            PoolsMgr.Instance.UnSpawnObj(p, p.Pool);
        }
        else
        {
            GameObject.Destroy(s.gameObject);
        }
    }

    public void Freeze()
    {
        m_isFreezing = true;
    }
}
