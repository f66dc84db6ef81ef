/*
 * Shows the detail panel for one quest: title, description, icon, up to as many rewards as there
 * are reward slots, and a progress line whose format depends on the quest category. InitUI reads
 * the config and runtime parts of a QuestData, picks which action button to show, and then builds
 * the progress text from the player, storage, building and dinosaur managers. FinishQuest is
 * called after the reward is claimed, to hide the claim button and show the stamp. The panel keeps
 * only the last QuestData it was given.
 */
using Farmland;
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel driven by QuestUI, which calls InitUI on each selection and FinishQuest after a claim.
/// </summary>
public class QuestDetailUI : MonoBehaviour
{
    #region components
    public Text m_txtTitle;
    public Image m_imgIcon;

    public Text m_txtCnt;
    public Text m_txtDesp;

    public GameObject m_starRoot;
    public List<Image> m_imgRewards;
    public List<Text> m_txtRewards;

    public Button m_btnGo;
    public Text m_txtGo;

    public Button m_btnClaim;

    /// <summary>
    /// Colour of the progress text once the quest is finished.
    /// </summary>
    public Color m_clrFinish;
    /// <summary>
    /// Colour of the progress text while the quest is still running.
    /// </summary>
    public Color m_clrUnFinish;

    public GameObject m_imgStamp;
    #endregion

    QuestData m_questData;

