/*
 * Keeps one activity record per animal, built from the server's dinosaur JSON, and sends the begin
 * and complete requests for those activities. ParseActivityData turns a dino token into an
 * ActivityItemData, stores it in the shared dictionary keyed by animal ID, and re-initialises the
 * building named by its bid. Both network callbacks pass their replies back through
 * ParseActivityData. Sleep and FreeRoaming are timed activities: their end time is derived from
 * the remaining seconds. UpdateActivityState flags a running timed activity as finished and
 * broadcasts a timeout once its end time passes. FinishActivityItem drops the local record before
 * the complete request, so the record comes back only through the reply.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using Farmland.Data;

/// <summary>
/// Client-side state of one animal's current activity. Both the plain and the favourite-feed reward
/// sets are stored, and the real* properties choose between them.
/// </summary>
public class ActivityItemData
{
    public int m_animalID;
    public int m_totalTime;
    /// <summary>
    /// Start and end times stay at DateTime.MinValue unless a timed activity is parsed as already
    /// running.
    /// </summary>
    public DateTime m_startTime = DateTime.MinValue;

    public DateTime m_endTime = DateTime.MinValue;
    //使用中
    public bool m_start = false;
    //结束
    public bool m_finished = false;

    public int m_actType;
    public string m_strActName;

    public int m_itemId;
    public int m_itemCnt;
    public int m_xpForDino;
    public int m_xpForPlayer;

    public int m_favItemId;
    public int m_favItemCnt;
    public int m_favXpForDino;
    public int m_favXpForPlayer;

    public bool m_feedFavourite;

    /// <summary>
    /// The favourite values replace the plain ones only when m_feedFavourite is set and the
    /// activity is Feed; for any other type the flag has no effect. The same rule holds for the
    /// three properties below.
    /// </summary>
    public int realItemId
    {
        get
        {
            if (m_feedFavourite && m_actType == (int)AnimalActivity.Feed)
            {
                return m_favItemId;
            }
            return m_itemId;
        }
    }

    public int realItemCnt
    {
        get
        {
            if (m_feedFavourite && m_actType == (int)AnimalActivity.Feed)
            {
                return m_favItemCnt;
            }
            return m_itemCnt;
        }
    }

    public int realXpForDino
    {
        get
        {
            if (m_feedFavourite && m_actType == (int)AnimalActivity.Feed)
            {
                return m_favXpForDino;
            }
            return m_xpForDino;
        }
    }

    public int realXpForPlayer
    {
        get
        {
            if (m_feedFavourite && m_actType == (int)AnimalActivity.Feed)
            {
                return m_favXpForPlayer;
            }
            return m_xpForPlayer;
        }
    }

    /// <summary>
    /// 获取活动时间类型
    /// </summary>
    public ActivityTimeType m_actTimeType
    {
        // Only FreeRoaming and Sleep count as During (timed); every other activity type, including
        // values outside the enum, is Once.
        get
        {
            ActivityTimeType tiemType = ActivityTimeType.Once;
            switch ((AnimalActivity)m_actType)
            {
                case AnimalActivity.FreeRoaming:
                case AnimalActivity.Sleep:
                    tiemType = ActivityTimeType.During;
                    break;
                default:
                    tiemType = ActivityTimeType.Once;
                    break;
            }
            return tiemType;
        }
    }
}

namespace Farmland.Data
{
    public class ActivityDataMgr : Singleton<ActivityDataMgr>
    {
        /// <summary>
        /// Keyed by animal ID, so an animal has at most one activity entry; a later parse for the
        /// same animal replaces the earlier entry.
        /// </summary>
        private Dictionary<int, ActivityItemData> m_dicActDatas = new Dictionary<int, ActivityItemData>();

        /// <summary>
        /// 初始化时清空数据
        /// </summary>
        public void InitData()
        {
            m_dicActDatas.Clear();
        }

        /// <summary>
        /// 解析动物活动信息
        /// </summary>
        public void ParseActivityData(JToken dino)
        {
            // Empty token text leaves the method with nothing parsed and no existing entry
            // touched.
            if (string.IsNullOrEmpty(dino.ToString()))
            {
                return;
            }
            // The anonymous object only serves as a type template: id and bid are read from the
            // top level of the dino token, and fields absent from the JSON keep 0.
            var actInfo = new { id = 0, bid = 0 };
            actInfo = JsonConvert.DeserializeAnonymousType(dino.ToString(), actInfo);


            // The reward, timing and name fields come from the nested activity object; the
            // f-prefixed fields hold the favourite-feed variants.
            JToken activity = dino["activity"];
            var activityJson = new
            {
                type = 0,
                remainTime = 0,
                totalTime = 0,
                fResID = 0,
                fResAmount = 0,
                fXPForDino = 0,
                fXPForPlayer = 0,
                resID = 0,
                resAmount = 0,
                xpForDino = 0,
                xpForPlayer = 0,
                name = string.Empty,
            };
            var actJson = JsonConvert.DeserializeAnonymousType(activity.ToString(), activityJson);

            if (actInfo == null || actJson == null)
            {
                return;
            }

            ActivityItemData actData = new ActivityItemData();

            actData.m_animalID = actInfo.id;
            actData.m_actType = actJson.type;
            actData.m_strActName = actJson.name;
            actData.m_totalTime = actJson.totalTime;

            actData.m_favItemCnt = actJson.fResAmount;
            actData.m_favItemId = actJson.fResID;
            actData.m_favXpForDino = actJson.fXPForDino;
            actData.m_favXpForPlayer = actJson.fXPForPlayer;

            actData.m_itemCnt = actJson.resAmount;
            actData.m_itemId = actJson.resID;
            actData.m_xpForDino = actJson.xpForDino;
            actData.m_xpForPlayer = actJson.xpForPlayer;

            //持续类型需要判断是否开始
            if (actData.m_actTimeType != ActivityTimeType.Once)
            {
                // A timed activity counts as running when the remaining time fits within a
                // positive total. Example: totalTime 3600 and remainTime 1200 give m_start true,
                // m_endTime now + 1200 s and m_startTime now − 2400 s, all measured against the
                // local clock.
                actData.m_start = actJson.remainTime <= actData.m_totalTime && actData.m_totalTime > 0;
                if (actData.m_start)
                {
                    actData.m_endTime = DateTime.Now.AddSeconds(actJson.remainTime);
                    actData.m_startTime = actData.m_endTime.AddSeconds(-actData.m_totalTime);
                }
                else
                {
                    actData.m_finished = actJson.remainTime == 0 && actData.m_totalTime > 0;
                }
            }

            // The entry is stored before the building is re-initialised, so code run by Init can
            // already find the new data.
            AddActivity(actData);

            Build building = BuildingMgr.Instance.GetBuildingByID(actInfo.bid);
            if (building != null)
            {
                building.Init();
            }
        }

        /// <summary>
        /// 开始活动
        /// </summary>
        public void SendBeginActivity(int dinoId)
        {
            // Only sends the request; the local record changes when BeginActivityCallback parses
            // the reply.
            Singleton<NetworkingInterface>.Instance.SendDinoBeginActivity(dinoId, BeginActivityCallback);
        }

        private void BeginActivityCallback(string strResp)
        {

            // Dinosaur data is parsed before activity data, and both read the same dinosaurInfo
            // token.
            JObject resp = JsonConvert.DeserializeObject(strResp) as JObject;
            JToken dino = resp["dinosaurInfo"];
            if (dino != null && !string.IsNullOrEmpty(dino.ToString()))
            {
                Singleton<DinosaurDataMgr>.Instance.ParseDinoData(dino);
                ParseActivityData(dino);
            }

            // Broadcast whether or not the reply carried dinosaurInfo.
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.BeginActivityResponse);
        }

        /// <summary>
        /// 完成活动
        /// </summary>
        public void SendCompleteActivity(int dinoId, bool isFavourite = false)
        {
            Singleton<NetworkingInterface>.Instance.SendDinoCompleteActivity(dinoId, isFavourite, CompleteActivityCallback);
        }

        /// <summary>
        /// Same parsing as BeginActivityCallback but with no broadcast. When the server returns
        /// dinosaurInfo, this re-adds the entry that FinishActivityItem removed.
        /// </summary>
        private void CompleteActivityCallback(string strResp)
        {
            JObject resp = JsonConvert.DeserializeObject(strResp) as JObject;
            JToken dino = resp["dinosaurInfo"];
            if (dino != null && !string.IsNullOrEmpty(dino.ToString()))
            {
                Singleton<DinosaurDataMgr>.Instance.ParseDinoData(dino);
                ParseActivityData(dino);
            }
        }

        private void AddActivity(ActivityItemData actData)
        {
            if (!m_dicActDatas.ContainsKey(actData.m_animalID))
            {
                (m_dicActDatas).Add(actData.m_animalID, actData);
            }
            else
            {
                m_dicActDatas[actData.m_animalID] = actData;
            }
        }

        /// <summary>
        /// 通过动物 ID获取获取活动数据
        /// </summary>
        public ActivityItemData GetActivityByDinoID(int animalID)
        {
            // Returns null for an animal with no entry.
            ActivityItemData act = null;
            m_dicActDatas.TryGetValue(animalID, out act);
            return act;
        }

        public Dictionary<int, ActivityItemData> GetAllActivityDatas()
        {
            // Returns the live dictionary, not a copy, so changes made by callers alter the
            // manager's own state.
            return m_dicActDatas;
        }

        public void RemoveActivity(int dinoID)
        {
            // Unknown IDs are ignored.
            ActivityItemData act = GetActivityByDinoID(dinoID);
            if (act != null)
            {
                m_dicActDatas.Remove(dinoID);
            }
        }

        /// <summary>
        /// 开始活动物品
        /// </summary>
        public bool StartDuringActivityItem(ActivityItemData itemData)
        {
            // Once activities are never started through here; a true result only means the begin
            // request was sent.
            if (itemData.m_actTimeType == ActivityTimeType.Once)
            {
                return false;
            }

            SendBeginActivity(itemData.m_animalID);

            return true;
        }

        /// <summary>
        /// 结束活动物品
        /// </summary>
        public void FinishActivityItem(ActivityItemData actData)
        {
            if (actData != null)
            {
                // The quest broadcast passes the activity type, as a string, under the
                // Dino_activity category.
                int actId = actData.m_actType;
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Dino_activity, actId.ToString());

                int DinoID = actData.m_animalID;
                // The local entry is removed before the request is sent, so GetActivityByDinoID
                // returns null for this animal until CompleteActivityCallback runs. The favourite
                // flag is still read from the dropped record.
                RemoveActivity(DinoID);
                SendCompleteActivity(DinoID, actData.m_feedFavourite);
            }
        }

        /// <summary>
        /// 持续性活动数据检查时间是否已到
        /// </summary>
        public void UpdateActivityState()
        {
            // Each call checks running timed activities against the clock. A record already
            // flagged finished is skipped, so the timeout broadcast fires once per record.
            foreach (var item in m_dicActDatas)
            {
                //一次性活动跳过
                if (item.Value.m_actTimeType == ActivityTimeType.Once)
                {
                    continue;
                }

                //不是已开始的活动跳过
                if (!item.Value.m_start)
                {
                    continue;
                }

                //结束的活动跳过
                if (item.Value.m_finished)
                {
                    continue;
                }

                // Zero or more means the end time has been reached. Example: an end time 3 s in
                // the past gives sec 3, so the record is marked finished and
                // DurationActivityTimeOut is sent with the animal ID.
                double sec = (DateTime.Now - item.Value.m_endTime).TotalSeconds;
                if (sec >= 0)
                {
                    item.Value.m_finished = true;
                    Singleton<MsgMgr>.Instance.BroadCast(MsgType.DurationActivityTimeOut, item.Key);
                }
            }
        }

        public Sprite GetActivitySprite(ActivityItemData actData)
        {
            if (actData == null)
            {
                return null;
            }

            Sprite sprite = null;
            // Feed shows the storage-config icon of m_itemId, and TalkingDino and Bath use fixed
            // icons. Sleep and FreeRoaming show an idle icon before they start, a finish icon once
            // finished, and null while running. Any other type also yields null.
            switch ((AnimalActivity)actData.m_actType)
            {
                case AnimalActivity.Feed:
                    ItemConfigData actResItem = Singleton<StorageMgr>.Instance.GetItemConfigData(actData.m_itemId);
                    sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(actResItem.icon);
                    break;
                case AnimalActivity.TalkingDino:
                    sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/Activity/TalkingDino");
                    break;
                case AnimalActivity.Bath:
                    sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/Activity/Bath");
                    break;
                case AnimalActivity.Sleep:
                    if (!actData.m_start)
                    {
                        sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/Activity/Sleep");
                    }
                    else if (actData.m_finished)
                    {
                        sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/Activity/SleepFinish");
                    }
                    break;
                case AnimalActivity.FreeRoaming:
                    if (!actData.m_start)
                    {
                        sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/Activity/FreeRoaming");
                    }
                    else if (actData.m_finished)
                    {
                        sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/Activity/FreeRoamingFinish");
                    }
                    break;
            }
            return sprite;
        }
    }

    public class TalkingDinoRewardData
    {
        public int m_id;
        public int m_dino_level_min;
        public int m_weight;
        public int m_currency;
        public int m_num;
    }
}
