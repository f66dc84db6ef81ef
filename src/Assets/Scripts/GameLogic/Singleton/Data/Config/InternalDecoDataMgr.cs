/*
 * Loads blueprint configs and internal decoration configs into dictionaries keyed by id on first
 * use, and checks whether the player holds enough pieces to combine any blueprint. When a query
 * returns nothing the dictionary stays null, and the next call queries again.
 */
using System.Collections.Generic;
using UnityEngine;

//=================================
//内饰数据管理器
//=================================
public class InternalDecoDataMgr : Singleton<InternalDecoDataMgr>
{
    Dictionary<int, BluePrintConfigData> m_dicBluePrintCfgDatas;        //设计图数据集

    Dictionary<int, InternalDecoCfgData> m_dicInternalDecoCfgData;      //内饰物件数据集

    /// <summary>
    /// 获取设计图数据集
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public BluePrintConfigData GetBluePrintConfigData(int id)
    {
        // Ensures the blueprint dictionary is loaded; if that query returned nothing the
        // dictionary is still null and TryGetValue throws NullReferenceException. An unknown id
        // returns null.
        GetBluePrintConfigDatas();
        BluePrintConfigData cfgData = null;
        m_dicBluePrintCfgDatas.TryGetValue(id, out cfgData);
        return cfgData;
    }

    /// <summary>
    /// 获取设计图数据集
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, BluePrintConfigData> GetBluePrintConfigDatas()
    {
        if (m_dicBluePrintCfgDatas == null)
        {
            List<BluePrintConfigData> lstDatas = DataMgr.Instance.GenericSelectAll<BluePrintConfigData>(DBQueryAction.select_blue_print_all);
            if (lstDatas != null && lstDatas.Count > 0)
            {
                m_dicBluePrintCfgDatas = new Dictionary<int, BluePrintConfigData>();
                for (int i = 0; i < lstDatas.Count; i++)
                {
                    // Two rows with the same id make Add throw ArgumentException.
                    m_dicBluePrintCfgDatas.Add(lstDatas[i].id, lstDatas[i]);
                }
            }
        }

        return m_dicBluePrintCfgDatas;
    }

    /// <summary>
    /// 获取内饰物件配置集
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public InternalDecoCfgData GetInternalDecoCfgData(int id)
    {
        // Same lazy load as the blueprint dictionary, and the same null dictionary when the query
        // returns nothing.
        if (m_dicInternalDecoCfgData == null)
        {
            List<InternalDecoCfgData> lstDatas = DataMgr.Instance.GenericSelectAll<InternalDecoCfgData>(DBQueryAction.select_internal_deco_all);
            if(lstDatas != null && lstDatas.Count > 0)
            {
                m_dicInternalDecoCfgData = new Dictionary<int, InternalDecoCfgData>();
                for (int i = 0; i < lstDatas.Count; i++)
                {
                    m_dicInternalDecoCfgData.Add(lstDatas[i].id, lstDatas[i]);
                }
            }
        }

        InternalDecoCfgData cfgData = null;
        // An id not in the dictionary leaves cfgData null.
        m_dicInternalDecoCfgData.TryGetValue(id, out cfgData);

        return cfgData;
    }

    /// <summary>
    /// 判断是否有材料可以合成图纸
    /// </summary>
    /// <returns></returns>
    public bool HaveFragmentToCombineVisibal()
    {
        Dictionary<int, BluePrintConfigData> dicData = GetBluePrintConfigDatas();

        foreach (BluePrintConfigData item in dicData.Values)
        {
            ItemConfigData itemData = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(Farmland.Data.ItemType.bluePrintPiece, item.id);   //获取设计图碎片物品
            int itemCount = Singleton<StorageMgr>.Instance.GetItemCount(itemData.id);       //获得材料数量
            if (itemCount >= item.pieceNeeded)      //材料数量大于设计需要数量
            {
                return true;
            }
        }

        return false;
    }
}
