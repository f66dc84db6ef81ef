/*
 * Keeps the single current order for the order building in step with the server and rebuilds it
 * from each reply. SendQueryOrderList sends a query only when the first order building has a level
 * above zero. SendQueryOrderListCallback then replaces m_orderData from the JSON reply, moves
 * dinosaurs between Free and InOrder, and broadcasts UI refresh messages. FinishOrderItem,
 * UpdateOrderItemCount and GetEnoughOrderCount re-evaluate each item through
 * OrderItemData.InitData. UpdateOrderState sends a new query once the stored end time has passed.
 */
using System.Collections.Generic;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Farmland.Data
{
    public class OrderDataMgr : Singleton<OrderDataMgr>
    {
        /// <summary>
        /// Null while there is no order. Each query reply replaces it with a new object rather than
        /// editing it in place.
        /// </summary>
        private OrderData m_orderData = null;

        public OrderData orderData
        {
            get { return m_orderData; }
        }

        public void SendQueryOrderList()
        {
            List<BuildingData> bDatas = BuildingDataMgr.Instance.GetBuildingDatasByBldFun(BuildingFunction.ORDER);
            // Only the first building with the ORDER function is used, and no query is sent while
            // that building is at level 0.
            if (bDatas != null && bDatas[0].m_rtData.m_level > 0)
            {
                NetworkingInterface.Instance.SendQueryOrderList(bDatas[0].m_rtData.m_id, new System.Action<string>(SendQueryOrderListCallback));
            }
        }

        void SendQueryOrderListCallback(string strResp)
        {
            // If the previous order had not begun, its selected dinosaur is set back to Free
            // before parsing. If the reply still holds an order, the dinosaur that order selects
            // is set to InOrder further down.
            if (m_orderData != null)
            {
                if (!m_orderData.m_bActive)
                {
                    DinosaurData dinoData = DinosaurDataMgr.Instance.GetDinoByID(m_orderData.m_selectDinoID);
                    if (dinoData != null)
                    {
                        dinoData.SetAnimalStatus(AnimalStatus.Free);
                    }
                }
            }

            JObject obj = JsonConvert.DeserializeObject(strResp) as JObject;
            // A reply without an "order" key gives null here, which takes the else branch and
            // clears the local order.
            JToken order = obj["order"];

            if (order != null)
            {
                m_orderData = new OrderData();
                m_orderData.m_selectDinoID = int.Parse(order["DinosaurId"].ToString());
                JToken require = order["Require"];
                if (require != null)
                {
                    m_orderData.m_needDinoLevel = int.Parse(require["level"].ToString());
                    JArray arrTags = require["tags"] as JArray;
                    if (arrTags != null)
                    {
                        for (int i = 0; i < arrTags.Count; i++)
                        {
                            m_orderData.m_needDinoTag.Add(int.Parse(arrTags[i].ToString()));
                        }
                    }
                }
                // The token's text must parse as a bool, such as True or False.
                m_orderData.m_bActive = bool.Parse(order["hasBegan"].ToString());
                int remainTime = int.Parse(order["remainTime"].ToString());
                // A negative remainTime means the order has no running timer, so m_endTime and
                // m_totalTime stay unset and UpdateOrderState never queries again. For example,
                // remainTime 90 sets m_endTime to the local clock plus 90 seconds.
                m_orderData.m_updateTime = remainTime >= 0;
                if (orderData.m_updateTime)
                {
                    m_orderData.m_endTime = System.DateTime.Now.AddSeconds(remainTime);
                    m_orderData.m_totalTime = int.Parse(order["totalTime"].ToString());
                }

                JArray arrOrderItems = order["units"] as JArray;
                // Without a units array the method returns here, before extra rewards, the UI
                // broadcasts and the dinosaur status change.
                if (arrOrderItems == null)
                    return;
                m_orderData.m_listOrders = new List<OrderItemData>();
                for (int i = 0; i < arrOrderItems.Count; i++)
                {
                    OrderItemData itData = new OrderItemData();
                    itData.InitDataFromServer(arrOrderItems[i].ToString());
                    m_orderData.m_listOrders.Add(itData);
                }
                // extraReward maps item id strings to counts, and every key must parse as an int.
                Dictionary<string, int> rewards = JsonConvert.DeserializeObject<Dictionary<string, int>>(order["extraReward"].ToString());
                if (rewards != null)
                {
                    foreach (KeyValuePair<string, int> item in rewards)
                    {
                        ItemData itData = new ItemData(int.Parse(item.Key), item.Value);
                        m_orderData.m_finalRewards.Add(itData);
                    }
                }
                //刷新UI
                MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
                MsgMgr.Instance.BroadCast(MsgType.UpdateOrderBoardAnimStates);

                //对应的宠物状态变更
                DinosaurData dinoData = DinosaurDataMgr.Instance.GetDinoByID(m_orderData.m_selectDinoID);
                if (dinoData != null)
                {
                    // The newly selected dinosaur is marked InOrder whether or not the order has
                    // begun.
                    dinoData.SetAnimalStatus(AnimalStatus.InOrder);
                }
            }
            else
            {
                // With no order, IsAllFinished returns false and GetEnoughOrderCount returns 0.
                m_orderData = null;
                MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
            }
        }

        public bool FinishOrderItem(OrderItemData item)
        {
            // OrderItemData does not override Equals, so IndexOf finds only the same instance that
            // is held in m_listOrders.
            int idx = m_orderData.m_listOrders.IndexOf(item);
            if (idx >= 0)
            {
                m_orderData.m_listOrders[idx].m_rtData.m_finished = true;
                // Only gotoType 1 or 2 deducts the required count from storage.
                if(item.m_rtData.m_gotoType == 1 || item.m_rtData.m_gotoType == 2)
                {
                    StorageMgr.Instance.ConsumeItem(m_orderData.m_listOrders[idx].m_rtData.m_id, m_orderData.m_listOrders[idx].m_rtData.m_count);
                }
                // All items are re-evaluated after consuming, because another item that needs the
                // same resource may no longer have enough.
                UpdateOrderItemCount();
                // The server is told which item finished by its list index, so the list order must
                // match the order of the reply's units array.
                NetworkingInterface.Instance.SendFinishOrderItem(idx);
                // add analytics                
				AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.altar_order_single,AnalyticsMgr.GetParam(		
							"id", m_orderData.m_listOrders[idx].m_rtData.m_id,		
                            "num", m_orderData.m_listOrders[idx].m_rtData.m_count,		
                            null, null
							));
                return true;
            }
            return false;
		}

        public void GainOrderReward(System.Action<string> callback)
        {
            List<BuildingData> bDatas = BuildingDataMgr.Instance.GetBuildingDatasByBldFun(BuildingFunction.ORDER);
            if (bDatas != null)
            {
                // The reply goes straight to callback, and m_orderData is not changed here.
                NetworkingInterface.Instance.SendGainOrderRewards(bDatas[0].m_rtData.m_id, callback);
                // add analytics                
				AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.altar_order_group,AnalyticsMgr.GetParam(		
							"itemtype", bDatas.Count,		
                            null, null,		
                            null, null
							));

            }
        }

        /// <summary>
        /// Recomputes m_bEnough for every item against current storage and dinosaurs. It runs after
        /// consuming in FinishOrderItem and after gaining resources in PlayerMgr.AddResources.
        /// </summary>
        public void UpdateOrderItemCount()
        {
            if (m_orderData == null)
                return;
            for (int i = 0; i < m_orderData.m_listOrders.Count; i++)
            {
                m_orderData.m_listOrders[i].InitData();
            }
            MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
        }

        /// <summary>
        /// True only for an order that has begun and whose items are all finished. An active order
        /// with an empty list counts as finished, since 0 equals 0.
        /// </summary>
        public bool IsAllFinished()
        {
            if(m_orderData == null)
            {
                return false;
            }

            if(m_orderData.m_bActive == false)
            {
                return false;
            }
            int nFinished = 0;
            for (int i = 0; i < m_orderData.m_listOrders.Count; i++)
            {         
                if(m_orderData.m_listOrders[i].m_rtData.m_finished)
                {
                    ++nFinished;
                }
            }

            return nFinished == m_orderData.m_listOrders.Count;
        }

        /// <summary>
        /// Counts unfinished items whose requirement is met now, refreshing each item first. For
        /// example, with three items, one finished, one fully stocked and one short, the result is
        /// 1.
        /// </summary>
        public int GetEnoughOrderCount()
        {
            if (m_orderData == null)
            {
                return 0;
            }

            if (m_orderData.m_bActive == false)
            {
                return 0;
            }

            int result = 0;
            for(int i = 0; i < m_orderData.m_listOrders.Count; ++i)
            {
                m_orderData.m_listOrders[i].InitData();
                if(m_orderData.m_listOrders[i].m_rtData.m_bEnough == true && m_orderData.m_listOrders[i].m_rtData.m_finished == false)
                {
                    ++result;
                }
            }

            return result;
        }

        /// <summary>
        /// After the end time passes, every call sends a new query until a reply sets a new end
        /// time or clears the order.
        /// </summary>
        public void UpdateOrderState()
        {
            if(m_orderData != null)
			{
                if(m_orderData.m_updateTime)
				{
                    if ((m_orderData.m_endTime - System.DateTime.Now).TotalSeconds <= 0)
                    {
                        SendQueryOrderList();
                    }
				}
			}
        }
    }
}
