/*
 * Plain data holder for a treasure chest: a category, a fixed reward id, and integer lists of ids,
 * minimums and maximums.
 */
using System.Collections.Generic;

namespace Farmland.Data
{
    public class TreasureChest
    {
        public int m_cid;//宝箱类别

        public int m_fixRewardId;

        public List<int> m_idList = new List<int>();
        public List<int> m_numMinList = new List<int>();
        public List<int> m_numMaxList = new List<int>();

    }
}
