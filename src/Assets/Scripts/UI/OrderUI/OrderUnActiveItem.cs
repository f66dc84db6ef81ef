/*
 * Sets one entry's icon in the inactive order view: explore and farm orders use the item config
 * icon, animal orders use the dinosaur's baby icon, and any other goto type keeps the prefab's
 * sprite.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class OrderUnActiveItem : MonoBehaviour
{
    public Image m_spOrderItem;

    private OrderItemData m_itemData;

    public OrderItemData itemData
    {
        get { return m_itemData; }
    }

    public void InitUI(OrderItemData itemData)
    {
        m_itemData = itemData;
        if (itemData.m_rtData.m_gotoType == (int)OrderConfigType.FromExplore
            || itemData.m_rtData.m_gotoType == (int)OrderConfigType.FromFarm)
        {
            ItemConfigData itemCfgData = Singleton<StorageMgr>.Instance.GetItemConfigData(itemData.m_cfgData.id);
            m_spOrderItem.sprite = ResourceCacheMgr.Instance.LoadSprite(itemCfgData.icon);
        }
        else if (itemData.m_rtData.m_gotoType == (int)OrderConfigType.Animal)
        {
            DinosaurBaseConfigData dinoBaseInfo = DinosaurDataMgr.Instance.GetDinoBaseCfgData(itemData.m_cfgData.id);
            m_spOrderItem.sprite = ResourceCacheMgr.Instance.LoadSprite(dinoBaseInfo.iconBaby);
        }
    }
}
