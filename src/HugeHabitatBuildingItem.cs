/*
 * List entry for a huge-habitat building that is dragged straight into the world. Lifting it out
 * raycasts the pointer onto a horizontal plane, creates a building at the matching cell and starts
 * its drag through EasyTouch Gesture objects. Later drags pass the pointer position to that
 * building. Ending the drag either places the building or destroys it and restores the list UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HedgehogTeam.EasyTouch;

public class HugeHabitatBuildingItem : BuildingItemBase
{
    public Text m_txtName;

    public virtual void InitData(int type)
    {
        // Caches the base config and the first-level upgrade data that UpdateUI reads.
        m_cfgData = Farmland.Data.BuildingDataMgr.Instance.GetBuildingBaseCfgData(type);
        m_upgradeData = Farmland.Data.BuildingDataMgr.Instance.GetBuildingUpgradeData(type, 1, 1);
        UpdateUI();
    }

    public virtual void UpdateUI()
    {
        // The item is unlocked once the player's level reaches the first upgrade's unlock level.
        // Resetting m_dragState puts the item back in its panel state.
        m_isUnlock = Farmland.Data.PlayerMgr.Instance.playerInfo.m_level >= m_upgradeData.unlockLevel;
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
        // Editor mode needs only a valid location, while normal play also needs an unlocked one.
        // An accepted building receives the end-drag gesture. A rejected one has the cell mesh
        // cleared and is destroyed, and the list, move UI and habitat UI are restored. The
        // reference is cleared in both cases.
        if (m_3dBuild != null)
        {
            if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
            {
                if (m_3dBuild.isLocationValid)
                {
                    m_endDragGesture.pickedObject = m_3dBuild.gameObject;
                    m_3dBuild.On_DragEnd();
                }
                else
                {
                    Farmland.BuildingMgr.Instance.m_buildCell.ClearMesh();
                    Destroy(m_3dBuild.gameObject);
                    HugeHabitatBuildingListUI.instance.SetShow(true);
                    BuildingMoveUI.SetShow(false);
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.HugeHabitatUI);
                }
            }else if (m_3dBuild.isLocationValid && m_3dBuild.IsLocationUnlock)
            {
                m_endDragGesture.pickedObject = m_3dBuild.gameObject;
                m_3dBuild.On_DragEnd();
            }
            else
            {
                Farmland.BuildingMgr.Instance.m_buildCell.ClearMesh();
                Destroy(m_3dBuild.gameObject);
                HugeHabitatBuildingListUI.instance.SetShow(true);
                BuildingMoveUI.SetShow(false);
                Singleton<UIMgr>.Instance.OpenUI(UIResource.HugeHabitatUI);
            }
            m_3dBuild = null;
        }
    }

    protected override void DealDragInWorld(PointerEventData eventData)
    {
        if (m_3dBuild != null && m_dragState == ItemDragState.InWorld)
        {
            m_dragGesture.pickedObject = m_3dBuild.gameObject;
            m_dragGesture.position = eventData.position;
            m_3dBuild.On_Drag();
        }
    }

    public float RealToWorldPosX(float posX)
    {
        float offsetX = 0;
        // Turns a world coordinate into a cell coordinate, shifting by half a cell for an even
        // footprint. With CellSize 2, posX 5 and gridSizeX 2 the result is (5 + 1) / 2 = 3. With
        // gridSizeX 3 it is 2.5, which the caller casts to 2.
        if (m_cfgData.gridSizeX % 2 == 0)
        {
            offsetX = 0.5f * Farmland.World.Instance.CellSize;
        }
        return (posX + offsetX) / Farmland.World.Instance.CellSize;
    }

    public float RealToWorldPosZ(float posZ)
    {
        float offsetZ = 0;
        if (m_cfgData.gridSizeZ % 2 == 0)
        {
            offsetZ = 0.5f * Farmland.World.Instance.CellSize;
        }

        return (posZ + offsetZ) / Farmland.World.Instance.CellSize;
    }

    protected void OpenBuildingMoveUI()
    {
        BuildingMoveUI.Open(m_3dBuild);
    }


    protected override void DealScreenToWorld(PointerEventData eventData)
    {
        // Outside editor mode, a locked item cannot be lifted out.
        if (!m_isUnlock && !SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            return;
        }
        base.DealScreenToWorld(eventData);
        // Only the first conversion creates a building. Later calls during the same drag find
        // m_3dBuild already set.
        if (m_3dBuild == null)
        {
            //计算屏幕射线与指定平面的交点
            Plane ground = new Plane(Vector3.up, new Vector3(0, 13.4f, 0));
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            float distance = 0f;
            // A ray parallel to the plane misses it, and then no building is created.
            if (ground.Raycast(ray, out distance))
            {
                var hitPoint = ray.GetPoint(distance);
                int posX = (int)RealToWorldPosX(hitPoint.x);
                int posZ = (int)RealToWorldPosZ(hitPoint.z);
                m_3dBuild = Farmland.BuildingMgr.Instance.CreateNewBuildingFromShop(m_cfgData.id, posX, posZ);
                if (m_3dBuild != null)
                {
                    m_startDragGesture.pickedObject = m_3dBuild.gameObject;
                    m_3dBuild.On_DragStart();
                    HugeHabitatBuildingListUI.instance.Hide();
                    SoundMgr.instace.PlaySound(SoundType.DragBuildingInBuildingList);
                    // Invoke calls the method by name, so renaming OpenBuildingMoveUI breaks this
                    // call. The move UI opens 0.2 seconds after the drag starts.
                    Invoke("OpenBuildingMoveUI", 0.2f);
                }
            }
        }
    }

    protected Farmland.Build m_3dBuild;
    protected bool m_isUnlock;
    protected BuildingBaseConfigData m_cfgData;
    protected BuildingUpgradeData m_upgradeData;
    protected Gesture m_startDragGesture = new Gesture();
    protected Gesture m_dragGesture = new Gesture();
    protected Gesture m_endDragGesture = new Gesture();
}
