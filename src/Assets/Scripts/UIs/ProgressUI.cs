/*
 * Shows a slider and a "current/max" label that follow a building on screen. OpenUI creates the
 * prefab under the canvas root and binds it to the build. Init moves it first among its siblings,
 * so it draws behind the other canvas children. SetValue updates the slider and the label
 * together, and LateUpdate places the UI each frame at m_height above the build.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class ProgressUI : MonoBehaviour
{
    public Slider m_slider;
    public Text m_txtTime;
    public RectTransform m_rtTrans;
    protected Farmland.Build m_build;
    protected Transform m_buildTrans;

    protected StringBuilder m_strBld = new StringBuilder();

    public static ProgressUI OpenUI(Farmland.Build build)
    {
        GameObject obj = Utility.CreateGameObject("UI/ProgressUI", Core.Instance.m_canvasRoot);
        ProgressUI progressUI = obj.GetComponent<ProgressUI>();
        progressUI.Init(build);

        return progressUI;
    }

    protected virtual void Init(Farmland.Build build)
    {
        m_build = build;
        m_buildTrans = build.transform;
        transform.SetAsFirstSibling();
    }

    public virtual void SetValue(int current, int max)
    {
        ShowSliderValue(current, max);
        ShowText(current, max);
    }

    protected virtual void ShowSliderValue(int current, int max)
    {
        m_slider.maxValue = max;
        m_slider.value = current;
    }

    protected virtual void ShowText(int current, int max)
    {
        // One StringBuilder is reused and cleared first; current 3 and max 10 give "3/10".
        m_strBld.Remove(0, m_strBld.Length);
        m_strBld.Append(current.ToString());
        m_strBld.Append("/");
        m_strBld.Append(max);
        m_txtTime.text = m_strBld.ToString();
    }

    protected virtual void LateUpdate()
    {
        // Running in LateUpdate uses the build's position after this frame's updates.
        m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_buildTrans.position + Vector3.up * m_build.m_height);
    }
}
