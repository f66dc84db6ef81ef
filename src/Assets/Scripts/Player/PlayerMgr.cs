/*
 * Keeps the player's profile and currencies in a lazily created PlayerMgr singleton and applies
 * gains, spending and level-ups to them. OnLoginSuc replaces PlayerData and fills it from the
 * login JSON in a fixed order. Rewards enter through GainItemReward, which sends currency to
 * AddCurrency, experience to AddExp and other items to storage. AddExp runs _AddExp, grants each
 * crossed level's rewards, re-checks island unlocks and refreshes quests, and UpdateExp later
 * shows the level-up UI and clears the flag. ServerTime extrapolates the login snapshot using the
 * local realtime clock.
 */
using System.Collections.Generic;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Farmland.Data
{
    public class PlayerData
    {
        public int m_id = 10000;                // 用户编号
        public string m_strName;                // 昵称
        public int m_tribeId;                   // 部落编号
        public int m_level = 1;                 // 用户等级  1
        public int m_preLevel = 1;              // 历史等级  1
        public int m_stars;                     // 总分数    0
        public int m_exp;                       // 用户经验  0
        private bool m_islevelUp;               // 等级提升
        public System.DateTime m_animalEnergyUpdatetime;  // 宠物体力更改时间戳
        public int m_renameCounter;             // 更改昵称次数
        public int m_habitatCount;              // 要进栖息地的动物的数量
        public int m_convoyCount;               // 要走运送带的动物的数量
        public int m_purchaseCount;             // 购买行为的次数
        private int m_buildingIdx;              // 岛屿编号
        public int m_coin;                      // 用户金币  0
        public int m_diamond;                   // 用户钻石  0
        public int m_bubble;                    // 用户气泡  0
        public int m_breedingBird;              // 垂翼犬羽毛数量
        public string m_fb;                     // 社交平台信息（fb）
        public int m_tutorialGroup;             // 新手引导节点
        public int m_tutorialStep;              // 新手引导步数
        public bool m_tutorialWorking;          // 标识引导期
        public int m_breedCnt;                  // 孵蛋次数
        public int m_curDefeatCount;            // 清除器胜利场数
        public int m_maxDefeatCount;            // 清除器最大通关数
        public int m_defeatLevel;               // 清除器难度 0:easy 1:normal
        public int m_fogNear = -1;              // 雾距
        public string m_fogColor;               // 雾色
        public ExploreRecord m_exploreRecord;   // 用户进度信息

        public bool IsLevelUp
        {
            set { m_islevelUp = value; }
            get { return m_islevelUp; }
        }

        /// <summary>
        /// In editor mode the index is computed rather than stored. It takes the smallest building
        /// key, starting from 0 so only negative keys lower it, reduces it modulo 10000000 and adds
        /// (current island id - 1) times -10000000. For example, island 2 with smallest key
        /// -20000005 gives idx -5 after %, type -10000000, and a result of -10000005. Outside
        /// editor mode the stored value is returned.
        /// </summary>
        public int BuildingIdx
        {
            get
            {
                if(SingletonMonoBehaviour<Core>.Instance.m_editorMode)
                {
                    int idx = 0;
                    // 找到最小的
                    Dictionary<int, BuildingData> allBuildingDatas = BuildingDataMgr.Instance.GetAllBuildingDatas();
                    if(allBuildingDatas != null && allBuildingDatas.Count > 0)
                    {
                        foreach (int bid in allBuildingDatas.Keys)
                        {
                            if (bid < idx)
                                idx = bid;
                        }
                    }
                    int type = (IslandDataMgr.Instance.CurrentIsland.id - 1) * -10000000;
                    idx %= 10000000;
                    return idx + type;
                }
                else
                    return m_buildingIdx;
            }
            set { m_buildingIdx = value; }
        }

        /// <summary>
        /// Sums stars over worlds 1 through 5, skipping null records, and gives 0 before any
        /// explore record exists.
        /// </summary>
        public int m_exploreStars
        {
            get
            {
                if (m_exploreRecord == null)
                    return 0;
                int n = 0;
                for (int i = 0; i < 5; ++i)
                {
                    List<ScoreRecord> worldRecList = m_exploreRecord.GetRecordList(i + 1);
                    if (worldRecList != null && worldRecList.Count > 0)
                    {
                        for (int j = 0; j < worldRecList.Count; ++j)
                        {
                            if (worldRecList[j] == null)
                                continue;
                            n += worldRecList[j].m_star;
                        }
                    }
                }
                return n;
            }
        }
    }

    public class PlayerMgr
    {
        private static PlayerMgr m_instance;
        private PlayerData m_playerInfo;
        public int m_cacheExp;                  // 获得的经验暂存值
        private string m_strUserID;             // 玩家ID
        private float m_localSyncTime;          // 同步服务器时的本地时间点
        private int m_serverTime;               // 服务器时间
        private string m_location;              // 地区
        private System.DateTime m_utcTime;      // UTC时间

        /// <summary>
        /// Level table keyed by level number, rebuilt by InitLevelConfig on each login.
        /// </summary>
        private Dictionary<int, LevelConfig> levelconfig = new Dictionary<int, LevelConfig>();
        /// <summary>
        /// The private constructor leaves Instance as the only way to get an object. It starts with
        /// a default PlayerData until login replaces it.
        /// </summary>
        private PlayerMgr()
        {
            m_playerInfo = new PlayerData();
        }

        public static PlayerMgr Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new PlayerMgr();
                }
                return m_instance;
            }
        }

        public PlayerData playerInfo
        {
            get { return m_playerInfo; }
        }

        public string Uid
        {
            get { return m_strUserID; }
        }

        public int ServerTime
        {
            // Login server seconds plus whole local seconds elapsed since then. For example,
            // serverTime 1000 synced at realtime 20.0 and read at 85.7 gives 1000 + 65 = 1065.
            // Before login both fields are 0, so this is the whole seconds since startup.
            get { return m_serverTime + (int)(UnityEngine.Time.realtimeSinceStartup - m_localSyncTime); }
        }

        public string Location
        {
            get { return m_location; }
        }

        public System.DateTime UtcTime
        {
            get { return m_utcTime; }
        }

        public void OnConnectServerSuc(int userID)
        {
            m_strUserID = userID.ToString();
        }

        public void OnLoginSuc(JObject data)
        {
            // A fresh PlayerData keeps values from an earlier session from carrying over.
            // InitLevel must run before InitWorldRecord, whose _CheckUnLockIsland looks up the
            // level-up data for m_level.
            m_playerInfo = new PlayerData();
            InitBaseInfo(data);
            InitCurrency(data);
            InitLevel(data);
            InitPlatform(data);
            InitLevelConfig(data);
            InitWorldRecord(data);      // 读取玩家闯岛纪录
        }

        private void InitBaseInfo(JObject data)
        {
            if (data != null)
            {
                NetworkingService.Instance.StartWebSocketService(data["notifyURL"].ToString());
                m_serverTime = int.Parse(data["serverTime"].ToString());
                // The server time and the local realtime are captured together, forming the pair
                // that ServerTime extrapolates from.
                m_localSyncTime = Time.realtimeSinceStartup;
                // DateTime.Parse reads this text with the current culture's format rules.
                m_utcTime = System.DateTime.Parse(data["utcTime"].ToString());
                m_location = data["location"].ToString();
                m_playerInfo.m_id = int.Parse(data["uid"].ToString());
                m_playerInfo.m_strName = data["name"].ToString();
                m_playerInfo.m_tribeId = int.Parse(data["tribe"].ToString());
                m_playerInfo.m_stars = int.Parse(data["star"].ToString());
                Dictionary<string, int> statis = JsonConvert.DeserializeObject<Dictionary<string, int>>(data["statistics"].ToString());
                // Only five statistic keys are recognised and other keys are ignored. drawCount
                // goes to DailyRewardMgr rather than to PlayerData.
                foreach(KeyValuePair<string, int> item in statis)
                {
                    switch(item.Key)
                    {
                        case "habitatCount":
                            m_playerInfo.m_habitatCount = item.Value;
                            break;
                        case "renameCount":
                            m_playerInfo.m_renameCounter = item.Value;
                            break;
                        case "convoyCount":
                            m_playerInfo.m_convoyCount = item.Value;
                            break;
                        case "drawCount":
                            DailyRewardMgr.Instance.DrawCounter = item.Value;
                            break;
                        case "purchaseCount":
                            m_playerInfo.m_purchaseCount = item.Value;
                            break;
                    }
                }
            }
        }

        private void InitCurrency(JObject data)
        {
            JToken currency = data["currencyInfo"];
            // Fields missing from currencyInfo default to 0 through the template. energyFull,
            // energyAt and cnt are parsed but not stored.
            var obj = JsonConvert.DeserializeAnonymousType
            (
                currency.ToString(),
                new { coin = 0, buble = 0, diamond = 0, bird = 0, energyFull = 0, energyAt = 0, cnt = 0 }
            );
            if (obj != null)
            {
                m_playerInfo.m_coin = obj.coin;
                m_playerInfo.m_bubble = obj.buble;
                m_playerInfo.m_diamond = obj.diamond;
                m_playerInfo.m_breedingBird = obj.bird;
            }
        }

        private void InitLevel(JObject data)
        {
            JToken level = data["levelInfo"];
            // A missing level or exp field becomes 0, overriding PlayerData's default level of 1.
            var obj = JsonConvert.DeserializeAnonymousType
            (
                level.ToString(),
                new { level = 0, exp = 0 }
            );
            if (obj != null)
            {
                m_playerInfo.m_level = obj.level;
                m_playerInfo.m_exp = obj.exp;
            }
        }

        private void InitPlatform(JObject data)
        {
            JToken platform = data["platformInfo"];
            var obj = JsonConvert.DeserializeAnonymousType
            (
                platform.ToString(),
                new { fb = string.Empty}
            );
            if (obj != null)
            {
                m_playerInfo.m_fb = obj.fb;
            }
        }

        private void InitWorldRecord(JObject data)
        {
            // The record is built before _CheckUnLockIsland, which reads and overwrites its
            // m_worldProgress, and before any scores are added.
            m_playerInfo.m_exploreRecord = new ExploreRecord();
            m_playerInfo.m_exploreRecord.Init();

            // 查看是否需要解锁岛屿
            _CheckUnLockIsland();         

            // 记录
            JToken rec = data["mapRecordsInfo"];
            JArray records = rec["records"] as JArray;
            if (records == null)
                return;

            for (int i = 0; i < records.Count; ++i)
            {
                var obj = JsonConvert.DeserializeAnonymousType
                (
                    records[i].ToString(),
                    new { mapWorldId = 0, mapWorldIdx = 0, highestScore = 0, star = 0, topChartCount = 0 }
                );
                if (obj != null)
                {
                    // Each record is keyed by world id and index within the world. The last
                    // argument is always 0, and topChartCount is not used.
                    m_playerInfo.m_exploreRecord.AddOrUpdateRecord(obj.mapWorldId, obj.mapWorldIdx, obj.highestScore, obj.star, 0);
                }
            }
        }

        void InitLevelConfig(JObject data)
        {
            if (data != null)
            {
                // Clearing first matters because Dictionary.Add throws on a duplicate key, which a
                // second login would otherwise hit.
                levelconfig.Clear();
                Dictionary<string, JObject> dicData = JsonConvert.DeserializeObject<Dictionary<string, JObject>>(data["levelConfig"].ToString());
                foreach (KeyValuePair<string, JObject> item in dicData)
                {
                    var obj = JsonConvert.DeserializeAnonymousType
                    (
                        item.Value.ToString(),
                        new { level = 0, xpToUpgrade = 0, energy = 0}
                    );
                    if (obj == null)
                        continue;
                    
                    LevelConfig lConfig = new LevelConfig();
                    lConfig.level = obj.level; ;
                    lConfig.xpToUpgrade = obj.xpToUpgrade;
                    lConfig.energy = obj.energy;
                    
                    // Every level entry needs a rewards object mapping item id strings to counts,
                    // and a repeated parsed id makes Add throw.
                    Dictionary<string, int> ddata = JsonConvert.DeserializeObject<Dictionary<string, int>>(item.Value["rewards"].ToString());
                    if (ddata != null)
                    {
                        foreach (KeyValuePair<string, int> uu in ddata)
                        {
                            lConfig.rewards.Add(int.Parse(uu.Key), uu.Value);
                        }
                    }

                    JArray arrUnlock = item.Value["unlockMap"] as JArray;
                    if(arrUnlock != null)
                    {
                        for(int i = 0; i < arrUnlock.Count; ++i)
                        {
                            lConfig.unlockMap.Add(int.Parse(arrUnlock[i].ToString()));
                        }
                    }

                    // The table key comes from the JSON property name, not from the level field
                    // inside the value.
                    levelconfig.Add(int.Parse(item.Key), lConfig);
                }
            }
        }

        public LevelConfig GetLevelConfig(int level)
        {
            // A level missing from the table makes the indexer throw KeyNotFoundException.
            return levelconfig[level];
        }

        public void AddExp(int exp)
        {
            // Recording the pre-gain level lets the loop below visit every level crossed. Rewards
            // for lv come from the data of the level being left, highest first. For example, going
            // from 3 to 5 grants the rewards of level 4, then level 3.
            m_playerInfo.m_preLevel = m_playerInfo.m_level;
            if (_AddExp(exp))
            {
                for (int lv = m_playerInfo.m_level - 1; lv >= m_playerInfo.m_preLevel; --lv)
                {
                    PlayerLevelupData lvConf = PlayerLevelupMgr.Instance.GetPlayerLevelupData(lv);
                    if (lvConf != null)
                    {
                        // Dock energy is added only once dock energy data exists and the level
                        // grants a positive amount.
                        if (DockEnergyMgr.Instance.dockEnergyData != null && lvConf.m_dockEnergy > 0)
                        {
                            DockEnergyMgr.Instance.AddDockEnergy(lvConf.m_dockEnergy);
                        }

                        if (lvConf.m_listResourceRewards != null && lvConf.m_listResourceRewards.Count > 0)
                        {
                            for (int i = 0; i < lvConf.m_listResourceRewards.Count; i++)
                            {
                                GainItemReward(lvConf.m_listResourceRewards[i]);
                            }
                        }
                    }
                    // The flag is set once per crossed level, even when that level has no data.
                    // UpdateExp is what clears it.
                    m_playerInfo.IsLevelUp = true;
                }
                // 等级提升解锁岛屿
                _CheckUnLockIsland();
                // Quests and building red dots refresh only when the level actually rose.
                QuestMgr.Instance.UpdateQuestList();
                BuildingDataMgr.Instance.UpdateBuildingLevelUpRedDot();
            }
        }

        public void GainItemReward(Farmland.Data.ItemData item, int buildingId = 0)
        {
            // Delegates using the config id and the runtime count of the item.
            GainItemReward(item.m_cfgData.id, item.m_rtData.m_cnt,buildingId);
        }

        public void GainItemReward(int id, int num, int buildingId = 0)
        {
            // Ids with no config are ignored, and Egg and Dino rewards have no effect here.
            // Currency uses the config's itemID as the Currency value. An Exp reward re-enters
            // AddExp, whose level rewards can come back through this method.
            ItemConfigData itemConfig = StorageMgr.Instance.GetItemConfigData(id);
            if (itemConfig != null)
            {
                switch ((ItemType)itemConfig.typeId)
                {
                    case ItemType.Currency:
                        AddCurrency((Currency)itemConfig.itemID, num); break;
                    case ItemType.Exp:
                        AddExp(num); break;
                    case ItemType.Egg:
                        break;
                    case ItemType.Dino:
                        break;
                    default:
                        StorageMgr.Instance.AddItem(id, num); break;
                }
            }
        }

        public int GetItemCount(int id)
        {
            // Returns 0 for ids with no config, for eggs and for unlisted types. Dino counts every
            // dinosaur of the config's itemID type, whatever its status.
            ItemConfigData itemConfig = StorageMgr.Instance.GetItemConfigData(id);
            int nCount = 0;
            if (itemConfig != null)
            {
                switch ((ItemType)itemConfig.typeId)
                {
                    case ItemType.Currency:
                        nCount = GetCurrencyValue((Currency)itemConfig.itemID); break;
                    case ItemType.Resource:
                        nCount = StorageMgr.Instance.GetItemCount(id); break;
                    case ItemType.Egg:
                        break;
                    case ItemType.Exp:
                        nCount = m_playerInfo.m_exp; break;
                    case ItemType.Dino:
                        List<DinosaurData> dinos = DinosaurDataMgr.Instance.GetDinosByType(itemConfig.itemID);
                        if (dinos != null)
                        {
                            nCount = dinos.Count;
                        }
                        break;
                    default:
                        break;
                }
            }
            return nCount;
        }

        public void AddCurrency(Currency currency, int val)
        {
            // A Currency value outside the four handled ones changes nothing, yet both broadcasts
            // still fire. Only gains notify quests of Own_Item, while ConsumeCurrency does not.
            switch (currency)
            {
                case Currency.Bubble:
                    m_playerInfo.m_bubble += val; break;
                case Currency.Coin:
                    m_playerInfo.m_coin += val; break;
                case Currency.Diamond:
                    m_playerInfo.m_diamond += val; break;
                case Currency.Bird:
                    m_playerInfo.m_breedingBird += val; break;
            }
            MsgMgr.Instance.BroadCast(MsgType.UpdatePlayerInfo);
            MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Own_Item);
        }

        public void ConsumeCurrency(Currency currency, int val)
        {
            // Subtracts without checking the balance. IsCurrencyEnough answers whether val is
            // covered.
            switch (currency)
            {
                case Currency.Bubble:
                    m_playerInfo.m_bubble -= val; break;
                case Currency.Coin:
                    m_playerInfo.m_coin -= val; break;
                case Currency.Diamond:
                    m_playerInfo.m_diamond -= val; break;
                case Currency.Bird:
                    m_playerInfo.m_breedingBird -= val; break;
            }
            MsgMgr.Instance.BroadCast(MsgType.UpdatePlayerInfo);
        }

        public void UpdateExp()
        {
            // After AddExp sets IsLevelUp, this opens the level-up UI once, then resets m_preLevel
            // and the flag so a later call does not reopen it.
            MsgMgr.Instance.BroadCast(MsgType.UpdatePlayerInfo);
            if (PlayerMgr.Instance.playerInfo.IsLevelUp)
            {
                MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
                UIMgr.Instance.OpenUI(UIResource.PlayerLevelUpUI);
                m_playerInfo.m_preLevel = m_playerInfo.m_level;
                playerInfo.IsLevelUp = false;
            }
        }

        public void AddResources(int rscType, int cnt)
        {
            // rscType is an item id within the Resource type, mapped to a storage id through the
            // config. When no config matches, nothing is added, but the broadcasts and the order
            // refresh still run, re-checking whether order items are now enough.
            ItemConfigData itemConfig = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Resource, rscType);
            if (itemConfig != null)
            {
                StorageMgr.Instance.AddItem(itemConfig.id, cnt);
            }
            MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Own_Item);
            OrderDataMgr.Instance.UpdateOrderItemCount();
            MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
        }

        private bool _AddExp(int exp)
        {
            // Non-positive gains return false and change nothing.
            if (exp <= 0)
                return false;

            int oldLv = m_playerInfo.m_level;
            int finalLv = oldLv;
            int curExp = m_playerInfo.m_exp;
            PlayerLevelupData newLvNum = PlayerLevelupMgr.Instance.GetPlayerLevelupData(finalLv);
            // A level's m_exp is the experience needed to leave that level. For example: level 3
            // with 40 exp gains 100, level 3 needs 80, level 4 needs 50 and level 5 needs 30. 140
            // reaches 80, giving level 4 with 60 carried. 60 reaches 50, giving level 5 with 10
            // carried. 10 is below 30, so exp ends at 10.
            while (newLvNum != null && finalLv < UtilityDataMgr.Instance.ConfigData.MaxPlayerLevel)
            {
                if (curExp + exp >= newLvNum.m_exp)
                {
                    finalLv++;
                    exp = curExp + exp - newLvNum.m_exp;
                    curExp = 0;
                    newLvNum = PlayerLevelupMgr.Instance.GetPlayerLevelupData(finalLv);
                }
                else
                {
                    curExp += exp;
                    break;
                }
            }
            m_playerInfo.m_exp = curExp;
            // At the maximum level, experience is held at 0.
            if (finalLv >= UtilityDataMgr.Instance.ConfigData.MaxPlayerLevel)
            {
                m_playerInfo.m_exp = 0;
            }

            m_playerInfo.m_level = finalLv;
            if (finalLv > oldLv)
            {
                AnalyticsMgr.OnLevelUpEvent();
                return true;
            }

            return false;
        }

        private void _CheckUnLockIsland()
        {
            PlayerLevelupData data = PlayerLevelupMgr.Instance.GetPlayerLevelupData(m_playerInfo.m_level);
            int curWorldProcess = 0;
            int targetWorldProcess = 0;
            // Index i stands for world id i + 1. When the current level's target progress exceeds
            // the stored progress, every island from progress + 1 to the target gets a red dot,
            // and the world does too if progress was 0 or less. For example, progress 2 with
            // target 4 dots islands 3 and 4. The stored progress is then set to the target.
            for (int i = 0; i < data.m_worldProgress.Length; i++)
            {
                curWorldProcess = m_playerInfo.m_exploreRecord.m_worldProgress[i].m_progress;
                targetWorldProcess = data.m_worldProgress[i];
                if(targetWorldProcess > curWorldProcess)
				{
                    if(curWorldProcess <= 0)
					{
                        RedDotMgr.Instance.Dot_UnlockWorld(i + 1);
                        for(int j = curWorldProcess + 1; j <= targetWorldProcess; j++)
						{
                            RedDotMgr.Instance.Dot_UnlockIsland(i + 1, j);
						}
					}
                    else
					{
                        for (int j = curWorldProcess + 1; j <= targetWorldProcess; j++)
                        {
                            RedDotMgr.Instance.Dot_UnlockIsland(i + 1, j);
                        }
                    }
				}
                m_playerInfo.m_exploreRecord.m_worldProgress[i].m_progress = data.m_worldProgress[i];
            }
            // Survival and team islands are checked only once a building of type 1015 exists.
            if (BuildingDataMgr.Instance.GetBuildingDataByType(1015) != null)
			{
                CheckUnLockSurvivalIsland();
			}
        }

        // 存活岛和团队岛是否解锁
        public void CheckUnLockSurvivalIsland()
        {
            List<MapWorldData> list = ChapterMgr.Instance.WorldList;
            // Worlds are visited in ascending id order.
            list.Sort((X, Y) =>
            {
                return X.id.CompareTo(Y.id);
            });
            for (int i = 0; i < list.Count; i++)
            {
                
                // Type 2 worlds need the survival unlock and mode, and type 3 worlds need the team
                // survival unlock and mode. For such a world, island 1's score decides the dots: a
                // positive score clears the world and island dots, and otherwise both are dotted.
                if ((list[i].type == 2
                    && ChapterMgr.Instance.CheckUnlockSurvivalIsland(list[i].id)
                    && ExploreMgr.Instance.CheckModUnlock(Chart.Survival))
                    || (list[i].type == 3
                    && ChapterMgr.Instance.CheckUnlockTeamSurvivalsIsland(list[i].id)
                    && ExploreMgr.Instance.CheckModUnlock(Chart.TeamSurvival)))
                {
                    
                    ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
                    ScoreRecord sRecord = record.FindScoreRecord(list[i].id,1);        // 获取存活岛的记录
                    if (sRecord != null && sRecord.m_score > 0)
                    {
                        RedDotMgr.Instance.Undot_World(list[i].id);
                        RedDotMgr.Instance.Undot_Island(list[i].id, 1);
                    }
                    else
                    {
                        RedDotMgr.Instance.Dot_UnlockWorld(list[i].id);
                        RedDotMgr.Instance.Dot_UnlockIsland(list[i].id, 1);
                    }
                    
                }
            }
        }

        public void ChangeFog(int near, string col)
        {
            // Only stores the values in PlayerData.
            m_playerInfo.m_fogNear = near;
            m_playerInfo.m_fogColor = col;
        }

        public void OnExploreQuit()
		{
        }

        public void OnExploreFinish()
        {
        }

        public int GetCurrencyValue(Currency currency)
        {
            // Returns 0 for a Currency value outside the four handled ones.
            int value = 0;
            switch (currency)
            {
                case Currency.Bubble:
                    value = playerInfo.m_bubble; break;
                case Currency.Coin:
                    value = playerInfo.m_coin; break;
                case Currency.Diamond:
                    value = playerInfo.m_diamond; break;
                case Currency.Bird:
                    value = playerInfo.m_breedingBird; break;
            }
            return value;
        }

        public bool IsCurrencyEnough(Currency currency, int val)
        {
            // False for an unhandled Currency value. A val of 0 is covered even by a zero balance.
            bool bEnough = false;
            switch (currency)
            {
                case Currency.Bubble:
                    bEnough = playerInfo.m_bubble >= val; break;
                case Currency.Coin:
                    bEnough = playerInfo.m_coin >= val; break;
                case Currency.Diamond:
                    bEnough = playerInfo.m_diamond >= val; break;
                case Currency.Bird:
                    bEnough = playerInfo.m_breedingBird >= val; break;
            }
            return bEnough;
        }
    }

    /// <summary>
    /// One row of the level table built by InitLevelConfig. Its collections are created up front so
    /// parsing can add to them directly.
    /// </summary>
    public class LevelConfig
    {
        public int level;
        public int xpToUpgrade;
        public int energy;
        public Dictionary<int, int> rewards = new Dictionary<int, int>();
        public List<int> unlockMap = new List<int>();
    }
}
