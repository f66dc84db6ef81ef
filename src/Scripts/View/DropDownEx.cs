/*
 * Custom dropdown whose options are data records holding a sort type, a label and a sprite. On the
 * first expand it clones the "Template" child into a "DropList", empties its Viewport/Content,
 * fills it with one DropDownItemEx per option and sizes it to fit. Later clicks only show or hide
 * that clone. Choosing a different item updates Value and the displayed label and icon, moves the
 * highlight, raises OnValueChanged and collapses the list. ClearOptions destroys the clone, so the
 * next expand rebuilds it from the current data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DropDownEx : MonoBehaviour
{
    public Text m_txtCurOpt;
    public Image m_imgCurOpt;
    public DropDownItemEx m_dropDownItem;
    /// <summary>
    /// Index into m_listData and m_listOpts of the current choice. It starts at 0 and is reset to 0
    /// by ClearOptions.
    /// </summary>
    protected int m_value;
    protected Transform m_template;
    protected Transform m_grid;

    /// <summary>
    /// Raised only when the user picks a different item, with that option's sort type and false.
    /// </summary>
    public OnValueChangedCallback OnValueChanged;
    protected bool m_isExpand;
    protected GameObject m_templateClone;
    public float m_offset = 40;

    /// <summary>
    /// 选项数据
    /// </summary>
    protected List<OptionDataEx> m_listData = new List<OptionDataEx>();

    /// <summary>
    /// Item列表
    /// </summary>
    protected List<DropDownItemEx> m_listOpts = new List<DropDownItemEx>();

    public int Value
    {
        get { return m_value; }
    }

    void Start()
    {
        InitUI();
    }

    /// <summary>
    /// Called from Start. The template lookup must succeed before the first expand.
    /// </summary>
    protected virtual void InitUI()
    {
        m_template = transform.Find("Template");
        RefreshResult();
    }

    /// <summary>
    /// Copies the chosen option's label and sprite to the header. With no options the header is
    /// left unchanged. Value must be a valid index into m_listData.
    /// </summary>
    protected virtual void RefreshResult()
    {
        if (m_listData.Count > 0)
        {
            if (m_txtCurOpt != null)
            {
                m_txtCurOpt.text = m_listData[Value].m_strOption;
            }
            if (m_imgCurOpt != null)
            {
                m_imgCurOpt.sprite = m_listData[Value].m_spOption;
            }
        }
    }

    public void OnClick()
    {
        OnBtnClick();
    }


    protected virtual void OnBtnClick()
    {
        // Each call toggles the list, so the same method both opens and closes it.
        m_isExpand = !m_isExpand;

        if (m_isExpand)
        {
            if (m_templateClone == null)
            {
                m_templateClone = Instantiate(m_template.gameObject) as GameObject;
                var tempTrans = m_templateClone.GetComponent<RectTransform>();
                var rtTemp = m_template.GetComponent<RectTransform>();
                tempTrans.SetParent(transform);
                tempTrans.localPosition = Vector3.zero;
                tempTrans.localScale = Vector3.one;
                tempTrans.localEulerAngles = Vector3.zero;
                tempTrans.anchoredPosition = rtTemp.anchoredPosition;
                // Only the y offsets are copied. The x offsets become 0, so the clone's left and
                // right edges sit exactly on its anchors.
                tempTrans.offsetMin = Vector2.up * (rtTemp.offsetMin.y);
                tempTrans.offsetMax = Vector2.up * (rtTemp.offsetMax.y);
                // Moved to the first child so it is drawn behind the dropdown's other children.
                tempTrans.SetSiblingIndex(0);
                m_templateClone.name = "DropList";
                m_grid = m_templateClone.transform.Find("Viewport/Content");
                // Destroy takes effect at the end of the frame, so childCount stays constant while
                // the loop runs.
                for (int i = 0; i < m_grid.childCount; i++)
                {
                    Destroy(m_grid.GetChild(i).gameObject);
                }
                CreateOptions();
                // Highlights the current choice. This covers a SetSelectItem call made before the
                // items existed.
                m_listOpts[Value].isSelected = true;

                var gridLayout = m_grid.GetComponent<GridLayoutGroup>();

                var itemRt = m_dropDownItem.GetComponent<RectTransform>();

                var listSize = tempTrans.sizeDelta;

                // Height fits every item plus the gaps between them plus m_offset. For example, 4
                // items of height 60 with spacing 10 and offset 40 give 240 + 30 + 40 = 310.
                listSize.y = itemRt.sizeDelta.y * m_listData.Count + (m_listData.Count - 1) * gridLayout.spacing.y + m_offset;
                tempTrans.sizeDelta = listSize;
            }
            m_templateClone.gameObject.SetActive(true);
        }
        else
        {
            if (m_templateClone != null)
            {
                m_templateClone.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Copies each option into a new OptionDataEx and appends it. An existing clone is not rebuilt,
    /// so ClearOptions is needed before new options show in an already-built list.
    /// </summary>
    public virtual void AddOptions(List<OptionDataEx> optDatas)
    {
        for (int i = 0; i < optDatas.Count; i++)
        {
            OptionDataEx newOptionDataEx = new OptionDataEx(optDatas[i].m_sortType, optDatas[i].m_strOption, optDatas[i].m_spOption);
            m_listData.Add(newOptionDataEx);
        }
    }
    /// <summary>
    /// Destroying the clone makes the next expand recreate the items, so m_listOpts can be emptied
    /// here.
    /// </summary>
    public virtual void ClearOptions()
    {
        if (m_templateClone != null)
        {
            Destroy(m_templateClone);
        }
        m_listData.Clear();
        m_listOpts.Clear();
        m_value = 0;
    }
    protected virtual void CreateOptions()
    {
        for (int i = 0; i < m_listData.Count; i++)
        {
            var item = CreateOption();
            // Each item is named after its index in the list.
            item.name = i.ToString();
            item.Init(m_listData[i]);
            m_listOpts.Add(item);
        }
    }

    protected virtual DropDownItemEx CreateOption()
    {
        // Each new item is a copy of the m_dropDownItem prefab, reset to local zero position, unit
        // scale and no rotation under the grid.
        DropDownItemEx dropDownItem = Instantiate(m_dropDownItem);
        dropDownItem.transform.SetParent(m_grid);
        dropDownItem.transform.localPosition = Vector3.zero;
        dropDownItem.transform.localScale = Vector3.one;
        dropDownItem.transform.localEulerAngles = Vector3.zero;
        return dropDownItem;
    }

    public void OnItemSelect(DropDownItemEx item)
    {
        SelectItem(item);
    }

    protected virtual void SelectItem(DropDownItemEx item)
    {
        int index = m_listOpts.IndexOf(item);
        // Picking the item that is already selected returns at once, so the list stays open and no
        // event is raised.
        if (m_value == index)
        {
            return;
        }

        m_value = index;
        RefreshResult();

        for (int i = 0; i < m_listOpts.Count; i++)
        {
            m_listOpts[i].isSelected = false;
        }
        item.isSelected = true;

        if (OnValueChanged != null)
        {
            OnValueChanged(m_listData[m_value].m_sortType, false);
        }
        // Collapses the list through the same toggle the header button uses.
        OnClick();
    }

    /// <summary>
    /// Sets the value and header without raising OnValueChanged. When the items do not exist yet,
    /// or idx is beyond them, only the value and header change.
    /// </summary>
    public virtual void SetSelectItem(int idx)
    {
        m_value = idx;
        RefreshResult();
        if (m_listOpts.Count == 0)
        {
            return;
        }

        if (idx >= m_listOpts.Count)
        {
            return;
        }

        for (int i = 0; i < m_listOpts.Count; i++)
        {
            m_listOpts[i].isSelected = false;
        }
        m_listOpts[idx].isSelected = true;
    }
    public class OptionDataEx
    {
        public AnimalSortType m_sortType;
        public string m_strOption;
        public Sprite m_spOption;

        public OptionDataEx()
        {
        }

        public OptionDataEx(AnimalSortType sortType, string strOpt)
        {
            m_sortType = sortType;
            m_strOption = strOpt;
        }

        public OptionDataEx(AnimalSortType sortType, string strOpt, Sprite spOpt)
        {
            m_sortType = sortType;
            m_strOption = strOpt;
            m_spOption = spOpt;
        }
    }


    /// <summary>
    /// SelectItem always passes false for upOrDown.
    /// </summary>
    public delegate void OnValueChangedCallback(AnimalSortType sortType, bool upOrDown);
}
