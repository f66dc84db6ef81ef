/*
 * Notice that shows a building's name and current upgrade icon, taking the Build from objs[0];
 * unlike the upgrade dialogs it has no callbacks, and OK only exits the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;

public class BuildingMaxLevelUpUI : BaseUI
{
    public Image m_imgBuilding;
    public Text m_txtTitle;

    private Build m_build;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        InitUI(objs[0] as Build);
    }

    private void InitUI(Build bld)
    {
        m_build = bld;
        m_txtTitle.text = bld.buildData.m_cfgData.name;
        string strIcon = m_build.buildData.m_upgradeData.icon;
        m_imgBuilding.sprite = ResourceCacheMgr.Instance.LoadSprite(strIcon);
    }

    public void OnBtnOK()
    {
        Singleton<UIMgr>.Instance.Exit();
    }
}
