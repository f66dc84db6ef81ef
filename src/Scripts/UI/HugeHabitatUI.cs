/******************************************************
 * 描叙:本地场景大栖息地UI
 ******************************************************/
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HugeHabitatUI : BaseUI
{
    public Button m_btnGoBack;
    public Button m_btnBuildingList;
    public Button m_btnTakePhoto;
    public Button m_btnDinoList;

    public override void OnEnter(params object[] objs)
    {
        // The HUD is shown only outside editor mode.
        if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    void OnDestroy()
    {
    }

    public void OnBtnAnimalList()
    {
        // The buttons here do nothing while BuildingDataMgr.CanClick is false, which the building
        // list panel clears while it is shown.
        if (!Farmland.Data.BuildingDataMgr.Instance.CanClick)
        {
            return;
        }
        List<DinosaurData> allData = DinosaurDataMgr.Instance.GetAnimalsByIsland(Farmland.IslandDataMgr.Instance.GetHugeHabitIsland().id);
        // When no dinosaurs live on the huge habitat island, a localized tip replaces the list.
        if (allData == null || allData.Count == 0) 
        {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0092"));
            return;
        }
        // ViewDinoInHugehabitat is the list's callback and reads the chosen dinosaur from
        // DinoListDataMgr.CurrentDinoData.
        UIMgr.Instance.OpenUI(UIResource.DinoListUI, ViewDinoInHugehabitat, null, DinoListType.HugeHabit);
    }

    private void PlaceDinoCallback()
    {
        // Switches back to the previous island with the current dinosaur only when that island has
        // a free stable. Otherwise a localized message box is shown.
        List<Farmland.Data.BuildingData> habitList = Farmland.Data.BuildingDataMgr.Instance.GetIslandFreeStable(Farmland.IslandDataMgr.Instance.PreIsland);
        if (habitList != null && habitList.Count > 0)
        {
            UIMgr.Instance.Exit();
            Core.Instance.SwitchIsland(Farmland.IslandDataMgr.Instance.PreIsland,
                                        DinoListDataMgr.Instance.CurrentDinoData);
        }
        else
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null,
                LocalizationMgr.Instance.GetString("UI_Text_0027"), LocalizationMgr.Instance.GetString("UI_Text_0028"), false);
        }
    }

    void ViewDinoInHugehabitat()
    {
        HugeHabitatDinosaurMgr.Instance.ViewDinoInHugehabitat(DinoListDataMgr.Instance.CurrentDinoData.m_rtData.m_id);
    }

    public void OnBtnBuildingList()
    {
        if (!Farmland.Data.BuildingDataMgr.Instance.CanClick)
        {
            return;
        }
        // Open creates the panel on first use and only refreshes it later.
        HugeHabitatBuildingListUI.Open();
    }

    /// <summary>
    /// 回到默认场景
    /// </summary>
    public void OnBtnGoBack()
    {
        if (!Farmland.Data.BuildingDataMgr.Instance.CanClick)
        {
            return;
        }
        // Interaction with habitat dinosaurs is turned off before the camera event and the switch
        // back to the previous island.
        HugeHabitatDinosaurMgr.Instance.CanInteract = false;
        UIEventForCamera.SwitchIsland();  
        SingletonMonoBehaviour<Core>.Instance.SwitchIsland(Farmland.IslandDataMgr.Instance.PreIsland);
    }
}
