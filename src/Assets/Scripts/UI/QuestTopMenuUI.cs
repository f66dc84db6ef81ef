/*
 * Builds the row of quest-type tabs from its child QuestTypeItem components and highlights one of
 * them on request. InitUI must run before SetSelectType, because the selection loop only covers
 * tabs recorded in InitUI.
 */
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;

public class QuestTopMenuUI : MonoBehaviour
{
    /// <summary>
    /// Filled by InitUI. Each tab is keyed by the quest type parsed from its GameObject name.
    /// </summary>
    Dictionary<QuestType, QuestTypeItem> m_dicQuestTypeItems = new Dictionary<QuestType, QuestTypeItem>();

    public void InitUI()
    {
        m_dicQuestTypeItems.Clear();
        // GetComponentsInChildren without arguments returns components on active objects only, so
        // inactive tabs are not registered.
        QuestTypeItem[] items = transform.GetComponentsInChildren<QuestTypeItem>();
        for (int i = 0; i < items.Length; ++i)
        {
            // Each tab's GameObject name must be the numeric QuestType. int.Parse throws on any
            // other name, and a repeated name makes Add throw.
            int type = int.Parse(items[i].name);
            QuestType qType = (QuestType)type;
            QuestData qData = Singleton<Farmland.Data.QuestMgr>.Instance.GetQuestByType(qType);
            items[i].InitUI(qData);
            m_dicQuestTypeItems.Add(qType, items[i]);
        }
    }

    /// <summary>
    /// Selects the matching tab and deselects every other one; a type that has no tab leaves all
    /// tabs deselected.
    /// </summary>
    public void SetSelectType(QuestType qType)
    {
        foreach (var kvp in m_dicQuestTypeItems)
        {
            if (kvp.Key == qType)
            {
                kvp.Value.SetSelect(true);
            }
            else
            {
                kvp.Value.SetSelect(false);
            }
        }
    }
}
