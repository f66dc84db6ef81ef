using Farmland.Data;
using UnityEngine;

/// <summary>
/// Create-tribe tab. On open it sends ChangeTab with 1, sets a localized tip and shows and starts
/// TribeCreateUI. Hide reverses this, and the name-taken result goes to CheckRepeat.
/// </summary>
public class TribeTabItemCreate : TribeTabItem
{
    public TribeCreateUI m_createUI;

    public override void InitUI()
    {
        base.InitUI();
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.ChangeTab, 1);

        m_tip = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0223"); ;
        m_createUI.gameObject.SetActive(true);
        m_createUI.InitUI();
    }

    public override void Hide()
    {
        base.Hide();
        m_createUI.Hide();
        m_createUI.gameObject.SetActive(false);
    }

    public override void CheckRepeat(bool isRepeat)
    {
        m_createUI.GetComponent<TribeCreateUI>().CheckRepeat(isRepeat);
    }
}
