/*
 * 探索背包
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Farmland;

/// <summary>
/// Pause screen during exploration that switches between a bag grid of gathered items and a
/// horizontally dragged row of dino info cards that snap to page width.
/// </summary>
public class ExploreBagUI : BaseUI, IDragHandler , IBeginDragHandler , IEndDragHandler
{
    private Text loadNum;
    private GameObject overload;
    private SellView sell;
    public GameObject dinoInfoUI;
    private DinoInfoUIExplorePause m_dinoInfoUI;
    private Transform m_dinoInfoContent;
    private RectTransform m_content;
    private GameObject m_dinoInfoRoot;
    /// <summary>
    /// Dragging is off while the exit message box is open and while the bag grid is shown, so drags
    /// do not scroll the cards behind them.
    /// </summary>
    private bool m_canDrag;
    /// <summary>
    /// Width of one card page in pixels: the screen width when it is wider than 1080, otherwise
    /// 1080. OnEndDrag uses it as the snap step.
    /// </summary>
    private int m_dragLength;

    /// <summary>
    /// Twelve slot views for Item0 to Item11, kept in child order; ShowData fills them front to
    /// back.
    /// </summary>
    private List<ExploreBagViewBean> ls;
    /// <summary>
    /// Holds only the filled slots, keyed by their transform name, so an empty slot's name has no
    /// registered state.
    /// </summary>
    private FSM _fsm;

    void Awake()
    {
        m_canDrag = true;
        _fsm = new FSM();
        ls = new List<ExploreBagViewBean>();
        var tran = transform.Find("Bag/Discard");
        sell = new SellView(tran);
        var dlTran = transform.Find("Bag/DinoLoad");
        loadNum = dlTran.Find("Value").GetComponent<Text>();
        overload = dlTran.Find("Overload").gameObject;

        var cont = transform.Find("Bag/Content");
        Transform child = null;
        // Exactly twelve children named Item0 to Item11 must exist under Bag/Content; a missing
        // one makes child null and throws on GetComponent.
        for (int i = 0; i < 12; ++i)
        {
            // name is declared inside the loop so each click lambda captures its own slot name and
            // not a shared variable.
            string name = string.Format("Item{0}", i);
            child = cont.Find(name);
            var btn = child.GetComponent<Button>();
            btn.onClick.AddListener(() =>
            {
                OnItemClick(name);
            });
            var exploreBagViewBean = new ExploreBagViewBean(child);
   
            ls.Add(exploreBagViewBean);
        }

        var back = transform.Find("Bg/BtnOut").GetComponent<Button>();
        back.onClick.AddListener(OnExitClick);

        var resume = transform.Find("Bg/BtnResume").GetComponent<Button>();
        resume.onClick.AddListener(OnResumeClick);

        var btnbag = transform.Find("Bg/BtnBag").GetComponent<Button>();
        btnbag.onClick.AddListener(OnSwitchBagView);

        var scroll = transform.Find("Bag");
        // The bag starts hidden, so the dino cards are the first view shown.
        scroll.gameObject.SetActive(false);
        m_dinoInfoRoot = transform.Find("DinoInfoRoot").gameObject;
        m_dinoInfoContent = transform.Find("DinoInfoRoot/viewport/content");

        // Subscribed here and removed in OnDestroy, so the grid redraws whenever the gathering
        // record changes while this UI exists.
        ExploreMgr.OnGatheringChange += OnGatheringChange;
    }

    private void OnDestroy()
    {
        ExploreMgr.OnGatheringChange -= OnGatheringChange;
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        ShowData();
        InitMapInfo();
        InitDinoInfo();
    }

    private void ShowData()
    {
        // The FSM is rebuilt on every redraw, so slots that no longer hold an item stop being
        // selectable.
        _fsm.Clear();
        int loadAmount = 0;
        Dictionary<int, int> dic = ExploreMgr.Instance.GetGatheringRecord();

        var keys = dic.GetEnumerator();
        int i = 0;
        // Records fill slots in dictionary order, which assumes at most twelve distinct item
        // types, one per slot.
        while (keys.MoveNext())
        {
            // loadAmount sums all counts; for example, records {A:3, B:5} give 8, shown as
            // "8/max".
            loadAmount += keys.Current.Value;
            var item = ls[i];
            item.SetData(keys.Current.Key, keys.Current.Value);
            _fsm.AddState(item.tran.name, item);
            ++i;
        }
        for (; i < ls.Count; ++i)
        {
            var item = ls[i];
            item.SetData();
        }
        //UI Show Max Load
        int maxload = ExploreMgr.Instance.CurrentDinosaurData.load;
        // The overload marker shows only when the sum strictly exceeds the dino's load; equal is
        // not overloaded.
        if (maxload < loadAmount)
        {
            overload.SetActive(true);
        }
        else
        {
            overload.SetActive(false);
        }
        loadNum.text = string.Format("{0}/{1}", loadAmount, maxload);

        // The sell panel resets to no selection after every redraw, since a slot may now hold a
        // different item.
        sell.SetData();
    }

    private void InitMapInfo()
    {
        var mapName = transform.Find("Bg/imgTitle/txtName").GetComponent<Text>();
        mapName.text = ExploreMgr.Instance.CurLevelGroup.name;
    }

    private void InitDinoInfo()
    {
        var tmp = m_dinoInfoContent.GetComponent<HorizontalLayoutGroup>();
        // On wide screens the row is padded and spaced by the surplus; for example, width 1440
        // gives left padding 180, spacing 360 and m_dragLength 1440.
        if (Screen.width > 1080)
        {
            tmp.padding.left = (Screen.width - 1080) / 2;
            tmp.spacing = tmp.padding.left * 2;
            m_dragLength = Screen.width;
        }
        else
        {
            m_dragLength = 1080;
        }
        // With more than one team dino, one card is made per team member; otherwise a single card
        // is made for the current exploring dino.
        if (Singleton<ExploreTeamMgr>.Instance.DinoCount() > 1)
        {
            List<DinosaurData> ls = Singleton<ExploreTeamMgr>.Instance.GetDinoDatas();
            for (int i = 0; i < ls.Count; ++i)
            {
                GameObject go = Instantiate(dinoInfoUI, m_dinoInfoContent);
                go.GetComponent<DinoInfoUIExplorePause>().InitUI(ls[i]);
            }
        }
        else
        {
            GameObject go = Instantiate(dinoInfoUI, m_dinoInfoContent);
            go.GetComponent<DinoInfoUIExplorePause>().InitUI(ExploreMgr.Instance.CurrentDinosaurData);
        }
    }

    private void OnGatheringChange()
    {
        ShowData();
    }

    /// <summary>
    /// A filled slot hands its bean to the sell panel, and an empty one clears it. The bean's Enter
    /// and Leave turn its Select marker on and off.
    /// </summary>
    private void OnItemClick(string name)
    {
        _fsm.SetState(name);
        Farmland.IState state = _fsm.GetState(name);
        if (state != null)
        {
            var bean = state as ExploreBagViewBean;
            sell.SetData(bean);
        }
        else
        {
            sell.SetData();
        }
    }

    private void OnExitClick()
    {
        m_canDrag = false;
        // Only the message text differs between the common chart and the others; both confirm with
        // _exitExplore and cancel with _cancleExit.
        if (ExploreMgr.Instance.CurChart == Chart.Common)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, new System.Action(_exitExplore), new System.Action(_cancleExit), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0027"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0131"), false);
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, new System.Action(_exitExplore), new System.Action(_cancleExit), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0027"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0068"), false);
        }
    }

    private void _exitExplore()
    {
        ExploreMgr.Instance.ResumeExplore();
        Singleton<UIMgr>.Instance.Exit();
        ExploreMgr.Instance.QuitExploreLoseAllGathering();
    }

    private void _cancleExit()
    {
        m_canDrag = true;
    }

    private void OnResumeClick()
    {
        ExploreMgr.Instance.ResumeExplore();
        Singleton<UIMgr>.Instance.Exit();
    }

    private void OnSwitchBagView()
    {
        // When the bag was visible, it hides, the cards show and dragging is enabled again;
        // otherwise the reverse happens.
        var tmp = transform.Find("Bag");
        bool bValue = tmp.gameObject.activeSelf;
        m_canDrag = bValue;
        tmp.gameObject.SetActive(!bValue);
        m_dinoInfoRoot.SetActive(bValue);
    }

    public override void OnPause()
    {
        base.OnPause();
        m_dinoInfoRoot.SetActive(false);
    }

    public override void OnResume()
    {
        base.OnResume();
        m_dinoInfoRoot.SetActive(true);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // m_content is set only when a drag starts while dragging is allowed, and OnEndDrag
        // returns early until that has happened once.
        if (m_canDrag)
            m_content = m_dinoInfoContent.GetComponent<RectTransform>();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_canDrag)
            m_content.anchoredPosition += new Vector2(eventData.delta.x, 0);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_content == null)
            return;
        // tmp is how far pos sits past a page boundary, and C# % keeps pos's sign. With a page of
        // 1080 and pos -1500, tmp is -420; since 420 is under 540, the target is -1080. With pos
        // -1700, tmp is -620, so the target is -1700-(1080-620) = -2160.
        var tmp = m_content.anchoredPosition.x % m_dragLength;
        var pos = m_content.anchoredPosition.x;
        float targetPos;
        // The loop body runs once, and its branches form an ordered choice: beyond the left edge
        // clamps to 0, beyond the last page clamps to it, and otherwise the half-page rule
        // applies.
        while (true)
        {
            if(pos > 0)
            {
                targetPos = 0;
                break;
            }
            // The last page sits at -(content width - page width); for example, content 3240 and
            // page 1080 give -2160.
            if(pos < -(m_content.sizeDelta.x - m_dragLength))
            {
                targetPos = -(m_content.sizeDelta.x - m_dragLength);
                break;
            }
            if (Mathf.Abs(tmp) >= m_dragLength * 0.5)
            {
                targetPos = pos - (m_dragLength - Mathf.Abs(tmp));
                break;
            }
            else
            {
                targetPos = pos + Mathf.Abs(tmp);
                break;
            }
        }
        StartCoroutine(DragEndC(targetPos));
    }

    /// <summary>
    /// When the gap exceeds 10 pixels, the row moves one tenth of the gap per frame for ten frames;
    /// smaller gaps jump straight to the target.
    /// </summary>
    private IEnumerator DragEndC(float targetPos)
    {
        int signal = 1;
        if (targetPos < m_content.anchoredPosition.x)
            signal = -1;
        int times = 10;
        var dis = Mathf.Abs(targetPos - m_content.anchoredPosition.x) / times;
        while (dis > 1 && times > 0)
        {
            yield return null;
            m_content.anchoredPosition += signal * new Vector2(dis, 0);
            --times;
        }
        // The final assignment removes rounding error and also forces y to 0.
        m_content.anchoredPosition = new Vector2(targetPos, 0);
    }
}

/// <summary>
/// Slot view registered as an FSM state. type and num hold the item id and count that the sell
/// panel reads.
/// </summary>
public class ExploreBagViewBean : Farmland.State
{
    public Transform tran;
    private GameObject active;
    public Text numTxt;
    public Image icon;

    public int type;
    public int num;
    public ExploreBagViewBean(Transform tran)
    {
        this.tran = tran;
        this.active = tran.Find("Select").gameObject;
        this.numTxt = tran.Find("Count").GetComponent<Text>();
        this.icon = tran.Find("Icon").GetComponent<Image>();
    }
    public override void Enter()
    {
        base.Enter();
        active.SetActive(true);
    }

    public override void Leave()
    {
        base.Leave();
        active.SetActive(false);
    }

    public void SetData(int type, int num)
    {
        this.type = type;
        this.num = num;
        icon.gameObject.SetActive(true);
        numTxt.gameObject.SetActive(true);

        var item = Singleton<StorageMgr>.Instance.GetItemConfigData(type);
        icon.sprite = ResourceCacheMgr.Instance.LoadSprite(item.icon);
        numTxt.text = num.ToString();
    }

    /// <summary>
    /// Empty slot: the icon and count are hidden, but type and num keep their previous values.
    /// </summary>
    public void SetData()
    {
        icon.gameObject.SetActive(false);
        numTxt.gameObject.SetActive(false);
    }
}

/// <summary>
/// Discard panel that picks a quantity from 1 up to the selected slot's count and passes it to
/// ExploreMgr.ConsumeGathering.
/// </summary>
public class SellView
{
    private Button btnDiscard;
    private Button btnAdd;
    private Button btnReduce;
    private Text discardNum;
    private int curNum = 1;

    private ExploreBagViewBean bean;

    public SellView(Transform tran)
    {
        btnDiscard = tran.Find("Btn").GetComponent<Button>();
        btnAdd = tran.Find("BtnAdd").GetComponent<Button>();
        btnReduce = tran.Find("BtnReduce").GetComponent<Button>();
        discardNum = tran.Find("Count").GetComponent<Text>();

        btnAdd.onClick.AddListener(OnAddClick);
        btnReduce.onClick.AddListener(OnReduceClick);
        btnDiscard.onClick.AddListener(OnDiscardClick);
    }

    public void SetData(ExploreBagViewBean bean = null)
    {
        this.bean = bean;
        // Every new selection restarts the quantity at 1.
        curNum = 1;
        _showData();
    }

    private void _showData()
    {
        if (bean == null)
        {
            btnAdd.interactable = false;
            btnReduce.interactable = false;
            btnDiscard.interactable = false;

            discardNum.text = "0";
            return;
        }

        discardNum.text = curNum.ToString();

        // Add turns off when curNum reaches the slot's count, and Reduce turns off at 1, so the
        // buttons keep curNum within 1..num. For example, num 3 allows 1, 2 and 3.
        if (curNum >= bean.num)
        {
            btnAdd.interactable = false;
        }
        else
        {
            btnAdd.interactable = true;
        }

        if (curNum <= 1)
        {
            btnReduce.interactable = false;
        }
        else
        {
            btnReduce.interactable = true;
        }

        btnDiscard.interactable = true;
        
    }

    private void OnAddClick()
    {
        curNum += 1;
        _showData();
    }

    private void OnReduceClick()
    {
        curNum -= 1;
        _showData();
    }

    private void OnDiscardClick()
    {
        ExploreMgr.Instance.ConsumeGathering(bean.type, curNum);
        // After discarding, the selection is dropped, so the panel shows 0 with all buttons
        // disabled.
        bean = null;
        _showData();
    }
}
