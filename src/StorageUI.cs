/*
 * Storage panel for a building. Entering rebuilds the grid with one slot per stored item, ordered
 * by packageSort, selects the first slot and focuses the camera on the building. Selling works on
 * the selection and sell count held in the base class. It reports the sale, consumes the items
 * locally, grants the sell reward and refreshes capacity. It then either removes the emptied slot
 * and selects the first remaining one, or refreshes the current slot.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Farmland;
using Farmland.Data;

public class StorageUI : BagBaseUI
{
    protected List<BagBaseItem> m_listItems = new List<BagBaseItem>();

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // The first argument is expected to be the building whose storage is shown; its game
        // object is also the camera focus target.
        Farmland.Build build = objs[0] as Farmland.Build;
        InitUI(build);
        Core.Instance.CurrentIsland.m_playModeCamera.FocusOn(build.gameObject, build.m_maxPinch, build.m_offset);
    }

    protected override void InitUI(Farmland.Build build)
    {
        base.InitUI(build);
        m_build = build;
        m_btnUpgrade.interactable = m_build.buildData.canUpgrade;
        ResetUI();
        // Destroy is deferred to the end of the frame, so childCount stays stable while the old
        // slots are removed.
        for (int i = 0; i < m_grid.childCount; i++)
        {
            UnityEngine.Object.Destroy(m_grid.GetChild(i).gameObject);
        }
        m_listItems.Clear();
        int num = 0;
        Dictionary<int, ItemData> dictionary = StorageMgr.Instance.GetAllItemDatas();
        //重排序
        List<ItemData> tempData = SortStorage(dictionary);
        for (int i = 0; i < tempData.Count; i++)
        {
                BagBaseItem storageItem = UnityEngine.Object.Instantiate<BagBaseItem>(m_prefab);
                storageItem.transform.SetParent(m_grid);
                storageItem.transform.localPosition = Vector3.zero;
                storageItem.transform.localScale = Vector3.one;
                storageItem.transform.localEulerAngles = Vector3.zero;
                storageItem.Init(tempData[i], new BagBaseItem.OnClickCallback(this.OnClickItem));
                num++;
                // Only the first created slot is clicked, which makes it the initial selection and
                // fills the sell panel.
                if (num == 1)
                {
                    storageItem.OnPointerClick(null);
                }
                m_listItems.Add(storageItem);
        }
        this.m_imgRedDot.gameObject.SetActive(RedDotMgr.Instance.IsDot_Building(this.m_build.buildData.m_rtData.m_id));
    }

    //进行仓库的排序
    private List<ItemData> SortStorage(Dictionary<int,ItemData> storage)
    {
        List<ItemData> listresult = new List<ItemData>();
        //排序逻辑 先取出第一个storage放入到，
        foreach (KeyValuePair<int, ItemData> keyValuePair in storage)
        {
            //如果ResultStorage空
            if (listresult.Count == 0)
            {
                //那么久添加进入
                listresult.Add(keyValuePair.Value);
            }
            else
            {
                int j = 0;
                for (j = 0; j < listresult.Count; j++)
                {
                    // The strict comparison keeps items with equal packageSort in dictionary
                    // enumeration order; for values 3, 1, 3' the list goes [3], then [1,3], then
                    // [1,3,3'].
                    if(keyValuePair.Value.m_cfgData.packageSort < listresult[j].m_cfgData.packageSort)
                    {
                        listresult.Insert(j, keyValuePair.Value);
                        break;
                    }
                }
                // The loop ran to the end without finding a larger value, so the item belongs
                // last.
                if (j == listresult.Count)
                {
                    listresult.Add(keyValuePair.Value);
                }
            }
        }
        return listresult;
    }


    public override void UpdateCapacity()
    {
        // Slider shows the used fraction, e.g. 40 of 100 gives 0.4.
        this.m_sliderCapacity.value = (float)StorageMgr.Instance.TotalCapacity / (float)StorageMgr.Instance.MaxCapacity;
        this.m_txtCapacity.text = StorageMgr.Instance.TotalCapacity + "/" + StorageMgr.Instance.MaxCapacity;
    }

    protected override void _UpdateSellInfo()
    {
        int itemCount = this.m_curSelectItem.m_rtData.m_cnt;
        // The sell count is kept between 1 and the stock of the selected item by disabling the
        // buttons at each bound.
        this.m_btnDecrease.interactable = (this.m_curSellNum > 1);
        this.m_btnIncrease.interactable = (this.m_curSellNum < itemCount);
        //有售价的物品才能出售
        this.m_btnSell.interactable = (this.m_curSelectItem.m_cfgData.sellPrice.Value > 0);

        //出售 价格
        float num = this.m_curSellNum * this.m_curSelectItem.m_cfgData.sellPrice.Value;
        this.m_txtPrice.text = num.ToString ();
        this.m_txtNum.text = this.m_curSellNum.ToString();
        // The slot previews the count that would remain after this sale.
        this.m_curSelItem.m_txtCnt.text = (itemCount - this.m_curSellNum).ToString();
    }

    public override void OnBtnUpgrade()
    {
        this.m_imgRedDot.gameObject.SetActive(false);
        base.OnBtnUpgrade();
    }

    protected override void OnPressIncrease()
    {
        // While held, the count rises at most once per m_pressSpeed seconds, and the timer
        // restarts only when it actually rises.
        if (Time.time - this.m_startTime >= this.m_pressSpeed)
        {
            int itemCount = this.m_curSelectItem.m_rtData.m_cnt;
            if (this.m_curSellNum < itemCount)
            {
                this.m_curSellNum++;
                this._UpdateSellInfo();
                this.m_startTime = Time.time;
            }
        }
    }

    public override void OnBtnSell()
    {
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.resource_sell_storage,
                             AnalyticsMgr.GetParam("id", m_curSelectItem.m_cfgData.id,
                                                   "num", m_curSellNum, null, null));

        // The request names the item and quantity as "id:count".
        string arg = m_curSelectItem.m_cfgData.id + ":" + m_curSellNum;
        NetworkingInterface.Instance.SendItemSell(arg);
        StorageMgr.Instance.ConsumeItem(m_curSelectItem.m_cfgData.id, this.m_curSellNum);
        //出售获得的物品
        PlayerMgr.Instance.GainItemReward(new ItemData(m_curSelectItem.m_cfgData.sellPrice.Key, m_curSellNum*m_curSelectItem.m_cfgData.sellPrice.Value),0);
        UpdateCapacity();
        // The remaining stock becomes the new sell count; zero means the slot has nothing left.
        this.m_curSellNum = StorageMgr.Instance.GetItemCount(this.m_curSelectItem.m_cfgData.id);
        if (this.m_curSellNum == 0)
        {
            // The emptied slot is removed from the list before it is destroyed, so the first
            // remaining slot can be selected next.
            this.m_listItems.Remove(this.m_curSelItem);
            UnityEngine.Object.Destroy(this.m_curSelItem.gameObject);
            ResetUI();
            if (this.m_listItems.Count > 0)
            {
                BagBaseItem item = this.m_listItems[0];
                if (item != null)
                {
                    item.OnPointerClick(null);
                }
            }
        }
        else
        {
            this.m_curSelItem.ResetUI();
            // Re-clicking the slot reloads the selection with its reduced count.
            this.m_curSelItem.OnPointerClick(null);
        }
        SoundMgr.instace.PlaySound(SoundType.Sell, false);
    }
}
