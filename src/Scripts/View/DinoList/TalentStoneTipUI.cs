/*
 * Popup that shows a talent stone's name and description with its arrow placed on a given
 * transform. Any mouse or touch release hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalentStoneTipUI : MonoBehaviour
{
    public Text m_txtTitle;
    public Text m_txtDesp;
    public RectTransform m_rtArrow;

    bool m_isShow;
    public bool IsShow { get { return m_isShow; } }

    public void Init(Transform trans ,TalentStoneData stoneData)
    {
        m_txtTitle.text = stoneData.m_cfgData.name;
        m_txtDesp.text = stoneData.m_cfgData.description;
        // The arrow is parented to the target and moved onto its pivot. It then returns to this
        // popup while keeping that world position.
        m_rtArrow.SetParent(trans);
        m_rtArrow.anchoredPosition = Vector2.zero;
        m_rtArrow.SetParent(transform);
        SetShow(true);
    }

    public void SetShow(bool show)
    {
        m_isShow = show;
        gameObject.SetActive(m_isShow);
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0) && m_isShow)
        {
            SetShow(false);
        }
    }
}
