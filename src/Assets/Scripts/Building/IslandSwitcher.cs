/*
 * Remembers one building id and, once the island's buildings exist, focuses the play-mode camera
 * on that building once.
 */
using Farmland;

/// <summary>
/// 切岛后镜头移动到指定建筑（切岛前设置 CameraFocusBuildingID）
/// </summary>
public class IslandSwitcher : Singleton<IslandSwitcher>
{
    private int m_focusBuildingID;

    public int CameraFocusBuildingID
    {
        set { m_focusBuildingID = value; }
    }

    /// <summary> 岛上建筑创建完后调用；只生效一次 </summary>
    public void CameraMoveToBuilding()
    {
        int id = m_focusBuildingID;
        // The id is cleared before the lookup, so a missing building also ends the request.
        m_focusBuildingID = 0;
        if (id == 0)
        {
            return;
        }

        Build build = BuildingMgr.Instance.GetBuildingByID(id);
        if (build != null)
        {
            Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(build.gameObject);
        }
    }
}
