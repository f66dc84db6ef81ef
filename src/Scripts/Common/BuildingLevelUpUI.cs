/*
 * Confirmation dialog for upgrading one building, taking a Build from objs[0]. OnEnter clears the
 * building's red dot, then InitUI shows the current and next level icons, the cost and the
 * duration. InitUI also caches the next level's upgrade data in m_next for the purchase steps.
 * OnBtnUpgrade pays in the cost currency when the player has enough; otherwise it opens the gem
 * conversion UI with UseGemToUpgrade as its ok callback. That callback either opens the store or
 * buys the currency, and BuyCurrencyCallback then pays in diamonds. Both paths end in
 * UpgradeBuilding, and subclasses override InitUI to add rows.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;

public class BuildingLevelUpUI : CallbackUI
{
    public Image m_imgCurrent;
    public Image m_imgUpgraded;
    public Text m_txtTitle;
    public Text m_txtCurLv;
    public Text m_txtUpgradeLv;
    public Text m_txtTime;
    public Image m_imgCurrency;
    public Text m_txtCurrency;

    /// <summary>
    /// Set by InitUI and read by every later step.
    /// </summary>
    protected Build m_building;
    protected BuildingData m_buildData;
    protected BuildingUpgradeData m_next;

    public override void OnEnter(System.Action ok, System.Action cancel, params object[] objs)
    {
        base.OnEnter(ok, cancel, objs);

        Build bld = objs[0] as Build;
        if (Singleton<RedDotMgr>.Instance.IsDot_Building(bld.buildData.m_rtData.m_id))             //red dot
        {
            Singleton<RedDotMgr>.Instance.Undot_Building(bld.buildData.m_rtData.m_id);
        }

        InitUI(bld);
    }

    protected virtual void InitUI(Build building)
    {
        m_building = building; m_buildData = m_building.buildData;
        string strIcon = m_buildData.m_upgradeData.icon;
        m_imgCurrent.sprite = ResourceCacheMgr.Instance.LoadSprite(strIcon);
        m_txtCurLv.text = "Lv." + m_buildData.m_rtData.m_level;

        // Next level's upgrade row, reused for the cost in every purchase method.
        m_next = BuildingDataMgr.Instance.GetBuildingUpgradeData(m_buildData.m_rtData.m_type,
            m_buildData.m_rtData.m_index, m_buildData.m_rtData.m_level + 1);

        strIcon = m_next.icon;
        m_imgUpgraded.sprite = ResourceCacheMgr.Instance.LoadSprite(strIcon);
        m_txtUpgradeLv.text = "Lv." + (m_buildData.m_rtData.m_level + 1);

        // The cost is a key/value pair, wrapped in ItemData to get its icon and count.
        ItemData itemData = new ItemData(m_next.upgradeCost.Key, m_next.upgradeCost.Value);
        m_imgCurrency.sprite = ResourceCacheMgr.Instance.LoadSprite(itemData.m_cfgData.icon);
        m_txtCurrency.text = itemData.m_rtData.m_cnt.ToString();
        m_txtTime.text = Utility.GetShortTimeString((int)m_next.upgradeDuration);

        m_imgCurrent.SetNativeSize(); m_imgUpgraded.SetNativeSize();
        m_txtTitle.text = m_building.buildData.m_cfgData.name;
    }

    public virtual void OnBtnUpgrade()
    {
        ItemData itemData = new ItemData(m_next.upgradeCost.Key, m_next.upgradeCost.Value);
        // The cost item's itemID is cast to Currency, so payment relies on that id matching a
        // Currency value.
        Currency ctype = (Currency)itemData.m_cfgData.itemID;
        if (PlayerMgr.Instance.IsCurrencyEnough(ctype, itemData.m_rtData.m_cnt))
        {
            PlayerMgr.Instance.ConsumeCurrency(ctype, itemData.m_rtData.m_cnt);
            UpgradeBuilding();
        }
        else
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI, UseGemToUpgrade, null, itemData.m_cfgData.id, itemData.m_rtData.m_cnt);
        }

        //onclick
        SoundMgr.instace.PlaySound(SoundType.ClickBuildingLevelUp);
    }

    public virtual void UpgradeBuilding()
    {
        // The level-up starts locally before the server message is sent.
        m_building.StartLevelUp();
        Singleton<NetworkingInterface>.Instance.SendBuildingUpgrade(m_building.buildData.m_rtData.m_id);
        OKCallback();
        Singleton<UIMgr>.Instance.Exit();
        // The analytics id packs type and index, so type 3 with index 2 gives 302; level is the
        // one being reached.
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.building_upgrade, AnalyticsMgr.GetParam(
            "id", m_building.buildData.m_rtData.m_type * 100 + m_building.buildData.m_rtData.m_index
            , "level", m_building.buildData.m_rtData.m_level + 1));
    }

    protected virtual void UseGemToUpgrade()
    {
        // Exit runs before the diamond check, so it happens in both branches below.
        Singleton<UIMgr>.Instance.Exit();
        ItemData itemData = new ItemData(m_next.upgradeCost.Key, m_next.upgradeCost.Value);
        Currency ctype = (Currency)itemData.m_cfgData.itemID;
        int currencyToGem = Utility.CurrencyConvertToGem(ctype, itemData.m_rtData.m_cnt);
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, currencyToGem))
        {
            Core.Instance.OpenStoreUI();
            return;
        }
        string buyItemStr = Utility.ConvertItemToNetItem(itemData.m_cfgData.id
            , itemData.m_rtData.m_cnt);
        // The response string is not read; BuyCurrencyCallback recomputes the gem price from
        // m_next.
        Singleton<NetworkingInterface>.Instance.SendItemBuy(buyItemStr, BuyCurrencyCallback);
    }

    protected virtual void BuyCurrencyCallback(string strResp)
    {
        ItemData itemData = new ItemData(m_next.upgradeCost.Key, m_next.upgradeCost.Value);
        Currency ctype = (Currency)itemData.m_cfgData.itemID;
        int currencyToGem = Utility.CurrencyConvertToGem(ctype, itemData.m_rtData.m_cnt);
        // Deducts the diamond price locally, then runs the same upgrade as a direct payment.
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, currencyToGem);
        UpgradeBuilding();
    }

    public virtual void OnBtnOK()
    {
        // Declining runs the cancel callback, not the ok one.
        CancelCallback();
        Singleton<UIMgr>.Instance.Exit();
    }
}
