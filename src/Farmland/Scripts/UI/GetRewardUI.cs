/*
 * Reward popup. GetRewardUI takes a List<ItemData> as the first OnEnter argument and creates one
 * GetRewardItem under the grid for each entry. Each item shows its icon, an "x" count and its
 * name. The close button exits the top UI.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using Farmland.Data;

public class GetRewardItem : MonoBehaviour {

    ItemData m_itemData;
    public Image m_imgReward;
    public Text m_txtCnt;
    public Text m_txtName;

    public void InitItem(ItemData itemData)
    {
        m_imgReward.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(itemData.m_cfgData.icon);
        m_txtCnt.text = "x" + itemData.m_rtData.m_cnt.ToString();
        m_txtName.text = itemData.m_cfgData.name;
	}
}

public class GetRewardUI : BaseUI {

    public GetRewardItem m_itemPrefab;
    public Transform m_grid;

    List<ItemData> m_listRewardData;
    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // objs must hold at least one element, or the index throws.
        m_listRewardData = objs[0] as List<ItemData>;
        InitUI();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    void InitUI()
    {
        // Clears entries from an earlier opening. Destroy takes effect at the end of the frame.
        for (int i = 0; i < m_grid.childCount; ++i)
        {
            Destroy(m_grid.GetChild(i).gameObject);
        }
        for (int i = 0; i < m_listRewardData.Count; ++i)
        {
            GetRewardItem go = Instantiate(m_itemPrefab);
            // The prefab may be an inactive template, so each copy is activated. Scale and
            // rotation are reset after reparenting under the grid.
            go.gameObject.SetActive(true);
            go.transform.SetParent(m_grid);
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;
            go.InitItem(m_listRewardData[i]);
        }
    }

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }
}
