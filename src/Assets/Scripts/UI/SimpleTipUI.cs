/*
 * Shows a short message that fades in, then fades out and destroys itself. OnEnter expects the
 * text as its first argument, and Show opens the tip with a localized string. Update eases the
 * background CanvasGroup's alpha, and m_flag switches it from fading in to fading out.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleTipUI : BaseUI
{

    /// <summary>
    /// Rate of the alpha easing. The per-frame fraction is deltaTime * m_damping * 2.
    /// </summary>
    public float m_damping;

    RectTransform m_rtTrans;

    /// <summary>
    /// False while fading in; true once the tip is fully shown and should fade out.
    /// </summary>
    bool m_flag;
    #region components
    public Text m_txtTip;
    public CanvasGroup m_imgBg;
    #endregion

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // The first argument must be a string; any other type makes the cast throw.
        string strContent = (string)objs[0];
        InitUI(strContent);
    }

    void InitUI(string strContent)
    {
        m_rtTrans = m_imgBg.GetComponent<RectTransform>();
        m_imgBg.alpha = 0;
        m_txtTip.text = strContent;

        m_flag = false;
    }

    public static void Show(string localizationKey)
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString(localizationKey));
    }

    void Update()
    {
        float targetAlpha = 1.0f;
        if (m_flag)
        {
            targetAlpha = 0;
        }

        m_imgBg.alpha = Mathf.Lerp(m_imgBg.alpha, targetAlpha, Time.deltaTime * m_damping * 2);

        // Easing never reaches 1, so above 0.95 the alpha snaps to 1 and the fade-out begins at
        // once.
        if (!m_flag && m_imgBg.alpha > 0.95f)
        {
            m_imgBg.alpha = 1.0f;
            m_flag = true;
        }

        if (m_flag && m_imgBg.alpha < 0.05f)
        {
            // The tip destroys its own GameObject after fading out.
            Destroy(gameObject);
        }
    }
}
