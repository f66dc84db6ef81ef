/*
 * Floating marker over a dock that is shown when dock energy is full and no dinosaur is on the
 * dock. Each frame it follows the dock's screen position, and tapping it opens the dock's explore
 * entry.
 */
using Farmland;
using UnityEngine;
public class DockEnergyFullUI : MonoBehaviour {
    Dock m_dock;

    public RectTransform m_rtFull;

    public static DockEnergyFullUI Open(Dock dock)
    {
        // The marker is created under the shared building UI root. Its anchored position is reset
        // before InitUI places it.
        GameObject go = Utility.CreateGameObject("UI/DockEnergyFullUI", SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot);
        DockEnergyFullUI us = go.GetComponent<DockEnergyFullUI>();
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchoredPosition = Vector3.zero;
        us.InitUI(dock);
        return us;
    }

    public void InitUI(Dock dock)
    {
        m_dock = dock;
        //show if it's full
        SetShow(Singleton<DockEnergyMgr>.Instance.dockEnergyData.CurrentEnergy >= Singleton<DockEnergyMgr>.Instance.dockEnergyData.MaxEnergy &&
                dock.buildData.DinoData == null);
        // As the first sibling it is drawn before the other building markers under the same root.
        transform.SetAsFirstSibling();
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    public void SetShow(bool show)
    {
        // A call that would not change the active state returns early.
        if (gameObject.activeSelf == show)
        {
            return;
        }
        gameObject.SetActive(show);
    }

    void LateUpdate()
    {
        // Runs in LateUpdate so it uses the dock's position after this frame's Update movement.
        // The point is m_height world units above the dock.
        m_rtFull.anchoredPosition = Utility.WorldToUIPoint(m_dock.transform.position + Vector3.up * m_dock.m_height);
    }

    public void OnBtnFullClick()
    {
        m_dock.OpenExploreEntry(null);
    }
}
