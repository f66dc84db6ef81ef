/*
 * Fills a hatch resource item with its icon and a frame sprite picked from the resource's quality.
 * Quality 1 or lower gets the normal frame and anything higher, such as 2, gets the high frame.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class HatchEggResourceItem : MonoBehaviour
{
    public Sprite m_spNormal;
    public Sprite m_spHigh;

    public Image m_imgFrame;
    public Image m_imgItem;

    public void InitUI(ItemConfigData itemCfg)
    {
        m_imgItem.sprite = ResourceCacheMgr.Instance.LoadSprite(itemCfg.icon);

        HatchEggResourceCfgData cfgData = HatchEggMgr.Instance.GetHatchEggResourceCfgData(itemCfg.itemID);
        if(cfgData.Quality <= 1)
        {
            m_imgFrame.sprite = m_spNormal;
        }
        else
        {
            m_imgFrame.sprite = m_spHigh;
        }
    }
}
