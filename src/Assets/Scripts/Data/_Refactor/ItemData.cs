/*
 * Pairs an item's static config with its runtime count, built from an id and count or from a
 * string of the form id#count. Both parameterized constructors look up the config through
 * StorageMgr.
 */
using System;

namespace Farmland.Data
{
    public class ItemData
    {
        public ItemConfigData m_cfgData;
        public ItemRuntimeData m_rtData;

        public ItemData() { }

        /// <summary>
        /// For 1001#5 the id is 1001 and the count 5; an empty string leaves both fields null. An
        /// unknown id is logged but a runtime record is still created.
        /// </summary>
        public ItemData(string strItem)
        {
            if (!string.IsNullOrEmpty(strItem))
            {
                string[] strKeyVals = strItem.Split('#');

                int id = int.Parse(strKeyVals[0]);
                int cnt = int.Parse(strKeyVals[1]);

                m_cfgData = StorageMgr.Instance.GetItemConfigData(id);
                if (m_cfgData == null)
                {
                    Utility.LogError("item data not find " + id);
                }

                m_rtData = new ItemRuntimeData();
                m_rtData.m_cnt = cnt;
            }
        }

        public ItemData(int id, int cnt)
        {
            m_cfgData = StorageMgr.Instance.GetItemConfigData(id);
            if (m_cfgData == null)
            {
                Utility.LogError("item data not find " + id);
                // Unlike the string constructor, an unknown id returns here and leaves m_rtData
                // null.
                return;
            }

            m_rtData = new ItemRuntimeData();
            m_rtData.m_cnt = cnt;
        }
    }
}
