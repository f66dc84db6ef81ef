/*
 * Lets the player choose, buy, install and remove a blueprint decoration on the Stable passed to
 * OnEnter. InitUI fills the grid with one entry per blueprint config and selects the first.
 * OnSelectItem stores the chosen entry and its storage item config, which UpdateCurrentItemUI and
 * CreateModel read to set counts, texts, buttons and a preview model the player can rotate. Each
 * button opens a dialog whose confirm action sends a network request, and the response callback
 * then updates local currency, storage counts and the stable's m_bluePrintId before refreshing the
 * panel. All handlers share m_currentItem and m_curItemCfg, so a selection must exist before any
 * button is used.
 */
using System;
using System.Collections.Generic;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InternalDecorationUI : BaseUI
{
    public Text m_txtCnt;
    public Text m_txtName;
    public Text m_txtDesp;
    public Transform m_grid;
    public Button m_btnApply;
    public Button m_btnUnload;
    public Button m_btnBuy;
    public Transform m_modelRoot;
    public BluePrintItem m_prefab;
    public GameObject m_redDot;

    private Stable m_stable;
    private BluePrintItem m_currentItem;
    private ItemConfigData m_curItemCfg;

    private void Start()
    {
        // Dragging anywhere on this object rotates the preview through OnDragModel. An existing
        // EventTrigger is reused, and the entry is added to its list rather than replacing the
        // list.
        EventTrigger.Entry entry = new EventTrigger.Entry() { eventID = EventTriggerType.Drag };
        entry.callback.AddListener(OnDragModel);

        EventTrigger trigger = GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = gameObject.AddComponent<EventTrigger>();
        }
        trigger.triggers.Add(entry);
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // objs[0] must be the Stable being decorated, because InitUI reads its buildData straight
        // away.
        m_stable = objs[0] as Stable;
        InitUI();
    }

    public override void OnPause()
    {
        base.OnPause();
        // The preview stays hidden while another screen pauses this one. OnResume shows it again
        // and refreshes the panel, since counts may have changed in the meantime.
        m_modelRoot.gameObject.SetActive(false);
    }

    public override void OnResume()
    {
        base.OnResume();
        m_modelRoot.gameObject.SetActive(true);
        UpdateCurrentItemUI();
    }

    public void InitUI()
    {
        // The installed blueprint, when GetItemConfigData finds one, goes first, followed by every
        // config sorted by ascending sort. The installed blueprint therefore appears twice in the
        // list, and the dicItems check below keeps only its first copy at the top.
        List<BluePrintConfigData> bluePrintConfigDatas = new List<BluePrintConfigData>();
        ItemConfigData cfgData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_stable.buildData.m_rtData.m_bluePrintId);
        if (cfgData != null)
        {
            BluePrintConfigData currentBluePrintConfigData = Singleton<InternalDecoDataMgr>.Instance.GetBluePrintConfigData(cfgData.itemID);
            bluePrintConfigDatas.Add(currentBluePrintConfigData);
        }

        List<BluePrintConfigData> configDatas = new List<BluePrintConfigData>();
        var datas = Singleton<InternalDecoDataMgr>.Instance.GetBluePrintConfigDatas();
        foreach(BluePrintConfigData data in datas.Values)
        {
            configDatas.Add(data);
        }

        configDatas.Sort((x, y) =>
        {
            int sort = x.sort.CompareTo(y.sort);
            return sort;
        });

        bluePrintConfigDatas.AddRange(configDatas);

        // Destroy takes effect at the end of the frame, so childCount stays stable while this loop
        // runs.
        for (int i = 0; i < m_grid.childCount; i++)
        {
            Destroy(m_grid.GetChild(i).gameObject);
        }

        Dictionary<int, BluePrintItem> dicItems = new Dictionary<int, BluePrintItem>();

        for (int i = 0; i < bluePrintConfigDatas.Count; i++)
        {
            // Skips ids that already have an entry, such as the second copy of the installed
            // blueprint.
            if (dicItems.ContainsKey(bluePrintConfigDatas[i].id))
            {
                continue;
            }

            BluePrintItem item = Instantiate(m_prefab);
            item.gameObject.SetActive(true);
            item.transform.SetParent(m_grid);
            item.transform.localScale = Vector3.one;
            item.Init(bluePrintConfigDatas[i], OnSelectItem);

            var itemConfigData = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Blue_print, bluePrintConfigDatas[i].id);

            // Only the installed blueprint's entry is tinted white; the others keep the prefab's
            // colour.
            if (cfgData != null && cfgData.id == itemConfigData.id)
            {
                item.m_imgBluePrint.color = Color.white;
            }

            item.name = bluePrintConfigDatas[i].id.ToString();
            dicItems.Add(bluePrintConfigDatas[i].id, item);
            // Simulates a click on the first entry so the panel opens with a selection. That entry
            // is the installed blueprint, or the one with the lowest sort when none is installed.
            if (i == 0)
            {
                item.OnPointerClick(null);
            }
        }
    }

    private void OnSelectItem(BluePrintItem item)
    {
        // Clicking the entry that is already selected does nothing. Otherwise the previous entry
        // is deselected before the new one replaces it.
        if (item == m_currentItem)
        {
            return;
        }
        if (m_currentItem == null)
        {
            m_currentItem = item;
        }
        else
        {
            m_currentItem.SetSelect(false);

            m_currentItem = item;
        }

        // The storage item id in this config is the key for counts, purchases and installs, not
        // the blueprint config id.
        m_curItemCfg = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Blue_print, m_currentItem.bluePrintCfgData.id);
        UpdateCurrentItemUI();
        CreateModel();
    }

    private void UpdateCurrentItemUI()
    {
        // Buttons follow these rules. If the selected blueprint is the installed one, only Unload
        // shows. Otherwise Apply shows when at least one copy is owned, and Buy shows only when
        // sourceType is 1, none are owned and the player's level reaches minLevel. For example, at
        // level 5 with minLevel 8, the text reads "unlock at Lv 8" and Buy stays hidden.
        int count = Singleton<StorageMgr>.Instance.GetItemCount(m_curItemCfg.id);
        m_txtCnt.text = "x" + count;
        m_txtName.text = m_currentItem.bluePrintCfgData.typeName;

        bool isUnlock = PlayerMgr.Instance.playerInfo.m_level >= m_currentItem.bluePrintCfgData.minLevel;
        if (isUnlock)
        {
            m_txtDesp.text = m_currentItem.bluePrintCfgData.sourceDescription;
        }
        else
        {
            m_txtDesp.text = "unlock at Lv " + m_currentItem.bluePrintCfgData.minLevel;
        }

        ItemConfigData configData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_stable.buildData.m_rtData.m_bluePrintId);
        if (configData != null)
        {
            if (configData.id == m_curItemCfg.id)
            {
                m_btnUnload.gameObject.SetActive(true);
                m_btnApply.gameObject.SetActive(false);
                m_btnBuy.gameObject.SetActive(false);
            }
            else
            {
                m_btnUnload.gameObject.SetActive(false);
                m_btnApply.gameObject.SetActive(count > 0);
                m_btnBuy.gameObject.SetActive(m_currentItem.bluePrintCfgData.sourceType == 1 && count == 0 && isUnlock);
            }
        }
        else
        {
            m_btnUnload.gameObject.SetActive(false);
            m_btnApply.gameObject.SetActive(count > 0);
            m_btnBuy.gameObject.SetActive(m_currentItem.bluePrintCfgData.sourceType == 1 && count == 0 && isUnlock);
        }
		// The red dot reflects InternalDecoDataMgr's fragment check and does not depend on the
		// selected entry.
		m_redDot.SetActive(Singleton<InternalDecoDataMgr>.Instance.HaveFragmentToCombineVisibal());
    }

    private void CreateModel()
    {
        for (int i = 0; i < m_modelRoot.childCount; i++)
        {
            // Only one preview model exists at a time; the old one is destroyed before the new
            // prefab is spawned.
            Destroy(m_modelRoot.GetChild(i).gameObject);
        }

        GameObject itemGo = Utility.CreateGameObject(m_currentItem.bluePrintCfgData.prefab, m_modelRoot);
        // All children of the model move to the Internal_decoration layer, and the rotation resets
        // so each new model starts facing the same way.
        Utility.ChangeChildrenLayers(itemGo, LayerMask.NameToLayer("Internal_decoration"));
        m_modelRoot.localEulerAngles = Vector3.zero;
    }

    private void OnDragModel(BaseEventData eventData)
    {
        PointerEventData ed = (PointerEventData)eventData;
        Vector3 eulerAngles = m_modelRoot.localRotation.eulerAngles;
        // Horizontal drag turns the model around y. A drag of 10 pixels to the right lowers the
        // yaw by 10 degrees.
        eulerAngles.y -= ed.delta.x;
        m_modelRoot.localRotation = Quaternion.Euler(eulerAngles);
    }

    #region event

    public void OnBtnApply()
    {
        // installCost.Key is the item config id of the currency, and installCost.Value is the
        // amount to pay.
        Singleton<UIMgr>.Instance.OpenUI(UIResource.CurrencyConfirmUI, ConfirmApply, null,
            m_curItemCfg.name, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0091"), CurrencyConfirmType.CurrencyConfirmItem, m_currentItem.bluePrintCfgData.installCost.Key, m_currentItem.bluePrintCfgData.installCost.Value);
    }
    void ConfirmApply()
    {
        // Exit closes the confirm dialog. The currency enum comes from the cost item's itemID. If
        // the player lacks diamonds, the store opens; if another currency is short, a gem
        // conversion is offered instead.
        Singleton<UIMgr>.Instance.Exit();
        ItemConfigData configData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_currentItem.bluePrintCfgData.installCost.Key);
        Currency currency = (Currency)configData.itemID;
        if (PlayerMgr.Instance.IsCurrencyEnough(currency, m_currentItem.bluePrintCfgData.installCost.Value))
        {
            Singleton<NetworkingInterface>.Instance.SendInstallInternalDeco(m_stable.buildData.m_rtData.m_id, m_curItemCfg.id, NormalApplyCallback);
        }
        else
        {
            if (currency == Currency.Diamond)
            {
                SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
            }
            else
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI, UseGemToApply, null, m_currentItem.bluePrintCfgData.installCost.Key, m_currentItem.bluePrintCfgData.installCost.Value);
            }
        }
    }

    /// <summary>
    /// Currency is deducted locally only after the server accepts the install.
    /// </summary>
    void NormalApplyCallback(string strResp)
    {
        ItemConfigData configData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_currentItem.bluePrintCfgData.installCost.Key);
        PlayerMgr.Instance.ConsumeCurrency((Currency)configData.itemID, m_currentItem.bluePrintCfgData.installCost.Value);
        ApplyCallback(strResp);
    }

    /// <summary>
    /// Converts the shortfall into a gem price. If the player has enough diamonds, the full cost
    /// amount of the currency item is bought first; otherwise the store opens.
    /// </summary>
    void UseGemToApply()
    {
        Singleton<UIMgr>.Instance.Exit();
        ItemConfigData configData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_currentItem.bluePrintCfgData.installCost.Key);
        int gem = Utility.CurrencyConvertToGem((Currency)configData.itemID, m_currentItem.bluePrintCfgData.installCost.Value);

        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, gem))
        {
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
        }
        else
        {
            string strItem =  Utility.ConvertItemToNetItem(m_currentItem.bluePrintCfgData.installCost.Key, m_currentItem.bluePrintCfgData.installCost.Value);
            Singleton<NetworkingInterface>.Instance.SendItemBuy(strItem, BuyGemToApplyCallback);
        }
    }

    /// <summary>
    /// Deducts the gems, then installs with ApplyCallback rather than NormalApplyCallback, so the
    /// install cost is not deducted in local currency a second time.
    /// </summary>
    void BuyGemToApplyCallback(string strResp)
    {
        ItemConfigData configData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_currentItem.bluePrintCfgData.installCost.Key);
        int gem = Utility.CurrencyConvertToGem((Currency)configData.itemID, m_currentItem.bluePrintCfgData.installCost.Value);

        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, gem);
        Singleton<NetworkingInterface>.Instance.SendInstallInternalDeco(m_stable.buildData.m_rtData.m_id, m_curItemCfg.id, ApplyCallback);
    }

    /// <summary>
    /// Any blueprint already installed returns to storage as one item. The new id is then written
    /// to the stable and one copy of it is consumed. The order matters: the old id must be read
    /// before it is overwritten.
    /// </summary>
    void ApplyCallback(string strResp)
    {
        ItemConfigData configData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_stable.buildData.m_rtData.m_bluePrintId);
        if (configData != null)
        {
            Singleton<StorageMgr>.Instance.AddItem(configData.id, 1);
        }
        m_stable.buildData.m_rtData.m_bluePrintId = m_curItemCfg.id;
        Singleton<StorageMgr>.Instance.ConsumeItem(m_curItemCfg.id, 1);
        UpdateCurrentItemUI();
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.DecorateStable);
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Equip_blue_print);
    }

    public void OnBtnUnload()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, ConfirmUnload, null, m_curItemCfg.name, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0073"), false);
    }

    void ConfirmUnload()
    {
        Singleton<NetworkingInterface>.Instance.SendUnInstallInternalDeco(m_stable.buildData.m_rtData.m_id, m_curItemCfg.id, UnloadCallback);
    }

    public void UnloadCallback(string strResp)
    {
        // An m_bluePrintId of 0 means nothing is installed. The removed blueprint goes back to
        // storage.
        m_stable.buildData.m_rtData.m_bluePrintId = 0;
        Singleton<StorageMgr>.Instance.AddItem(m_curItemCfg.id, 1);
        UpdateCurrentItemUI();
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.DecorateStable);
    }

    public void OnBtnBuy()
    {
        // Buying uses the item's buyPrice (currency item id and amount), not the installCost used
        // by Apply.
        Singleton<UIMgr>.Instance.OpenUI(UIResource.CurrencyConfirmUI, ConfirmBuyBluePrint, null, m_curItemCfg.name, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0074"), CurrencyConfirmType.CurrencyConfirmItem, m_curItemCfg.buyPrice.Key, m_curItemCfg.buyPrice.Value);
    }

    public void ConfirmBuyBluePrint()
    {
        Singleton<UIMgr>.Instance.Exit();
        ItemConfigData configData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_curItemCfg.buyPrice.Key);
        if (PlayerMgr.Instance.IsCurrencyEnough((Currency)configData.itemID, m_curItemCfg.buyPrice.Value))
        {
            // The network item string has the form "id:count" and buys exactly one copy.
            string itemNetstr = m_curItemCfg.id + ":" + 1;
            Singleton<NetworkingInterface>.Instance.SendItemBuy(itemNetstr, BuyPrintItemCallback);
        } 
        else
        {
            // Unlike Apply, a shortfall in any currency opens the store, with no gem conversion
            // offered.
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
        }
    }

    void BuyPrintItemCallback(string strResp)
    {
        ItemConfigData configData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_curItemCfg.buyPrice.Key);
        // The price is deducted and one copy added only after the server responds, and then the
        // buttons refresh.
        PlayerMgr.Instance.ConsumeCurrency((Currency)configData.itemID, m_curItemCfg.buyPrice.Value);
        Singleton<StorageMgr>.Instance.AddItem(m_curItemCfg.id, 1);
        UpdateCurrentItemUI();
        //analytics
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.diamond_buyitem_dec, AnalyticsMgr.GetParam("id", m_curItemCfg.id, configData.name, m_curItemCfg.buyPrice.Value));
    }

    public void OnBtnFragment()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.CombineBluePrintFragmentUI);
    }

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

    #endregion
}
