/*
 * Holds one building's mutable state, plus values looked up by m_id in other managers;
 * ConvertToBuildJson copies a subset of it into the flat BuildingJson shape.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Farmland.Data {
    public class BuildingRuntimeData
    {
        public int m_id;
        public int m_type;
        public int m_index;
        public int m_islandID;
        public int m_posX;
        public int m_posZ;
        public int m_level;
        public int m_rotate;
        public int m_cacheIncome;
        public int m_bluePrintId;
        public BuildingUpgradeStage m_upgradeStage;

        public DateTime m_finalTime;
        /// <summary>
        /// Seconds until m_finalTime by the local clock, truncated toward zero and negative once
        /// that time has passed; 90.7 seconds remaining reads as 90.
        /// </summary>
        public int m_leftTime
        {
            get { return (int)(m_finalTime - DateTime.Now).TotalSeconds; }
        }
        public bool m_dragFromShop;
        public bool m_dragFromBag;
        public List<int> m_listInternalDecos = new List<int>();

        /// <summary>
        /// Config id of the egg that DinoEggMgr holds for this building, or -1 when there is none.
        /// </summary>
        public int DinoEggId
        {
            get { 
                var eggdata = DinoEggMgr.Instance.GetBuilidngEggData(m_id);
                if(eggdata != null)
                {
                    return eggdata.m_cfgData.id;
                }
                return -1;
            }
        }

        public DinosaurData guardingDinoData
        {
            get {
                return DinosaurDataMgr.Instance.GetGuardingDinoDataByBuildingID(m_id);
            }
        }
        
        /// <summary>
        /// Copies id, type, index, level, grid position, rotation and island; income, blueprint,
        /// stage, timer, drag flags and decorations are left out.
        /// </summary>
        public BuildingJson ConvertToBuildJson()
        {
            BuildingJson obj = new BuildingJson();
            obj.id = m_id;
            obj.tid = m_type;
            obj.index = m_index;
            obj.level = m_level;
            obj.gridX = m_posX;
            obj.gridZ = m_posZ;
            obj.angle = m_rotate;
            obj.island = m_islandID;

            return obj;
        }
    }

    // 暂时单独定义一个json使用的类型在这里，不要和正式数据混合了
    public class BuildingJson
    {
        public int id;
        public int tid;
        public int index;
        public int level;
        public int gridX;
        public int gridZ;
        public int angle;
        public int island;
    }
}
