/*
 * Holds the three parts of a convoy reward as item-id-to-count maps, and sums them into one total
 * per item.
 */
using System.Collections.Generic;

namespace Farmland.Data
{
    /// <summary>
    /// 运输队完成后的奖励：普通、额外，以及恐龙触发的特殊奖励（恐龙id -> 物品）
    /// </summary>
    public class ElemeSendingRewardData
    {
        public Dictionary<int, int> m_common = new Dictionary<int, int>();
        public Dictionary<int, int> m_extra = new Dictionary<int, int>();
        public Dictionary<int, Dictionary<int, int>> m_trigger = new Dictionary<int, Dictionary<int, int>>();

        /// <summary>
        /// 全部奖励按物品合计
        /// </summary>
        public Dictionary<int, int> GetAllReward()
        {
            Dictionary<int, int> all = new Dictionary<int, int>();
            Add(all, m_common);
            Add(all, m_extra);
            foreach (var pair in m_trigger)
            {
                Add(all, pair.Value);
            }
            return all;
        }

        private static void Add(Dictionary<int, int> all, Dictionary<int, int> part)
        {
            foreach (var pair in part)
            {
                int cnt;
                // A missing key leaves cnt at 0, so counts add up. For example, common {5: 2} plus
                // trigger {9: {5: 1}} gives {5: 3}.
                all.TryGetValue(pair.Key, out cnt);
                all[pair.Key] = cnt + pair.Value;
            }
        }
    }
}
