/*
 * Shows which dinosaur guards a building and lets the player assign or release it. Init stores the
 * building and a callback, then UpdateGuardingDino shows either the add button or the guard's
 * icon. It fills the stone row with talent stones whose effects name this building's config id,
 * and greys the widget below the unlock level. OnBtnDino either opens the dino list, whose pick
 * SelectDinoToGuard records locally, sends to the server and reports through the callback, or
 * cancels the current guard and redraws.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class DinoGuardBuilidngUI : MonoBehaviour
{
    public Image m_imgDino;
    public GameObject m_addDino;
    public GameObject m_stoneRoot;
    public Color m_clrEnable;
    public Color m_clrDisable;
    public Text m_txtDesp;

    private Build m_build;
    /// <summary>
    /// Invoked with the building after a guard is picked from the dino list.
    /// </summary>
    private System.Action<Build> m_selectDinoCallback;

    public void Init(Build build, System.Action<Build> callback)
    {
        m_build = build;
        m_selectDinoCallback = callback;
        UpdateGuardingDino();
    }

    private void UpdateGuardingDino()
    {
        // The add button and the icon plus stone row are shown exclusively, depending on whether a
        // guard is set.
        m_addDino.SetActive(m_build.buildData.m_rtData.guardingDinoData == null);
        m_imgDino.gameObject.SetActive(m_build.buildData.m_rtData.guardingDinoData != null);
        m_stoneRoot.SetActive(m_build.buildData.m_rtData.guardingDinoData != null);

        if (m_build.buildData.m_rtData.guardingDinoData != null)
        {
            var dinoData = m_build.buildData.m_rtData.guardingDinoData;
            m_imgDino.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(dinoData.Icon);

            // cnt counts shown stones and is also the next stone-root child to fill, so matches
            // pack from child 0. A stone with several matching effects takes several children: two
            // stones with one and two matches fill children 0, 1 and 2. The root needs at least as
            // many children as matches.
            int cnt = 0;
            if(dinoData.m_rtData.m_talentSlot != null && dinoData.m_rtData.m_talentSlot.Count > 0)
            {
                for (int i = 0; i < dinoData.m_rtData.m_talentSlot.Count; i++)
                {
                    if (dinoData.m_rtData.m_talentSlot[i].stoneData != null)
                    {
                        var stoneData = dinoData.m_rtData.m_talentSlot[i].stoneData;
                        for (int j = 0; j < stoneData.m_cfgData.effectID.Count; j++)
                        {
                            var effectData = Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(stoneData.m_cfgData.effectID[j]);
                            // Only effectPara[0] is compared, against the building's config id.
                            if(effectData.effectPara[0] == m_build.buildData.m_cfgData.id)
                            {
                                var trans = m_stoneRoot.transform.GetChild(cnt).gameObject;
                                trans.SetActive(true);
                                var img = trans.transform.GetChild(0).GetComponent<Image>();
                                img.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(dinoData.m_rtData.m_talentSlot[i].stoneData.m_cfgData.icon);
                                cnt++;
                            }
                        }
                    }
                }
            }

            // Hides every child past the ones just filled.
            for (int i = cnt; i < m_stoneRoot.transform.childCount; i++)
            {
                m_stoneRoot.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        // The unlock level comes from the first upgrade entry for type 1009 at level 1, so that
        // list must not be empty.
        var dinoGuardDatas = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeDatasByTypeAndLevel(1009, 1);
        if (PlayerMgr.Instance.playerInfo.m_level < dinoGuardDatas[0].unlockLevel)
        {
            Utility.SetGrayAll(transform, true);
            m_txtDesp.color = m_clrDisable;
        }
        else
        {
            Utility.SetGrayAll(transform, false);
            m_txtDesp.color = m_clrEnable;
        }
    }

    public void OnBtnDino()
    {
        var dinoGuardDatas = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeDatasByTypeAndLevel(1009, 1);
        // Below the unlock level, the button only shows a tip and does nothing else.
        if (PlayerMgr.Instance.playerInfo.m_level < dinoGuardDatas[0].unlockLevel)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0165"));
            return;
        }

        if (m_build.buildData.m_rtData.guardingDinoData == null)
        {
            // Closes the current UI before opening the dino list in building-guard mode, with
            // SelectDinoToGuard as its callback.
            Singleton<UIMgr>.Instance.Exit();
            Singleton<UIMgr>.Instance.OpenUI(UIResource.DinoListUI, SelectDinoToGuard, null, DinoListType.BuildingGuard, m_build.buildData);
        }
        else
        {
            // Sends the cancel, updates local data and redraws at once, without waiting for a
            // server reply.
            Singleton<NetworkingInterface>.Instance.SendDinoCancelGuard(m_build.buildData.m_rtData.guardingDinoData.m_rtData.m_id);
            Singleton<DinosaurDataMgr>.Instance.CancelDinoGuardBuilding(m_build.buildData.m_rtData.guardingDinoData, m_build.buildData);
            UpdateGuardingDino();
        }
    }

    private void SelectDinoToGuard()
    {
        // Reads the dino chosen in the list, so it must run while that selection is still set.
        var dinoData = Singleton<DinoListDataMgr>.Instance.CurrentDinoData;
        Singleton<DinosaurDataMgr>.Instance.DinoGuardBuilding(dinoData, m_build.buildData);
        Singleton<NetworkingInterface>.Instance.SendDinoGuard(dinoData.m_rtData.m_id, m_build.buildData.m_rtData.m_id);

        Singleton<UIMgr>.Instance.Exit();
        if (m_selectDinoCallback != null)
        {
            m_selectDinoCallback(m_build);
        }
    }

    private void CancelDinoGuardBuilding()
    {
        // Cancels the guard for the dino selected in the dino list, whereas OnBtnDino cancels the
        // building's own guard.
        var dinoData = Singleton<DinoListDataMgr>.Instance.CurrentDinoData;
        Singleton<DinosaurDataMgr>.Instance.CancelDinoGuardBuilding(dinoData, m_build.buildData);
        Singleton<NetworkingInterface>.Instance.SendDinoCancelGuard(dinoData.m_rtData.m_id);
        UpdateGuardingDino();
    }
}
