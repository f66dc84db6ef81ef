/*
 * Lets the player adjust the hatching parameters of the egg in a hatch cave and previews which
 * dinosaurs could hatch. InitUI takes the cave from the owning EggWarmUpUI and fills the preview
 * slots, the target's hatch parameters, one regulate item per parameter type and the remaining
 * time. Every change in a regulate item calls OnHatchParamChanged. It recomputes the preview from
 * a temporary egg copy and enables OK only when a value differs from the stored ones. OK applies
 * the change, first buying any missing resources with diamonds, then sends it to the server and
 * updates local state.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using System.Collections.Generic;
using System;

/// <summary>
/// 孵化蛋，改变孵化属性UI
/// </summary>
public class RegulateEggUI : MonoBehaviour
{
    public List<BreedChildItem> m_children;
    public List<Text> m_txtDinoParams;
    public List<RegulateEggParamItem> m_listRegulateItems;
    public Text m_txtTime;
    public Image m_imgDino;
    public Button m_btnOK;

    private HatchCave m_hatchCave;
    private float m_startTime;
    private List<ItemData> m_listUseItems = new List<ItemData>();
    private List<ItemData> m_listBuyItems = new List<ItemData>();
    private EggWarmUpUI m_eggWarmUpUI;
    private List<DinosaurBaseConfigData> m_listDinos = new List<DinosaurBaseConfigData>();

    public void InitUI(EggWarmUpUI wamUpUI)
    {
        m_eggWarmUpUI = wamUpUI;
        m_hatchCave = m_eggWarmUpUI.hatchCave;
        m_listDinos = HatchEggMgr.Instance.GetPossibleDino(m_hatchCave.hatchEggData);
        for (int i = 0; i < m_children.Count; i++)
        {
            // Preview slots beyond the number of possible dinosaurs are hidden.
            m_children[i].gameObject.SetActive(i < m_listDinos.Count);
            if (i < m_listDinos.Count)
                m_children[i].InitUI(m_listDinos[i]);
        }
        for (int i = 0; i < m_txtDinoParams.Count; i++)
        {
            m_txtDinoParams[i].text = m_hatchCave.hatchEggData.targetDino.hatchPara[i].ToString();
        }
        for (int i = 0; i < m_listRegulateItems.Count; i++)
        {
            // Regulate items are paired with parameter types by position, starting at 1, so item 0
            // handles type 1.
            m_listRegulateItems[i].InitUI(m_hatchCave, (HatchEggParamType)(i + 1), OnHatchParamChanged);
        }
        m_txtTime.text = Utility.GetTimeBySeconds(m_hatchCave.hatchEggData.m_leftTime, true);
        m_imgDino.sprite = ResourceCacheMgr.Instance.LoadSprite(m_hatchCave.hatchEggData.targetDino.iconBaby);
        gameObject.SetActive(true);
        // OK starts disabled until a parameter moves away from its stored value.
        m_btnOK.interactable = false;
    }

    /// <summary>
    /// 重置按钮
    /// </summary>
    public void OnBtnReset()
    {
        List<DinosaurBaseConfigData> listBaseData = HatchEggMgr.Instance.GetPossibleDino(m_hatchCave.hatchEggData);
        m_listDinos = listBaseData;
        for (int i = 0; i < m_children.Count; i++)
        {
            m_children[i].gameObject.SetActive(i < listBaseData.Count);
            if (i < listBaseData.Count)
                m_children[i].InitUI(listBaseData[i]);
        }
        for (int i = 0; i < m_listRegulateItems.Count; i++)
        {
            m_listRegulateItems[i].InitUI(m_hatchCave, (HatchEggParamType)(i + 1), OnHatchParamChanged);
        }
    }

    private void OnHatchParamChanged()
    {
        // A temporary HatchEggData holding only the egg id and the candidate parameters lets
        // GetPossibleDino preview the outcome without touching the cave's real data.
        HatchEggData tempHatchEggData = new HatchEggData();
        tempHatchEggData.m_eggID = m_hatchCave.hatchEggData.m_eggID;
        tempHatchEggData.m_hatchParams = new List<int>();
        for (int i = 0; i < m_listRegulateItems.Count; i++)
        {
            tempHatchEggData.m_hatchParams.Add((int)m_listRegulateItems[i].currentVal);
        }
        //更新展示图
        bool updateDinos = false;
        List<DinosaurBaseConfigData> listBaseData = HatchEggMgr.Instance.GetPossibleDino(tempHatchEggData);
        // The preview is rebuilt only if some id differs, position by position, from the list
        // already shown.
        for (int i = 0; i < listBaseData.Count; i++)
        {
            if (listBaseData[i].id != m_listDinos[i].id)
            {
                updateDinos = true;
                break;
            }
        }
        if (updateDinos)
        {
            m_listDinos = listBaseData;
            for (int i = 0; i < m_children.Count; i++)
            {
                m_children[i].gameObject.SetActive(i < listBaseData.Count);
                if (i < listBaseData.Count)
                    m_children[i].InitUI(listBaseData[i]);
            }
        }
        //确定按钮
        bool change = false;
        for (int i = 0; i < m_listRegulateItems.Count; i++)
        {
            // For example, stored parameters 3,5,2 and current values 3,6,2 enable OK, and
            // returning to 3,5,2 disables it again.
            if ((int)m_listRegulateItems[i].currentVal != m_hatchCave.hatchEggData.m_hatchParams[i])
            {
                change = true;
                break;
            }
        }
        m_btnOK.interactable = change;
    }

    /// <summary>
    /// 确定按钮
    /// </summary>
    public void OnBtnOK()
    {
        m_listUseItems.Clear();
        m_listBuyItems.Clear();
        for (int i = 0; i < m_listRegulateItems.Count; i++)
        {
            HatchEggResourceCfgData cfgData = m_listRegulateItems[i].currentResourceCfgData;
            // Items with no selected resource add nothing, and if no item has one, OK just closes.
            if (cfgData != null)
            {
                int useCnt = m_listRegulateItems[i].useRscCount;
                ItemConfigData itemCfgData = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(Farmland.Data.ItemType.HatchEggResource, cfgData.id);
                ItemData itemData = new ItemData(itemCfgData.id, useCnt);
                m_listUseItems.Add(itemData);
                int existCnt = StorageMgr.Instance.GetItemCount(itemCfgData.id);
                // Only the shortfall is bought: using 5 with 2 in storage queues 3 for purchase.
                if (useCnt > existCnt)
                {
                    //缺路不足，待购买
                    ItemData tempItem = new ItemData(itemCfgData.id, useCnt - existCnt);
                    m_listBuyItems.Add(tempItem);
                }
            }
        }
        if (m_listUseItems.Count == 0)
        {
            OnBtnClose();
            return;
        }
        if (m_listBuyItems.Count == 0)
        {
            DealRegulateEggRaram();
        }
        else
        {
            // BuyItems is passed as the callback of the gem conversion window.
            UIMgr.Instance.OpenUI(UIResource.GemConvertUI, BuyItems, null, m_listBuyItems);
        }
    }

    /// <summary>
    /// 请求生成调整资源调整属性数据
    /// </summary>
    private void DealRegulateEggRaram()
    {
        // The deltas of the first three regulate items are sent, so at least three items are
        // expected here.
        NetworkingInterface.Instance.SendRegulateEggHatchParam(m_hatchCave.buildData.m_rtData.m_id, 
            m_listRegulateItems[0].deltaParam, m_listRegulateItems[1].deltaParam, m_listRegulateItems[2].deltaParam, 
            Utility.ConvertItemListToNetItems(m_listUseItems));
        // After the request, the stored parameters take the chosen values, the used resources
        // leave storage, and the next regulate time is set hatchCD seconds from now.
        for (int i = 0; i < m_hatchCave.hatchEggData.m_hatchParams.Count; i++)
        {
            m_hatchCave.hatchEggData.m_hatchParams[i] = (int)m_listRegulateItems[i].currentVal;
        }
        for (int i = 0; i < m_listUseItems.Count; i++)
        {
            Singleton<StorageMgr>.Instance.ConsumeItem(m_listUseItems[i].m_cfgData.id, m_listUseItems[i].m_rtData.m_cnt);
        }
        m_hatchCave.hatchEggData.m_nextRegulateTime = DateTime.Now.AddSeconds(m_hatchCave.eggData.m_cfgData.hatchCD);
        MsgMgr.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Regulate_HatchParam);
        OnBtnClose();
    }

    private void BuyItems()
    {
        UIMgr.Instance.Exit();
        NetworkingInterface.Instance.SendItemBuy(Utility.ConvertItemListToNetItems(m_listBuyItems), BuyItemsCallback);
    }

    private void BuyItemsCallback(string strResp)
    {
        int totalPrice = 0;
        for (int i = 0; i < m_listBuyItems.Count; i++)
        {
            Singleton<StorageMgr>.Instance.AddItem(m_listBuyItems[i].m_cfgData.id, m_listBuyItems[i].m_rtData.m_cnt);
            // The price is summed per item as buyPrice times bought count, so 3 at 10 plus 2 at 15
            // costs 60 diamonds, charged when this callback runs.
            totalPrice += m_listBuyItems[i].m_cfgData.buyPrice.Value * m_listBuyItems[i].m_rtData.m_cnt;
        }
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, totalPrice);
        m_listBuyItems.Clear();
        // The bought items are now in storage, so the consumption in DealRegulateEggRaram can
        // proceed.
        DealRegulateEggRaram();
    }

    private void Update()
    {
        // The remaining-time text refreshes at most once a second.
        if (Time.time - m_startTime < 1f)
        {
            return;
        }
        m_txtTime.text = Utility.GetTimeBySeconds(m_hatchCave.hatchEggData.m_leftTime, true);
        m_startTime = Time.time;
    }

    public void OnBtnClose()
    {
        m_eggWarmUpUI.OnBtnCloseRegulateUI();
    }
}