    public void InitUI(QuestData qData)
    {
        this.m_questData = qData;
        m_txtTitle.text = m_questData.m_cfgData.title;
        m_txtDesp.text = m_questData.m_cfgData.description;
        // Stops at the shorter of the slot list and the reward list. With 3 slots and 2 rewards,
        // the third slot keeps whatever it showed before.
        for (int i = 0; i < m_imgRewards.Count && i < m_questData.m_cfgData.reward.Count; ++i)
        {
            ItemConfigData cfgData = Singleton<StorageMgr>.Instance.GetItemConfigData(m_questData.m_cfgData.reward[i].Key);
            m_imgRewards[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(cfgData.icon);
            m_txtRewards[i].text = m_questData.m_cfgData.reward[i].Value.ToString();
        }
        this.m_imgIcon.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(qData.m_cfgData.icon);

        // The stamp stays hidden until FinishQuest; re-initialising resets it.
        this.m_imgStamp.SetActive(false);

        // Exactly one of claim/go is normally visible. Go is also hidden for unfinished quests
        // whose guideType is 0, since they have nothing to guide to.
        m_btnClaim.gameObject.SetActive(m_questData.m_rtData.m_bFinished);
        m_btnGo.gameObject.SetActive(!m_questData.m_rtData.m_bFinished&&m_questData.m_cfgData.guideType!=0);

        if (!m_questData.m_rtData.m_bFinished)
        {
            // guideType 2 carries a building type number in guidePara; int.Parse throws if it
            // isn't numeric.
            if (m_questData.m_cfgData.guideType == 2 && !string.IsNullOrEmpty(m_questData.m_cfgData.guidePara))
            {
                int targetType = int.Parse(m_questData.m_cfgData.guidePara);
                if (targetType == (int)BuildingType.BreedingHouse)
                {
                    List<Build> freeHouses = BuildingMgr.Instance.GetFreeBreedHouse();
                    if (freeHouses != null && freeHouses.Count > 0)
                    {
                        // A breeding house is free, so the button can start breeding instead of
                        // just navigating.
                        m_txtGo.text = "Breed";
                    }
                    else
                    {
                        m_txtGo.text = "Go";
                    }
                }
            }
            else
            {
                m_txtGo.text = "Go";
            }
        }

        UpdateQuestCountUI();

        // Turning the object off and on again re-runs OnDisable/OnEnable on it and its children,
        // even when it was already active.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void FinishQuest()
    {
        m_btnClaim.gameObject.SetActive(false);
        m_imgStamp.SetActive(true);
    }

    /// <summary>
    /// Sets the progress text colour by finished state, then fills the text by category. Only
    /// Clearance_star shows the star root. Categories not listed here leave the text and star root
    /// unchanged.
    /// </summary>
    void UpdateQuestCountUI()
    {
        int targetType = -1;
        int targetLevel = -1;
        ExploreRecord record = null;
        ScoreRecord sRec = null;
        if (m_questData.m_rtData.m_bFinished)
        {
            m_txtCnt.color = m_clrFinish;
        }
        else
        {
            m_txtCnt.color = m_clrUnFinish;
        }
        switch ((QuestCatigory)m_questData.m_cfgData.catigoryId)
        {
            case QuestCatigory.Clearance_level:
                m_txtCnt.text = string.Empty;
                m_starRoot.SetActive(false);
                break;
            case QuestCatigory.Clearance_star:
                m_txtCnt.text = string.Empty;
                m_starRoot.SetActive(true);
                break;
            case QuestCatigory.Clearance_score_all: //历史最高分值
                // Config values are 1-based and FindScoreRecord takes 0-based ones. For example
                // targetType 2 and targetLevel 3 look up record (1, 2).
                targetType = m_questData.m_cfgData.targetType - 1;
                targetLevel = m_questData.m_cfgData.targetLevel - 1;
                record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
                if (record != null)
                {
                    sRec = record.FindScoreRecord(targetType, targetLevel);
                    // Shows the best score so far against the goal, or 0 when no score is
                    // recorded, e.g. "850/1000".
                    m_txtCnt.text = (sRec != null ? sRec.m_score : 0) + "/" + m_questData.m_cfgData.num;
                }
                else
                {
                    m_txtCnt.text = "0/" + m_questData.m_cfgData.num;
                }
                m_starRoot.SetActive(false);
                break;
            case QuestCatigory.Clearance_score_new: //本次探索分值
                // Shows the starting value plus the amount still to gain, e.g. "120 + 50", rather
                // than a fraction.
                m_txtCnt.text = m_questData.m_rtData.m_baseValue + " + " + m_questData.m_cfgData.num;
                m_starRoot.SetActive(false);
                break;
            case QuestCatigory.Defeat_ai: // 击破敌人
            case QuestCatigory.Sell_dino: // 成功出售
            case QuestCatigory.Order_all: // 累计完成订单
            case QuestCatigory.Dino_activity: // 恐龙出售所得
                // These categories keep a running counter in the runtime data, so the text is just
                // progress over goal.
                m_txtCnt.text = m_questData.m_rtData.m_curProgress + "/" + m_questData.m_cfgData.num;
                m_starRoot.SetActive(false);
                break;
            case QuestCatigory.Own_building: // 建筑等级
                // Counts buildings of the target type at or above targetLevel. With levels 3, 3
                // and 1 and targetLevel 2, the count is 2.
                List<BuildingData> listData = BuildingDataMgr.Instance.GetBuildingDataListByType(m_questData.m_cfgData.targetType);
                int maxLvCnt = 0;
                for (int i = 0; i < listData.Count; ++i)
                {
                    if (listData[i].m_rtData.m_level >= m_questData.m_cfgData.targetLevel)
                    {
                        maxLvCnt++;
                    }
                }
                m_txtCnt.text = maxLvCnt + "/" + m_questData.m_cfgData.num;
                m_starRoot.SetActive(false);
                break;
            case QuestCatigory.Own_Item: //拥有物品数量
                int count = StorageMgr.Instance.GetItemCount(m_questData.m_cfgData.targetType);
                m_txtCnt.text = count + "/" + m_questData.m_cfgData.num;
                m_starRoot.SetActive(false);
                break;
            case QuestCatigory.Own_dino: // 拥有dinosaur个数
                int dinoCnt = 0;
                List<DinosaurData> allTypes = null;
                // A negative targetType means any dinosaur, so every entry of the dictionary is
                // counted.
                if (m_questData.m_cfgData.targetType < 0)
                {
                    Dictionary<int, DinosaurData> allDinos = DinosaurDataMgr.Instance.GetAllDinos();
                    if (allDinos != null)
                    {
                        allTypes = new List<DinosaurData>();
                        foreach (var kvp in allDinos)
                        {
                            allTypes.Add(kvp.Value);
                        }
                    }
                }
                else
                {
                    allTypes = DinosaurDataMgr.Instance.GetDinosByType(m_questData.m_cfgData.targetType);
                }
                if (allTypes != null && allTypes.Count > 0)
                {
                    for (int i = 0; i < allTypes.Count; ++i)
                    {
                        if (allTypes[i].m_rtData.m_level >= m_questData.m_cfgData.targetLevel)
                        {
                            dinoCnt++;
                        }
                    }
                }
                m_txtCnt.text = dinoCnt + "/" + m_questData.m_cfgData.num;
                m_starRoot.SetActive(false);
                break;
        }
    }
}
