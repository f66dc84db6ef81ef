/*
 * Tip shown beside an empty talent slot, with an arrow pointing at the slot and an equip button.
 * The button leaves the dinosaur list and opens the talent screen for the current dinosaur. Any
 * mouse-button release hides the tip.
 */
using UnityEngine;
using Farmland.Data;
using Farmland;

public class EmptySlotTipUI : MonoBehaviour
{
    public RectTransform m_rtArrow;

    bool m_isShow;
    public bool IsShow { get { return m_isShow; } }

    public void InitUI(Transform parent)
    {
        // Parenting the arrow to the target and zeroing its anchored position puts it on the
        // target's pivot. Reparenting back keeps that world position, because SetParent keeps
        // world position by default.
        m_rtArrow.SetParent(parent);
        m_rtArrow.anchoredPosition = Vector2.zero;
        m_rtArrow.SetParent(transform);
        SetShow(true);
    }

    public void OnBtnEquip()
    {
        // The button does nothing unless at least one building with the Talent function exists.
        var data = Singleton<Farmland.Data.BuildingDataMgr>.Instance.GetBuildingDatasByBldFun(Farmland.Data.BuildingFunction.Talent);
        if (data != null && data.Count > 0)
        {
            Singleton<TalentDataMgr>.Instance.ShowType = ShowTalentType.Dino;
            // The talent manager is set up before this UI exits, because Exit clears the dinosaur
            // list data this line reads.
            Singleton<TalentDataMgr>.Instance.CurrentDinoData = Singleton<DinoListDataMgr>.Instance.CurrentDinoData;
            Singleton<UIMgr>.Instance.Exit();
            SingletonMonoBehaviour<Core>.Instance.GotoTalent();
        }
    }

    public void SetShow(bool show)
    {
        m_isShow = show;
        gameObject.SetActive(m_isShow);
    }

    void Update()
    {
        // Any left-button or touch release anywhere hides a visible tip.
        if (Input.GetMouseButtonUp(0) && m_isShow)
        {
            SetShow(false);
        }
    }

}
