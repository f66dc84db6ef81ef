using System.Collections.Generic;

namespace Farmland.Data
{
    /// <summary>
    /// 一条运输队（商队）订单
    /// </summary>
    public class ElemeData
    {
        /// <summary>
        /// 订单状态（服务器 status）
        /// </summary>
        public enum ElemeState
        {
            Idle = 0,       // 可以派遣
            Sending = 1,    // 运送中
            Reward = 2,     // 运送完成，等待领奖
            Cooling = 3,    // 冷却中
        }

        public int m_index;
        public ElemeState m_state;
        public int m_leftTime;                                        // 运送或冷却剩余秒数
        public int m_totalTime;                                       // 运送总秒数
        public int m_maxDinos;                                        // 可派遣的恐龙数
        public List<int> m_listDinos = new List<int>();               // 派遣中的恐龙
        public Dictionary<int, int> m_crops = new Dictionary<int, int>(); // 要运送的货物：物品id -> 数量
        public bool m_isSending;                                      // 运送画面正在播放
    }
}
