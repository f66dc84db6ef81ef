/*
 * Drives one convoy order row from the ElemeData it shares with ElemeMgr. Refresh shows the child
 * that matches the state. Update calls Refresh whenever the data's state differs from the last one
 * shown, because ElemeMgr changes states without notifying the row. While Idle, the row holds the
 * dinosaurs picked for each slot and marks them Sending, so they cannot be picked again. It sets
 * them Free again when they are removed, when the order changes or when the list is closed. A
 * dispatch hands them to ElemeMgr.StartConvoy, and ElemeOrderListUI routes per-index calls to the
 * row.
 */
using System;
using System.Collections.Generic;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 运输队列表中的一条订单：可派遣（挑恐龙、看货物）/ 运送中 / 领奖 / 冷却 四种样子
/// </summary>
public class ElemeOrderItem : MonoBehaviour
{
    private ElemeOrderListUI m_listUI;
    private ElemeData m_data;
    private ElemeOrderSending m_sending;
    /// <summary>
    /// Its length is m_maxDinos, with one entry per slot.
    /// </summary>
    private int[] m_preDinos = new int[0];     // 挑好还没派遣的恐龙，按位置，0 为空
    /// <summary>
    /// The slot that the open dinosaur picker will fill.
    /// </summary>
    private int m_pickSlot;
    /// <summary>
    /// Whether the Sending view is set up for the current trip. It is cleared when the order leaves
    /// Sending or is replaced, so the next trip sets the view up again.
    /// </summary>
    private bool m_sendingInited;
    private ElemeData.ElemeState m_shownState;

    public ElemeData Data
    {
        get { return m_data; }
    }

    public void Init(ElemeOrderListUI listUI, ElemeData data)
    {
        m_listUI = listUI;
        m_sending = transform.Find("Sending").GetComponent<ElemeOrderSending>();

        // 换了订单，或订单已不能派遣：先放回挑好的恐龙
        bool keepPre = m_data == data && data.m_state == ElemeData.ElemeState.Idle;
        if (!keepPre)
        {
            ReleasePreDinos();
            m_preDinos = new int[data.m_maxDinos];
        }
        if (m_data != data)
        {
            m_sendingInited = false;
        }
        m_data = data;

        // Listeners are removed before adding because Init runs on every list rebuild; without
        // this, one click would fire several times.
        transform.Find("Idle/btnStart").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Idle/btnStart").GetComponent<Button>().onClick.AddListener(OnBtnStart);
        transform.Find("Reward/btnGain").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Reward/btnGain").GetComponent<Button>().onClick.AddListener(OnBtnGain);
        transform.Find("Cooling/btnSkip").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Cooling/btnSkip").GetComponent<Button>().onClick.AddListener(OnBtnSkip);

        Refresh();
    }

    void Update()
    {
        if (m_data == null)
        {
            return;
        }
        // Polls for state changes made outside the row, such as a countdown ending, and refreshes
        // once per change.
        if (m_data.m_state != m_shownState)
        {
            Refresh();
        }
        if (m_data.m_state == ElemeData.ElemeState.Cooling)
        {
            transform.Find("Cooling/txtTime").GetComponent<Text>().text = Utility.GetTimeBySeconds(m_data.m_leftTime, true);
        }
    }

    public void Refresh()
    {
        m_shownState = m_data.m_state;
        // Shown 1-based, so index 0 reads 1.
        transform.Find("txtIndex").GetComponent<Text>().text = (m_data.m_index + 1).ToString();
        transform.Find("Idle").gameObject.SetActive(m_data.m_state == ElemeData.ElemeState.Idle);
        transform.Find("Reward").gameObject.SetActive(m_data.m_state == ElemeData.ElemeState.Reward);
        transform.Find("Cooling").gameObject.SetActive(m_data.m_state == ElemeData.ElemeState.Cooling);
        m_sending.SetShow(m_data.m_state == ElemeData.ElemeState.Sending);

        switch (m_data.m_state)
        {
            case ElemeData.ElemeState.Idle:
                UpdateSlots();
                UpdateCrops();
                break;
            case ElemeData.ElemeState.Sending:
                if (!m_sendingInited)
                {
                    m_sending.Init(m_data);
                    m_sendingInited = true;
                }
                break;
            case ElemeData.ElemeState.Cooling:
                transform.Find("Cooling/txtTime").GetComponent<Text>().text = Utility.GetTimeBySeconds(m_data.m_leftTime, true);
                break;
        }
        if (m_data.m_state != ElemeData.ElemeState.Sending)
        {
            // Leaving Sending resets the flag, so the Sending view is set up again on the next
            // trip.
            m_sendingInited = false;
        }
    }

