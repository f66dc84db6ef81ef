/*
 * Dinosaur info panel that labels the button with UI_Text_0088 and updates the activity badge
 * after each InitUI.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class DinoInfoUINormal : DinoInfoUIBase
{
    protected override void _Init()
    {
        base._Init();
        m_txtBtnContent.text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0088");
    }

    public override void InitUI(DinosaurData dino)
    {
        base.InitUI(dino);
        ShowActivity();
    }
}
