/*
 * Runs the pokedex screen. An FSM holds one HaveState per HaveType; each is switched to by its tab
 * button and draws into the shared list view. A drag over the tag buttons marks every tag it
 * crosses. On release, the list is replaced with the dinosaurs matched for the marked tags, sorted
 * by pediaSort. The count text is rebuilt on entry and on resume.
 */
using System;
using System.Collections.Generic;
using Farmland;
using Farmland.Pokedex;
using Script.Farmland.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 图鉴界面：两页（已收录 / 全部图鉴），以及标签筛选——手指划过标签连成一条线，松手后列出带这些标签的恐龙
/// </summary>
public class PokedexUI : BaseUI, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private ListView m_listView;
    private FSM m_fsm;
    private readonly List<LineWrap> m_lineWraps = new List<LineWrap>();
    private readonly List<RaycastResult> m_rayCastResults = new List<RaycastResult>();

    void Awake()
    {
        Transform content = transform.Find("ScrollView/Viewport/Content");
        m_listView = new ListView(content, content.Find("Item"));

        m_fsm = new FSM();
        foreach (HaveState.HaveType type in Enum.GetValues(typeof(HaveState.HaveType)))
        {
            string tabName = type.ToString();
            // tabName is declared inside the loop, so each listener captures its own name.
            transform.Find("Tab/" + tabName).GetComponent<Button>().onClick.AddListener(() => m_fsm.SetState(tabName));
        }

        foreach (DinoTag tag in Enum.GetValues(typeof(DinoTag)))
        {
            if (tag == DinoTag.None)
            {
                continue;
            }
            LineWrap wrap = new LineWrap(transform.Find("TagLine/" + tag), tag);
            // Every tag starts unmarked.
            wrap.OnExit();
            m_lineWraps.Add(wrap);
        }

        transform.Find("btnClose").GetComponent<Button>().onClick.AddListener(OnBtnClose);
        transform.Find("btnAchievement").GetComponent<Button>().onClick.AddListener(() => Singleton<UIMgr>.Instance.OpenUI(UIResource.AchievementUI));
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // States are rebuilt on each entry. Clear leaves the current state and resets the FSM's
        // current name, so the SetState below is not skipped as a repeat and the All state's Enter
        // draws the list.
        m_fsm.Clear();
        foreach (HaveState.HaveType type in Enum.GetValues(typeof(HaveState.HaveType)))
        {
            m_fsm.AddState(type.ToString(), new HaveState(transform.Find("Tab/" + type), m_listView, type));
        }
        m_fsm.SetState(HaveState.HaveType.All.ToString());
        UpdateCount();
    }

    public override void OnResume()
    {
        base.OnResume();
        // Only the current tab's state receives the refresh.
        m_fsm.PostEvent("refresh");
        UpdateCount();
    }

    /// <summary>
    /// 已收录 / 图鉴总数
    /// </summary>
    private void UpdateCount()
    {
        int total = new HaveDataHandle(null, HaveState.HaveType.Have).FetchData().Count;
        int have = new HaveDataHandle(null, HaveState.HaveType.All).FetchData().Count;
        // Puts the All handler's count before the slash and the Have handler's count after it.
        transform.Find("Count").GetComponent<Text>().text = string.Format("{0}/{1}", have, total);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Marks left from an earlier drag are cleared before the new drag starts.
        foreach (var wrap in m_lineWraps)
        {
            wrap.OnExit();
        }
        CombinAt(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        CombinAt(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        List<ILineWrap> active = new List<ILineWrap>();
        foreach (var wrap in m_lineWraps)
        {
            if (wrap.IsCombin())
            {
                active.Add(wrap);
            }
        }
        // A drag that crossed no tag leaves the list as it was; the marks are cleared either way.
        if (active.Count > 0)
        {
            ShowTagResult(active.ToArray());
        }
        foreach (var wrap in m_lineWraps)
        {
            wrap.OnExit();
        }
    }

    /// <summary>
    /// 把手指下的标签连进线里
    /// </summary>
    private void CombinAt(PointerEventData eventData)
    {
        m_rayCastResults.Clear();
        // RaycastAll returns every UI element under the pointer, not only the top one. A tag
        // already marked is skipped, so it joins only once.
        EventSystem.current.RaycastAll(eventData, m_rayCastResults);
        foreach (var result in m_rayCastResults)
        {
            foreach (var wrap in m_lineWraps)
            {
                if (!wrap.IsCombin() && wrap.Check(result.gameObject))
                {
                    wrap.OnEnter();
                }
            }
        }
    }

    /// <summary>
    /// 带有全部连线标签的恐龙，按图鉴顺序显示在列表里
    /// </summary>
    private void ShowTagResult(ILineWrap[] active)
    {
        List<DinosaurBaseConfigData> datas = new TagDataHandle(active).FuzzyMatch(active);
        // Descending pediaSort: values 3 and 7 list 7 first.
        datas.Sort((x, y) => y.pediaSort - x.pediaSort);
        PokedexListUI.Display(m_listView, datas);
    }

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }
}
