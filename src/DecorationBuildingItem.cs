/*
 * Shop entry for a decoration. It sets the price and currency icon from the first-level upgrade
 * cost in every mode. Outside editor mode it then dims locked items and shows either the price or
 * the unlock level. There is no count limit, so only the lock blocks dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HedgehogTeam.EasyTouch;

public class DecorationBuildingItem : BuildingItem
{
    public Image m_imgCurrency;
    public Text m_txtPrice;
    public Text m_txtUnlockLevel;
    public Color m_lockNameColor;
    public Color m_unlockNameColor;
    public Color m_validCntColor;
    public Color m_unvalidCntColor;

    public override void UpdateUI()
    {
        base.UpdateUI();
        // The price is filled in before the editor-mode return, so editor mode shows it too.
        var itemData = new Farmland.Data.ItemData(m_upgradeData.upgradeCost.Key, m_upgradeData.upgradeCost.Value);
        m_imgCurrency.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(itemData.m_cfgData.icon);
        m_txtPrice.text = itemData.m_rtData.m_cnt.ToString();
        if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            return;
        }
        var color = Color.white;
        color.a = 0.5f;
        m_imgItem.color = m_isUnlock ? Color.white : color;
        m_txtUnlockLevel.text = "Unlock at Lv " + m_upgradeData.unlockLevel;
        if (m_isUnlock)
        {
            var buildingList = Farmland.Data.BuildingDataMgr.Instance.GetBuildingDataListByType(m_cfgData.id);
            var curCnt = 0;
            if (buildingList != null)
            {
                curCnt = buildingList.Count;
            }
            m_txtName.color = m_unlockNameColor;
            m_txtName.GetComponent<Outline>().enabled = true;
        }
        else
        {
            m_txtName.color = m_lockNameColor;
            m_txtName.GetComponent<Outline>().enabled = false;
        }
        // With no count limit, the price shows whenever the decoration is unlocked.
        m_txtPrice.gameObject.SetActive(m_isUnlock);
        m_txtUnlockLevel.gameObject.SetActive(!m_isUnlock);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // Outside editor mode, a locked decoration ignores presses, releases and lift-outs.
        if (!m_isUnlock && !SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            return;
        }
        base.OnPointerDown(eventData);

    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (!m_isUnlock && !SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            return;
        }
        base.OnPointerUp(eventData);
    }

    protected override void DealPanelToScreen(PointerEventData eventData)
    {
        if (!m_isUnlock && !SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            return;
        }
        base.DealPanelToScreen(eventData);
    }
    protected override void DealScreenToWorld(PointerEventData eventData)
    {
        base.DealScreenToWorld(eventData);
        if (m_3dBuild != null)
        {
            // Marks a building created by this drag as coming from the shop.
            m_3dBuild.buildData.m_rtData.m_dragFromShop = true;
        }
    }
}
