/*
 * Shows the unlock level and advance-unlock cost of the LockArea passed as the first OnEnter
 * argument. OK closes the window; Unlock closes it and then calls PreUnlockArea on that area.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class AreaDescUI : BaseUI
{
    public Text m_txtUnlock;
    public Text m_txtPrice;
    LockArea m_area;

    public override void OnEnter( params object[] objs )
    {
        base.OnEnter( objs );
        InitUI( objs[0] as LockArea );
    }

    void InitUI( LockArea lockArea )
    {
        m_area = lockArea;
        m_txtUnlock.text = "Unlock at level " + m_area.ConfigData.unlockLevel;
        m_txtPrice.text = (m_area.ConfigData.aheadCost.Value).ToString();
    }

    public void OnBtnOK()
    {
        UIMgr.Instance.Exit();
    }

    public void OnBtnUnlock()
    {
        UIMgr.Instance.Exit();
        m_area.PreUnlockArea();
    }
}
