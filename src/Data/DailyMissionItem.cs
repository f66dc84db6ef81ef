/*
 * One row of the daily mission list, bound to a QuestData: it shows the description, the first
 * reward's icon and count, and whichever of Claim, Go or Complete applies. Claim hands the row
 * back to its owner through the callback given to Init, and Go asks QuestMgr to navigate to the
 * quest.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionItem : MonoBehaviour {

    private QuestData m_questData;
    private System.Action<DailyMissionItem> m_callback;
    public Text m_txtDesp;
    public Image m_imgReward;
    public Text m_txtRewardCnt;
    public GameObject m_btnClaim;
    public GameObject m_btnGo;
    public GameObject m_complete;

    public QuestData questData
    {
        get { return m_questData; }
    }

    public void Init(QuestData qData, System.Action<DailyMissionItem> callback)
    {
        m_questData = qData;
        m_callback = callback;
        m_txtDesp.text = m_questData.m_cfgData.description;


        // Only the first reward entry is displayed, even if the quest config lists several.
        ItemConfigData cfgData = StorageMgr.Instance.GetItemConfigData(m_questData.m_cfgData.reward[0].Key);
        m_imgReward.sprite = ResourceCacheMgr.Instance.LoadSprite(cfgData.icon);
        m_txtRewardCnt.text = m_questData.m_cfgData.reward[0].Value.ToString();

        // Claim shows only when the quest is finished and unclaimed, Go only while it is
        // unfinished, and the completed mark once it is claimed.
        m_btnClaim.SetActive( m_questData.m_rtData.m_bFinished && !m_questData.m_rtData.m_claimed);
        m_btnGo.SetActive(!m_questData.m_rtData.m_bFinished);
        m_complete.SetActive(m_questData.m_rtData.m_claimed);

        Text text = m_btnGo.GetComponentInChildren<Text>(true);
        // A target num of 0 uses a fixed label; otherwise the localized format gets current
        // progress and target, e.g. 2 and 5, and an empty format leaves the label as it was.
        if (m_questData.m_cfgData.num == 0)
        {
            text.text = LocalizationMgr.Instance.GetString("UI_Text_0254");
        }
        else
        {
            string desp = LocalizationMgr.Instance.GetString("UI_Text_0255");
            if (!string.IsNullOrEmpty(desp))
            {
                text.text = string.Format(
                    desp,
                    m_questData.m_rtData.m_curProgress, 
                    m_questData.m_cfgData.num);
            }
        }
        

    }

    public void OnBtnClaim()
    {
        if (m_callback != null)
        {
            m_callback(this);
        }
    }

    public void OnBtnGo()
    {
        QuestMgr.Instance.QuestGoTo(m_questData);
    }
}
