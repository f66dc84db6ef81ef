/*
 * Dinosaur info panel that relabels the button and shows the dinosaur's explore-team master. _Init
 * makes the master node visible. InitUI looks up the master by dino id and uses the pair's Value
 * as the icon sprite and its Key as the name.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class DinoInfoUIExploreChangeDino : DinoInfoUIBase
{
    private Button m_btnSelect;
    private Transform m_master;

    protected override void _Init()
    {
        base._Init();
        m_txtBtnContent.text = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0089");
        m_master = transform.Find("dinoInfoRoot/model/master");
        m_master.gameObject.SetActive(true);
    }

    public override void InitUI(DinosaurData dino)
    {
        base.InitUI(dino);
        var masterData = Singleton<ExploreTeamMgr>.Instance.GetDinoMaster(dino.m_rtData.m_id);
        m_master.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(masterData.Value);
        m_master.Find("name").GetComponent<Text>().text = masterData.Key;
    }
}
