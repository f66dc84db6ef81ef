/*
 * Slides a building catalogue panel up from below the screen and fills it with the buildings that
 * can be placed on the current island. Open creates the panel once from a resource path under the
 * canvas and builds the list; later calls only refresh the existing items. SetShow tweens the
 * panel between local y 0 and -1500 with iTween. It also toggles BuildingDataMgr.CanClick, so
 * other UI that checks it ignores clicks while the panel is up. Update watches the mouse, and a
 * short press and release that started outside the panel's own graphics hides the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Farmland;
using Farmland.Data;

public class HugeHabitatBuildingListUI : MonoBehaviour
{
    /// <summary>
    /// Single shared panel, created lazily by Open and reused afterwards.
    /// </summary>
    private static HugeHabitatBuildingListUI m_instance;

    public ScrollRect m_scrollRect;
    public Transform m_grid;
    public HugeHabitatBuildingItem m_buildingPrefab;
    public Transform m_dragRoot;
    public float m_speed;

    private bool m_isShow;
    private List<HugeHabitatBuildingItem> m_listItems = new List<HugeHabitatBuildingItem>();
    private Vector2 m_startPos;
    private List<RaycastResult> m_rayCastResults = new List<RaycastResult>();
    private bool m_validDrag;

    public static HugeHabitatBuildingListUI instance
    {
        get
        {
            return m_instance;
        }
    }

    public static void Open()
    {
        if (m_instance == null)
        {
            GameObject obj = Utility.CreateGameObject("UI/HugeHabitatBuildingListUI", Core.Instance.m_canvasRoot);
            m_instance = obj.GetComponent<HugeHabitatBuildingListUI>();
            m_instance.InitCommonBuildings();
        }
        else
        {
            m_instance.UpdateBuildingList();
        }
        m_instance.SetShow(true);
        BuildingDataMgr.Instance.CanClick = false;
    }

    private void InitCommonBuildings()
    {
        for (int i = 0; i < m_grid.childCount; i++)
        {
            UnityEngine.Object.Destroy(m_grid.GetChild(i).gameObject);
        }
        m_listItems.Clear();
        Dictionary<int, BuildingBaseConfigData> allBaseCfgDatas = BuildingDataMgr.Instance.GetAllBuildingBaseCfgDatas();
        List<BuildingBaseConfigData> cfgDatas = new List<BuildingBaseConfigData>();
        foreach (BuildingBaseConfigData cfgData in allBaseCfgDatas.Values)
        {
            cfgDatas.Add(cfgData);
        }
        // The list is sorted by BuildUnlockLevelCompare before filtering, so the grid keeps that
        // order.
        cfgDatas.Sort(new BuildUnlockLevelCompare());
        
        for (int i = 0; i < cfgDatas.Count; i++)
        {
            BuildingBaseConfigData buildingBaseData = cfgDatas[i];
            // Decoration and stable buildings never appear in this list.
            if (buildingBaseData.function == (int)BuildingFunction.DECORATION ||
              buildingBaseData.function == (int)BuildingFunction.STABLE)
            {
                continue;
            }
            // Editor mode reverses the rule: only init buildings are offered there, while normal
            // play excludes them.
            if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
            {
                if (buildingBaseData.init == false)
                {
                    continue;
                }
            }
            else
            {
                //去除初始化建筑
                if (buildingBaseData.init)
                {
                    continue;
                }
            }

            // A building is kept if it belongs to the current island or carries the configured
            // any-island id.
            if (cfgDatas[i].island != IslandDataMgr.Instance.CurrentIsland.id &&
               cfgDatas[i].island != UtilityDataMgr.Instance.ConfigData.AnyIslandID)
            {
                continue;
            }
            HugeHabitatBuildingItem item = CreateBuildingItems();
            item.InitData(cfgDatas[i].id);
            m_listItems.Add(item);
        }
    }

    private HugeHabitatBuildingItem CreateBuildingItems()
    {
        HugeHabitatBuildingItem prefab = m_buildingPrefab;
        HugeHabitatBuildingItem item = UnityEngine.Object.Instantiate<HugeHabitatBuildingItem>(prefab);
        item.transform.SetParent(m_grid);
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.transform.localEulerAngles = Vector3.zero;
        // Each item receives the shared scroll rect and drag root when it is created.
        item.InitUI(m_scrollRect, m_dragRoot);
        return item;
    }

    public void UpdateBuildingList()
    {
        for(int i = 0; i < m_listItems.Count; i ++)
        {
            m_listItems[i].UpdateUI();
        }
    }

    /// <summary>
    /// 是否有解锁的建筑
    /// </summary>
    private bool HasUnlockBuilding()
    {
        // Unlike the list build, this ignores editor mode and the any-island id and checks only
        // level-1 upgrade data. A single entry whose unlockLevel is at or below the player's level
        // is enough to return true.
        Dictionary<int, BuildingBaseConfigData> buildingBaseCfg = BuildingDataMgr.Instance.GetAllBuildingBaseCfgDatas();
        List<BuildingBaseConfigData> cfgDatas = new List<BuildingBaseConfigData>();
        foreach (BuildingBaseConfigData cfgData in buildingBaseCfg.Values)
        {
            //去除初始化建筑
            if (cfgData.init)
            {
                continue;
            }
            if (cfgData.function == (int)BuildingFunction.DECORATION)
            {
                continue;
            }
            if (cfgData.function == (int)BuildingFunction.STABLE)
            {
                continue;
            }
            if (cfgData.island != IslandDataMgr.Instance.CurrentIsland.id)
            {
                continue;
            }
            cfgDatas.Add(cfgData);
        }
        for (int i = 0; i < cfgDatas.Count; i++)
        {
            List<BuildingUpgradeData> demoUpgradeDatas = BuildingDataMgr.Instance.GetBuildingUpgradeDatasByTypeAndLevel(cfgDatas[i].id, 1);
            for (int j = 0; j < demoUpgradeDatas.Count; j++)
            {
                BuildingUpgradeData demoUpgradeData = demoUpgradeDatas[j];
                if (PlayerMgr.Instance.playerInfo.m_level >= demoUpgradeData.unlockLevel)
                {
                    //说明有互动建筑解锁,需红点提示
                    return true;
                }
            }
        }
        return false;
    }

    public void SetShow(bool isShow)
    {
        m_isShow = isShow;
        // The panel is reactivated before sliding in, because MoveEnd deactivates it after a hide.
        if (m_isShow && !gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        Vector3 target = Vector3.zero;
        if (!m_isShow)
        {
            target = Vector3.up * -1500f;
        }
        Hashtable ht = new Hashtable();
        ht.Add("easeType", iTween.EaseType.linear);//缓冲
        ht.Add("speed", m_speed);//速度
        // iTween calls MoveEnd by name when the tween completes. MoveEnd deactivates the panel
        // only if it should still be hidden, so a show started during a hide wins.
        ht.Add("oncomplete", "MoveEnd");//移动结束时回调的函数
        ht.Add("position", target);
        ht.Add("islocal", true);
        iTween.MoveTo(gameObject, ht);
        BuildingDataMgr.Instance.CanClick = !m_isShow;
    }

    /// <summary>
    /// Reports the active state, not m_isShow, so it stays true while a hide tween is still
    /// running.
    /// </summary>
    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Unlike SetShow(false), this slides the panel out without changing m_isShow, without a
    /// MoveEnd callback and without touching CanClick, so the object stays active.
    /// </summary>
    public void Hide()
    {
        Hashtable ht = new Hashtable();
        ht.Add("easeType", iTween.EaseType.linear);//缓冲
        ht.Add("speed", m_speed);//速度
        ht.Add("position", Vector3.up * -1500f);
        ht.Add("islocal", true);
        iTween.MoveTo(gameObject, ht);
    }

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
            // The raycast check runs on press and records whether this gesture is allowed to close
            // the panel.
            CheckClickValue();
            m_startPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Closes only when the press was valid and the pointer moved less than 5% of the
            // screen width, for example under 54 px on a 1080-wide screen. Longer movements count
            // as drags and leave the panel open.
            if (m_validDrag && (Vector2.Distance(m_startPos, Input.mousePosition) < Screen.width * 0.05f))
                SetShow(false);
        }
    }

    private void CheckClickValue()
    {
        m_validDrag = false;
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        m_rayCastResults.Clear();
        EventSystem.current.RaycastAll(eventData, m_rayCastResults);
        foreach (RaycastResult result in m_rayCastResults)
        {
            // At most one hit tagged mask is dropped. Breaking right after Remove stops the
            // foreach before it runs on over the changed list.
            if (result.gameObject.tag == "mask")
            {
                m_rayCastResults.Remove(result);
                break;
            }
        }
        if (m_rayCastResults.Count > 0)
        {
            for (int i = 0; i < m_rayCastResults.Count; i++)
            {
                // Any remaining hit not tagged BuildingListUI makes the press valid, and so does a
                // press with no UI hits at all.
                if (!string.Equals(m_rayCastResults[i].gameObject.tag, "BuildingListUI"))
                {
                    m_validDrag = true;
                    break;
                }
            }
        }
        else
        {
            m_validDrag = true;
        }
    }
}
