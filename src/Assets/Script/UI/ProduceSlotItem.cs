/*
 * Displays one production slot. InitUI stores the task and its owning ProduceUI, then sets the
 * lock, timer, price, product icon and finish visuals from the task's status. While the task is
 * producing, Update refreshes the countdown and the gem price each frame. Clicks are routed by
 * status: free slots ignore them, locked slots show a tip for their index, finished slots collect,
 * and producing slots ask ProduceUI to finish early.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland;

public class ProduceSlotItem : MonoBehaviour {

	//剩余时常
	public Text m_txtTime;
	//价格
	public Text m_txtCurrency;
	//生产的资源
	public Image m_imgProduction;
    //加锁图标
    public Image m_imgLock;
    //解锁图标
    public Image m_imgUnlock;
	//完成状态
	public Image m_imgFinish;

	//完成动画组件
    private Animator m_animProduction;
    //图标动画组件
    private Animator m_animator;

    private ProduceUI m_produceUI;
    private ProduceTaskData m_produceData;

    /// <summary>
    /// Read-only access to the bound task.
    /// </summary>
    public ProduceTaskData produceData { get { return m_produceData; } }

    /// <summary>
    /// Must run before Update or any click, since both read m_produceData.
    /// </summary>
    public void InitUI( ProduceTaskData pData, ProduceUI produceUI)
    {
        m_produceData = pData;
        m_produceUI = produceUI;
        m_animProduction = m_imgProduction.GetComponent<Animator>();
        bool unlock = pData.m_produceStatus != ProduceStatus.Lock;
        m_imgLock.gameObject.SetActive(!unlock);
        m_imgUnlock.gameObject.SetActive(unlock);
        m_txtTime.gameObject.SetActive(pData.m_produceStatus == ProduceStatus.Producing);
        m_imgProduction.gameObject.SetActive(pData.m_produceStatus == ProduceStatus.Producing || pData.m_produceStatus == ProduceStatus.Finish);
        // The finish animation plays only in the Finish state.
        m_animProduction.enabled = pData.m_produceStatus == ProduceStatus.Finish;
        m_imgFinish.gameObject.SetActive(pData.m_produceStatus == ProduceStatus.Finish);
        // The price label's parent is shown only while producing.
        m_txtCurrency.transform.parent.gameObject.SetActive(pData.m_produceStatus == ProduceStatus.Producing);
        if ((pData.m_produceStatus == ProduceStatus.Finish || pData.m_produceStatus == ProduceStatus.Producing))
        {
            // 设置资源；
            ResourceConfigData rcd = ResourceMgr.Instance.GetResourceConfigData(pData.m_resourceId);
            m_imgProduction.sprite = ResourceCacheMgr.Instance.LoadSprite(rcd.icon);
        }
    }

    public void OnClickCurrency()
    {
        m_produceUI.FinishProduceTask(this);
    }

    public void OnClick()
    {
        if (m_produceData.m_produceStatus == ProduceStatus.Free)
        {
            return;
        }
        else if (m_produceData.m_produceStatus == ProduceStatus.Lock)
        {
            // The slot's GameObject name must parse as an integer index; a non-numeric name makes
            // int.Parse throw.
            int index = int.Parse(this.name);
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, string.Format(LocalizationMgr.Instance.GetString("UI_Text_0020"), GetLockLevelByIndex(index)));
            return;
        }
        else if (m_produceData.m_produceStatus == ProduceStatus.Finish)
        {
            m_produceUI.CollectProduction(m_produceData);
        }
        else
        {
            OnClickCurrency();
        }
    }

    private int GetLockLevelByIndex(int index)
    {
        // Indexes 1–4 map to fixed values and any other index returns 0; for example, slot "3"
        // formats 25 into the tip.
        int result = 0;
        switch (index)
        {
            case 1:
                result = 20;
                break;
            case 2:
                result = 22;
                break;
            case 3:
                result = 25;
                break;
            case 4:
                result = 30;
                break;
        }
        return result;
    }

    private void UpdatePrice()
    {
        int price = 0;
        if (m_produceData.m_leftTime > 0)
        {
            float needGems = UtilityDataMgr.Instance.TimeToGems(m_produceData.m_leftTime);
            // Truncating cast with a floor of 1: time worth 0.4 gems still costs 1, and only zero
            // remaining time shows "Free".
            price = (int)(needGems);
            if (price == 0)
                price = 1;
        }
        if (price == 0)
        {
            m_txtCurrency.text = "Free";
        }
        else
        {
            m_txtCurrency.text = price.ToString();
        }

    }

    private void Update()
    {
        if (m_produceData.m_produceStatus == ProduceStatus.Producing)
        {
            m_txtTime.text = Utility.GetTimeBySeconds(m_produceData.m_leftTime, true);
            UpdatePrice();
        }      
    }

    public void SetAnimEnable(bool enable)
    {
        if(m_animator== null)
        {
            // The Animator is fetched on the first call and cached.
            m_animator = GetComponent<Animator>();
        }
        m_animator.enabled = enable;
    }
}
