/*
 * Builds one toggle per DinoTag except None, and one per distinct talent effect type, each
 * pre-ticked from the shared TalentStoneFilterData. Reset changes only the toggles, and Close
 * hides the panel without touching the filter. Only OK copies the ticked keys back into the filter
 * and refreshes the talent list. Each InitUI call destroys and recreates all toggles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Filter panel of the talent screen (TalentListUI's filter button): the player ticks stone tags and talent effect
/// types; OK writes them into TalentDataMgr.FilterData and refreshes the stone list, Reset unticks all.
/// Tags only filter the stone view; with a dinosaur's slot the slot's tag decides.
/// </summary>
public class TalentFilterUI : MonoBehaviour
{
    public Transform m_gridTag;
    public Transform m_gridEffect;
    public Toggle m_prefabToggle;

    private TalentUI m_talentUI;
    private readonly Dictionary<int, Toggle> m_tagToggles = new Dictionary<int, Toggle>();
    private readonly Dictionary<int, Toggle> m_effectToggles = new Dictionary<int, Toggle>();

    public void InitUI(TalentUI talentUI)
    {
        m_talentUI = talentUI;
        SetShow(true);

        TalentStoneFilterData filter = Singleton<TalentDataMgr>.Instance.FilterData;
        // The previous opening's toggles are destroyed so that repeated InitUI calls do not stack
        // duplicates in the grids.
        ClearToggles(m_tagToggles);
        ClearToggles(m_effectToggles);

        foreach (DinoTag tag in Enum.GetValues(typeof(DinoTag)))
        {
            if (tag == DinoTag.None)
                continue;
            // The key is the enum's int value, the same number OnBtnOK writes into m_listTags.
            m_tagToggles.Add((int)tag, AddToggle(m_gridTag, tag.ToString(), filter.m_listTags.Contains((int)tag)));
        }
        // The tag grid is hidden unless the stone view is shown, but its toggles still exist, and
        // OnBtnOK still writes their ticked state.
        m_gridTag.gameObject.SetActive(Singleton<TalentDataMgr>.Instance.ShowType == ShowTalentType.Stone);

        // The sorted dictionary keeps one entry per effect type, with the name of the first config
        // seen, and orders the toggles by type number. Configs of types 3, 1, 3 give two toggles,
        // 1 then 3.
        SortedDictionary<int, string> effectTypes = new SortedDictionary<int, string>();
        foreach (TalentEffectConfigData effect in Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigCfgDatas().Values)
        {
            if (!effectTypes.ContainsKey(effect.effectType))
                effectTypes.Add(effect.effectType, effect.effectTypeName);
        }
        foreach (KeyValuePair<int, string> kv in effectTypes)
        {
            m_effectToggles.Add(kv.Key, AddToggle(m_gridEffect, kv.Value, filter.m_listEffectType.Contains(kv.Key)));
        }
    }

    public void OnBtnOK()
    {
        TalentStoneFilterData filter = Singleton<TalentDataMgr>.Instance.FilterData;
        // The filter's Init is called first, then its lists are filled from the current toggle
        // states.
        filter.Init();
        foreach (KeyValuePair<int, Toggle> kv in m_tagToggles)
        {
            if (kv.Value.isOn)
                filter.m_listTags.Add(kv.Key);
        }
        foreach (KeyValuePair<int, Toggle> kv in m_effectToggles)
        {
            if (kv.Value.isOn)
                filter.m_listEffectType.Add(kv.Key);
        }
        SetShow(false);
        // The panel is hidden before the list is refreshed with the new filter.
        m_talentUI.UpdateTalentList();
    }

    public void OnBtnReset()
    {
        foreach (Toggle toggle in m_tagToggles.Values)
            toggle.isOn = false;
        foreach (Toggle toggle in m_effectToggles.Values)
            toggle.isOn = false;
    }

    public void OnBtnClose()
    {
        SetShow(false);
    }

    public void SetShow(bool show)
    {
        gameObject.SetActive(show);
    }

    private Toggle AddToggle(Transform grid, string label, bool isOn)
    {
        Toggle toggle = Instantiate(m_prefabToggle);
        toggle.transform.SetParent(grid);
        // SetParent keeps the world transform by default, so the scale is reset to stay unaffected
        // by the grid's scale.
        toggle.transform.localScale = Vector3.one;
        toggle.isOn = isOn;
        Text text = toggle.GetComponentInChildren<Text>();
        if (text != null)
            text.text = label;
        // The clone is activated in case the prefab template is inactive.
        toggle.gameObject.SetActive(true);
        return toggle;
    }

    private void ClearToggles(Dictionary<int, Toggle> toggles)
    {
        foreach (Toggle toggle in toggles.Values)
            Destroy(toggle.gameObject);
        toggles.Clear();
    }
}
