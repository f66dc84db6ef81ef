/*
 * Shows one talent stone and lets the player pick other unequipped stones to feed into it as
 * upgrade power. OnEnter passes the stone to InitUI, which fills the labels and star display and
 * spawns one UpgradeStoneItem per candidate; each item calls back into OnClickStoneItem. Every
 * click recomputes the projected level through AnalysisStoneUpgradeData, which relies on
 * GetSelectedItemCnt to reset m_totalPower to the stone's own power plus the power of the selected
 * items. OnBtnOK sends the selected ids to the server, and its callback consumes them, rebuilds
 * the UI from the returned stone and raises analytics and quest messages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

using Farmland.Data;

public class UpgradeStoneUI : CallbackUI
{
    public Image m_imgIcon;
    public Image m_imgTag;
    public Text m_txtName;
    public Text m_txtDesp;
    public Text m_groupEffect;
    public StarUI m_starLevel;
    public Text m_txtPower;
    public Button m_btnUpgrade;

    public Transform m_grid;
    public UpgradeStoneItem m_prefab;

    private List<UpgradeStoneItem> m_listItems = new List<UpgradeStoneItem>();

    private TalentStoneData m_stoneData;
    /// <summary>
    /// Projected level shown by the stars: the whole part is the config level and the fraction is
    /// progress toward the next level.
    /// </summary>
    private float m_totalLevel;
    /// <summary>
    /// Working power total, overwritten by GetSelectedItemCnt and AnalysisStoneUpgradeData on every
    /// recompute, so it only holds a meaningful value right after one of them.
    /// </summary>
    private int m_totalPower;
    /// <summary>
    /// Runtime ids of the stones sent with the upgrade request, kept as a field so the response
    /// callback consumes the same ids.
    /// </summary>
    private List<string> m_listSelected = new List<string>();

    public override void OnEnter(System.Action ok, System.Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);

        // The first parameter must be the TalentStoneData to upgrade.
        var data = param[0] as TalentStoneData;
        InitUI(data);
    }

    public override void OnExit()
    {
        base.OnExit();
        // Invokes the OK callback whenever the panel exits, after the base exit handling.
        OKCallback();
    }

    public void InitUI(TalentStoneData stoneData)
    {
        m_stoneData = stoneData;
        m_totalLevel = m_stoneData.m_cfgData.level;
        m_totalPower = m_stoneData.m_rtData.m_power;

        m_imgIcon.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(m_stoneData.m_cfgData.icon);
        DinoTag tag = (DinoTag)m_stoneData.m_cfgData.tag;
        m_imgTag.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + tag);
        m_txtName.text = m_stoneData.m_cfgData.name;
        m_txtDesp.text = m_stoneData.m_cfgData.description;
        // Fractional progress toward the next level, left at 0 when the cost is 0 to avoid
        // dividing by zero; level 2 with power 30 and cost 100 gives 2.3 stars.
        float fPowerRate = 0;
        if (m_stoneData.m_cfgData.upgradeCostPower != 0)
        {
            fPowerRate = (float)m_stoneData.m_rtData.m_power / (float)m_stoneData.m_cfgData.upgradeCostPower;
        }
        float fLevel = (float)m_stoneData.m_cfgData.level + fPowerRate;
        m_starLevel.star = fLevel;
        m_txtPower.text = m_stoneData.m_rtData.m_power + "/" + m_stoneData.m_cfgData.upgradeCostPower;

        // clear
        for (int i = 0; i < m_grid.childCount; i++)
        {
            // Unity defers Destroy to the end of the frame, so childCount stays fixed while this
            // loop runs.
            Destroy(m_grid.GetChild(i).gameObject);
        }
        m_listItems.Clear();
        if (m_stoneData.m_groupCfgData != null)
        {
            m_groupEffect.text = m_stoneData.m_groupCfgData.description2 + "\n" + m_stoneData.m_groupCfgData.description3;
        }
        else
        {
            m_groupEffect.text = string.Empty;
        }

        List<TalentStoneData> listTalent = Singleton<TalentDataMgr>.Instance.GetUnEquipedStoneDatas();
        if (listTalent != null && listTalent.Count > 0)
        {
            // Orders candidates by config level, then by config id when levels tie.
            listTalent.Sort( (x,y) => {
                int res = x.m_cfgData.level.CompareTo(y.m_cfgData.level);
                if(res == 0)
                {
                    res = x.m_cfgData.id.CompareTo(y.m_cfgData.id);
                }
                return res;
            } );

            for (int i = 0; i < listTalent.Count; i++)
            {
                // The stone being upgraded is left out so it cannot be fed into itself.
                if(listTalent[i].m_rtData.m_id == m_stoneData.m_rtData.m_id)    continue;
                UpgradeStoneItem item = GameObject.Instantiate<UpgradeStoneItem>(m_prefab);
                item.transform.SetParent(m_grid);
                item.transform.localScale = Vector3.one;
                item.Init(listTalent[i], this);
                
                m_listItems.Add(item);
            }
        }
        // Stays disabled until a selection makes an upgrade possible.
        m_btnUpgrade.interactable = false;
    }

    public void OnClickStoneItem(UpgradeStoneItem stoneItem)
    {
        if (stoneItem.IsSelected)
        {
            // Deselecting always recomputes the totals; the button is disabled once nothing is
            // left selected.
            stoneItem.IsSelected = false;
            AnalysisStoneUpgradeData(stoneItem);
            if (GetSelectedItemCnt() == 0)
            {
                m_btnUpgrade.interactable = false;
            }
        }
        else
        {
            // At 5 stars or more no further stone can be added and the power label shows Max
            // instead.
            if(m_totalLevel >= 5f)
            {
                m_txtPower.text = "Max";
                return;
            }
            // The first call scores the current selection without this item; only when it allows
            // an upgrade is the item marked and the totals recomputed with it included.
            if (AnalysisStoneUpgradeData(stoneItem))
            {
                stoneItem.IsSelected = true;
                AnalysisStoneUpgradeData(stoneItem);
            }
        }
    }

    /// <summary>
    /// Counts selected items and, as a side effect, resets m_totalPower to the stone's own power
    /// plus each selected stone's config power.
    /// </summary>
    private int GetSelectedItemCnt()
    {
        int cnt = 0;
        m_totalPower = m_stoneData.m_rtData.m_power;
        for (int i = 0; i < m_listItems.Count; i++)
        {
            if (m_listItems[i].IsSelected)
            {
                m_totalPower += m_listItems[i].stoneData.m_cfgData.power;
                cnt++;
            }
        }
        return cnt;
    }

    private bool AnalysisStoneUpgradeData(UpgradeStoneItem stoneItem)
    {
        GetSelectedItemCnt();
        bool canUpgrade = true;

        int curLevel = 0;
        TalentStoneConfigData curCfgData = m_stoneData.m_cfgData;
        // Each pass pays one level's cost and moves to the next config; 250 power with costs 100
        // then 150 gives two levels and 0 left over. The loop stops when the cost is 0 or
        // unaffordable.
        while (m_totalPower >= curCfgData.upgradeCostPower && curCfgData.upgradeCostPower > 0)
        {
            curLevel++;
            m_totalPower -= curCfgData.upgradeCostPower;

            // A nextLevelID of 0 or less marks the top of the chain, so canUpgrade goes false and
            // the loop ends there.
            canUpgrade = curCfgData.nextLevelID > 0;
            if (!canUpgrade) break;
            
            curCfgData = Singleton<TalentDataMgr>.Instance.GetStoneConfigData(curCfgData.nextLevelID);
        }

        float lastLevel = m_totalLevel;
        m_totalLevel = m_stoneData.m_cfgData.level + curLevel;
        // Leftover power adds a fractional star; at the top of the chain the label instead shows
        // the final cost as both numerator and denominator.
        if (canUpgrade && curCfgData.upgradeCostPower > 0)
        {
            m_totalLevel += (float)m_totalPower / (float)curCfgData.upgradeCostPower;
        }
        else
        {
            m_totalPower = curCfgData.upgradeCostPower;
        }
        if (m_totalLevel == 5f)
        {
            m_txtPower.text = "Max";
        }
        else
        {
            m_txtPower.text = m_totalPower + "/" + curCfgData.upgradeCostPower;
        }
        m_starLevel.star = m_totalLevel;

        // Crossing from below 5 to 5 or more allows the upgrade even at the end of the chain,
        // while staying at 5 or more throughout blocks it.
        if(lastLevel < 5f && m_totalLevel >= 5f)
        {
            canUpgrade = true;
        }
        else if(lastLevel >= 5f && m_totalLevel >= 5f)
        {
            canUpgrade = false;
        }

        m_btnUpgrade.interactable = canUpgrade;
        return canUpgrade;
    }

    public void OnBtnOK()
    {
        // Collects the runtime ids of all selected items; nothing is sent when none are selected.
        m_listSelected.Clear();
        for (int i = 0; i < m_listItems.Count; i++)
        {
            if (m_listItems[i].IsSelected)
            {
                m_listSelected.Add(m_listItems[i].stoneData.m_rtData.m_id);
            }
        }

        if (m_listSelected.Count > 0)
        {
            Singleton<NetworkingInterface>.Instance.SendUpgradeStone(m_stoneData.m_rtData.m_id, m_listSelected, (strResp) => {
                for (int i = 0; i < m_listSelected.Count; i++)
                {
                    // Removes each fed stone locally once the server has answered.
                    Singleton<TalentDataMgr>.Instance.ConsumeTalentStone(m_listSelected[i]);
                }
                m_listSelected.Clear();

                //last tick
                var dinoData = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(m_stoneData.m_rtData.m_dinoId);
                if(dinoData != null)
                {
                    var building = Singleton<BuildingDataMgr>.Instance.GetBuildingData(dinoData.m_rtData.m_guardBuildingID);
                    if(building != null)
                    {
                        dinoData.m_rtData.m_groupLastTick = System.DateTime.Now;
                        if(dinoData.m_rtData.m_talentSlot != null && dinoData.m_rtData.m_talentSlot.Count > 0)
                        {
                            for (int i = 0; i < dinoData.m_rtData.m_talentSlot.Count; i++)
                            {
                                dinoData.m_rtData.m_talentSlot[i].m_lastTick = System.DateTime.Now;
                            }
                        }
                    }
                }
                

                // The response must be a JSON object with a talentStone entry; it replaces
                // m_stoneData and InitUI redraws the panel and candidate list from it.
                var json = JsonConvert.DeserializeObject(strResp) as Newtonsoft.Json.Linq.JObject;
                var jsonData = json["talentStone"];
                m_stoneData = Singleton<TalentDataMgr>.Instance.ParseTalentStoneData(jsonData.ToString());

                InitUI(m_stoneData);

                if(dinoData != null)
                {
                    // Recalculates the dino's talents after the stone data has been replaced.
                    dinoData.CalcDinoTalent();
                }
                
                AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.talent_upgrade,
                    AnalyticsMgr.GetParam("id", m_stoneData.m_cfgData.id,
                        "rarity", m_stoneData.m_cfgData.rarity,
                        "tag", m_stoneData.m_cfgData.tag));

                // Raises quest analysis for both the general and the daily talent stone level-up
                // categories.
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, new object[]{QuestCatigory.TalentStone_levelUp});
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, new object[]{QuestCatigory.TalentStone_levelUp_Daily});
            });
        }

        
    }

    public void OnBtnExit()
    {
        Singleton<UIMgr>.Instance.Exit();
    }
}
