/*
 * Keeps the convoy orders by index and moves each one through Idle, Sending, Reward and Cooling.
 * Orders come from the login payload and from query responses, and ParseConvoys updates existing
 * ElemeData objects in place, so UI rows that hold them see every change. Dispatch, skip and
 * finish first change local data, stock, currency and dinosaur status, then send the request; some
 * replies are parsed back over the same objects. UpdateConvoyTime counts down one second per call,
 * and curPreSendingIndex is shared with the order rows to mark the single order that is picking
 * dinosaurs.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Farmland.Data
{
    /// <summary>
    /// 运输队（饲喂台）管理：订单列表来自登录的 convoyInfo 和 /convoy/query；
    /// 派遣、跳过冷却、立即完成、领奖在本地先改数据，再通知服务器。每秒由 TimerMgr 计时。
    /// </summary>
    public class ElemeMgr : Singleton<ElemeMgr>
    {
        /// <summary>
        /// 正在挑选恐龙（未派遣）的订单序号，没有时为 -1
        /// </summary>
        public static int curPreSendingIndex = -1;

        /// <summary>
        /// Orders keyed by m_index. ParseConvoy creates or updates entries, and an entry is removed
        /// only when a full list no longer contains its index.
        /// </summary>
        private readonly Dictionary<int, ElemeData> m_dicConvoys = new Dictionary<int, ElemeData>();
        private bool m_canClick = true;

        /// <summary>
        /// 升级弹窗期间不能领奖
        /// </summary>
        public bool CanClick
        {
            get { return m_canClick; }
            set { m_canClick = value; }
        }

        public void OnLoginSuc(JObject data)
        {
            // Login replaces everything, so the stored orders and the picking marker are reset
            // before parsing.
            m_dicConvoys.Clear();
            curPreSendingIndex = -1;
            ParseConvoys(data["convoyInfo"]);
        }

        /// <summary>
        /// 打开运输队界面时：向服务器取订单，再建列表
        /// </summary>
        public void RefreshConvoyDatas()
        {
            Singleton<NetworkingInterface>.Instance.SendQueryConvoyList(s =>
            {
                ParseQueryResp(s);
                ElemeUI.Instance.InitListUI();
            });
        }

        /// <summary>
        /// 领奖后刷新订单（界面开着时重建列表）
        /// </summary>
        public void SendQueryConvoyList()
        {
            Singleton<NetworkingInterface>.Instance.SendQueryConvoyList(s =>
            {
                ParseQueryResp(s);
                if (IsElemeUIOpen())
                {
                    ElemeUI.Instance.InitListUI();
                }
            });
        }

        public List<ElemeData> GetConvoyDatas()
        {
            // Dictionary order is not defined, so a copy is sorted by index; for example, indexes
            // 2, 0, 1 come out as 0, 1, 2.
            List<ElemeData> list = new List<ElemeData>(m_dicConvoys.Values);
            list.Sort((x, y) => x.m_index.CompareTo(y.m_index));
            return list;
        }

        public ElemeData GetConvoyData(int index)
        {
            ElemeData data;
            // Leaves data null when the index is unknown.
            m_dicConvoys.TryGetValue(index, out data);
            return data;
        }

        /// <summary>
        /// 每秒：运送和冷却计时；运送到时进入领奖，冷却到时可以再派遣
        /// </summary>
        public void UpdateConvoyTime()
        {
            foreach (ElemeData data in m_dicConvoys.Values)
            {
                // Idle and Reward orders wait on the player, so only Sending and Cooling orders
                // count down.
                if (data.m_state != ElemeData.ElemeState.Sending && data.m_state != ElemeData.ElemeState.Cooling)
                {
                    continue;
                }
                if (data.m_leftTime > 0)
                {
                    data.m_leftTime--;
                }
                // This is checked after the decrement, so an order at 1 second changes state in
                // the same call. An order already at 0, as after FinishElemeOrder, changes on the
                // next call. Sending ends in Reward and Cooling ends in Idle.
                if (data.m_leftTime <= 0)
                {
                    data.m_state = data.m_state == ElemeData.ElemeState.Sending ? ElemeData.ElemeState.Reward : ElemeData.ElemeState.Idle;
                }
            }
        }

        /// <summary>
        /// 货物是否都在仓库里
        /// </summary>
        public bool IsCropsEnough(ElemeData data)
        {
            foreach (var crop in data.m_crops)
            {
                // An item is short when the stock is below the amount. An order with no crops
                // always counts as enough.
                if (Singleton<StorageMgr>.Instance.GetItemCount(crop.Key) < crop.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 派遣：扣货物和恐龙体力，开始计时
        /// </summary>
        public bool StartConvoy(int index, List<int> dinos)
        {
            ElemeData data = GetConvoyData(index);
            // Refuses unless the order exists, is Idle, has at least one dinosaur and has all its
            // crops in stock. Nothing is changed on refusal.
            if (data == null || data.m_state != ElemeData.ElemeState.Idle || dinos.Count == 0 || !IsCropsEnough(data))
            {
                return false;
            }

            foreach (var crop in data.m_crops)
            {
                Singleton<StorageMgr>.Instance.ConsumeItem(crop.Key, crop.Value);
            }

            // Dinosaur ids are sent as one comma-joined string, e.g. 12,40,7.
            StringBuilder strDinos = new StringBuilder();
            foreach (int id in dinos)
            {
                // Each dinosaur pays convoyStaminaCost and is marked Sending; FreeDinos reverts
                // this when the trip ends.
                Singleton<DinosaurDataMgr>.Instance.ConsumeStamina(id, Singleton<ConfigDataMgr>.Instance.convoyStaminaCost);
                DinosaurData dino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(id);
                if (dino != null)
                {
                    dino.SetAnimalStatus(AnimalStatus.Sending);
                }
                if (strDinos.Length > 0)
                {
                    strDinos.Append(",");
                }
                strDinos.Append(id);
            }

            // The list is copied so later edits to the caller's list do not touch the order. The
            // timer restarts from the full m_totalTime. The picking marker is cleared because this
            // order is no longer picking.
            data.m_listDinos = new List<int>(dinos);
            data.m_state = ElemeData.ElemeState.Sending;
            data.m_leftTime = data.m_totalTime;
            data.m_isSending = false;
            curPreSendingIndex = -1;

            // A non-empty reply is parsed back over this same order.
            Singleton<NetworkingInterface>.Instance.SendStartConvoy(index, strDinos.ToString(), ParseConvoyResp);
            return true;
        }

        /// <summary>
        /// 跳过冷却要花的钻石
        /// </summary>
        /// <returns>钻石是否够</returns>
        public bool CostToSkip(int index, out int cost)
        {
            ElemeData data = GetConvoyData(index);
            // The gem price is derived from the remaining seconds, so it drops as cooling runs.
            cost = Singleton<UtilityDataMgr>.Instance.TimeToGems(data.m_leftTime);
            return PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, cost);
        }

        /// <summary>
        /// 花钻石跳过冷却
        /// </summary>
        public void SkipElemeOrder(int index)
        {
            int cost;
            if (!CostToSkip(index, out cost))
            {
                return;
            }
            // Gems are taken first; then the order is set Idle locally, the request is sent, and
            // the reply is parsed back over the order.
            PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, cost);

            ElemeData data = GetConvoyData(index);
            data.m_leftTime = 0;
            data.m_state = ElemeData.ElemeState.Idle;
            Singleton<NetworkingInterface>.Instance.SendSkipConvoy(index, ParseConvoyResp);

            if (IsElemeUIOpen())
            {
                ElemeUI.Instance.SetSkipTime(index, 0);
            }
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdatePlayerInfo);
        }

        /// <summary>
        /// 花钻石立即完成运送（运送画面看到剩余时间为 0 后转入领奖）
        /// </summary>
        /// <param name="dinos">这次运送的恐龙（领奖时放回）</param>
        public void FinishElemeOrder(int index, int leftTime, int gems, List<int> dinos)
        {
            ElemeData data = GetConvoyData(index);
            if (data == null || data.m_state != ElemeData.ElemeState.Sending)
            {
                return;
            }
            // Only m_leftTime is zeroed here. The state stays Sending until the next
            // UpdateConvoyTime call, or SwitchToReward on the row, moves it to Reward.
            PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, gems);
            Singleton<NetworkingInterface>.Instance.SendCompleteNow(CompleteNowType.CompleteConvoySendTime, index, leftTime, gems, null);
            data.m_leftTime = 0;
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdatePlayerInfo);
        }

        /// <summary>
        /// 领取运送奖励：服务器给出奖励，界面放回恐龙并弹出奖励界面
        /// </summary>
        public void GainConvoyReward(int index)
        {
            ElemeData data = GetConvoyData(index);
            // Blocked while CanClick is false, and for any order that is not waiting in Reward.
            if (data == null || data.m_state != ElemeData.ElemeState.Reward || !m_canClick)
            {
                return;
            }

            Singleton<NetworkingInterface>.Instance.SendGainConvoyReward(index, s =>
            {
                JObject resp = JsonConvert.DeserializeObject(s) as JObject;
                ElemeSendingRewardData reward = ParseReward(resp["rewards"]);

                Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Complete_eleme);
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Complete_Eeme_Daily);

                if (IsElemeUIOpen())
                {
                    ElemeUI.Instance.GainReward(index, reward);
                }
                else
                {
                    // Dinosaurs are freed from m_listDinos before ParseConvoy below replaces that
                    // list with the server's one.
                    FreeDinos(data);
                }
                ParseConvoy(resp["convoy"]);
            });
        }

        /// <summary>
        /// 运送结束的恐龙回到空闲
        /// </summary>
        public void FreeDinos(ElemeData data)
        {
            foreach (int id in data.m_listDinos)
            {
                DinosaurData dino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(id);
                // Only dinosaurs still marked Sending are set Free, so one whose status was
                // changed elsewhere is left alone.
                if (dino != null && dino.m_rtData.m_animalStatus == AnimalStatus.Sending)
                {
                    dino.SetAnimalStatus(AnimalStatus.Free);
                }
            }
            data.m_listDinos.Clear();
        }

        public static void SetLayer(Transform trans, int layer)
        {
            // Sets the layer on the object and, recursively, on every descendant.
            trans.gameObject.layer = layer;
            for (int i = 0; i < trans.childCount; i++)
            {
                SetLayer(trans.GetChild(i), layer);
            }
        }

        private static bool IsElemeUIOpen()
        {
            return Singleton<UIMgr>.Instance.GetUI(UIResource.ElemeUI) != null;
        }

        private void ParseQueryResp(string strResp)
        {
            JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
            ParseConvoys(data["convoyInfo"]);
        }

        private void ParseConvoyResp(string strResp)
        {
            // An empty reply leaves local data unchanged.
            if (string.IsNullOrEmpty(strResp))
            {
                return;
            }
            JObject data = JsonConvert.DeserializeObject(strResp) as JObject;
            ParseConvoy(data["convoy"]);
        }

        /// <summary>
        /// 整个订单列表；同一序号的订单沿用原来的对象（界面持有它）
        /// </summary>
        private void ParseConvoys(JToken token)
        {
            JArray convoys = token as JArray;
            if (convoys == null)
            {
                return;
            }
            // Records the indexes seen in this list; any stored order not among them is dropped
            // afterward. Removals are collected first because a dictionary cannot be changed while
            // its keys are being enumerated.
            HashSet<int> indexes = new HashSet<int>();
            foreach (JToken convoy in convoys)
            {
                indexes.Add(ParseConvoy(convoy).m_index);
            }
            List<int> removed = new List<int>();
            foreach (int index in m_dicConvoys.Keys)
            {
                if (!indexes.Contains(index))
                {
                    removed.Add(index);
                }
            }
            foreach (int index in removed)
            {
                m_dicConvoys.Remove(index);
            }
        }

        private ElemeData ParseConvoy(JToken convoy)
        {
            if (convoy == null)
            {
                return null;
            }
            int index = int.Parse(convoy["index"].ToString());
            ElemeData data = GetConvoyData(index);
            // A new index gets a new object. A known index is updated in place, so rows that
            // compare references keep their picked dinosaurs.
            if (data == null)
            {
                data = new ElemeData();
                data.m_index = index;
                m_dicConvoys.Add(index, data);
            }

            ElemeData.ElemeState state = (ElemeData.ElemeState)int.Parse(convoy["status"].ToString());
            // m_isSending is cleared for every state except Sending, and left as it was while
            // Sending.
            if (state != ElemeData.ElemeState.Sending)
            {
                data.m_isSending = false;
            }
            data.m_state = state;
            data.m_leftTime = int.Parse(convoy["leftTime"].ToString());
            data.m_totalTime = int.Parse(convoy["totalTime"].ToString());
            data.m_maxDinos = int.Parse(convoy["maxDinos"].ToString());

            // The dinosaur and crop lists are rebuilt from the token each time, not merged. A
            // missing dinos array leaves the list empty.
            data.m_listDinos = new List<int>();
            JArray dinos = convoy["dinos"] as JArray;
            if (dinos != null)
            {
                foreach (JToken id in dinos)
                {
                    data.m_listDinos.Add(int.Parse(id.ToString()));
                }
            }

            data.m_crops = new Dictionary<int, int>();
            ParsePairs(convoy["crops"], data.m_crops);
            return data;
        }

        private static ElemeSendingRewardData ParseReward(JToken token)
        {
            ElemeSendingRewardData reward = new ElemeSendingRewardData();
            if (token == null)
            {
                return reward;
            }
            ParsePairs(token["common"], reward.m_common);
            ParsePairs(token["extra"], reward.m_extra);
            JObject trigger = token["trigger"] as JObject;
            if (trigger != null)
            {
                foreach (JProperty prop in trigger.Properties())
                {
                    Dictionary<int, int> items = new Dictionary<int, int>();
                    ParsePairs(prop.Value, items);
                    // Each trigger property name is parsed as an integer key that holds its own
                    // item map.
                    reward.m_trigger.Add(int.Parse(prop.Name), items);
                }
            }
            return reward;
        }

        /// <summary>
        /// {"物品id": 数量, ...}
        /// </summary>
        private static void ParsePairs(JToken token, Dictionary<int, int> dict)
        {
            JObject obj = token as JObject;
            if (obj == null)
            {
                return;
            }
            foreach (JProperty prop in obj.Properties())
            {
                // Keys and values are parsed as integers, and a repeated key overwrites the
                // earlier value. A token that is not an object leaves the dictionary unchanged.
                dict[int.Parse(prop.Name)] = int.Parse(prop.Value.ToString());
            }
        }
    }
}
