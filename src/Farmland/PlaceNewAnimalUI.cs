/*
 * Lets the player place one newly obtained dinosaur into a building by dragging its icon off the
 * panel. OnEnter receives the dinosaur, hides the main and top-bar UIs and builds a list of
 * candidate buildings. That list holds the free stables sorted left to right, or the huge-habitat
 * buildings when no stable is free. Pre and Next step m_curIndex through the list while the camera
 * follows. A drag that leaves the background panel places the animal in the current candidate,
 * swaps Close for OK and fires the OK callback. Closing moves the camera back out and may open the
 * pokedex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Farmland;
using Farmland.Data;
using Script.Farmland.Data;

public class PlaceNewAnimalUI : CallbackUI
{
    public DragableItemBase m_dragAnimal;

    public Image m_imgAnimal;
    public RectTransform m_rtAnimal;
    public RectTransform m_dragRoot;
    public RectTransform m_bg;

    public Button m_btnPre;
    public Button m_btnNext;

    public GameObject m_btnOK;
    public GameObject m_btnClose;

    private DinosaurData m_animalData;
    private Vector2 m_prePos;

    /// <summary>
    /// Candidate buildings for placement; m_curIndex picks the one the camera shows and a drop
    /// targets.
    /// </summary>
    private List<Build> m_listStable = new List<Build>();
    private int m_curIndex = 0;

    /// <summary>
    /// Set in OnBeginDragSpade and cleared in OnEndDragSpade; OnDragSpade does nothing while it is
    /// false, so pointer moves after an early end are ignored.
    /// </summary>
    private bool m_isDraging = false;

    public override void OnEnter(Action ok, Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        // param[0] must be the DinosaurData to place; the as cast yields null for any other type.
        InitUI(param[0] as DinosaurData);
        // The main and top-bar UIs stay hidden while this screen is open and are reopened in
        // OnExit.
        UIMgr.Instance.Exit(UIResource.MainUI);
        UIMgr.Instance.Exit(UIResource.PlayerInfoTopUI);
    }

    public override void OnExit()
    {
        base.OnExit();
        UIMgr.Instance.OpenUI(UIResource.MainUI);
        UIMgr.Instance.OpenUI(UIResource.PlayerInfoTopUI);
    }

    private void InitUI(DinosaurData newAnimal)
    {
        m_animalData = newAnimal;
        m_imgAnimal.sprite = ResourceCacheMgr.Instance.LoadSprite(m_animalData.Icon);
        m_dragAnimal.InitUI(OnBeginDragSpade, OnDragSpade, OnEndDragSpade);

        // A null or empty result switches the list to the huge-habitat buildings, which keep the
        // order the manager returns.
        m_listStable = BuildingMgr.Instance.GetFreeStables();

        if (m_listStable == null || m_listStable.Count == 0)
        {
            m_listStable =BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.HugeHabitat);
        }
        else
        {
            // Sorted ascending by X position through FreeStableCompare, so Next moves along the
            // stables in order.
            m_listStable.Sort(new FreeStableCompare());
        }
        
        // Browsing starts at the first candidate, so Pre is disabled and Next is enabled only when
        // there is a second one.
        m_btnPre.interactable = false;
        m_btnNext.interactable = m_listStable.Count > 1;

        m_btnClose.SetActive(true);
        m_btnOK.SetActive(false);

        // Focusing here needs at least one candidate in m_listStable.
        Core.Instance.CurrentIsland.m_playModeCamera.FocusOn(m_listStable[0].gameObject,m_listStable[0].m_maxPinch,m_listStable[0].m_offset);
    }

    public void OnBeginDragSpade(PointerEventData eventData)
    {
        // The icon's position inside the panel is saved so OnEndDragSpade can put it back.
        m_prePos = m_rtAnimal.anchoredPosition;

        UpdateDragRootPos(eventData);

        // Reparenting under the drag root makes the icon follow the pointer as UpdateDragRootPos
        // moves that root.
        m_rtAnimal.SetParent(m_dragRoot);

        m_isDraging = true;
    }

    public void OnDragSpade(PointerEventData eventData)
    {
        if (!m_isDraging)
        {
            return;
        }
            
        UpdateDragRootPos(eventData);

        // While the pointer is still over the background panel the drag just continues; leaving
        // the panel acts as the drop.
        if (RectTransformUtility.RectangleContainsScreenPoint(m_bg, eventData.position, eventData.pressEventCamera))
        {
            return;
        }

        // Both checks look at the candidate under m_curIndex and run independently of each other.
        if (CheckHugeHabitai())
        {
            PlaceToHugeHabitat();
        }

        if (CheckFreeStable())
        {
            PlaceInStable(m_listStable[m_curIndex]);
        }

        // OK is shown only after a successful placement, so this hides the panel and locks
        // navigation; a refused huge-habitat placement leaves them as they were.
        if (m_btnOK.activeSelf)
        {
            m_bg.gameObject.SetActive(false);
            m_btnPre.interactable = false;
            m_btnNext.interactable = false;
        }
        // The drag always ends once the pointer leaves the panel, placed or not, and the icon
        // snaps back to its saved position.
        OnEndDragSpade(null);
    }

    public void OnEndDragSpade(PointerEventData eventData)
    {
        // Also called with null from OnDragSpade, so it must not read eventData.
        m_rtAnimal.SetParent(m_bg);
        m_rtAnimal.anchoredPosition = m_prePos;

        m_isDraging = false;
    }

    private void UpdateDragRootPos(PointerEventData eventData)
    {
        m_dragRoot.anchoredPosition = Utility.ScreenToUIPoint(eventData.position);
    }

    private bool CheckHugeHabitai()
    {
        // Compares the building's configured function code with 14.
        if ((m_listStable[m_curIndex]).buildData.m_cfgData.function == 14)
        {
            return true;
        }

        return false;
    }

    private bool CheckFreeStable()
    {
        if((m_listStable [m_curIndex] as Stable) != null)
        {
            return true;
        }

        return false;
    }

    private void PlaceToHugeHabitat()
    {
        // An animal that is not free, or is free roaming, gets a localized tip and is not placed.
        if (!m_animalData.IsFree)
        {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, (m_animalData.GetName() + LocalizationMgr.Instance.GetString("UI_Text_0070")));
            return;
        }

        if (m_animalData.IsFreeRoaming)
        {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, string.Format(LocalizationMgr.Instance.GetString("UI_Text_0067"), m_animalData.GetName()));
            return;
        }

        // The house becomes the first huge-habitat building the manager returns, not necessarily
        // the candidate under m_curIndex, and the island becomes the huge-habitat island.
        m_animalData.m_rtData.m_curHouse = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.HugeHabitat) [0].buildData.m_rtData.m_id;
        m_animalData.m_rtData.m_newBorn = true;
        m_animalData.m_rtData.m_islandId = IslandDataMgr.Instance.GetHugeHabitIsland().id;

        // The server is told through RetireDino with the house and animal ids, and an analytics
        // event records the dino id and the player's habitat count.
        NetworkingInterface.Instance.RetireDino(m_animalData.m_rtData.m_curHouse, m_animalData.m_rtData.m_id);
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.hugehabitat_in, AnalyticsMgr.GetParam("dinoId", m_animalData.m_cfgData.id, "habitatCount", PlayerMgr.Instance.playerInfo.m_habitatCount));

        PokedexMgr.Instance.AddNewDinoToPedia(m_animalData.m_cfgData.id);

        m_btnPre.gameObject.SetActive(false);
        m_btnNext.gameObject.SetActive(false);
        m_btnClose.SetActive(false);
        m_btnOK.SetActive(true);

        OKCallback();
    }

    private void PlaceInStable(Build build)
    {
        Stable stable = build as Stable;

        // No status check runs on this path; the animal's house becomes this stable and its island
        // the current island.
        m_animalData.m_rtData.m_curHouse = stable.buildData.m_rtData.m_id;
        m_animalData.m_rtData.m_newBorn = true;
        m_animalData.m_rtData.m_islandId = IslandDataMgr.Instance.CurrentIsland.id;

        stable.SwitchStable();

        NetworkingInterface.Instance.SendDinoPlace(m_animalData.m_rtData.m_curHouse, m_animalData.m_rtData.m_id);

        PokedexMgr.Instance.AddNewDinoToPedia(m_animalData.m_cfgData.id);

        m_btnPre.gameObject.SetActive(false);
        m_btnNext.gameObject.SetActive(false);
        m_btnClose.SetActive(false);
        m_btnOK.SetActive(true);

        OKCallback();
    }

    public void OnBtnPre()
    {
        // There is no bounds check; the index stays in range only because Pre is disabled at index
        // 0 and Next at the last index. Example: with 3 candidates at index 1, Next gives index 2
        // and disables Next, since 2 < 2 is false.
        m_curIndex--;

        m_btnNext.interactable = true;
        m_btnPre.interactable = m_curIndex > 0;

        Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(m_listStable[m_curIndex].gameObject);
    }

    public void OnBtnNext()
    {
        m_curIndex++;

        m_btnPre.interactable = true;
        m_btnNext.interactable = m_curIndex < m_listStable.Count - 1;

        Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(m_listStable[m_curIndex].gameObject);
    }

    public void OnBtnClose()
    {
        // A stable that holds an animal gets the vertical unfocus; any other candidate gets the
        // plain one.
        if (m_listStable[m_curIndex] is Stable)
        {
            var stable = m_listStable[m_curIndex] as Stable;
            if (stable.curAnimalData != null)
            {
                Core.Instance.CurrentIsland.m_playModeCamera.OutFocusVertical(true);
            }
            else
            {
                Core.Instance.CurrentIsland.m_playModeCamera.OutFocus(true);
            }      
        }
        else
        {
            Core.Instance.CurrentIsland.m_playModeCamera.OutFocus(true);
        }

        if (PokedexMgr.Instance.IsNewDino(m_animalData.m_cfgData.id))
        {
            // Invoke finds the method by its name string, so renaming OpenDinoPedia stops this
            // call without a compile error.
            Invoke("OpenDinoPedia", 0.5f);
        }
        else
        {
            UIMgr.Instance.Exit();
        }

    }

    private void OpenDinoPedia()
    {
        UIMgr.Instance.Exit();
        // The pokedex list opens with this dinosaur's config and the Have type.
        UIMgr.Instance.OpenUI(UIResource.PokedexListUI, new Farmland.Pokedex.HaveDataHandle(m_animalData.m_cfgData, Farmland.Pokedex.HaveState.HaveType.Have));
    }
}

public class FreeStableCompare : IComparer<Build>
{
    public int Compare(Build x, Build y)
    {
        // Ascending by m_posX: for x at 3 and y at 7 the result is -4, so x sorts first.
        return x.buildData.m_rtData.m_posX - y.buildData.m_rtData.m_posX;
    }
}
