/*
 * Main talent screen for the current dinosaur. It shows the dinosaur's icon, or an add button when
 * none is chosen. Each slot item is filled from that dinosaur's talent slots, and surplus slot
 * items are hidden. Its buttons open the talent stone list or reset TalentDataMgr and the
 * TalentUI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TalentMainUI : MonoBehaviour
{
    private TalentUI         m_talentUI;

    public Image             m_imgDino;
	public GameObject        m_btnAdd;
	public GameObject        m_btnExchange;

	public List<TalentSlotItem>   m_slotItems;
    public void InitUI(TalentUI talentUI) {
        m_talentUI = talentUI;
        // The add and exchange buttons are opposites: add is shown only while no dinosaur is
        // chosen.
        m_btnAdd.SetActive(Singleton<TalentDataMgr>.Instance.CurrentDinoData == null);
        m_btnExchange.SetActive(Singleton<TalentDataMgr>.Instance.CurrentDinoData != null);
        m_imgDino.gameObject.SetActive(Singleton<TalentDataMgr>.Instance.CurrentDinoData != null);
        if (Singleton<TalentDataMgr>.Instance.CurrentDinoData != null) {
            m_imgDino.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(Singleton<TalentDataMgr>.Instance.CurrentDinoData.Icon);
        }
        UpdateSlots();
        gameObject.SetActive(true);
    }

    void UpdateSlots() {
        // With no dinosaur, the shared parent of the slot items is hidden, so none of them show.
        if (Singleton<TalentDataMgr>.Instance.CurrentDinoData == null) {
            m_slotItems[0].transform.parent.gameObject.SetActive(false);
            return;
        }
        m_slotItems[0].transform.parent.gameObject.SetActive(true);
        List<TalentSlotData> slotDatas = Singleton<TalentDataMgr>.Instance.CurrentDinoData.m_rtData.m_talentSlot;
        // Slot items beyond the dinosaur's slot count get null and hide themselves. For example,
        // with 2 slots and 4 items, items 2 and 3 are hidden.
        for (int i = 0; i < m_slotItems.Count; i++) {
            if (slotDatas == null) {
                m_slotItems[i].Init(null);
                continue;
            }
            if (i < slotDatas.Count) {
                m_slotItems[i].Init(slotDatas[i]);
            } else {
                m_slotItems[i].Init(null);
            }
        }
    }

	public void OnBtnTalentList() {
        // Clearing the slot opens the list without a target slot.
        Singleton<TalentDataMgr>.Instance.CurrentSlotData = null;
        gameObject.SetActive(false);
        m_talentUI.OpenTalentList(true);
	}

    public void SetShow(bool show) {
        gameObject.SetActive(show);
    }

    public void OnBtnBack() {
        Singleton<TalentDataMgr>.Instance.InitData();
        m_talentUI.InitUI();
    }
}
