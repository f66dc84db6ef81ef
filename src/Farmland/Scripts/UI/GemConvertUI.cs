/*
 * Confirmation dialog that prices items or currency in diamonds. OnEnter picks one of two layouts
 * from its argument count: an icon grid built from a List<ItemData>, or a single icon with a
 * count. Both paths compute a diamond total of at least 1 and colour it red when the player cannot
 * afford it. They also record id and count strings that OnBtnOK sends in an analytics event. The
 * OK and cancel buttons run the callbacks passed to OnEnter.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class GemConvertUI : CallbackUI
{
    public Image m_imgCurrency;
    public Text m_txtPrice;
    public Text m_txtGems;
    public Transform m_grid;


    /// <summary>
    /// _id, _num and _diamond are written by InitUI and read only by OnBtnOK.
    /// </summary>
    string _id;
    string _num;
    int _diamond;
    public override void OnEnter(System.Action ok, System.Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        // One argument must be a List<ItemData>; two must be a boxed int id and a boxed int count,
        // otherwise the casts throw. Any other count leaves the display as it was.
        if (param.Length == 1)
        {
            List<ItemData> list = param[0] as List<ItemData>;
            if (list != null)
            {
                InitUI(list);
            }
        }
        else if (param.Length == 2)
        {
            int itemID = (int)param[0];
            int itemCnt = (int)param[1];
            InitUI(itemID, itemCnt);
        }
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnExit()
    {
        base.OnExit();
    }


    public void InitUI(List<ItemData> list)
    {
        _id = string.Empty;
        _num = string.Empty;
        m_grid.gameObject.SetActive(true);
        // In list mode the single icon is hidden, and it serves as the template that is cloned for
        // each item.
        m_imgCurrency.gameObject.SetActive(false);
        // Destroy is deferred to the end of the frame, so childCount and GetChild stay stable
        // while this loop runs.
        for (int i = 0; i < m_grid.childCount; ++i)
        {
            Destroy(m_grid.GetChild(i).gameObject);
        }
        int diamond = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            // The clone copies the template's inactive state, which is why it is activated
            // afterwards.
            Image icon = Instantiate(m_imgCurrency);
            icon.transform.SetParent(m_grid);
            icon.transform.localPosition = Vector3.zero;
            icon.transform.localScale = Vector3.one;
            icon.gameObject.SetActive(true);
            icon.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(list[i].m_cfgData.icon);
            icon.gameObject.SetActive(true);
            Text txt = icon.gameObject.GetComponentInChildren<Text>();
            txt.text = "x" + list[i].m_rtData.m_cnt;
            // Example: 3 items at a buyPrice of 5 add 15 diamonds.
            int gemCost = list[i].m_rtData.m_cnt * list[i].m_cfgData.buyPrice.Value;
            diamond += gemCost;
            // Raises the running total to 1 if it is still zero after an item. For example, items
            // costing 0 and then 4 give 1 and then 5.
            if (diamond == 0) diamond = 1;
            // Builds strings with a trailing underscore, such as "101_102_" for the ids and "3_1_"
            // for the counts.
            _id += list[i].m_cfgData.id.ToString() + "_";
            _num += list[i].m_rtData.m_cnt.ToString() + "_";
        }
        _diamond = diamond;
        m_txtGems.text = diamond.ToString();
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, diamond))
        {
            m_txtGems.color = Color.red;
        }
        else
        {
            m_txtGems.color = Color.white;
        }
    }


    public void InitUI(int itemId, int cnt)
    {
        _id = string.Empty;
        _num = string.Empty;
        ItemConfigData cfg = Singleton<StorageMgr>.Instance.GetItemConfigData(itemId);
        // An unknown id returns with the id and count strings cleared but the displayed price and
        // _diamond left from the previous call.
        if (cfg == null)
        {
            return;
        }
        m_imgCurrency.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(cfg.icon);
        m_imgCurrency.gameObject.SetActive(true);
        m_grid.gameObject.SetActive(false);
        m_txtPrice.text = "x" + Utility.NumberToString(cnt);

        int gem = cnt * cfg.buyPrice.Value;
        // For typeId 1 the price comes from the currency conversion, with itemID cast to Currency,
        // instead of count times buyPrice.
        if (cfg.typeId == 1)
        {
            gem = Utility.CurrencyConvertToGem((Currency)cfg.itemID, cnt);
        }
        // Every purchase costs at least 1 diamond.
        if (gem == 0) gem = 1;
        _id += itemId.ToString();
        _num += cnt.ToString();
        _diamond = gem;
        m_txtGems.text = Utility.NumberToString(gem);
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, gem))
        {
            m_txtGems.color = Color.red;
        }
        else
        {
            m_txtGems.color = Color.white;
        }
    }



    public void OnBtnOK()
    {
        // OK only runs the callback and logs the event; unlike cancel, it does not exit the UI
        // here.
        OKCallback();
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.diamond_buyitem_all,
        AnalyticsMgr.GetParam("id", _id.ToString(),"num",_num.ToString(),"diamond",_diamond));
    }

    public void OnBtnCancel()
    {
        // Cancel closes the top UI before running the cancel callback.
        Singleton<UIMgr>.Instance.Exit();
        CancelCallback();
    }

}
