/*
 * Builds the dinosaur grid for the current page. It clears old cells, instantiates the prefab for
 * each DinosaurData from DinoListDataMgr and attaches the item subclass matching dinoListType. It
 * then fills each cell and clicks the first one from code. While enabled, it listens for
 * DinoListClickEmptySlot and toggles one shared tip beside the clicked slot.
 */
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class DinoItemListUI : MonoBehaviour
{
    public Transform m_grid;
    public GameObject m_prefab;

    public EmptySlotTipUI m_emptySlotTipUI;


    /// <summary>
    /// The listener is attached here and detached in both OnDisable and OnDestroy, so it is
    /// registered only while the panel is enabled.
    /// </summary>
    private void OnEnable()
    {
        Singleton<MsgMgr>.Instance.Attach(MsgType.DinoListClickEmptySlot, OpenEmptySlotTipUI);
    }

    private void OnDisable()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.DinoListClickEmptySlot, OpenEmptySlotTipUI);
    }

    private void OnDestroy()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.DinoListClickEmptySlot, OpenEmptySlotTipUI);
    }

    public void InitUI()
    {
        // Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
        // during this loop and every index stays valid.
        for (int index = 0; index < m_grid.childCount; index++)
        {
            Destroy(m_grid.GetChild(index).gameObject);
        }

        List<DinosaurData> dataList = Singleton<DinoListDataMgr>.Instance.GetCurrentPageDinoList();
        if (dataList != null && dataList.Count > 0)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                var item = Instantiate(m_prefab);

                // SetParent keeps the world transform by default, so scale and rotation are reset
                // afterwards.
                item.transform.SetParent(m_grid);
                item.transform.localScale = Vector3.one;
                item.transform.localEulerAngles = Vector3.zero;
                item.SetActive(true);

                // The object is already active, so AddComponent runs the item's Awake at once and
                // its widgets are cached before InitUI.
                var dinoItem =  AddDinoItemComponent(item);
                dinoItem.InitUI(dataList[i]);
                // Clicking the first cell from code opens the page with a selection and a
                // broadcast, but only if that cell passed its active rule.
                if (i == 0)
                {
                    dinoItem.OnPointerClick(null);
                }
            }
        }
    }


    /// <summary>
    /// Maps the current list type to its item subclass; an unlisted type leaves the result null.
    /// </summary>
    public DinoItemBase AddDinoItemComponent(GameObject dinoItem)
    {
        DinoItemBase DinoItem = null;
        switch(Singleton<DinoListDataMgr>.Instance.dinoListType)
        {
            case DinoListType.Normal:
                DinoItem = dinoItem.AddComponent<DinoItemNormal>();
                break;
            case DinoListType.HugeHabit:
                DinoItem = dinoItem.AddComponent<DinoItemHugeHabitat>();
                break;
            case DinoListType.Breeding:
                DinoItem = dinoItem.AddComponent<DinoItemBreeding>();
                break;
            case DinoListType.Explore:
                DinoItem = dinoItem.AddComponent<DinoItemExplore>();
                break;
            case DinoListType.TeamExplore:
                DinoItem = dinoItem.AddComponent<DinoItemTeamExplore>();
                break;
            case DinoListType.SurvivalExplore:
                DinoItem = dinoItem.AddComponent<DinoItemSurvivalExplore>();
                break;
            case DinoListType.TeamExploreChangeDino:
                DinoItem = dinoItem.AddComponent<DinoItemTeamExploreChangeDino>();
                break;
            case DinoListType.BuildingGuard:
                DinoItem = dinoItem.AddComponent<DinoItemGuard>();
                break;
            case DinoListType.Talent:
                DinoItem = dinoItem.AddComponent<DinoItemTalent>();
                break;
            case DinoListType.Eleme:
                DinoItem = dinoItem.AddComponent<DinoItemEleme>();
                break;
            case DinoListType.Order:
                DinoItem = dinoItem.AddComponent<DinoItemOrder>();
                break;
            default:
                break;
        }
        return DinoItem;
    }


    /// <summary>
    /// Works as a toggle: a visible tip is moved back under this panel and hidden. Otherwise the
    /// tip is parented to the slot and its bottom and top offsets are zeroed so its vertical edges
    /// sit on the slot's anchors. Assigning parent keeps world position, so the tip stays there
    /// when moved under this panel's parent. SetAsLastSibling then draws it above its siblings.
    /// </summary>
    private void OpenEmptySlotTipUI(params object[] param)
    {
        if (m_emptySlotTipUI.IsShow)
        {
            m_emptySlotTipUI.transform.parent = this.transform;
            m_emptySlotTipUI.SetShow(false);
        }
        else
        {
            var item = param[0] as DinoTalentSlotItem;

            m_emptySlotTipUI.transform.parent = item.transform;
            RectTransform rect = m_emptySlotTipUI.GetComponent<RectTransform>();
            Vector2 pos = rect.offsetMin;
            pos.y = 0;
            rect.offsetMin = pos;
            pos = rect.offsetMax;
            pos.y = 0;
            rect.offsetMax = pos;
            m_emptySlotTipUI.transform.parent = this.transform.parent;
            m_emptySlotTipUI.transform.SetAsLastSibling();
            m_emptySlotTipUI.InitUI(item.transform);
        }
    }
}
