/*
 * Shows a slide-in panel of buildings the player can drag out, split into three tabs: common
 * buildings, decorations and buildings in the bag. Open creates the single instance or refreshes
 * it, and SetShow then tweens it into view and turns off world clicks through
 * BuildingDataMgr.CanClick. Switching tabs rebuilds the grid from config data, and m_currentTab
 * chooses both the filter and the item prefab. Each frame, Update closes the panel on a short
 * click away from it and keeps the guide hand over the building named by BuildingGuideMgr.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildingListUI : MonoBehaviour
{
    /// <summary>
    /// Open instantiates the prefab only while this is null, so later calls reuse the same panel.
    /// </summary>
    private static BuildingListUI m_instance;
    public static BuildingListUI instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// The first call builds the panel under the core canvas and fills the list for the current
    /// tab. Later calls only refresh it. In both cases the panel then slides in and world clicks
    /// are turned off.
    /// </summary>
    public static void Open()
    {
        if (m_instance == null)
        {
            var obj = Utility.CreateGameObject("UI/BuildingListUI",SingletonMonoBehaviour<Core>.Instance.m_canvasRoot);
            m_instance = obj.GetComponent<BuildingListUI>();
            m_instance.InitBuildingList();
        }
        else
        {
            m_instance.UpdateBuildingList();
        }

        m_instance.SetShow(true);
        Farmland.Data.BuildingDataMgr.Instance.CanClick = false;
    }

    /// <summary>
    /// Start indexes this list as 0 = Common, 1 = Decoration, 2 = InBag, so it needs at least three
    /// entries in that order.
    /// </summary>
    public List<BuildingTabItem> m_listTabs;
    /// <summary>
    /// Holds the common and decoration items in grid order. InitGuideBuildItemPos scrolls by an
    /// item's index in this list.
    /// </summary>
    private List<BuildingItem> m_listItems = new List<BuildingItem>();
    public ScrollRect m_scrollRect;
    public Transform m_grid;
    public BuildingItem m_buildingPrefab;
    public BuildingItem m_decorationPrefab;
    public BuildingItem m_bagBuildPrefab;
    public Transform m_dragRoot;
    public Text m_txtTitle;
    public GameObject m_guideHand;
    public float m_speed;

    /// <summary>
    /// Sets each tab button's fixed tab and its first highlight, with Common highlighted. It leaves
    /// m_currentTab unchanged.
    /// </summary>
    private void Start()
    {
        m_listTabs[0].InitUI(BuildingTab.Common, true);
        m_listTabs[1].InitUI(BuildingTab.Decoration, false);
        m_listTabs[2].InitUI(BuildingTab.InBag, false);
    }

    /// <summary>
    /// Clicking the tab already shown does nothing. Otherwise the highlight moves and the grid is
    /// rebuilt for the new tab.
    /// </summary>
    public void OnBtnBuildings()
    {
        if (m_currentTab == BuildingTab.Common)
        {
            return;
        }
        m_currentTab = BuildingTab.Common;
        UpdateTabs();
        InitBuildingList();
    }

    public void OnBtnDecoration()
    {
        if (m_currentTab == BuildingTab.Decoration)
        {
            return;
        }
        m_currentTab = BuildingTab.Decoration;
        UpdateTabs();
        InitBuildingList();
    }

    public void OnBtnFolded()
    {
        if (m_currentTab == BuildingTab.InBag)
        {
            return;
        }
        m_currentTab = BuildingTab.InBag;
        UpdateTabs();
        InitBuildingList();
    }

    private void UpdateTabs()
    {
        for (int i = 0; i < m_listTabs.Count; i++)
        {
            if (m_listTabs[i].Tab == m_currentTab)
            {
                m_listTabs[i].Select = true;
            }
            else
            {
                m_listTabs[i].Select = false;
            }
        }
    }

    /// <summary>
    /// Only the Common tab scrolls to the guided building, because only common items are named
    /// after their building id.
    /// </summary>
    public void InitBuildingList()
    {
        if (m_currentTab == BuildingTab.Common)
        {
            InitCommonBuildings();
            m_txtTitle.text = LocalizationMgr.Instance.GetString("UI_Text_0080");
            InitGuideBuildItemPos();
        }
        else if (m_currentTab == BuildingTab.Decoration)
        {
            InitDecorations();
            m_txtTitle.text = LocalizationMgr.Instance.GetString("UI_Text_0081");
        }
        else if (m_currentTab == BuildingTab.InBag)
        {
            InitInBagBuildings();
            m_txtTitle.text = LocalizationMgr.Instance.GetString("UI_Text_0082");
        }
    }

    private void InitCommonBuildings()
    { 
        //删除之前的
        for (int i = 0; i < m_grid.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and the child indices
            // stay stable during this loop.
            Destroy(m_grid.GetChild(i).gameObject);
        }
        m_listItems.Clear();
        //生成新的
        var data = Farmland.Data.BuildingDataMgr.Instance.GetAllBuildingBaseCfgDatas();
        List<BuildingBaseConfigData> datas = new List<BuildingBaseConfigData>();
        foreach (var item in data.Values)
        {
            datas.Add(item);
        }
        // Buildings that unlock earlier come first, so unlock levels 1, 5, 3 end up as 1, 3, 5.
        datas.Sort(new BuildUnlockLevelCompare());
        for (int i = 0; i < datas.Count; i++)
        {
            var cfg = datas[i];
            if (cfg.function == (int)Farmland.Data.BuildingFunction.DESTROYABLE_DECORATION 
                || cfg.function == (int)Farmland.Data.BuildingFunction.DECORATION)
            {
                continue;
            }
            // Editor mode lists only entries flagged init and normal play lists only the others,
            // so the two sets never overlap.
            if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
            {
                if (cfg.init == false)
                {
                    continue;
                }
            }
            else
            {
                if(cfg.init == true)
                {
                    continue;
                }
            }
            // AnyIslandID marks entries that are shown on every island. Entries tied to another
            // island are skipped.
            if (datas[i].island != Farmland.IslandDataMgr.Instance.CurrentIsland.id
                && datas[i].island != UtilityDataMgr.Instance.ConfigData.AnyIslandID)
            {
                continue;
            }
            var buildItem = CreateBuildingItems();
            buildItem.InitData(datas[i].id);
            // The id name lets m_grid.Find locate this item for the guide scroll and the guide
            // hand.
            buildItem.name = datas[i].id.ToString();
            m_listItems.Add(buildItem);
        }
    }

    /// <summary>
    /// Works like InitCommonBuildings but keeps only decorations. Editor mode also lists
    /// destroyable decorations, while normal play lists only plain ones. No init filter applies
    /// here.
    /// </summary>
    private void InitDecorations()
    {
        //删除之前的
        for (int i = 0; i < m_grid.childCount; i++)
        {
            Destroy(m_grid.GetChild(i).gameObject);
        }
        m_listItems.Clear();
        //生成新的
        var data = Farmland.Data.BuildingDataMgr.Instance.GetAllBuildingBaseCfgDatas();
        List<BuildingBaseConfigData> datas = new List<BuildingBaseConfigData>();
        foreach (var item in data.Values)
        {
            datas.Add(item);
        }
        datas.Sort(new BuildUnlockLevelCompare());
        for (int i = 0; i < datas.Count; i++)
        {
            var cfg =datas[i];
            if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
            {
                if (cfg.function != (int)Farmland.Data.BuildingFunction.DESTROYABLE_DECORATION 
                    && cfg.function != (int)Farmland.Data.BuildingFunction.DECORATION)
                {
                    continue;
                }
            }
            else
            {
                if (cfg.function != (int)Farmland.Data.BuildingFunction.DECORATION)
                {
                    continue;
                }
            }
            if (cfg.island != Farmland.IslandDataMgr.Instance.CurrentIsland.id
                && cfg.island != UtilityDataMgr.Instance.ConfigData.AnyIslandID)
            {
                continue;
            }
            var buildItem = CreateBuildingItems();
            buildItem.InitData(cfg.id);
            m_listItems.Add(buildItem);
        }
    }

    /// <summary>
    /// Builds one bag-prefab item per key of the bag collection. A null or empty bag leaves the
    /// grid empty.
    /// </summary>
    private void InitInBagBuildings()
    {
        //删除之前的
        for (int i = 0; i < m_grid.childCount; i++)
        {
            Destroy(m_grid.GetChild(i).gameObject);
        }
        m_listItems.Clear();
        //生成新的
        var data = BuildingBagMgr.Instance.GetAllBuildingInBag();
        if (data != null && data.Count > 0)
        {
            foreach (var item in data)
            {
                var buildItem = CreateBuildingItems();
                // If the prefab lacks a BagBuildingItem, the item stays in the grid without data.
                var bagItem = buildItem as BagBuildingItem;
                if (bagItem != null)
                {
                    bagItem.InitData(item.Key);
                }
            }
        }
    }

    private BuildingItem GetBuildItemPrefab()
    {
        if (m_currentTab == BuildingTab.Common)
        {
            return m_buildingPrefab;
        }
        else if (m_currentTab == BuildingTab.Decoration)
        {
            return m_decorationPrefab;
        }
        else if (m_currentTab == BuildingTab.InBag)
        {
            return m_bagBuildPrefab;
        }

        return null;
    }

    private BuildingItem CreateBuildingItems()
    {
        var prefab = GetBuildItemPrefab();
        //将预制体克隆一份to Panel
        BuildingItem item = GameObject.Instantiate(prefab);
        //设置父物体和位置
        item.transform.SetParent(m_grid);
        // SetParent keeps the world position by default, so the local transform is reset here to
        // let the grid layout place the item at normal scale.
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.transform.localEulerAngles = Vector3.zero;
        item.InitUI(m_scrollRect, m_dragRoot);
        return item;
    }

    /// <summary>
    /// The bag tab is rebuilt from the bag data. Other tabs keep their items and only refresh them.
    /// </summary>
    public void UpdateBuildingList()
    {
        if (m_currentTab == BuildingTab.InBag)
        {
            InitInBagBuildings();
        }
        else
        {
            for (int i = 0; i < m_listItems.Count; i++)
            {
                m_listItems[i].UpdateUI();
            }
            // The hand is hidden here. UpdateGuideHandPos shows it again on the next frame while
            // guide data exists.
            m_guideHand.SetActive(false);
            if (BuildingGuideMgr.Instance.guideBuildData != null)
            {
                // An active guide forces the Common tab, which rebuilds the list and scrolls it.
                // If Common is already shown, only the scroll runs again.
                if (m_currentTab != BuildingTab.Common)
                {
                    OnBtnBuildings();
                }
                else
                {
                    InitGuideBuildItemPos();
                }
            }
        }
       
    }

    //是否有可解锁的建筑
    private bool HasUnlockBuilding()
    {
        var data = Farmland.Data.BuildingDataMgr.Instance.GetAllBuildingBaseCfgDatas();
        List<BuildingBaseConfigData> datas = new List<BuildingBaseConfigData>();
        foreach (var item in data.Values)
        {
            if (item.init)
            {
                continue;
            }

            if (item.function == (int)Farmland.Data.BuildingFunction.DESTROYABLE_DECORATION
                || item.function == (int)Farmland.Data.BuildingFunction.DECORATION)
            {
                continue;
            }

            if (item.island != Farmland.IslandDataMgr.Instance.CurrentIsland.id)
            {
                continue;
            }
            datas.Add(item);
        }

        for (int i = 0; i < datas.Count; i++)
        {
            var upgradeList = Farmland.Data.BuildingDataMgr.Instance.GetBuildingUpgradeDatasByTypeAndLevel(datas[i].id,1);
            for (int j = 0; j < upgradeList.Count; j++)
            {
                var upgrade = upgradeList[j];
                if (Farmland.Data.PlayerMgr.Instance.playerInfo.m_level>=upgrade.unlockLevel)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Tweens the local position to 0 to show the panel or 1500 units down to hide it. Deactivation
    /// waits for MoveEnd, so the slide-out stays visible.
    /// </summary>
    public void SetShow(bool isShow)
    {
        m_isShow = isShow;
        if (m_isShow == true && gameObject.activeInHierarchy == false)
        {
           gameObject.SetActive(true);
        }
        var position = Vector3.zero ;
        if (m_isShow == false)
        {
            position = Vector3.up * - 1500;
        }
        Hashtable ht = new Hashtable();
        ht.Add("easeType", iTween.EaseType.linear);
        ht.Add("speed", m_speed);
        // iTween calls MoveEnd on this object by name when the tween finishes.
        ht.Add("oncomplete", "MoveEnd");
        ht.Add("position", position);
        ht.Add("islocal", true);
        iTween.MoveTo(gameObject, ht);
        // World clicks are allowed only while the panel is hidden.
        Farmland.Data.BuildingDataMgr.Instance.CanClick = !isShow;
    }

    /// <summary>
    /// Stays true during a slide-out until MoveEnd runs.
    /// </summary>
    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Slides the panel down without changing m_isShow or CanClick and without a completion
    /// callback, so the object stays active off-screen.
    /// </summary>
    public void Hide()
    {
        Hashtable ht = new Hashtable();
        ht.Add("easeType", iTween.EaseType.linear);
        ht.Add("speed", m_speed);
        ht.Add("position", Vector3.up * -1500);
        ht.Add("islocal", true);
        iTween.MoveTo(gameObject, ht);
    }

    /// <summary>
    /// m_isShow is read when the tween completes, so a panel reopened during its slide-out is not
    /// deactivated.
    /// </summary>
    private void MoveEnd()
    {
        if (!m_isShow)
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            CheckClickValue();
            m_startPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Closes the panel only if the release is within 5% of the screen width of the press,
            // so drags and scrolls do not count. On a 1080-pixel-wide screen the limit is 54
            // pixels.
            if (m_validDrag && Vector2.Distance(m_startPos, Input.mousePosition) < Screen.width * 0.05f)
            {
                SetShow(false);
            }
        }
        UpdateGuideHandPos();
    }

    private void InitGuideBuildItemPos()
    {
        if (BuildingGuideMgr.Instance.guideBuildData != null)
        {
            var target = m_grid.Find(BuildingGuideMgr.Instance.guideBuildData.buildingID.ToString());
            if (target != null)
            {
                var rt = m_grid as RectTransform;
                var grid = m_grid.GetComponent<GridLayoutGroup>();
                var curPos = rt.anchoredPosition;
                // Shifts the grid by minus half a cell width per list index, so index 4 with
                // 200-wide cells gives x = -400. IndexOf returns -1 for an item not in the list,
                // which shifts the grid by half a cell the other way.
                curPos.x = m_listItems.IndexOf(target.GetComponent<BuildingItem>()) * grid.cellSize.x * -0.5f;
                rt.anchoredPosition = curPos;
            }
        }
    }

    private void UpdateGuideHandPos()
    {
        if (BuildingGuideMgr.Instance.guideBuildData != null)
        {
            var target = m_grid.Find(BuildingGuideMgr.Instance.guideBuildData.buildingID.ToString());
            if (target != null)
            {
                m_guideHand.transform.position = target.position;
            }
            // The hand is turned on whenever guide data exists, even if no item matched. In that
            // case it stays where it last was.
            if (!m_guideHand.activeSelf)
            {
                m_guideHand.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 判断点击的是建筑Item还是从列表中拖拽出来的
    /// </summary>
    private void CheckClickValue()
    {
        // Raycasts the UI at the mouse position to decide whether this press may close the panel.
        m_validDrag = false;
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);  
        pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);  
        m_rayCastResults.Clear();  
        EventSystem.current.RaycastAll(pointerEventData, m_rayCastResults);
        foreach (var item in m_rayCastResults)
        {
            // Only the first hit tagged mask is dropped. The break also keeps the foreach from
            // running on after the list has changed.
            if (item.gameObject.tag == "mask")
            {
                m_rayCastResults.Remove(item);
                break;
            }
        }
        // Any remaining hit not tagged BuildingListUI allows the close. A press whose hits are all
        // tagged BuildingListUI keeps the panel open.
        if (m_rayCastResults.Count > 0)
        {
            for (int i = 0; i < m_rayCastResults.Count; i++)
            {
                if (!string.Equals(m_rayCastResults[i].gameObject.tag, "BuildingListUI"))
                {
                    m_validDrag = true;
                    break;
                }
            }
        }
        else
        {
            // A press that hits no UI at all also allows the close.
            m_validDrag = true;
        }
    }

    private Vector2 m_startPos;
    private List<RaycastResult> m_rayCastResults = new List<RaycastResult>();
    private bool m_validDrag;
    private bool m_isShow; 
    private BuildingTab m_currentTab;
}

/// <summary>
/// Orders building configs by the unlock level of their first upgrade entry, lowest first.
/// </summary>
public class BuildUnlockLevelCompare : IComparer<BuildingBaseConfigData>
{
    public int Compare(BuildingBaseConfigData x, BuildingBaseConfigData y)
    {
        var xData = Farmland.Data.BuildingDataMgr.Instance.GetBuildingUpgradeData(x.id, 1, 1);
        var yData = Farmland.Data.BuildingDataMgr.Instance.GetBuildingUpgradeData(y.id, 1, 1);
        // Subtraction gives the order: levels 3 and 7 return -4, so x sorts first, and equal
        // levels return 0.
        return xData.unlockLevel - yData.unlockLevel;
    }
}
