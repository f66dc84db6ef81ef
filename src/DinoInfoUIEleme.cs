/*
 * Dinosaur info panel that, after the base lookups, only relabels the action button with string
 * UI_Text_0089.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class DinoInfoUIEleme : DinoInfoUIBase
{
    private Button m_btnSelect;

    protected override void _Init()
    {
        base._Init();
        m_txtBtnContent.text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0089");
    }
}
