/*
 * Floating button over a stable that follows the stable on screen. A single-touch tap calls the
 * stable's CanDrean.
 */
using UnityEngine;
using Farmland;

public class DreamingUI : MonoBehaviour {

    Stable m_stable;

    public RectTransform m_rtTrans;
    public static DreamingUI Open(Stable stable)
    {
        GameObject go = Utility.CreateGameObject("UI/DreamingUI", SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot);
        DreamingUI us = go.GetComponent<DreamingUI>();
        us.InitUI(stable);
        return us;
    }

    void InitUI(Stable stable)
    {
        m_stable = stable;
        transform.SetAsFirstSibling();
    }
    public void OnClick()
    {
        // Taps made while more than one finger is down are ignored, so gestures such as a pinch do
        // not trigger the stable.
        if (Input.touchCount > 1)
        {
            return;
        }
        m_stable.CanDrean();
    }

    void LateUpdate()
    {
        // Placed m_height world units above the stable, after this frame's movement, because it
        // runs in LateUpdate.
        m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_stable.transform.position + Vector3.up * m_stable.m_height);
    }
}
