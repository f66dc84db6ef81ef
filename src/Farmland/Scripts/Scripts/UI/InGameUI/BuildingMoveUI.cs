/*
 * Keeps one shared button panel, created from a prefab under the building UI root on the first
 * Open and reused after that. Open points the panel at the building being placed or moved. Its
 * buttons confirm or cancel the move through BuildingMgr, turn the model, or pack the building
 * into the bag. LateUpdate keeps the panel above the building while it has one.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 摆放/移动建筑时跟随建筑的操作按钮：确认、取消、旋转、收进背包
/// </summary>
public class BuildingMoveUI : MonoBehaviour
{
    private static BuildingMoveUI m_instance;
    public static BuildingMoveUI Instance
    {
        get { return m_instance; }
    }

    public RectTransform m_rtTrans;
    public Button m_btnConfirm;
    public Button m_btnCancel;
    public Button m_btnRotate;
    public Button m_btnPack;

    private Build m_build;

    public static BuildingMoveUI Open(Build bld)
    {
        if (m_instance == null)
        {
            GameObject objUI = Utility.CreateGameObject("UI/BuildingMoveUI", Core.Instance.m_buildingUIRoot);
            m_instance = objUI.GetComponent<BuildingMoveUI>();
            // Buttons are bound only when the panel is created; later Opens only retarget it.
            m_instance.BindButtons();
        }
        m_instance.InitUI(bld);
        return m_instance;
    }

    public static void SetShow(bool show)
    {
        if (m_instance == null || m_instance.gameObject.activeSelf == show)
        {
            return;
        }
        m_instance.gameObject.SetActive(show);
    }

    private void BindButtons()
    {
        // Listeners are cleared first, so binding twice can't make one click fire a handler twice.
        m_btnConfirm.onClick.RemoveAllListeners();
        m_btnConfirm.onClick.AddListener(OnBtnConfirm);
        m_btnCancel.onClick.RemoveAllListeners();
        m_btnCancel.onClick.AddListener(OnBtnCancel);
        m_btnRotate.onClick.RemoveAllListeners();
        m_btnRotate.onClick.AddListener(OnBtnRotate);
        m_btnPack.onClick.RemoveAllListeners();
        m_btnPack.onClick.AddListener(OnBtnPack);
    }

    public void InitUI(Build bld)
    {
        m_build = bld;
        m_btnPack.gameObject.SetActive(CanPack);
        // Made the last sibling so it draws above the other building UI under the same root.
        transform.SetAsLastSibling();
        SetShow(true);
    }

    /// <summary> 只有已建在岛上的可收纳建筑才能收进背包 </summary>
    private bool CanPack
    {
        get
        {
            // Packing is off in editor mode, at level 0, and for a building dragged out of the
            // shop or the bag.
            if (m_build == null || Core.Instance.m_editorMode)
            {
                return false;
            }
            BuildingData data = m_build.buildData;
            return data.m_cfgData.storable && data.m_rtData.m_level > 0 &&
                !data.m_rtData.m_dragFromShop && !data.m_rtData.m_dragFromBag;
        }
    }

    public void OnBtnConfirm()
    {
        if (m_build == null)
        {
            return;
        }
        BuildingMgr.Instance.ConfirmMoveBuilding();
    }

    public void OnBtnCancel()
    {
        if (m_build == null)
        {
            SetShow(false);
            return;
        }

        //从商店/背包拖出来的建筑取消后直接删除，不会再回到 Show 状态
        bool removed = m_build.buildData.m_rtData.m_dragFromShop || m_build.buildData.m_rtData.m_dragFromBag;
        SetShow(false);
        BuildingMgr.Instance.CancelMoveBuild();
        if (removed)
        {
            Core.Instance.CurrentIsland.DisableMovingBuildCamera();
            m_build = null;
        }
    }

    /// <summary> 旋转模型；占地不随旋转变化，所以长方形的建筑每次转半圈 </summary>
    public void OnBtnRotate()
    {
        if (m_build == null)
        {
            return;
        }
        BuildingData data = m_build.buildData;
        // A 2x3 building at 0 goes to 180 and then back to 0, since 360 % 360 is 0; a 2x2 one
        // steps 0, 90, 180, 270, 0.
        int step = data.m_cfgData.gridSizeX == data.m_cfgData.gridSizeZ ? 90 : 180;
        data.m_rtData.m_rotate = (data.m_rtData.m_rotate + step) % 360;
        m_build.modelRoot.eulerAngles = Vector3.up * data.m_rtData.m_rotate;
    }

    /// <summary> 收进背包：通知服务器，加入背包，从岛上移除 </summary>
    public void OnBtnPack()
    {
        if (!CanPack)
        {
            return;
        }

        BuildingData data = m_build.buildData;
        // The server is told the runtime id, while the bag gets the config id.
        Singleton<NetworkingInterface>.Instance.SendBuildingPack(data.m_rtData.m_id);
        BuildingBagMgr.Instance.AddBuilding(data.m_cfgData.id);

        SetShow(false);
        //编辑状态下占用的格子已经释放
        BuildingMgr.Instance.RemoveCurrentSelectedBuilding();
        // Cleared so LateUpdate stops following and the buttons find no building.
        m_build = null;
        Core.Instance.CurrentIsland.DisableMovingBuildCamera();

        // Island id 101 opens HugeHabitatUI; every other island opens MainUI.
        if (Singleton<IslandDataMgr>.Instance.CurrentIsland.id == 101)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.HugeHabitatUI);
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MainUI);
        }
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI);
    }

    void LateUpdate()
    {
        if (m_build == null)
        {
            return;
        }
        // Runs after every Update of the frame, so it uses the building's position for this frame;
        // m_height lifts the anchor above the building's pivot.
        m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_build.transform.position + Vector3.up * m_build.m_height);
    }
}
