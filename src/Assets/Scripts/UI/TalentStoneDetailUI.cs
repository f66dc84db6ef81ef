/*
 * Shows the detail panel for one talent stone: name, effect and group-effect text, tag and stone
 * icons, a star value that blends level with power progress, and the holding dino's icon if there
 * is one. InitUI fills every widget from the given TalentStoneData and keeps it, along with the
 * TalentUI, for the button handlers. Equip hands the stone to TalentDataMgr and then to
 * TalentUI.OnEquipStone. Upgrade opens the upgrade screen with UpdateUI as its callback, which
 * refreshes the list, fetches the stone again by id and reruns InitUI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Farmland.Data;
using Farmland;

public class TalentStoneDetailUI : MonoBehaviour
{
    public Text m_txtName;
    public Text m_txtEffectName;
    public StarUI m_star;
    public Text m_txtEffect;
    public Text m_txtGroupEffect;
    public GameObject m_btnUpgrade;
    public GameObject m_btnEquip;
    public Image m_imgDino;
    public Image m_imgTag;
    public Image m_imgTalentStone;

    private TalentStoneData m_stoneData;
    private TalentUI m_talentUI;

    public void InitUI(TalentStoneData stoneData, TalentUI talentUI)
    {
        SetShow(true);

        m_stoneData = stoneData;
        m_talentUI = talentUI;

        // 石头名字
        m_txtName.text = stoneData.m_cfgData.name;
        m_txtEffectName.text = stoneData.m_cfgData.name;

        // 石头描述
        m_txtEffect.text = stoneData.m_cfgData.description;

        // 组合描述
        if (m_stoneData.m_groupCfgData != null)
        {
            m_txtGroupEffect.text = m_stoneData.m_groupCfgData.description2 + "\n" + m_stoneData.m_groupCfgData.description3;
        }
        else
        {
            m_txtGroupEffect.text = string.Empty;
        }

        // 龙
        DinosaurData dinoData = DinosaurDataMgr.Instance.GetDinoByID(stoneData.m_rtData.m_dinoId);

        // The upgrade button needs a next level (nextLevelID > 0), and if a dino holds the stone,
        // that dino must also be free.
        if (dinoData==null)
        {
            m_btnUpgrade.SetActive(stoneData.m_cfgData.nextLevelID > 0);
        }
        else
        {
            m_btnUpgrade.SetActive(stoneData.m_cfgData.nextLevelID > 0 && dinoData.IsFree);
        }
        
        // The dino icon's parent frame appears only when some dino holds this stone.
        m_imgDino.transform.parent.gameObject.SetActive(!(dinoData == null));
        // Equip shows only when a dino and an unlocked slot are chosen, the slot's tag equals the
        // stone's tag, and the slot does not already hold this stone id.
        m_btnEquip.SetActive(
            TalentDataMgr.Instance.CurrentDinoData != null &&
            TalentDataMgr.Instance.CurrentSlotData != null && TalentDataMgr.Instance.CurrentSlotData.m_bUnlock &&
            TalentDataMgr.Instance.CurrentSlotData.m_tag == (DinoTag)m_stoneData.m_cfgData.tag && 
            !string.Equals(TalentDataMgr.Instance.CurrentSlotData.m_stoneId,stoneData.m_rtData.m_id));

        if(dinoData!=null)
        {
            m_imgDino.sprite = ResourceCacheMgr.Instance.LoadSprite(dinoData.Icon);
        }

        // 标签
        DinoTag tag = (DinoTag)stoneData.m_cfgData.tag;
        m_imgTag.sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + tag);

        //星星 1级 + 能量进度
        float progress = 0;
        // A zero cost leaves progress at 0, so nothing is divided by zero.
        if(m_stoneData.m_cfgData.upgradeCostPower!=0)
        {
            progress = (float)m_stoneData.m_rtData.m_power / (float)m_stoneData.m_cfgData.upgradeCostPower;
        }
        
        // For example, level 2 with 30 of 60 power gives 2 + 0.5 = 2.5 stars.
        float starNum = stoneData.m_cfgData.level + progress;
        m_star.star = starNum;

        // 天赋石图片
        m_imgTalentStone.sprite = ResourceCacheMgr.Instance.LoadSprite(stoneData.m_cfgData.icon);

    }

    public void OnBtnEquip()
    {
        // Returns early if the chosen slot already holds this same stone id.
        if(TalentDataMgr.Instance.CurrentSlotData.stoneData!=null && string.Equals(m_stoneData.m_rtData.m_id, TalentDataMgr.Instance.CurrentSlotData.stoneData.m_rtData.m_id))
        {
            return;
        }
        TalentDataMgr.Instance.EquipStone(m_stoneData);
        m_talentUI.OnEquipStone(m_stoneData);
    }

    public void OnBtnUpgrade()
    {
        UIMgr.Instance.OpenUI(UIResource.UpgradeStoneUI, UpdateUI, null, m_stoneData);
    }

    // 升级后，刷新UI
    private void UpdateUI()
    {
        m_talentUI.UpdateTalentList();
        // Fetched again by id so that InitUI shows the data TalentDataMgr holds after the upgrade.
        m_stoneData = TalentDataMgr.Instance.GetTalentStoneData(m_stoneData.m_rtData.m_id);
        InitUI(m_stoneData, m_talentUI);
    }

    public void OnBtnClose()
    {
        SetShow(false);
    }

    public void SetShow(bool show)
    {
        gameObject.SetActive(show);
    }
    
}
