/*
 * Builds the pokedex list for an ownership filter. With All it lists only dinosaurs already in the
 * pedia: a passed-in new dinosaur first, then other new entries, then the rest, each group in
 * descending pediaSort. Any other type lists every pedia entry in descending pediaSort without
 * checking ownership.
 */
using System;
using System.Collections.Generic;
using Farmland.Data;
using Script.Farmland.Data;

namespace Farmland.Pokedex
{
    /// <summary>
    /// 占有状态数据处理
    /// </summary>
    public class HaveDataHandle : AnimalDataHandler
    {
        public HaveState.HaveType Type = HaveState.HaveType.All;
        /// <summary>
        /// Set when the list is opened for a newly obtained dinosaur; may be null.
        /// </summary>
        public DinosaurBaseConfigData m_dinoData;

        /// <summary>
        /// 占有状态处理
        /// </summary>
        /// <param name="dinoData">弹窗时传入新数据</param>
        /// <param name="type"></param>
        public HaveDataHandle(DinosaurBaseConfigData dinoData, HaveState.HaveType type = HaveState.HaveType.All)
        {
            Type = type;
            m_dinoData = dinoData;
        }

        public override List<DinosaurBaseConfigData> FetchData()
        {
            return FetchData(Type);
        }

        public List<DinosaurBaseConfigData> FetchData(HaveState.HaveType type)
        {
            var dataList = DataMgr.Instance.GenericSelectAll<DinosaurBaseConfigData>(DBQueryAction.select_dinobase_list);

            var skinList = new List<DinosaurBaseConfigData>();
            var sortList = new List<DinosaurBaseConfigData>();
            var fullList = new List<DinosaurBaseConfigData>();
            if (type == HaveState.HaveType.All)
            {
                foreach (var dinoBaseCfgData in dataList)
                {
                    if (dinoBaseCfgData.pediaSort <= 0)
                        continue;
                    if (!PokedexMgr.Instance.PediaContains(dinoBaseCfgData.id))//pedia中没有
                        continue;
                    // The passed-in dinosaur is skipped here while it is new because it is added
                    // at the front below.
                    if (m_dinoData != null && m_dinoData.id == dinoBaseCfgData.id && PokedexMgr.Instance.IsNewDino(dinoBaseCfgData.id))//弹窗中已显示物体
                        continue;
                    if (PokedexMgr.Instance.IsNewDino(dinoBaseCfgData.id))
                    {
                        sortList.Add(dinoBaseCfgData);
                    }
                    else
                    {
                        fullList.Add(dinoBaseCfgData);
                    }
                }
                // Descending by pediaSort: values 5, 9 and 2 come out as 9, 5, 2.
                sortList.Sort((x, y) => y.pediaSort - x.pediaSort);
                fullList.Sort((x, y) => y.pediaSort - x.pediaSort);

                // Only IsNewDino is checked here, so the entry is added without the pediaSort or
                // pedia checks the loop applies.
                if (m_dinoData != null && PokedexMgr.Instance.IsNewDino(m_dinoData.id))
                {
                    skinList.Add(m_dinoData);
                }
                skinList.AddRange(sortList);
                skinList.AddRange(fullList);
            }
            else
            {
                // Ownership and m_dinoData play no part on this path.
                foreach (var dinoBaseCfgData in dataList)
                {
                    if (dinoBaseCfgData.pediaSort <= 0)
                        continue;

                    skinList.Add(dinoBaseCfgData);
                }
                skinList.Sort((x, y) => y.pediaSort - x.pediaSort);
            }
            return skinList;
        }
    }
}
