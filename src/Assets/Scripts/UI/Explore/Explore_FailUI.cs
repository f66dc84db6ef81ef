/*
 * Drives the panel shown when exploration ends, either by choosing to exit or by running out of
 * stamina. OnEnter's first argument picks the exit panel (true) or the revive panel (false).
 * Reviving pays a cost that rises with BuyBackCount, either directly or through a gem conversion
 * with a purchase request to the server. Refusing leads to the statistics panel. Confirming
 * reports death or quit to the server, leaves exploration and logs analytics. m_isDie, set by the
 * path taken, decides which report is sent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Farmland.Data;
using SimpleJSON;

public class ExploreFailUI : BaseUI
{
    public GameObject m_exploreExit;
    public GameObject m_outOfStamina;
    public GameObject m_exploreStatistics;


    public Sprite m_coin;
    public Sprite m_diamond;

    /// <summary>
    /// Set to true only when the revive is refused; the exit path clears it, and OnConfirmQuit
    /// reads it.
    /// </summary>
    bool m_isDie = false;
    Text m_ExitTip;
    void Awake()
    {
        Button reviveBtn = transform.Find("failed_panel/panel/revive").GetComponent<Button>();
        reviveBtn.onClick.AddListener(()=>
        {
            OnBuyBack();
        });

        Button closeBtn = transform.Find("failed_panel/close").GetComponent<Button>();
        closeBtn.onClick.AddListener(()=>
        {
            OnRefuseBuyBack();
        });

        Button nextBtn = transform.Find("exit_panel/next").GetComponent<Button>();
        nextBtn.onClick.AddListener(()=>
        {
            OnConfirmQuit();
        });

        // The exit panel's next button and the statistics close button both go straight to
        // OnConfirmQuit.
        Button confirmBtn = transform.Find("statistics_panel/close").GetComponent<Button>();
        confirmBtn.onClick.AddListener(()=>
        {
            OnConfirmQuit();
        });

        m_ExitTip = m_exploreExit.transform.Find("panel/desc").GetComponent<Text>();

    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // objs[0] must be a boxed bool, or the cast throws.
        if ((bool)objs[0])
            _ShowExit();
        else
            _ShowBuyBack();
    }

    void _ShowExit()
    {
        m_isDie = false;
        if (ExploreMgr.Instance.CurChart == Chart.Common)
        {
            m_ExitTip.text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0219");
        }
        else
        {
            m_ExitTip.text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0220");
        }
        m_exploreExit.SetActive(true);
        m_outOfStamina.SetActive(false);
        m_exploreStatistics.SetActive(false);

        Text bubbleTxt = transform.Find("exit_panel/panel/bubble/text").GetComponent<Text>();
        Text coinTxt = transform.Find("exit_panel/panel/coin/text").GetComponent<Text>();

        // The totals are written to the labels before the negated amounts are passed to AddBubble
        // and AddCoin, so the labels show the values from before those calls.
        bubbleTxt.text = ExploreMgr.Instance.RewardBubble.ToString();
        coinTxt.text = ExploreMgr.Instance.TotalCoin.ToString();

        ExploreMgr.Instance.AddBubble(-ExploreMgr.Instance.RewardBubble);
        ExploreMgr.Instance.AddCoin(-ExploreMgr.Instance.TotalCoin);
    }

    void _ShowBuyBack()
    {
        m_outOfStamina.SetActive(true);
        m_exploreExit.SetActive(false);
        m_exploreStatistics.SetActive(false);

        Image icon = m_outOfStamina.transform.Find("panel/revive/cost").GetComponent<Image>();
        Text cost = m_outOfStamina.transform.Find("panel/revive/text").GetComponent<Text>();
        Text recover = m_outOfStamina.transform.Find("panel/recover/text").GetComponent<Text>();

        // The revive cost is reviveCostNumFirst + reviveCostNumAdd * BuyBackCount. For example, 10
        // + 5 * 2 = 20 shows "x20". The coin sprite is used only when the item is Coin; any other
        // item shows the diamond sprite.
        MapLevelData levelData = DataMgr.Instance.GenericSelect<MapLevelData>(DBQueryAction.select_maplevel, ExploreMgr.Instance.CurLevelGroup.difficultyLevel.ToString());
        ItemConfigData itemData = DataMgr.Instance.GenericSelect<ItemConfigData>(DBQueryAction.select_item, levelData.reviveCostItemID);
        if (itemData.itemID == (int)Farmland.Data.Currency.Coin)
        {
            icon.sprite = m_coin;
        }
        else
        {
            icon.sprite = m_diamond;
        }
        cost.text = "x" + (levelData.reviveCostNumFirst + levelData.reviveCostNumAdd * ExploreMgr.Instance.BuyBackCount).ToString();
        recover.text = "+" + ExploreMgr.Instance.CurrentDinosaurData.reviveStamina.ToString();
    }

    void _ShowQuit()
    {
        m_exploreExit.SetActive(false);
        m_outOfStamina.SetActive(false);
        m_exploreStatistics.SetActive(true);

        Text bubbleTxt = transform.Find("statistics_panel/panel/bubble/text").GetComponent<Text>();
        Text coinTxt = transform.Find("statistics_panel/panel/coin/text").GetComponent<Text>();

        bubbleTxt.text = ExploreMgr.Instance.RewardBubble.ToString();
        coinTxt.text = ExploreMgr.Instance.TotalCoin.ToString();
    }

    void OnExitNext()
    {
        m_isDie = false;
        _ShowQuit();
    }

    void OnBuyBack()
    {
        // Same cost formula as the label, here read from CurDifLevel.
        int num = ExploreMgr.Instance.CurDifLevel.reviveCostNumFirst + ExploreMgr.Instance.CurDifLevel.reviveCostNumAdd * ExploreMgr.Instance.BuyBackCount;
        ItemConfigData itemData = StorageMgr.Instance.GetItemConfigData(ExploreMgr.Instance.CurDifLevel.reviveCostItemID);
        // With enough currency, the UI is closed, the cost is paid and the player revives at once.
        if (PlayerMgr.Instance.IsCurrencyEnough((Currency)itemData.itemID, num))
        {
            UIMgr.Instance.Exit();
            PlayerMgr.Instance.ConsumeCurrency((Currency)itemData.itemID, num);
            ExploreMgr.Instance.PlayerRevive();
        }
        else
        {
            // When the cost is not paid in diamonds, GemConvertUI opens with _NeedGemExchange as
            // its callback; a diamond shortage opens nothing here.
            if (itemData.itemID != (int)Currency.Diamond)
            {
                UIMgr.Instance.OpenUI(UIResource.GemConvertUI, _NeedGemExchange, null, ExploreMgr.Instance.CurDifLevel.reviveCostItemID, num);
            }
        }     
    }

    /// <summary>
    /// Converts the revive cost to a gem amount. It opens the store if diamonds are short;
    /// otherwise it asks the server to buy the cost item, and BuyCurrencyCallback completes the
    /// revive.
    /// </summary>
    void _NeedGemExchange()
    {
        UIMgr.Instance.Exit();
        MapLevelData levelData = DataMgr.Instance.GenericSelect<MapLevelData>(DBQueryAction.select_maplevel, ExploreMgr.Instance.CurLevelGroup.difficultyLevel.ToString());
        int costNum = levelData.reviveCostNumFirst + levelData.reviveCostNumAdd * ExploreMgr.Instance.BuyBackCount;
        ItemConfigData itemData = StorageMgr.Instance.GetItemConfigData(levelData.reviveCostItemID);
        int num = Utility.CurrencyConvertToGem((Currency)itemData.itemID, costNum);
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, num))
        {
            Core.Instance.OpenStoreUI();
        }
        else
        {
            string jsonStr = Utility.ConvertItemToNetItem(levelData.reviveCostItemID, costNum);
            NetworkingInterface.Instance.SendItemBuy(jsonStr, BuyCurrencyCallback);
        }
    }

    void BuyCurrencyCallback(string strResp)
    {
        UIMgr.Instance.Exit();
        MapLevelData levelData = DataMgr.Instance.GenericSelect<MapLevelData>(DBQueryAction.select_maplevel, ExploreMgr.Instance.CurLevelGroup.difficultyLevel.ToString());
        // The cost is worked out again from the table and BuyBackCount, so it matches the request
        // only if neither has changed since.
        int costNum = levelData.reviveCostNumFirst + levelData.reviveCostNumAdd * ExploreMgr.Instance.BuyBackCount;
        ItemConfigData itemData = StorageMgr.Instance.GetItemConfigData(levelData.reviveCostItemID);

        int num = Utility.CurrencyConvertToGem((Currency)itemData.itemID, costNum);
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, num);
        ExploreMgr.Instance.PlayerRevive();
    }

    void OnRefuseBuyBack()
    {
        // Refusing the revive counts as a death when the quit is confirmed.
        m_isDie = true;
        _ShowQuit();
    }

    void OnConfirmQuit()
    {
        // In dreaming mode nothing is reported to the server. A death sends the die message and
        // sets the stored dinosaur's stamina to 0; a quit sends its current stamina.
        if(!ExploreMgr.Instance.CurrentDinosaurData.m_isDreaming)
        {
            if (m_isDie)
            {
                NetworkingInterface.Instance.SendExploreDie();
                DinosaurDataMgr.Instance.GetDinoByID(ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_id).m_rtData.m_stamina = 0;
            }
            else
            {
                NetworkingInterface.Instance.SendExploreQuit(DinosaurDataMgr.Instance.GetDinoByID(ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_id).m_rtData.m_stamina);
            }
        }
        UIMgr.Instance.Exit();
        ExploreMgr.Instance.QuitExplore();
        ExploreMgr.Instance.CurrentWorld = 0;
        ExploreMgr.Instance.CurrentIsland = 0;
        // The detail string is built after CurrentWorld and CurrentIsland are set to 0, so its map
        // field uses those reset values.
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.explore_failed
                , AnalyticsMgr.GetParam("detail", _GetExploreDetail(), null, null, null, null));
    }

    /// <summary>
    /// Builds a JSON string of the run: dinosaur id and level, "world_island" map, coin and bubble
    /// totals, arrays of {id, num} from the gathering and defeat records, play time with one
    /// decimal (12.345 becomes "12.3") and buy-back count. Every value is stored as a string.
    /// </summary>
    string _GetExploreDetail()
    {
        JSONNode rootNode = new JSONClass();

        rootNode["id"] = ExploreMgr.Instance.CurrentDinosaurData.m_cfgData.id.ToString();
        rootNode["level"] = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_level.ToString();
        rootNode["map"] = ExploreMgr.Instance.CurrentWorld.ToString() + "_" + ExploreMgr.Instance.CurrentIsland.ToString();
        rootNode["coin"] = ExploreMgr.Instance.TotalCoin.ToString();
        rootNode["bubble"] = ExploreMgr.Instance.RewardBubble.ToString();
        Dictionary<int, int> tempDic = ExploreMgr.Instance.GetGatheringRecord();
        JSONNode jsonRes = new JSONArray();       
        foreach (KeyValuePair<int, int> item in tempDic)
        {
            JSONNode rootNodeRes = new JSONClass();
            rootNodeRes["id"] = item.Key.ToString();
            rootNodeRes["num"] = item.Value.ToString();
            jsonRes.Add(rootNodeRes);
        }
        rootNode["res"] = jsonRes;

        Dictionary<int, int> tempDic1 = ExploreMgr.Instance.GetDefeatRecord();
        JSONNode jsonEnemy = new JSONArray();
        foreach (KeyValuePair<int, int> item in tempDic1)
        {
            JSONNode rootNodeEnemy = new JSONClass();
            rootNodeEnemy["id"] = item.Key.ToString();
            rootNodeEnemy["num"] = item.Value.ToString();
            jsonEnemy.Add(rootNodeEnemy);
        }
        rootNode["enemy"] = jsonEnemy;

        rootNode["playtime"] = ExploreMgr.Instance.ExploreTime.ToString("F1");
        rootNode["buyback"] = ExploreMgr.Instance.BuyBackCount.ToString();

        return rootNode.ToString();
    }
}
