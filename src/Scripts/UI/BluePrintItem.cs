/*
 * Shows one blueprint entry. The icon comes from the item config matched to the blueprint id. It
 * is drawn fully opaque when the player holds at least one blueprint and at half opacity
 * otherwise. A lock stays visible while the player's level is below the blueprint's minLevel. Init
 * must run before anything else, because UpdateUI reads the stored config. A click marks the entry
 * selected and hands it to the callback, and the owner uses SetSelect to clear the highlight on
 * other entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BluePrintItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    public Image m_imgBluePrint;
    public GameObject m_lock;
    public GameObject m_selectBg;

    private BluePrintConfigData m_bluePrintCfgData;
    private Action<BluePrintItem> m_clickCallback;
    private bool m_selected;

    public BluePrintConfigData bluePrintCfgData
    {
        get
        {
            return m_bluePrintCfgData;
        }
    }

    public void Init(BluePrintConfigData cfgData, Action<BluePrintItem> callback)
    {
        m_bluePrintCfgData = cfgData;
        m_clickCallback = callback;
        UpdateUI();
    }

    private void UpdateUI()
    {
        ItemConfigData itemCfgData = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(
            Farmland.Data.ItemType.Blue_print,
            m_bluePrintCfgData.id);
        m_imgBluePrint.sprite = ResourceCacheMgr.Instance.LoadSprite(itemCfgData.icon);
        int itemCnt = StorageMgr.Instance.GetItemCount(itemCfgData.id);
        if (itemCnt > 0)
        {
            m_imgBluePrint.color = Color.white;
        }
        else
        {
            m_imgBluePrint.color = new Color(1, 1, 1, 0.5f);
        }
        m_lock.SetActive(Farmland.Data.PlayerMgr.Instance.playerInfo.m_level < m_bluePrintCfgData.minLevel);
        m_selectBg.SetActive(m_selected);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The highlight is set before the callback runs, so the owner already sees this entry as
        // selected.
        m_selected = true;
        m_selectBg.SetActive(m_selected);
        if (m_clickCallback != null)
        {
            m_clickCallback(this);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void SetSelect(bool selected)
    {
        m_selected = selected;
        m_selectBg.SetActive(m_selected);
    }
}
