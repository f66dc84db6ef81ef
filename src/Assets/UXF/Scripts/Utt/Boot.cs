/*
 * On Start, editor mode initialises the editor modules, shows the white loading screen, goes to
 * the island and then loads buildings; any other mode only calls GameLoader.Launch.
 */
using UnityEngine;

/// <summary>
/// 主场景初始化.
/// </summary>
public class Boot : MonoBehaviour
{
    void Start()
    {
        if (Core.Instance.m_editorMode)
        {
            Core.Instance.InitEditorCoreModules();
            GameLoader.Instance.WhiteLoading();
            Core.Instance.GoToIsland();
            Farmland.Data.BuildingDataMgr.Instance.LoadBuilds();
        }
        else
        {
            GameLoader.Instance.Launch();
        }
    }
}
