/*
 * The daily mission screen: on entering it builds the milestone reward bar first and then the
 * mission list, and its close button exits through UIMgr.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionUI : BaseUI {

    public DailyMissionRewardUI m_rewardUI;
    public DailyMissionListUI m_listUI;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        InitUI();
    }
    public override void OnExit()
    {
        base.OnExit();
    }

    private void InitUI()
    {
        m_rewardUI.InitUI();
        m_listUI.InitUI();
    }
   

    public void OnBtnClose()
    {
        UIMgr.Instance.Exit();
    }
}
