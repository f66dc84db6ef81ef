/*
 * Fills a detail panel from one dinosaur's config and shows Goto only when the dinosaur's stable
 * is on the current island. It queries the market so that Buy appears once a market type selling
 * the dinosaur is found. Goto closes this panel and the pokedex, then moves the camera to the
 * stable. Buy closes this panel and opens MarketUI with the found type and item.
 */
using System;
using Farmland;
using Farmland.Data;
using Script.Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图鉴中一只恐龙的详情：已收录的可以去它所在的马厩，市场有卖的可以去市场购买
/// </summary>
public class PokedexBuyUI : BaseUI
{
    private DinosaurBaseConfigData m_dinoCfg;
    private MarketUI.MarketType m_marketType;
    private MarketItem m_marketItem;

    void Awake()
    {
        transform.Find("btnClose").GetComponent<Button>().onClick.AddListener(OnBtnClose);
        transform.Find("btnGoto").GetComponent<Button>().onClick.AddListener(OnBtnGoto);
        transform.Find("btnBuy").GetComponent<Button>().onClick.AddListener(OnBtnBuy);
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        m_dinoCfg = objs[0] as DinosaurBaseConfigData;
        // Cleared so an item found for a previously shown dinosaur can't be bought from this one;
        // Buy stays hidden until FindMarketItem runs.
        m_marketItem = null;

        transform.Find("root/Head").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(m_dinoCfg.iconAdult);
        transform.Find("Name").GetComponent<Text>().text = m_dinoCfg.name;
        transform.Find("Genus").GetComponent<Text>().text = m_dinoCfg.genusName;
        transform.Find("Desc").GetComponent<Text>().text = m_dinoCfg.pediaDescription1;
        transform.Find("Desc2").GetComponent<Text>().text = m_dinoCfg.pediaDescription2;
        new TagViewItem((AnimalRarity)m_dinoCfg.rarity).SetContent(transform.Find("Rarity"));

        Transform tags = transform.Find("Tag");
        // Child i is shown only when the dinosaur has an i-th tag. With 3 slots and 2 tags, slots
        // 0 and 1 are filled and slot 2 is hidden; tags beyond the slot count are not shown.
        for (int i = 0; i < tags.childCount; i++)
        {
            Transform item = tags.GetChild(i);
            item.gameObject.SetActive(i < m_dinoCfg.tag.Count);
            if (i < m_dinoCfg.tag.Count)
            {
                new TagViewItem((DinoTag)m_dinoCfg.tag[i]).SetContent(item);
            }
        }

        bool owned = PokedexMgr.Instance.PediaContains(m_dinoCfg.id);
        // The picture area is drawn transparent while the dinosaur is not in the pedia.
        Utility.SetTransparentAll(transform.Find("root"), !owned);
        transform.Find("btnGoto").gameObject.SetActive(GetStableOnIsland() != null);
        transform.Find("btnBuy").gameObject.SetActive(false);

        // 市场里有没有卖这只恐龙（需要当前海岛有市场）
        if (MarketData.Instance.GetCurrentMarket() != null)
        {
            MarketMgr.Instance.SendQuery(FindMarketItem, false);
        }
    }

    /// <summary>
    /// 这种恐龙所在、且在当前海岛上的马厩
    /// </summary>
    private Build GetStableOnIsland()
    {
        BuildingData stable = PokedexMgr.FindStable(m_dinoCfg.id);
        // No stable and a stable on another island both give null, which hides Goto and makes
        // OnBtnGoto return without acting.
        if (stable == null || stable.m_rtData.m_islandID != IslandDataMgr.Instance.CurrentIsland.id)
        {
            return null;
        }
        return BuildingMgr.Instance.GetBuildingByID(stable.m_rtData.m_id);
    }

    private void FindMarketItem()
    {
        // The query answers later. Unity's overloaded equality makes a destroyed panel compare
        // equal to null, so a callback arriving after the panel is gone stops here.
        if (this == null)
        {
            return;
        }
        // Market types are tried in enum order, and the first one selling this dinosaur wins.
        foreach (MarketUI.MarketType type in Enum.GetValues(typeof(MarketUI.MarketType)))
        {
            MarketItem item = MarketData.Instance.GetDinoById(type, m_dinoCfg.id);
            if (item != null)
            {
                m_marketType = type;
                m_marketItem = item;
                break;
            }
        }
        transform.Find("btnBuy").gameObject.SetActive(m_marketItem != null);
    }

    private void OnBtnGoto()
    {
        Build stable = GetStableOnIsland();
        if (stable == null)
        {
            return;
        }
        // 关掉本界面和图鉴，镜头移到马厩
        Singleton<UIMgr>.Instance.Exit();
        Singleton<UIMgr>.Instance.Exit();
        SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(stable.gameObject);
    }

    private void OnBtnBuy()
    {
        if (m_marketItem == null)
        {
            return;
        }
        Singleton<UIMgr>.Instance.Exit();
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MarketUI, m_marketType, m_marketItem);
    }

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }
}
