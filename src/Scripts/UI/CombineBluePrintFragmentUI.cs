/*
 * Lists blueprint fragment types in a grid and turns collected fragments into whole blueprints.
 * CombineBluePrintFragmentUI builds one BluePrintFragmentItem per blueprint config, ordered by
 * ascending sort value, and selects the first one. Each item shows held fragments against
 * pieceNeeded as a slider and a text, and reports clicks to OnClickItem. OnClickItem keeps a
 * single selection and enables the combine button only when enough fragments are held.
 * OnBtnCombine converts as many full sets as possible, updates storage locally, shows a reward
 * window and sends the result to the server.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BluePrintFragmentItem : MonoBehaviour
{
    private Action<BluePrintFragmentItem> m_clickCallback;
    private BluePrintConfigData m_bluePrintCfgData;
    private ItemConfigData m_itemCfgData;
    private bool m_select;

    public Image m_imgItem;
    public Slider m_sliderCnt;
    public Text m_txtCnt;
    public Animator m_anim;

    public BluePrintConfigData bluePrintCfgData
    {
        get
        {
            return m_bluePrintCfgData;
        }
    }

    public ItemConfigData itemCfgData
    {
        get
        {
            return m_itemCfgData;
        }
    }

    public bool selected
    {
        get
        {
            return m_select;
        }
    }

    /// <summary>
    /// Read from storage on every access, so it reflects fragments consumed by a combine right
    /// away.
    /// </summary>
    public int itemCnt
    {
        get
        {
            return StorageMgr.Instance.GetItemCount(m_itemCfgData.id);
        }
    }

    public int needCnt
    {
        get
        {
            return m_bluePrintCfgData.pieceNeeded;
        }
    }

    public void InitItem(BluePrintConfigData bluePrintCfgData, Action<BluePrintFragmentItem> callback)
    {
        m_bluePrintCfgData = bluePrintCfgData;
        m_clickCallback = callback;
        m_itemCfgData = StorageMgr.Instance.GetItemConfigData(bluePrintCfgData.pieceID);
        UpdateUI();
    }

    public void UpdateUI()
    {
        m_imgItem.sprite = ResourceCacheMgr.Instance.LoadSprite(m_itemCfgData.icon);
        m_sliderCnt.maxValue = m_bluePrintCfgData.pieceNeeded;
        m_sliderCnt.value = itemCnt;
        m_txtCnt.text = itemCnt + "/" + m_bluePrintCfgData.pieceNeeded;
    }

    public void OnClick()
    {
        if (m_clickCallback != null)
        {
            m_clickCallback(this);
        }
    }

    /// <summary>
    /// Only selecting fires the animator trigger. Deselecting just refreshes the counts.
    /// </summary>
    public void SetSelect(bool sel)
    {
        m_select = sel;
        if (sel)
        {
            m_anim.SetTrigger("select");
        }
        UpdateUI();
    }
}

public class CombineBluePrintFragmentUI : BaseUI
{
    public BluePrintFragmentItem m_prefabItem;
    public Transform m_grid;
    public Button m_btnCombine;

    private BluePrintFragmentItem m_currentSelect;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        InitUI();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    private void InitUI()
    {
        Dictionary<int, BluePrintConfigData> allBluePrints = InternalDecoDataMgr.Instance.GetBluePrintConfigDatas();
        // Destroy is deferred to the end of the frame, so childCount stays fixed and every old
        // child is removed by this loop.
        for (int i = 0; i < m_grid.childCount; i ++)
        {
            Destroy(m_grid.GetChild(i).gameObject);
        }
        List<BluePrintConfigData> listBluePrints = new List<BluePrintConfigData>();
        foreach(BluePrintConfigData bluePrint in allBluePrints.Values)
        {
            listBluePrints.Add(bluePrint);
        }
        listBluePrints.Sort((BluePrintConfigData x, BluePrintConfigData y) =>
        {
            int cvalue = x.sort.CompareTo(y.sort);

            return cvalue;
        });
        for (int i = 0; i < listBluePrints.Count; i ++)
        {
            BluePrintFragmentItem item = GameObject.Instantiate<BluePrintFragmentItem>(m_prefabItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(m_grid);
            item.transform.localScale = Vector3.one;
            item.transform.localEulerAngles = Vector3.zero;
            item.InitItem(listBluePrints[i], OnClickItem);
            // The first item is selected at once, so the combine button state matches a selection
            // from the start.
            if (i == 0)
            {
                OnClickItem(item);
            }
        }
    }

    private void OnClickItem(BluePrintFragmentItem item)
    {
        // Clicking the item that is already selected does nothing and does not retrigger its
        // animation.
        if (item.selected)
        {
            return;
        }
        if (m_currentSelect != null)
        {
            m_currentSelect.SetSelect(false);
        }
        item.SetSelect(true);
        m_currentSelect = item;
        m_btnCombine.interactable = m_currentSelect.itemCnt >= m_currentSelect.needCnt;
    }

    public void OnBtnCombine()
    {
        // Integer division counts whole sets only. With 7 fragments and pieceNeeded 3, produceCnt
        // is 2, consumeCnt is 6, and one fragment is left over.
        int produceCnt = m_currentSelect.itemCnt / m_currentSelect.needCnt;
        int consumeCnt = produceCnt * m_currentSelect.bluePrintCfgData.pieceNeeded;
        StorageMgr.Instance.ConsumeItem(m_currentSelect.bluePrintCfgData.pieceID, consumeCnt);
        ItemConfigData itemCfgData = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(Farmland.Data.ItemType.Blue_print, m_currentSelect.bluePrintCfgData.id);
        StorageMgr.Instance.AddItem(itemCfgData.id, produceCnt);
        m_currentSelect.UpdateUI();
        List<Farmland.Data.ItemData> items = new List<Farmland.Data.ItemData>();
        items.Add(new Farmland.Data.ItemData(itemCfgData.id, produceCnt));
        UIMgr.Instance.OpenUI(UIResource.GetRewardUI, items);
        // Storage is updated locally before the server message is sent, and the message carries
        // the same item list shown in the reward window.
        NetworkingInterface.Instance.SendCombineBluePrintFragment(Utility.ConvertItemListToNetItems(items));
    }

    public void OnBtnClose()
    {
        UIMgr.Instance.Exit();
    }
}
