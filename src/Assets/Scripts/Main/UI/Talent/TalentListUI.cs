/*
 * Shows talent stones in one of two tabs, identified stones or unidentified stones, and handles
 * picking one of them. InitUI or a tab button sets the tab and calls UpdateTalentList, which
 * clears the active grid, rebuilds it from TalentDataMgr and preselects the first item. Selections
 * arrive as SelectStoneItem messages. m_curSelected remembers the chosen item, so the previous one
 * can be deselected and the stone detail view or the identify button can follow it. Identifying a
 * stone first checks the player's currency and, when short, routes through a currency conversion
 * and a network purchase before going on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Farmland.Data;

public class TalentListUI : MonoBehaviour
{
	public Transform          m_gridUnidentify;
	public Transform          m_gridStone;
	public TalentStoneItem    m_prefabItem;
	public UnidentifiedStoneItem   m_unidentifyPrefab;
	public GameObject         m_btnFilter;
	public Image              m_imgUnidentify;
	public Image              m_imgStone;

	public Sprite            m_commonBg;
	public Sprite            m_selectBg;
   
    public GameObject m_noItemTip;
    public GameObject m_btnIdentify;

    private TalentUI m_talentUI;
	/// <summary>
	/// True while the identified-stone tab is shown; false for the unidentified tab.
	/// </summary>
	private bool     m_identify;
	/// <summary>
	/// Holds either a TalentStoneItem or an UnidentifiedStoneItem, so every use casts it to one of
	/// the two.
	/// </summary>
	private object m_curSelected;

    /// <summary>
    /// Must run before any button handler, since they all use m_talentUI.
    /// </summary>
    public void InitUI(TalentUI talentUI, bool identify) {
        gameObject.SetActive(true);
        m_talentUI = talentUI;
        m_identify = identify;
        UpdateTalentList();
    }

	/// <summary>
	/// Listening only while enabled keeps a hidden list from reacting to SelectStoneItem
	/// broadcasts.
	/// </summary>
	void OnEnable()
	{
		Singleton<MsgMgr>.Instance.Attach(MsgType.SelectStoneItem, OnSelectStoneItem);
	}

	void OnDisable()
	{
		Singleton<MsgMgr>.Instance.Detach(MsgType.SelectStoneItem, OnSelectStoneItem);
	}

	void OnDestroy()
	{
		Singleton<MsgMgr>.Instance.Detach(MsgType.SelectStoneItem, OnSelectStoneItem);
	}

    public void UpdateTalentList() {
		// Cleared before the rebuild because the old items are about to be destroyed.
		m_curSelected = null;
        m_btnIdentify.SetActive(false);
		if (m_identify)
			UpdateTalentStoneList();
		else
			UpdateUnidentifyStoneList();
		
		m_btnFilter.SetActive(m_identify);
		// The active tab gets m_selectBg and the other gets m_commonBg.
		m_imgUnidentify.sprite = m_identify ? m_commonBg : m_selectBg;
		m_imgStone.sprite = m_identify ? m_selectBg : m_commonBg;

		Button btnUnidentify = m_imgUnidentify.GetComponent<Button>();
		// In Dino mode the unidentified tab cannot be reached, so picking a stone for a slot stays
		// on identified stones.
		btnUnidentify.interactable = Singleton<TalentDataMgr>.Instance.ShowType == ShowTalentType.Stone;
    }

    void UpdateTalentStoneList() {
        m_noItemTip.SetActive(false);
        // The object two levels above each grid is what gets shown or hidden, so only one list's
        // container is visible at a time.
        m_gridStone.parent.parent.gameObject.SetActive(true);
        m_gridUnidentify.parent.parent.gameObject.SetActive(false);

        List<TalentStoneData> stoneDatas = null;
        if (Singleton<TalentDataMgr>.Instance.ShowType == ShowTalentType.Stone) {
            stoneDatas = Singleton<TalentDataMgr>.Instance.GetStoneDatasByFilter();
        } else if (Singleton<TalentDataMgr>.Instance.ShowType == ShowTalentType.Dino) {
            // Dino mode builds its own list from unequipped stones whose config tag equals the
            // current slot's tag, so CurrentSlotData must be set here.
            List<TalentStoneData> stones = Singleton<TalentDataMgr>.Instance.GetUnEquipedStoneDatas();
            if (stones != null && stones.Count > 0) {
                for (int i = 0; i < stones.Count; i++) {
                    if (stones[i].m_cfgData.tag == (int)Singleton<TalentDataMgr>.Instance.CurrentSlotData.m_tag) {
                        // When the filter names effect types, a stone is kept if any of its
                        // effects has one of those types.
                        if (Singleton<TalentDataMgr>.Instance.FilterData.m_listEffectType.Count > 0) {
                            for (int j = 0; j < Singleton<TalentDataMgr>.Instance.FilterData.m_listEffectType.Count; j++) {
                                for (int k = 0; k < stones[i].m_cfgData.effectID.Count; k++) {
                                    TalentEffectConfigData cfgData = Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(stones[i].m_cfgData.effectID[k]);
                                    if (Singleton<TalentDataMgr>.Instance.FilterData.m_listEffectType[j] == cfgData.effectType) {
                                        if (stoneDatas == null)
                                            stoneDatas = new List<TalentStoneData>();
                                        stoneDatas.Add(stones[i]);
                                        // This break leaves only the k loop. With filter types [A,
                                        // B] and a stone whose effects are A and B, the stone is
                                        // added twice; the id check below builds just one item for
                                        // it.
                                        break;
                                    }
                                }
                            }
                        }
                        else {
                            // With no effect filter, every stone whose tag matches is kept.
                            if (stoneDatas == null)
                                stoneDatas = new List<TalentStoneData>();
                            stoneDatas.Add(stones[i]);
                        }
                    }
                }
            }
        }

        for (int i = 0; i < m_gridStone.childCount; ++i) {
            // Unity's Destroy takes effect at the end of the frame, so childCount stays the same
            // while this loop runs.
            Destroy(m_gridStone.GetChild(i).gameObject);
        }

        // The grid is already empty here, so only the no-item tip remains.
        if (stoneDatas == null || stoneDatas.Count == 0) {
            m_noItemTip.SetActive(true);
            return;
        }
        // Sorts by level, highest first: levels 1, 3, 2 become 3, 2, 1.
        stoneDatas.Sort((x, y) => y.m_cfgData.level.CompareTo(x.m_cfgData.level));
        Dictionary<string, TalentStoneItem> dicStoneItem = new Dictionary<string, TalentStoneItem>();
        for (int i = 0; i < stoneDatas.Count; i++) {
            // Skips stones whose runtime id already has an item, which removes the duplicates the
            // effect filter can add.
            if (dicStoneItem.ContainsKey(stoneDatas[i].m_rtData.m_id))
                continue;
            TalentStoneItem item = GameObject.Instantiate(m_prefabItem);
            item.transform.SetParent(m_gridStone);
            item.transform.localScale = Vector3.one;
            item.InitUI(stoneDatas[i]);
            item.name = stoneDatas[i].m_rtData.m_id;
            dicStoneItem.Add(stoneDatas[i].m_rtData.m_id, item);
			// Index 0 is never a skipped duplicate, so the highest-level stone always starts
			// selected.
			if (i == 0)
				item.SetSelected(true);
        }
    }

    void UpdateUnidentifyStoneList() {
        m_noItemTip.SetActive(false);
        m_gridUnidentify.parent.parent.gameObject.SetActive(true);
        m_gridStone.parent.parent.gameObject.SetActive(false);

        for (int i = 0; i < m_gridUnidentify.childCount; ++i) {
            Destroy(m_gridUnidentify.GetChild(i).gameObject);
        }

        // Unlike the stone list, this one is neither sorted nor checked for duplicates.
        List<UnidentifiedStoneData> stoneDatas = Singleton<TalentDataMgr>.Instance.GetUnidentifiedStoneDatas();
        if (stoneDatas != null && stoneDatas.Count > 0) {
            for (int i = 0; i < stoneDatas.Count; i++) {
                UnidentifiedStoneItem item = GameObject.Instantiate(m_unidentifyPrefab);
                item.transform.SetParent(m_gridUnidentify);
                item.transform.localScale = Vector3.one;
                item.InitUI(stoneDatas[i]);
				if (i == 0)
					item.SetSelect(true);
            }
		} else {
            m_noItemTip.SetActive(true);
        }
        // The identify button is shown only when there is at least one unidentified stone.
        m_btnIdentify.SetActive(stoneDatas != null && stoneDatas.Count > 0);
    }

	/// <summary>
	/// objs[0] is the clicked item. Clicking the item that is already selected is ignored.
	/// Otherwise the previous item is deselected according to its type before the new one is taken.
	/// </summary>
	void OnSelectStoneItem(params object[] objs) {
		if (m_curSelected == null) {
			SetCurrentSelect(objs[0]);
		} else {
			if (m_curSelected == objs[0]) {
				return;
			}

			var timi = m_curSelected as TalentStoneItem;
			if (timi != null) {
				if (timi.Selected)
					timi.SetSelected(false);
			} else {
				var usi = m_curSelected as UnidentifiedStoneItem;
				if (usi != null && usi.Selected)
					usi.SetSelect(false);
			}

			SetCurrentSelect(objs[0]);
		}
	}

	/// <summary>
	/// Opens the stone detail view for an identified stone. The identify button is shown only while
	/// an unidentified stone is selected.
	/// </summary>
	void SetCurrentSelect(object obj) {
		m_curSelected = obj;

		var timi = obj as TalentStoneItem;
		if (timi != null) {
			m_talentUI.OpenTalentStoneDetailUI(timi.StoneData);
		}

		var usi = m_curSelected as UnidentifiedStoneItem;
        m_btnIdentify.SetActive(usi != null);
	}

	public void OnBtnUnidentify() {
		// Does nothing when this tab is already shown. When switching, it also hides the stone
		// detail panel, which belongs to the other tab.
		if (m_identify) {
			m_identify = false;
			UpdateTalentList();
            m_talentUI.m_talentStoneDetailUI.SetShow(false);
        }
	}

	public void OnBtnStone() {
		if (!m_identify) {
			m_identify = true;
            // Resets the filter before the rebuild, so the stone list opens with the default
            // filter.
            Singleton<TalentDataMgr>.Instance.SetDefaultFilter();
            UpdateTalentList();
        }
	}

	public void OnBtnFilter() {
		m_talentUI.OpenTalentFilter();
	}

	public void OnBtnBack() {
        gameObject.SetActive(false);
        // In Stone mode, going back reinitialises the manager's data and the whole TalentUI. In
        // Dino mode it closes the detail panel and returns to the main slot view.
        if (Singleton<TalentDataMgr>.Instance.ShowType == ShowTalentType.Stone) {
            Singleton<TalentDataMgr>.Instance.InitData();
            m_talentUI.InitUI();
        } else if (Singleton<TalentDataMgr>.Instance.ShowType == ShowTalentType.Dino) {
            m_talentUI.m_talentStoneDetailUI.SetShow(false);
            m_talentUI.OpenTalentMainUI();
        }
	}

    public void OnBtnIdentify() {
        // Works only in Stone mode, on the unidentified tab, with an unidentified stone selected.
        if (Singleton<TalentDataMgr>.Instance.ShowType == ShowTalentType.Stone && !m_identify) {
            UnidentifiedStoneItem item = m_curSelected as UnidentifiedStoneItem;
            if (item != null) {
                // The authentication cost is an item key with an amount. The item config's itemID
                // is cast to a Currency value for the balance check.
                ItemConfigData itemCfg = Singleton<StorageMgr>.Instance.GetItemConfigData(item.stoneData.m_cfgData.authenticateCost.Key);
                Currency costType = (Currency)itemCfg.itemID;
                if (PlayerMgr.Instance.IsCurrencyEnough(costType, item.stoneData.m_cfgData.authenticateCost.Value)) {
                    Singleton<TalentDataMgr>.Instance.CurrentUnidentifyStone = item.stoneData;
                    m_talentUI.OnSelectUnidentifyStone();
                    SetShow(false);
                } else {
                    // When the player is short, opens the conversion UI with the cost item and
                    // amount, and BuyCurrency as its callback.
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI, BuyCurrency, null,
                        item.stoneData.m_cfgData.authenticateCost.Key, item.stoneData.m_cfgData.authenticateCost.Value);
                }
            }
        }
    }

    /// <summary>
    /// Closes the conversion UI and prices the cost in gems. Without enough diamonds it opens the
    /// store instead of buying. Otherwise it sends the purchase and waits for BuyCurrencyCallback.
    /// </summary>
    private void BuyCurrency() {
        Singleton<UIMgr>.Instance.Exit();
        UnidentifiedStoneItem item = m_curSelected as UnidentifiedStoneItem;
        ItemConfigData itemCfg = Singleton<StorageMgr>.Instance.GetItemConfigData(item.stoneData.m_cfgData.authenticateCost.Key);
        Currency costType = (Currency)itemCfg.itemID;
        int CostPrice = Utility.CurrencyConvertToGem(costType, item.stoneData.m_cfgData.authenticateCost.Value);
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, CostPrice)) {
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
            return;
        }
        string itemStr = Utility.ConvertItemToNetItem(item.stoneData.m_cfgData.authenticateCost.Key, item.stoneData.m_cfgData.authenticateCost.Value);
        Singleton<NetworkingInterface>.Instance.SendItemBuy(itemStr, BuyCurrencyCallback);
    }

    private void BuyCurrencyCallback(string strResp) {
        // Depends on m_curSelected still being the same unidentified stone when the response
        // arrives.
        UnidentifiedStoneItem item = m_curSelected as UnidentifiedStoneItem;
        Singleton<TalentDataMgr>.Instance.CurrentUnidentifyStone = item.stoneData;
        m_talentUI.OnSelectUnidentifyStone();
        SetShow(false);

        ItemConfigData itemCfg = Singleton<StorageMgr>.Instance.GetItemConfigData(item.stoneData.m_cfgData.authenticateCost.Key);
        Currency costType = (Currency)itemCfg.itemID;
        int CostPrice = Utility.CurrencyConvertToGem(costType, item.stoneData.m_cfgData.authenticateCost.Value);
        // Applies the purchase locally: the gem price is deducted and the cost amount of the
        // currency item is granted.
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, CostPrice);
        PlayerMgr.Instance.GainItemReward(item.stoneData.m_cfgData.authenticateCost.Key, item.stoneData.m_cfgData.authenticateCost.Value, 0);
    }

    public void SetShow(bool show) {
        gameObject.SetActive(show);
    }
}
