/*
 * Shows a gem-price prompt in one of two modes: skipping an order's wait through InitUI, or
 * finishing a sending convoy early through InitFinishSendUI, whose price Update recomputes every
 * frame from the remaining time. Each init removes and re-adds both button listeners, so only the
 * latest mode's buy handler runs. The label color is the affordability flag the buy handlers read:
 * red sends the player to the store, white makes the purchase through ElemeMgr. The optional
 * callback runs on cancel and after a finished send.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using Newtonsoft.Json;

public class ElemeTipUI : BaseUI
{
    public Button m_btnBuy;
    public Button m_btnCancel;
    public Text m_cnt;
    
    private int m_index;
    private bool m_needCount = false;
    private ElemeData m_data;
    private Action CallBack;
    
    /// <summary>
    /// CostToSkip fills cost even when it returns false, so an unaffordable price is still shown,
    /// in red. m_needCount is cleared so Update stops overwriting this price with a convoy price.
    /// </summary>
    public void InitUI(int index)
    {
        int cost;
        if (ElemeMgr.Instance.CostToSkip(index, out cost))
        {
            m_cnt.color = Color.white;
        }
        else
        {
            m_cnt.color = Color.red;
        }
        m_cnt.text = cost.ToString();
        
        m_index = index;
        m_btnBuy.onClick.RemoveAllListeners();
        m_btnCancel.onClick.RemoveAllListeners();
        m_btnBuy.onClick.AddListener(OnBtnBuyTime);
        m_btnCancel.onClick.AddListener(OnBtnCancel);
        m_needCount = false;
    }

    public void InitFinishSendUI(ElemeData data, int index, Action callBack)
    {
        m_index = index;
        this.m_data = data;
        // Clearing before adding keeps a callback from an earlier call from firing again alongside
        // the new one.
        this.CallBack = null;
        this.CallBack += callBack;

        int cost = Singleton<UtilityDataMgr>.Instance.TimeToGems(data.m_leftTime);

        if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, cost))
        {
            m_cnt.color = Color.white;
        }
        else
        {
            m_cnt.color = Color.red;
        }
        m_cnt.text = cost > 0 ? cost.ToString() : "Free";
        m_btnBuy.onClick.RemoveAllListeners();
        m_btnCancel.onClick.RemoveAllListeners();
        m_btnBuy.onClick.AddListener(OnBtnBuySendTime);
        m_btnCancel.onClick.AddListener(OnBtnCancel);

        m_needCount = true;
    }

    /// <summary>
    /// The price and color are refreshed each frame because m_data.m_leftTime can change while the
    /// prompt is open, which keeps the color that OnBtnBuySendTime checks current.
    /// </summary>
    private void Update()
    {
        if(m_needCount)
        {
            int cost = Singleton<UtilityDataMgr>.Instance.TimeToGems(m_data.m_leftTime);
            if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, cost))
            {
                m_cnt.color = Color.white;
            }
            else
            {
                m_cnt.color = Color.red;
            }
            m_cnt.text = cost > 0 ? cost.ToString() : "Free";
        }
    }

    private void OnBtnBuyTime()
    {
        // Red means CostToSkip reported the player short, so the dinosaur models are hidden before
        // the store opens; the prompt closes in either case.
        if(m_cnt.color == Color.red)
        {
            ElemeUI.Instance.HideDinos();
            UIMgr.Instance.OpenUI(UIResource.StoreUI);
        }
        else
        {
            ElemeMgr.Instance.SkipElemeOrder(m_index);
        }
        gameObject.SetActive(false);
    }

    private void OnBtnBuySendTime()
    {
        // Unlike the skip path, the prompt stays open when the player goes to the store, and the
        // callback runs only after the order is finished. The gem price passed on is recomputed
        // from m_leftTime at the moment of the click.
        if (m_cnt.color == Color.red)
        {
            UIMgr.Instance.OpenUI(UIResource.StoreUI);
        }
        else
        {
            ElemeMgr.Instance.FinishElemeOrder(m_index, m_data.m_leftTime, Singleton<UtilityDataMgr>.Instance.TimeToGems(m_data.m_leftTime), m_data.m_listDinos);
            gameObject.SetActive(false);
            if(CallBack != null)
            {
                CallBack();
            }
        }
    }

    private void OnBtnCancel()
    {
        gameObject.SetActive(false);
        if (CallBack != null)
        {
            CallBack();
        }
    }

    private void MessageBoxCancelCallBack()
    {
        ElemeMgr.curPreSendingIndex = m_index;
    }
}
