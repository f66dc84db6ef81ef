/*
 * State of one order: active flag, timing fields, the dinosaur level and tag requirements, the
 * selected dinosaur, its order lines and the final reward items.
 */
using System;
using System.Collections.Generic;

namespace Farmland.Data
{
    public class OrderData
    {
        public bool m_bActive;
        public DateTime m_endTime;
        public bool m_updateTime;
        public int m_totalTime;
        public int m_needDinoLevel;  //订单需求最低恐龙等级
        public int m_selectDinoID;
        public List<ItemData> m_finalRewards = new List<ItemData>();
        public List<OrderItemData> m_listOrders = new List<OrderItemData>();
        public List<int> m_needDinoTag = new List<int>(); //订单需求的恐龙类型
    }
}
