/*
 * Runs the list panel for an active order. InitUI sets the title from the first order-function
 * building, then rebuilds one OrderItem per entry in the shared order data and selects the first
 * one. The selection is kept in m_curSelectItem, and each button handler reads it. The reward
 * slots, go button and finished tip follow it. OnBtnGo routes to explore or to a farm building,
 * and OnBtnFinish fills the order either at once or after a gem purchase that waits on the server.
 * The dinosaur slot and the fill-order button are recomputed from the same order data after each
 * change, and Update refreshes the countdown every frame.
 */
using System;
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class OrderListUI : MonoBehaviour
{
    #region Fields
    public Text m_txtLeftTime;
    public Text m_txtTitle;

    public Transform m_grid;
    public OrderItem m_itemPrefab;
    public Animator m_animReward;

    /// <summary>
    /// Child i here and child i of m_txtRewardCntRoot show the icon and count of the same reward,
    /// so both roots need at least as many children as an order has rewards.
    /// </summary>
    public Transform m_imgRewardRoot;
    public Transform m_txtRewardCntRoot;

    public GameObject m_btnGo;
    public GameObject m_finishTip;
    public GameObject m_unfinishRoot;

    public Image m_imgDino;
    public Text m_txtDinoLv;
    public Transform m_tagRoot;
    public Animator m_aniDino;

    public GameObject m_btnFillOrder;

    /// <summary>
    /// Set only by OnClickOrderItem. The go, finish, buy and fill handlers all expect a selection
    /// to exist when they run.
    /// </summary>
    private OrderItem m_curSelectItem;

    private List<OrderItem> m_listItems = new List<OrderItem>();
    #endregion

    #region Properties
    /// <summary>
    /// Fetched from OrderDataMgr on every access, so the panel always reads whatever order the
    /// manager currently holds.
    /// </summary>
    private OrderData orderData
    {
        get
        {
            return OrderDataMgr.Instance.orderData;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Index 0 is read directly, so at least one building with the ORDER function must exist.
    /// </summary>
    public void InitUI()
    {
        List<BuildingData> buildingDatas = BuildingDataMgr.Instance.GetBuildingDatasByBldFun(BuildingFunction.ORDER);
        m_txtTitle.text = buildingDatas[0].m_cfgData.name;
        UpdateUI();
    }

    /// <summary>
    /// Order matters here: CreateOrderItems selects the first item, and UpdateCurrentItem then
    /// reads that selection.
    /// </summary>
    private void UpdateUI()
    {
        CreateOrderItems();
        UpdateCurrentItem();
        UpdateDino();
        UpdateExtraBonus();
        SetShow(true);
    }

    private void CreateOrderItems()
    {
        // Unity defers Destroy to the end of the frame, so childCount stays stable while this loop
        // runs.
        for (int i = 0; i < m_grid.childCount; ++i)
        {
            Destroy(m_grid.GetChild(i).gameObject);
        }

        m_listItems.Clear();
        for (int i = 0; i < orderData.m_listOrders.Count; ++i)
        {
            OrderItem item = Instantiate(m_itemPrefab);
            item.transform.SetParent(m_grid);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.localEulerAngles = Vector3.zero;
            m_listItems.Add(item);
            item.InitUI(orderData.m_listOrders[i], OnClickOrderItem);
            // Selecting inside the loop makes the first order the selection whenever the list is
            // rebuilt.
            if (i == 0)
            {
                OnClickOrderItem(item);
            }
        }
    }

    /// <summary>
    /// Fills reward slot pairs from the selected item's reward map and counts the slots used in
    /// activeIndex. The trailing loop hides every slot from activeIndex on. For example, 2 rewards
    /// and 4 slots leave slots 0 and 1 shown and slots 2 and 3 hidden. With no selection, every
    /// slot is hidden and the go, unfinished and finished objects keep their previous state.
    /// </summary>
    private void UpdateCurrentItem()
    {
        int activeIndex = 0;
        if (m_curSelectItem != null)
        {
            foreach (var reward in m_curSelectItem.itemData.m_rtData.m_reward)
            {
                ItemConfigData itemCfgData = StorageMgr.Instance.GetItemConfigData(reward.Key);
                Image imgReward = m_imgRewardRoot.GetChild(activeIndex).GetComponent<Image>();
                imgReward.sprite = ResourceCacheMgr.Instance.LoadSprite(itemCfgData.icon);
                imgReward.gameObject.SetActive(true);

                Text txtCnt = m_txtRewardCntRoot.GetChild(activeIndex).GetComponent<Text>();
                txtCnt.text = reward.Value.ToString();
                txtCnt.gameObject.SetActive(true);
                activeIndex++;
            }

            // Show the go btn
            if (m_curSelectItem.itemData.m_rtData.m_gotoType != (int)OrderConfigType.Animal && !m_curSelectItem.itemData.m_rtData.m_finished
                && StorageMgr.Instance.GetItemCount(m_curSelectItem.itemData.m_cfgData.id) < m_curSelectItem.itemData.m_rtData.m_count)
            {
                // Shown only for non-Animal orders that are unfinished and not yet covered by
                // storage. For example, needing 5 while owning 3 shows it, and owning 5 hides it.
                m_btnGo.gameObject.SetActive(true);
            }
            else
            {
                m_btnGo.gameObject.SetActive(false);
            }

            // The unfinished controls and the finished tip are always opposites.
            m_unfinishRoot.SetActive(!m_curSelectItem.itemData.m_rtData.m_finished);
            m_finishTip.SetActive(m_curSelectItem.itemData.m_rtData.m_finished);
        }

        for (int i = activeIndex; i < m_imgRewardRoot.childCount; ++i)
        {
            m_imgRewardRoot.GetChild(i).gameObject.SetActive(false);
            m_txtRewardCntRoot.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The dinosaur icon is hidden when the selected id does not resolve, but the required level is
    /// shown either way. Each child of m_tagRoot is an icon slot. The first m_needDinoTag.Count
    /// slots get icons and the rest are hidden, so tags beyond the slot count are not displayed.
    /// </summary>
    private void UpdateDino()
    {
        DinosaurData dinoData = DinosaurDataMgr.Instance.GetDinoByID(orderData.m_selectDinoID);
        m_imgDino.gameObject.SetActive(dinoData != null);
        if (dinoData != null)
        {
            m_imgDino.sprite = ResourceCacheMgr.Instance.LoadSprite(dinoData.m_cfgData.iconBaby);
        }

        m_txtDinoLv.text = "Lv" + orderData.m_needDinoLevel;
        for (int i = 0; i < m_tagRoot.childCount; i++)
        {
            Image img = m_tagRoot.GetChild(i).GetComponent<Image>();
            if (i < orderData.m_needDinoTag.Count)
            {
                DinoTag tag = (DinoTag)orderData.m_needDinoTag[i];
                // The sprite path ends in the DinoTag enum name, so icon file names must match the
                // enum member names.
                img.sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + tag);
            }
            img.gameObject.SetActive(i < orderData.m_needDinoTag.Count);
        }
    }

    /// <summary>
    /// The button appears once any order is finished or a dinosaur is selected, and animates only
    /// when all orders are finished and a dinosaur is selected. For example, 3 of 4 finished with a
    /// dinosaur gives a visible but still button. An empty order list with a dinosaur counts as all
    /// finished.
    /// </summary>
    private void UpdateExtraBonus()
    {
        int finishCount = 0;
        for (int i = 0; i < orderData.m_listOrders.Count; i++)
        {
            if (orderData.m_listOrders[i].m_rtData.m_finished)
            {
                finishCount++;
            }
        }
        DinosaurData dinoData = DinosaurDataMgr.Instance.GetDinoByID(orderData.m_selectDinoID);
        m_btnFillOrder.GetComponent<Animator>().enabled = (finishCount == orderData.m_listOrders.Count) && dinoData != null;
        m_btnFillOrder.SetActive(finishCount > 0 || dinoData != null);
    }

    private void UpdateTime()
    {
        OrderData activeOrder = OrderDataMgr.Instance.orderData;
        if (activeOrder.m_bActive && activeOrder.m_updateTime)
        {
            // The int cast truncates toward zero, so 59.9 seconds left displays as 59.
            TimeSpan timeSpan = activeOrder.m_endTime - DateTime.Now;
            m_txtLeftTime.text = Utility.GetTimeBySeconds((int)timeSpan.TotalSeconds, true);
        }
        else
        {
            m_txtLeftTime.text = string.Empty;
        }
    }

    // --------- UI Related ---------
    private void Update()
    {
        UpdateTime();
    }

    /// <summary>
    /// Skips SetActive when the object is already in the requested state.
    /// </summary>
    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
            return;

        gameObject.SetActive(show);
    }

    // --------- Events ---------
    private void OnClickOrderItem(OrderItem item)
    {
        m_curSelectItem = item;
        m_animReward.SetTrigger("select");
        UpdateCurrentItem();
    }

    /// <summary>
    /// Explore orders first require the building returned by GetBuilding(1015, 1) to exist with a
    /// level above zero. They then check dock level, and for Survival maps also player level and
    /// stars, showing a message and stopping at the first failed check. Farm orders move the camera
    /// to the building that produces the item, or name that building in a tip when it is not built.
    /// Other goto types do nothing.
    /// </summary>
    public void OnBtnGo()
    {
        OrderItemData itemData = m_curSelectItem.itemData;
        if ((int)OrderConfigType.FromExplore == itemData.m_rtData.m_gotoType)
        {
            var buildingChinaGate = BuildingMgr.Instance.GetBuilding(1015, 1);
            if (buildingChinaGate == null || buildingChinaGate.buildData.m_rtData.m_level == 0)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0002"));
                return;
            }
            ExploreEntryParam param = new ExploreEntryParam();
            param.m_world = itemData.m_rtData.m_worldID;
            param.m_island = itemData.m_rtData.m_islandID;
            // The world type is shifted down by one: a world of type 1 gives Chart value 0, which
            // equals default(Chart) and so skips all unlock checks below.
            Chart chart = (Chart)(ChapterMgr.Instance.GetWorldById(param.m_world).type - 1);
            MapMode mapMode = null;
            // Takes the first MapMode whose chart matches.
            for (int i = 0; i < ExploreMgr.Instance.MapMode.Count; i++)
            {
                if (ExploreMgr.Instance.MapMode[i].chart == chart)
                {
                    mapMode = ExploreMgr.Instance.MapMode[i];
                    break;
                }
            }
            if (chart != default(Chart))
            {
                if (buildingChinaGate.buildData.m_rtData.m_level < mapMode.unlockDockLevel)
                {
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0108"), false);
                    return;
                }
                if (chart == Chart.Survival)
                {
                    MapGroup mapGroup = Singleton<ExploreSurvivalMgr>.Instance.GetMapByWorldId(param.m_world);
                    if (mapGroup.unlockLevel > PlayerMgr.Instance.playerInfo.m_level)
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0108"), false);
                        return;
                    }
                    if (mapGroup.unlockStarNum > PlayerMgr.Instance.playerInfo.m_stars)
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0108"), false);
                        return;
                    }
                }
            }
            // The UI is exited and CurrentWorld reset to 0 before OpenExplore is broadcast with
            // the world and island ids.
            Singleton<UIMgr>.Instance.Exit();
            ExploreMgr.Instance.CurrentWorld = 0;
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OpenExplore, itemData.m_rtData.m_worldID, itemData.m_rtData.m_islandID);
        }
        else if ((int)OrderConfigType.FromFarm == itemData.m_rtData.m_gotoType)
        {
            ItemConfigData itemConfigData = StorageMgr.Instance.GetItemConfigData(itemData.m_cfgData.id);
            ResourceConfigData resCfgData = ResourceMgr.Instance.GetResourceConfigData(itemConfigData.itemID);
            if (resCfgData != null)
            {
                Build build = BuildingMgr.Instance.GetBuilding(resCfgData.buildingType, 1);
                if (build != null)
                {
                    Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);
                    Singleton<UIMgr>.Instance.Exit();
                }
                else
                {
                    BuildingBaseConfigData buildingCfgData = BuildingDataMgr.Instance.GetBuildingBaseCfgData(resCfgData.buildingType);
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0017"), buildingCfgData.name));
                }
            }
        }
    }

    /// <summary>
    /// When storage is short, the gem conversion dialog is opened for the shortfall with BuyItem as
    /// its confirm action. For example, needing 10 while owning 7 asks for 3.
    /// </summary>
    public void OnBtnFinish()
    {
        OrderItemData itemData = m_curSelectItem.itemData;
        int ownItemCount = StorageMgr.Instance.GetItemCount(itemData.m_cfgData.id);
        bool enoughItem = ownItemCount >= itemData.m_rtData.m_count;
        if (!enoughItem)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI, (Action)BuyItem, null, itemData.m_cfgData.id, itemData.m_rtData.m_count - ownItemCount);
        }
        else
        {
            FillOrderItem();
        }
    }

    /// <summary>
    /// Costs the shortfall at the item's buyPrice, with a minimum of 1 gem when the product is 0.
    /// For example, 3 missing at 2 gems each costs 6. Without enough diamonds the store opens
    /// instead of sending the request.
    /// </summary>
    private void BuyItem()
    {
        OrderItemData itemData = m_curSelectItem.itemData;
        // Close the order list UI
        Singleton<UIMgr>.Instance.Exit();

        int ownItemCount = StorageMgr.Instance.GetItemCount(itemData.m_cfgData.id);
        int cnt = itemData.m_rtData.m_count - ownItemCount;
        ItemConfigData itemConfigData = StorageMgr.Instance.GetItemConfigData(itemData.m_cfgData.id);
        int totalGems = cnt * itemConfigData.buyPrice.Value;
        if (totalGems == 0)
        {
            totalGems = 1;
        }

        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, totalGems))
        {
            Core.Instance.OpenStoreUI();
            return;
        }
        string item = Utility.ConvertItemToNetItem(itemData.m_cfgData.id, itemData.m_rtData.m_count - ownItemCount);
        NetworkingInterface.Instance.SendItemBuy(item, BuyItemCallback);
    }

    /// <summary>
    /// Recomputes the shortfall and price from current storage, then deducts the diamonds, adds the
    /// items, and fills the order locally.
    /// </summary>
    private void BuyItemCallback(string strResp)
    {
        OrderItemData itemData = m_curSelectItem.itemData;
        int ownItemCount = StorageMgr.Instance.GetItemCount(itemData.m_cfgData.id);
        int cnt = itemData.m_rtData.m_count - ownItemCount;
        ItemConfigData itemConfigData = StorageMgr.Instance.GetItemConfigData(itemData.m_cfgData.id);
        int totalGems = cnt * itemConfigData.buyPrice.Value;
        if (totalGems == 0)
        {
            totalGems = 1;
        }
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, totalGems);
        PlayerMgr.Instance.GainItemReward(itemData.m_cfgData.id, cnt, 0);
        FillOrderItem();
    }

    /// <summary>
    /// Rewards, effects and sound happen only when OrderDataMgr accepts the fill. A level-up closes
    /// the UI, and otherwise the item animates and the reward panel and bonus button are refreshed.
    /// </summary>
    private void FillOrderItem()
    {
        OrderItemData itemData = m_curSelectItem.itemData;
        // 往订单里面填东西成功
        if (OrderDataMgr.Instance.FinishOrderItem(itemData))
        {
            foreach (var reward in itemData.m_rtData.m_reward)
            {
                // Rounds up, so a fractional reward of 2.5 grants 3.
                int gainCnt = Mathf.CeilToInt(reward.Value);
                PlayerMgr.Instance.GainItemReward(reward.Key, gainCnt, 0);
                Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, reward.Key, gainCnt);
            }

            if (PlayerMgr.Instance.playerInfo.IsLevelUp)
            {
                Singleton<UIMgr>.Instance.Exit();
            }
            else
            {
                m_curSelectItem.PlayFinishAnim();
                UpdateCurrentItem();
                UpdateExtraBonus();
            }
            SoundMgr.instace.PlaySound(SoundType.FinishOrderItem, false);
        }
    }

    public void OnBtnSelectDino()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.DinoListUI, (Action)OnSelectDino, null, DinoListType.Order);
    }

    /// <summary>
    /// The new dinosaur's id is stored locally and sent to the server before the dinosaur slot and
    /// bonus button are redrawn, and the dinosaur is then marked InOrder.
    /// </summary>
    private void OnSelectDino()
    {
        // 还原上一只在小鸟订单里的恐龙状态
        DinosaurData oldOrderDinoData = DinosaurDataMgr.Instance.GetDinoByID(orderData.m_selectDinoID);
        if (oldOrderDinoData != null)
        {
            oldOrderDinoData.SetAnimalStatus(AnimalStatus.Free);
        }

        // 设置当前选中的恐龙状态
        DinosaurData dinoData = DinoListDataMgr.Instance.CurrentDinoData;
        if (dinoData != null)
        {
            orderData.m_selectDinoID = dinoData.m_rtData.m_id;
            NetworkingInterface.Instance.SendOrderSelectDino(dinoData.m_rtData.m_id);

            UpdateDino();
            UpdateExtraBonus();
            dinoData.SetAnimalStatus(AnimalStatus.InOrder);
        }

        // 不管选中的结果如何，都要退到小鸟订单页面
        Singleton<UIMgr>.Instance.Exit();
    }

    public void OnBtnBirdInfo()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0049"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0050"), false);
    }

    /// <summary>
    /// Fires the same select trigger on both the dinosaur and reward animators.
    /// </summary>
    public void OnClickDinoInofo()
    {
        m_aniDino.SetTrigger("select");
        m_animReward.SetTrigger("select");
    }
    #endregion
}
