/*
 * Drop-down of animal sort options where each option also carries a direction flag. Choosing the
 * option already selected flips its flag, and OnValueChanged receives the sort type together with
 * the flag. SetSelectItem takes one combined index: idx / 2 is the option and idx % 2 is the flag,
 * so idx 5 selects option 2 with the flag set and clears the flag on the other options. Items are
 * SortDropDownItemEx, which rotate their arrow to show the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SortDropDownEx : DropDownEx
{
    public class SortOptionDataEx : OptionDataEx
    {
        /// <summary>
        /// Direction of the sort; SortDropDownItemEx rotates the arrow 180 degrees when it is true.
        /// </summary>
        public bool m_upOrDown = false;

        public SortOptionDataEx()
        {

        }

        public SortOptionDataEx(AnimalSortType sortType, string strOpt)
        {
            m_sortType = sortType;
            m_strOption = strOpt;
        }

        public SortOptionDataEx(AnimalSortType sortType, string strOpt, Sprite spOpt, bool upDown)
        {
            m_sortType = sortType;
            m_strOption = strOpt;
            m_spOption = spOpt;
            m_upOrDown = upDown;
        }
    }

	void Start ()
    {
        
        InitUI();
    }

    #region public methods
    /// <summary>
    /// 添加选项
    /// </summary>
    /// <param name="optDatas"></param>
    public override void AddOptions(List<OptionDataEx> optDatas)
    {
        for (int i = 0; i < optDatas.Count; ++i)
        {
            SortOptionDataEx optData = optDatas[i] as SortOptionDataEx;
            m_listData.Add(optData);
        }
    }
    #endregion

    /// <summary>
    /// Option items are named by index and must be SortDropDownItemEx, since the cast result is
    /// used without a check.
    /// </summary>
    protected override void CreateOptions()
    {
        for (int i = 0; i < m_listData.Count; ++i)
        {
            DropDownItemEx optItem = CreateOption();
            optItem.name = i.ToString();
            SortDropDownItemEx sortItem = optItem as SortDropDownItemEx;
            sortItem.Init(m_listData[i] as SortOptionDataEx);
            m_listOpts.Add(sortItem);
        }
    }

    /// <summary>
    /// The item's position in m_listOpts is taken as the index into m_listData, so both lists must
    /// stay in the same order.
    /// </summary>
    protected override void SelectItem(DropDownItemEx item)
    {
        SortDropDownItemEx sortItem = item as SortDropDownItemEx;
        int index = m_listOpts.IndexOf(sortItem);
        SortOptionDataEx optData = m_listData[index] as SortOptionDataEx;
        // Selecting the current option again flips its direction instead of changing the option.
        if (m_value == index)
        {
            optData.m_upOrDown = !optData.m_upOrDown;
        }
        m_value = index;
        RefreshResult();
        sortItem.Init(optData);


        for (int i = 0; i < m_listOpts.Count; ++i)
        {
            m_listOpts[i].isSelected = false;
        }
        item.isSelected = true;

        if (OnValueChanged != null)
        {
            OnValueChanged((AnimalSortType)m_listData[m_value].m_sortType, optData.m_upOrDown);
        }
        OnClick();
    }

    /// <summary>
    /// Sets the choice without raising OnValueChanged. If the items are not created yet, only the
    /// data flags change, and CreateOptions later builds the items from them.
    /// </summary>
    public override void SetSelectItem(int idx)
    {
        m_value = idx / 2;
        RefreshResult();
        if (m_listData.Count == 0)
        {
            return;
        }
        for (int i = 0; i < m_listData.Count; ++i)
        {
            SortOptionDataEx optData = m_listData[i] as SortOptionDataEx;
            optData.m_upOrDown = false;
        }
        SortOptionDataEx optDataSel = m_listData[m_value] as SortOptionDataEx;
        optDataSel.m_upOrDown = idx % 2 == 1;
        if (m_value >= m_listOpts.Count)
        {
            return;
        }
        for(int i = 0; i < m_listOpts.Count; ++i)
        {
            m_listOpts[i].Init(m_listData[i]);
            m_listOpts[i].isSelected = false;
        }
        SortDropDownItemEx sortItem = m_listOpts[m_value] as SortDropDownItemEx;
        sortItem.isSelected = true;
    }
}
