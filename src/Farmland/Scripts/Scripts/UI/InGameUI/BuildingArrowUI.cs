/*
 * A screen-space arrow that follows a Build. Open instantiates the "UI/BuildingArrowUI" prefab
 * under Core's building UI root and binds it to the building, then LateUpdate repositions it above
 * the building every frame.
 */
using Farmland;
using UnityEngine;

public class BuildingArrowUI : MonoBehaviour
{
    private Build m_build;

    public RectTransform m_rtTrans;

    public static BuildingArrowUI Open(Build bld)
    {
        GameObject objUI = Utility.CreateGameObject("UI/BuildingArrowUI", Core.Instance.m_buildingUIRoot);
        BuildingArrowUI ui = objUI.GetComponent<BuildingArrowUI>();
        ui.InitUI(bld);
        return ui;
    }

    public void InitUI(Build bld)
    {
        m_build = bld;
        SetShow(true);
    }

    public void SetShow(bool show)
    {
        // Skips SetActive when the state already matches.
        if (gameObject.activeSelf == show)
            return;
        gameObject.SetActive(show);
    }

    /// <summary>
    /// LateUpdate runs after every Update, so it reads the building's position for this frame. The
    /// anchor is the building position raised by m_height world units. m_build must be set through
    /// InitUI or this throws.
    /// </summary>
    void LateUpdate()
    {
        // 转化为相对屏幕像素
        m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_build.transform.position + Vector3.up * m_build.m_height);
    }
}
