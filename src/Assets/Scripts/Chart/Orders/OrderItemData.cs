/*
 * Represents one unit of an order: its item configuration plus runtime state parsed from one
 * element of the order's units array. InitDataFromServer fills the runtime data and then calls
 * InitData, which decides whether the requirement is currently met. OrderDataMgr calls InitData
 * again whenever storage or dinosaurs may have changed, so m_bEnough reflects the current state of
 * play rather than the state at parse time.
 */
using System.Collections.Generic;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Farmland.Data
{
    public class OrderItemData
    {
        public ItemConfigData m_cfgData;
        public OrderItemRuntimeData m_rtData;

        public OrderItemData()
        {

        }

        public void InitDataFromServer(string strResp)
        {
            JObject obj = JsonConvert.DeserializeObject(strResp) as JObject;
            if (obj != null)
            {
                m_cfgData = StorageMgr.Instance.GetItemConfigData(int.Parse(obj["needItemId"].ToString()));
                m_rtData = new OrderItemRuntimeData();
                // needItemId serves both as the config lookup key and as the storage id that
                // FinishOrderItem consumes.
                m_rtData.m_id = int.Parse(obj["needItemId"].ToString());
                m_rtData.m_count = int.Parse(obj["needItemNum"].ToString());
                m_rtData.m_finished = bool.Parse(obj["hasCompleted"].ToString());
                // The level is set to 1, not read from the reply, so for an animal requirement any
                // qualifying dinosaur at level 1 or above is enough.
                m_rtData.m_dinoLevel = 1;
                m_rtData.m_gotoType = int.Parse(obj["gotoType"].ToString());
                JArray arrGoToMap = obj["gatherMap"] as JArray;
                // gatherMap needs at least two entries: the world id first, then the island id.
                m_rtData.m_worldID = int.Parse(arrGoToMap[0].ToString());
                m_rtData.m_islandID = int.Parse(arrGoToMap[1].ToString());
                Dictionary<string, int> rewards = JsonConvert.DeserializeObject<Dictionary<string, int>>(obj["rewards"].ToString());
                m_rtData.m_reward = new Dictionary<int, int>();
                foreach(KeyValuePair<string, int> item in rewards)
                {
                    int id = int.Parse(item.Key);
                    // Keys that parse to the same id have their counts summed. For example, "7"
                    // with 2 and "07" with 3 give id 7 with 5.
                    if (m_rtData.m_reward.ContainsKey(id))
                        m_rtData.m_reward[id] += item.Value;
                    else
                        m_rtData.m_reward.Add(id, item.Value);
                }
                InitData();
            }
        }

        public void InitData()
        {
            // A finished item never counts as enough, so it drops out of GetEnoughOrderCount.
            if (m_rtData.m_finished)
            {
                m_rtData.m_bEnough = false;
                return;
            }
            
            switch ((OrderConfigType)m_rtData.m_gotoType)
            {
                case OrderConfigType.FromExplore:
                case OrderConfigType.FromFarm:
                    int nCount = StorageMgr.Instance.GetItemCount(m_cfgData.id);
                    // For example, needing 5 with 7 in storage gives true, and needing 5 with 4
                    // gives false.
                    m_rtData.m_bEnough = nCount >= m_rtData.m_count;
                    break;
                case OrderConfigType.Animal:
                    List<DinosaurData> listDinos = DinosaurDataMgr.Instance.GetDinosByType(m_cfgData.id);
                    if(listDinos != null)
                    {
                        for(int i = 0; i < listDinos.Count; ++i)
                        {
                            // Enough once any Free dinosaur of the config's type reaches
                            // m_dinoLevel. gotoType values outside these cases leave m_bEnough
                            // unchanged.
                            if(listDinos[i].m_rtData.m_level >= m_rtData.m_dinoLevel && listDinos[i].m_rtData.m_animalStatus == AnimalStatus.Free)
                            {
                                m_rtData.m_bEnough = true;
                                break;
                            }
                        }
                    }
                    break;
            }
        }
    }
}
