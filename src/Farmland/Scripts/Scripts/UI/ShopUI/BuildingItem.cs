/*
 * A shop list entry for one building type that turns a drag out of the list into a placed
 * building. InitData loads the config and upgrade data for the type and refreshes the view. When
 * the base drag logic switches to the world state, DealScreenToWorld projects the pointer onto the
 * y = 0 plane, converts that point to grid coordinates and asks BuildingMgr to create the
 * building, and DealDragInWorld passes later drags to it. On drag end the building is kept and
 * BuildingMoveUI opened, or it is destroyed and the main UI restored. That choice depends on
 * whether the location is valid and, outside editor mode, whether it is unlocked.
 */
using Farmland;
using Farmland.Data;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 建筑/家具Item
/// </summary>
public class BuildingItem : BuildingItemBase
{
    public Text m_txtName;
    protected BuildingBaseConfigData m_cfgData;

    protected BuildingUpgradeData m_upgradeData;
    protected Build m_3dBuild;

    protected bool m_isUnlock;

    protected Gesture m_startDragGesture = new Gesture();

    protected Gesture m_dragGesture = new Gesture();

    protected Gesture m_endDragGesture = new Gesture();

    public virtual void InitData(int type)
    {
        m_cfgData = Singleton<BuildingDataMgr>.Instance.GetBuildingBaseCfgData(type);
        m_upgradeData = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(type, 1, 1);
        UpdateUI();
    }

    public virtual void UpdateUI()
    {
        // Recomputed on every UpdateUI by comparing the player's level with the upgrade data's
        // unlock level.
        m_isUnlock = PlayerMgr.Instance.playerInfo.m_level >= m_upgradeData.unlockLevel;

        m_dragState = ItemDragState.InPanel;
        m_imgItem.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(m_upgradeData.icon);
        m_imgItem.SetNativeSize();
        m_txtName.text = m_cfgData.name;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        DealEndDrag();
    }

    private void DealEndDrag()
    {
        // Cancels the delayed OpenBuildingMoveUI set at drag start so it cannot fire after
        // release; a kept building opens the move UI directly below.
        CancelInvoke("OpenBuildingMoveUI");
        if (null != m_3dBuild)
        {
            if (Core.Instance.m_editorMode)
            {
                // In editor mode only location validity counts; in normal mode the location must
                // also be unlocked.
                if (m_3dBuild.isLocationValid)
                {
                    m_endDragGesture.pickedObject = m_3dBuild.gameObject;
                    m_3dBuild.On_DragEnd();
                    OpenBuildingMoveUI();
                }
                else
                {
                    // A rejected placement clears the grid mesh, destroys the new building, shows
                    // the list again, hides the move UI and reopens MainUI.
                    BuildingMgr.Instance.m_buildCell.ClearMesh();
                    GameObject.Destroy(m_3dBuild.gameObject);
                    BuildingListUI.instance.SetShow(true);
                    BuildingMoveUI.SetShow(false);
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MainUI);
                }
            }
            else
            {
                if (m_3dBuild.isLocationValid && m_3dBuild.IsLocationUnlock)
                {
                    m_endDragGesture.pickedObject = m_3dBuild.gameObject;
                    m_3dBuild.On_DragEnd();
                    OpenBuildingMoveUI();
                }
                else
                {
                    BuildingMgr.Instance.m_buildCell.ClearMesh();
                    GameObject.Destroy(m_3dBuild.gameObject);
                    BuildingListUI.instance.SetShow(true);
                    BuildingMoveUI.SetShow(false);
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MainUI);
                }
            }
            // Cleared so the next drag from this item creates a fresh building.
            m_3dBuild = null;
        }
    }

    protected override void DealDragInWorld(PointerEventData eventData)
    {
        if (null != m_3dBuild && m_dragState == ItemDragState.InWorld)
        {
            m_dragGesture.pickedObject = m_3dBuild.gameObject;
            m_dragGesture.position = eventData.position;
            m_3dBuild.On_Drag();
        }
    }


    /// <summary>
    /// Converts a world x into grid units, adding half a cell for even footprint widths. For
    /// example, with CellSize 2 and gridSizeX 2, x = 3 gives (3 + 1) / 2 = 2; with an odd width it
    /// gives 1.5. The caller truncates with (int), which rounds toward zero.
    /// </summary>
    public float RealToWorldPosX(float posX)
    {
        float offset = 0;
        // 偶数偏移
        if (m_cfgData.gridSizeX % 2 == 0)
        {
            offset = 0.5f * World.Instance.CellSize;
        }
        return (posX + offset) / World.Instance.CellSize;
    }

    /// <summary>
    /// Same conversion as RealToWorldPosX, using gridSizeZ for the z axis.
    /// </summary>
    public float RealToWorldPosZ(float posZ)
    {
        float offset = 0;
        // 偶数偏移
        if (m_cfgData.gridSizeZ % 2 == 0)
        {
            offset = 0.5f * World.Instance.CellSize;
        }
        return (posZ + offset) / World.Instance.CellSize;
    }

    protected void OpenBuildingMoveUI()
    {
        BuildingMoveUI.Open(m_3dBuild);
    }

    protected override void DealScreenToWorld(PointerEventData eventData)
    {
        // Outside editor mode a locked item returns before the base call, so the state stays
        // InScreen and the icon keeps following the pointer.
        if (!m_isUnlock)
        {
            if (!Core.Instance.m_editorMode)
            {
                return;
            }
        }

        base.DealScreenToWorld(eventData);
        // Creates the building only if none exists for this drag. Once the state is InWorld,
        // OnDrag goes to DealDragInWorld, so this does not run again during the drag.
        if (m_3dBuild == null)
        {
            Plane floor = new Plane(Vector3.up, Vector3.zero);
            // The ray uses Input.mousePosition rather than eventData.position.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            float rayDistance = 0;
            if (floor.Raycast(ray, out rayDistance))
            {
                Vector3 worldPos = ray.GetPoint(rayDistance);
                int logXPos = (int)RealToWorldPosX(worldPos.x);
                int logZPos = (int)RealToWorldPosZ(worldPos.z);
                m_3dBuild = BuildingMgr.Instance.CreateNewBuildingFromShop(m_cfgData.id, logXPos, logZPos);
                if (m_3dBuild != null)
                {
                    m_startDragGesture.pickedObject = m_3dBuild.gameObject;
                    m_3dBuild.On_DragStart();

                    BuildingListUI.instance.Hide();
                    SoundMgr.instace.PlaySound(SoundType.DragBuildingInBuildingList);

                    // The move UI opens 0.1 seconds later by method name; DealEndDrag cancels it
                    // if the drag ends first.
                    Invoke("OpenBuildingMoveUI", 0.1f);
                }
            }
        }
    }
}
