/*
 * Lists achievements on entry. For each entry in AchievementMgr it copies the template row into
 * the grid and resets its position, scale and rotation. It then activates the copy, names it after
 * the achievement id and fills it in. Close exits the current UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUI : BaseUI
{
    public AchievementItem m_achiItem;
    public Transform m_grid;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        InitUI();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    void InitUI()
    {
        foreach (var item in AchievementMgr.Instance.achievementDatas.Values)
        {
            AchievementItem achiItem = Instantiate(m_achiItem);
            achiItem.transform.SetParent(m_grid);
            achiItem.transform.localPosition = Vector3.zero;
            achiItem.transform.localScale = Vector3.one;
            achiItem.transform.localEulerAngles = Vector3.zero;
            achiItem.gameObject.SetActive(true);
            achiItem.name = item.m_cfgData.id.ToString();
            achiItem.InitUI(item);
        }
    }

    public void OnBtnClose()
    {
        UIMgr.Instance.Exit();
    }
}
