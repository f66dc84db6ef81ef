/*
 * Shows a dialog for buying dock energy with diamonds. OnEnter takes a BuyEnergyData, fills the
 * title, amount and cost, and wires the buttons. On OK with enough diamonds, the cost is spent,
 * the dock gains energy, the purchase goes out through NetworkingInterface, the daily purchase
 * counter rises by one, the dialog exits and the ok callback runs. Without enough diamonds, Exit
 * is called twice and StoreUI opens.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class EnergyBuyUI : CallbackUI
{
    BuyEnergyData buy;
    public override void OnEnter(System.Action ok, System.Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        // Only a one-element param array sets the dialog up; any other count leaves texts, buttons
        // and buy as they were.
        if (param.Length == 1)
        {
            buy = param[0] as BuyEnergyData;
            transform.Find("bg/txtTitle").GetComponent<Text>().text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0239");
            Dock dock = BuildingMgr.Instance.GetBuilding(1015, 1) as Dock;
            // The same dock upgrade value, mainParams[2], is shown here and added in OKCallback,
            // so the amount displayed matches the amount granted.
            transform.Find("bg/txtContent").GetComponent<Text>().text = string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0240"), dock.buildData.m_upgradeData.mainParams[2]);
            var cost = Singleton<StorageMgr>.Instance.GetItemConfigData(buy.cost.Key);
            transform.Find("bg/btnOK/Image").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(cost.icon);
            transform.Find("bg/btnOK/Text").GetComponent<Text>().text = buy.cost.Value.ToString();
            var ok_btn = transform.Find("bg/btnOK").GetComponent<Button>();
            // Listeners are cleared before adding so a reused dialog does not stack handlers over
            // several OnEnter calls.
            ok_btn.onClick.RemoveAllListeners();
            ok_btn.onClick.AddListener(OnBtnOK);
            var cancle_btn = transform.Find("btnCancel").GetComponent<Button>();
            cancle_btn.onClick.RemoveAllListeners();
            cancle_btn.onClick.AddListener(OnCloseClick);
        }
    }

    private void OnBtnOK()
    {
        OKCallback();
    }

    public override void OKCallback()
    {
        if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, buy.cost.Value))
        {
            PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, buy.cost.Value);
            Dock dock = BuildingMgr.Instance.GetBuilding(1015, 1) as Dock;
            Singleton<DockEnergyMgr>.Instance.AddDockEnergy(dock.buildData.m_upgradeData.mainParams[2]);
            Singleton<NetworkingInterface>.Instance.SendBuyEnergy();
            Singleton<DailyEventMgr>.Instance.SetDailyEventVal(DailyEventMgr.DailyEventType.DailyBuyEnergyTimes, Singleton<DailyEventMgr>.Instance.GetDailyEventVal(DailyEventMgr.DailyEventType.DailyBuyEnergyTimes) + 1);
            Singleton<UIMgr>.Instance.Exit();
            m_okCallbacak?.Invoke();
        }
        else
        {
            Singleton<UIMgr>.Instance.Exit();
            Singleton<UIMgr>.Instance.Exit();
            Singleton<UIMgr>.Instance.OpenUI(UIResource.StoreUI);
        }
    }

    private void OnCloseClick()
    { 
        Singleton<UIMgr>.Instance.Exit();
    }
}
