/*
 * Drives one quest-type tab: its look depends on whether a quest exists for the type, whether it
 * is finished, and whether the tab is selected. Any state change sets a target Y position, and
 * Update slides the tab toward it. Clicking a tab that has a quest broadcasts SelectQuestType with
 * the type id, which QuestUI handles.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class QuestTypeItem : MonoBehaviour
{
    QuestData m_questData;
    public bool m_selected = false;

    #region sprites
    public Sprite m_spBgSelected;
    public Sprite m_spBgUnSelected;
    public Sprite m_spIconSelected;
    public Sprite m_spIconUnSelected;
    public Color m_clrEnable;
    public Color m_clrDisable;

    public Image m_imgBg;
    public Image m_imgFinish;
    public Image m_imgIcon;

    RectTransform m_rtTrans;
    /// <summary>
    /// Anchored position captured in Awake. It sets the X used in every frame and the base for the
    /// Y targets.
    /// </summary>
    Vector3 m_initPos;
    /// <summary>
    /// Y the tab slides toward; it is set by UpdateUI.
    /// </summary>
    float m_targetPosY;
    bool m_isAnimPlaying = false;
    /// <summary>
    /// Fraction of the remaining distance covered per second of frame time.
    /// </summary>
    public float m_speed = 1.0f;
    #endregion

    public QuestData questData
    {
        get { return m_questData; }
    }

    void Awake()
    {
        m_rtTrans = GetComponent<RectTransform>();
        // Only X and Y of the anchored position are kept; Z becomes 0.
        m_initPos = (Vector2)m_rtTrans.anchoredPosition;
    }

    public void InitUI(QuestData qData)
    {
        this.m_questData = qData;
        // Always restarts the slide, because the quest or its absence may have changed the target.
        m_isAnimPlaying = true;
        UpdateUI();
    }

    public void SetSelect(bool bSelect)
    {
        // Returns when nothing changed, so an animation already under way isn't restarted for
        // nothing.
        if (m_selected == bSelect)
        {
            return;
        }
        m_selected = bSelect;
        m_isAnimPlaying = true;
        UpdateUI();
    }

    void UpdateUI()
    {
        m_imgFinish.gameObject.SetActive(m_questData != null && m_questData.m_rtData.m_bFinished);
        m_imgIcon.gameObject.SetActive(m_questData != null);
        if (m_questData == null)
        {
            // With no quest the tab sits at Y -20 and is drawn with the disabled colour.
            m_targetPosY = -20;
        }
        else if (m_selected)
        {
            m_targetPosY = m_initPos.y;
        }
        else
        {
            // An unselected tab sits at half its starting height, e.g. 40 becomes 20.
            m_targetPosY = m_initPos.y * 0.5f;
        }
        m_imgBg.sprite = m_selected ? m_spBgSelected : m_spBgUnSelected;
        m_imgBg.color = m_questData != null ? m_clrEnable : m_clrDisable;
        m_imgIcon.sprite = m_selected ? m_spIconSelected : m_spIconUnSelected;
    }

    public void OnClickItem()
    {
        if (questData != null)
        {
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.SelectQuestType, questData.m_cfgData.typeId);
        }
    }

    void PlayAnimation()
    {
        if (!m_isAnimPlaying)
        {
            return;
        }
        // Covers deltaTime * m_speed of the remaining distance each frame, so the motion slows as
        // it nears the target.
        float newPosY = Mathf.Lerp(m_rtTrans.anchoredPosition.y, m_targetPosY, Time.deltaTime * m_speed);
        // An eased approach never lands exactly, so within 0.1 units it snaps to the target and
        // stops.
        if (Mathf.Abs(newPosY - m_targetPosY) <= 0.1f)
        {
            newPosY = m_targetPosY;
            m_isAnimPlaying = false;
        }
        Vector2 posTmp = m_initPos;
        posTmp.y = newPosY;
        m_rtTrans.anchoredPosition = posTmp;
    }

    void Update()
    {
        PlayAnimation();
    }
}
