/*
 * A confirmation dialog that shows a title, a message and a price, either for an item cost or for
 * a countdown priced in diamonds. OnEnter reads a positional parameter array and sets up the icon
 * and price for one of two modes. It then fills the texts and raises the panel above its siblings.
 * In time mode a repeating UpdateTime refreshes the remaining time and its gem price every second
 * until OnExit cancels it. The OK and Cancel buttons forward to the callbacks held by the base
 * class.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CurrencyConfirmUI : CallbackUI
{
    public Text m_txtTitle;
    public Text m_txtContent;
    public Image m_imgCurrency;
    public Text m_txtPrice;
    public Text m_txtTime;

    private int m_leftTime;

    public override void OnEnter(Action ok, Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);

        // param must hold title, content and a CurrencyConfirmType, then two mode-specific values:
        // item id and price for item mode, or seconds left and a repeat flag for time mode; the
        // casts throw if the order or types differ.
        string strTitle = (string)param[0];
        string strContent = (string)param[1];
        CurrencyConfirmType type = (CurrencyConfirmType)param[2];
        if(type == CurrencyConfirmType.CurrencyConfirmItem)
        {
            int itemId = (int)param[3];
            int val = (int)param[4];
            InitItem(itemId, val);
        }
        else if(type == CurrencyConfirmType.CurrencyConfirmTime)
        {
            m_leftTime = (int)param[3];
            bool bUpdateTime = (bool)param[4];
            InitTime();
            // With the flag set, UpdateTime runs at once and then every second; otherwise the time
            // and price are drawn once and stay fixed.
            if(bUpdateTime)
                InvokeRepeating("UpdateTime", 0, 1);
            else
                UpdateTime();
        }

        InitUI(strTitle, strContent);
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
        // Stops the repeating countdown so it does not keep firing on the panel after it leaves.
        CancelInvoke("UpdateTime");
        base.OnExit();
    }

    private void InitUI(string strTitle, string strContent)
    {
        m_txtTitle.text = strTitle;
        m_txtContent.text = strContent;
        // Setting the index to childCount - 1 makes this the last sibling, so it draws above the
        // other children of its parent.
        transform.SetSiblingIndex(transform.parent.childCount - 1);
    }

    private void InitItem(int itemId, int val)
    {
        var itemCfgData = StorageMgr.Instance.GetItemConfigData(itemId);
        if (itemCfgData != null)
            m_imgCurrency.sprite = ResourceCacheMgr.Instance.LoadSprite(itemCfgData.icon);
        else
            m_imgCurrency.enabled = false;

        if (val > 0)
            m_txtPrice.text = Utility.NumberToString(val);
        else
            m_txtPrice.text = "Free";

        RectTransform rt = m_imgCurrency.GetComponent<RectTransform>();
        Vector2 v = rt.anchoredPosition;
        // Item mode shifts the icon to x = -100 and hides the time row, which is the parent object
        // of the time text.
        v.x = -100;
        rt.anchoredPosition = v;
        m_txtTime.transform.parent.gameObject.SetActive(false);
    }

    private void InitTime()
    {
        RectTransform rt = m_imgCurrency.GetComponent<RectTransform>();
        Vector2 v = rt.anchoredPosition;
        // Time mode moves the icon further left to x = -300 and shows the time row, leaving room
        // for the countdown.
        v.x = -300;
        rt.anchoredPosition = v;

        var itemData = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(Farmland.Data.ItemType.Currency, (int)Farmland.Data.Currency.Diamond);
        m_imgCurrency.sprite = ResourceCacheMgr.Instance.LoadSprite(itemData.icon);

        m_txtTime.transform.parent.gameObject.SetActive(true);
    }

    public void OnBtnOK()
    {
        OKCallback();
    }

    public void OnBtnCancel()
    {
        CancelCallback();
        // Cancel also closes the dialog through UIMgr, while OK only invokes its callback.
        UIMgr.Instance.Exit();
    }

    private void UpdateTime()
    {
        m_txtTime.text = Utility.FormatTimeString(m_leftTime);
        
        int gems = UtilityDataMgr.Instance.TimeToGems(m_leftTime);
        if (gems > 0)
            m_txtPrice.text = gems.ToString();
        else
            m_txtPrice.text = "Free";

        // The decrement comes after drawing, so the first tick shows the full value, and the clamp
        // holds it at zero: a start of 2 shows 2, 1, 0, 0 and so on.
        m_leftTime--;
        if (m_leftTime < 0)
            m_leftTime = 0;
    }
}