    /// <summary>
    /// 恐龙位置：有恐龙显示头像，点击放回；空位点击去挑恐龙
    /// </summary>
    private void UpdateSlots()
    {
        for (int i = 0; i < m_preDinos.Length; i++)
        {
            Transform slot = transform.Find("Idle/Dinos/Slot" + i);
            DinosaurData dino = m_preDinos[i] == 0 ? null : Singleton<DinosaurDataMgr>.Instance.GetDinoByID(m_preDinos[i]);
            Image icon = slot.Find("Icon").GetComponent<Image>();
            icon.gameObject.SetActive(dino != null);
            slot.Find("Add").gameObject.SetActive(dino == null);
            if (dino != null)
            {
                icon.sprite = ResourceCacheMgr.Instance.LoadSprite(dino.Icon);
            }

            // The loop variable is copied because a for-loop variable is shared by every lambda;
            // capturing i directly would give every slot the final count.
            int slotIndex = i;
            Button btn = slot.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => OnSlotClick(slotIndex));
        }
        // Dispatch needs at least one picked dinosaur and every crop in stock.
        transform.Find("Idle/btnStart").GetComponent<Button>().interactable =
            GetPreSendingDinos().Count > 0 && Singleton<ElemeMgr>.Instance.IsCropsEnough(m_data);
    }

    /// <summary>
    /// 货物：图标和 仓库数量/需要数量，不够时标红
    /// </summary>
    private void UpdateCrops()
    {
        Transform crops = transform.Find("Idle/Crops");
        int i = 0;
        foreach (var crop in m_data.m_crops)
        {
            Transform cropTrans = crops.Find("Crop" + i);
            cropTrans.gameObject.SetActive(true);
            ItemConfigData cfg = Singleton<StorageMgr>.Instance.GetItemConfigData(crop.Key);
            cropTrans.Find("Icon").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(cfg.icon);
            int have = Singleton<StorageMgr>.Instance.GetItemCount(crop.Key);
            Text count = cropTrans.Find("Count").GetComponent<Text>();
            count.text = have + "/" + crop.Value;
            count.color = have >= crop.Value ? Color.white : Color.red;
            i++;
        }
        // Crop children beyond the order's crop count are hidden. The loop above needs a Crop
        // child for each crop.
        for (; i < crops.childCount; i++)
        {
            crops.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void OnSlotClick(int slot)
    {
        // An occupied slot is emptied. If it held the last pick, this order stops being the
        // picking one.
        if (m_preDinos[slot] != 0)
        {
            FreeDino(m_preDinos[slot]);
            m_preDinos[slot] = 0;
            if (GetPreSendingDinos().Count == 0 && ElemeMgr.curPreSendingIndex == m_data.m_index)
            {
                ElemeMgr.curPreSendingIndex = -1;
            }
            Refresh();
            return;
        }

        // 另一条订单正在挑恐龙：那一条退回
        if (ElemeMgr.curPreSendingIndex != -1 && ElemeMgr.curPreSendingIndex != m_data.m_index)
        {
            ElemeUI.Instance.GoBack(ElemeMgr.curPreSendingIndex);
        }
        ElemeMgr.curPreSendingIndex = m_data.m_index;
        m_pickSlot = slot;
        Singleton<UIMgr>.Instance.OpenUI(UIResource.DinoListUI, (Action)OnSelectDino, null, DinoListType.Eleme);
    }

    private void OnSelectDino()
    {
        DinosaurData dino = Singleton<DinoListDataMgr>.Instance.CurrentDinoData;
        // Only a free, active, adult dinosaur that is not free roaming and has at least
        // convoyStaminaCost stamina is added. The picker closes either way.
        if (dino != null &&
            dino.m_growthStage == GrowthStage.Adult &&
            dino.IsFree &&
            dino.IsActive &&
            !dino.IsFreeRoaming &&
            dino.m_rtData.m_stamina >= Singleton<ConfigDataMgr>.Instance.convoyStaminaCost)
        {
            ElemeUI.Instance.AddDinoToConvoy(m_data.m_index, m_pickSlot, dino.m_rtData.m_id);
        }
        Singleton<UIMgr>.Instance.Exit();
    }

    /// <summary>
    /// 把恐龙放进位置 slot；挑中的恐龙不再空闲，不会被别处选走
    /// </summary>
    public void AddDino(int slot, int id)
    {
        // Replacing a pick frees the old dinosaur first.
        if (m_preDinos[slot] != 0)
        {
            FreeDino(m_preDinos[slot]);
        }
        m_preDinos[slot] = id;
        DinosaurData dino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(id);
        dino.SetAnimalStatus(AnimalStatus.Sending);
        Refresh();
    }

    public List<int> GetPreSendingDinos()
    {
        List<int> list = new List<int>();
        foreach (int id in m_preDinos)
        {
            if (id != 0)
            {
                list.Add(id);
            }
        }
        return list;
    }

    /// <summary>
    /// 放回挑好还没派遣的恐龙
    /// </summary>
    public void ReleasePreDinos()
    {
        for (int i = 0; i < m_preDinos.Length; i++)
        {
            if (m_preDinos[i] != 0)
            {
                FreeDino(m_preDinos[i]);
                m_preDinos[i] = 0;
            }
        }
    }

    /// <summary>
    /// 运送结束，放回运送的恐龙
    /// </summary>
    public void FreeSentDinos()
    {
        Singleton<ElemeMgr>.Instance.FreeDinos(m_data);
    }

    public void SwitchToClose()
    {
        // Changes only the local state; nothing is sent.
        m_data.m_state = ElemeData.ElemeState.Cooling;
        Refresh();
    }

    public void SwitchToReward()
    {
        m_data.m_isSending = false;
        // Enters Reward at once, without waiting for the countdown, and clears m_isSending.
        m_data.m_state = ElemeData.ElemeState.Reward;
        Refresh();
    }

    public void HideDinos()
    {
        if (m_data != null && m_data.m_state == ElemeData.ElemeState.Sending)
        {
            m_sending.HideDinos();
        }
    }

    public void ShowDinos()
    {
        if (m_data != null && m_data.m_state == ElemeData.ElemeState.Sending)
        {
            m_sending.ShowDinos();
        }
    }

    public void HideFinishTipUI(bool showDino)
    {
        if (m_data != null && m_data.m_state == ElemeData.ElemeState.Sending)
        {
            m_sending.HideFinishTipUI(showDino);
        }
    }

    private void OnBtnStart()
    {
        List<int> dinos = GetPreSendingDinos();
        if (Singleton<ElemeMgr>.Instance.StartConvoy(m_data.m_index, dinos))
        {
            // 恐龙已在运送，不再放回
            m_preDinos = new int[m_data.m_maxDinos];
            Refresh();
            // Stock was just consumed, so the other Idle orders recheck their crops.
            m_listUI.CaculateCrops();
        }
    }

    private void OnBtnGain()
    {
        Singleton<ElemeMgr>.Instance.GainConvoyReward(m_data.m_index);
    }

    private void OnBtnSkip()
    {
        m_listUI.ShowSkipTip(m_data.m_index);
    }

    private static void FreeDino(int id)
    {
        DinosaurData dino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(id);
        // Only a dinosaur still in Sending is set Free.
        if (dino != null && dino.m_rtData.m_animalStatus == AnimalStatus.Sending)
        {
            dino.SetAnimalStatus(AnimalStatus.Free);
        }
    }
}
