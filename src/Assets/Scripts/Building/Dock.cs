/*
 * A dock building whose taps lead into exploration, and which shows an egg bubble or an
 * energy-full bubble above itself. On_SimpleTap first handles any upgrade stage through the
 * level-up progress UI. Next it handles a level-0 starting building, and otherwise calls
 * OpenExploreEntry. OpenExploreEntry collects a pending egg or dinosaur first. It then requires
 * another building, fetched by id, to be above level 0. It fills ExploreMgr's map-mode list once
 * from the database and opens ExploreBoatUI. UpdateProduceUI gives the egg bubble priority over
 * the energy bubble, and DestroySelf destroys both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Farmland
{
    public class Dock : Build
    {
        /// <summary>
        /// The egg/dinosaur bubble is created lazily by UpdateProduceUI and destroyed there or in
        /// DestroySelf.
        /// </summary>
        EggUI m_eggUI;
        DockEnergyFullUI m_dockFullUI;

        /// <summary>
        /// Gate set through ShowDockFullUI. It is read only in UpdateProduceUI, so a change shows
        /// up on the next produce-UI refresh.
        /// </summary>
        bool m_showDockFullUI = true;



        /// <summary>
        /// Outside editor mode, the base build data is replaced with index 0 of the island's
        /// EXPLORE-function buildings, so that lookup must return at least one entry.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if (!SingletonMonoBehaviour<Core>.Instance.m_editorMode)
            {
                List<Data.BuildingData> dockDatas = Singleton<Data.BuildingDataMgr>.Instance.GetIslandBuildingDatasByFun(Data.BuildingFunction.EXPLORE, 1);

                m_buildData = dockDatas[0];
            }
        }

        public void ShowDockFullUI(bool show)
        {
            m_showDockFullUI = show;
        }

        public override void On_SimpleTap()
        {
            SoundMgr.instace.PlaySound(SoundType.OpenUI);
            if (buildState == BuildState.Edit)
            {
                return;
            }

            if (Utility.IsPointerOverUIObject())
            {
                return;
            }

            if (!Singleton<Farmland.Data.BuildingDataMgr>.Instance.CanClick)
            {
                return;
            }

            // The tap animation flag is set before the editor-mode return, so the animation plays
            // in editor mode too.
            if (!m_isTapAnimPlay)
            {
                m_isTapAnimPlay = true;
            }

            if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
            {
                return;
            }

            // The upgrade stages are checked in order, and each one routes to the level-up
            // progress UI and returns. The End stage matches but does nothing, so taps in that
            // stage are ignored.
            if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Start)
            {
                m_levelUpProgressUI.OnBtnStart();
                return;
            }
            else if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Upgrading)
            {
                m_levelUpProgressUI.ShowFinishLevelUpUI();
                return;
            }
            else if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Finish)
            {
                m_levelUpProgressUI.OnBtnFinish();
                return;
            }
            else if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.End)
            {

            }
            else if ( buildData.m_cfgData.init && buildData.m_rtData.m_level == 0)
            {
                // For an initial building at level 0, the code starts the level-up when the
                // building is unlocked and a progress UI exists. If only the location is unlocked,
                // it shows the building description. Otherwise it shows a localized tip.
                if(buildData.IsUnlock && m_levelUpProgressUI!=null)
                {
                    m_levelUpProgressUI.OnBtnStart();
                }
                else if(IsLocationUnlock)
                {
                    UIMgr.Instance.OpenUI(UIResource.BuildingDescUI, this);
                }
                else
                {
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0158"));
                }
            }
            else
            {
                OpenExploreEntry();
                // The analytics event is logged even when OpenExploreEntry returns false without
                // opening anything.
                AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_explore_entry_dock);
            }
        }

        //点击码头效果
        public bool OpenExploreEntry(ExploreEntryParam param = null)
        {
            // Returns true only when ExploreBoatUI was opened. A blocked click, a pending egg
            // collection or a missing requirement all return false.
            if (!Singleton<Farmland.Data.BuildingDataMgr>.Instance.CanClick)
            {
                return false;
            }

            // An egg or dinosaur waiting at this dock takes priority: it is collected instead of
            // opening exploration.
            DinoEggData eggData = DinoEggMgr.Instance.GetBuilidngEggData(m_buildData.m_rtData.m_id);
            if (buildData.DinoData != null || eggData != null)
            {
                CollectEgg();
                return false;
            }

            // Exploration needs the building with these ids to exist and be above level 0.
            // Otherwise a tip is shown and the camera focuses on that building if it exists.
            Build dockFragment = BuildingMgr.Instance.GetBuilding(1015, 1);
            if (dockFragment != null && dockFragment.buildData.m_rtData.m_level > 0)
            {
                // The map-mode list is built only while ExploreMgr's list is empty, so the
                // database query runs once and later taps reuse the cached list.
                if (ExploreMgr.Instance.MapMode.Count == 0)
                {
                    List<MapModeData> list = DataMgr.Instance.GenericSelectAll<MapModeData>(DBQueryAction.select_mapMode_all);
                    List<MapMode> mapmodes = new List<MapMode>();
                    for (int i = 0; i < list.Count; i++)
                    {
                        MapMode temp = new MapMode();
                        // Database ids are one-based while the Chart values are taken as
                        // zero-based, e.g. id 1 becomes Chart 0.
                        temp.chart = (Chart)(list[i].id - 1);
                        temp.icon = list[i].icon;
                        temp.name = list[i].name;
                        temp.unlockDockLevel = list[i].unlockDockLevel;
                        mapmodes.Add(temp);
                    }
                    // The list is sorted by ascending unlock dock level. List.Sort is unstable, so
                    // modes with equal levels may come out in any order.
                    mapmodes.Sort((x, y) =>
                    {
                        int tem = x.unlockDockLevel.CompareTo(y.unlockDockLevel);
                        return tem;
                    }
                    );
                    ExploreMgr.Instance.MapMode = mapmodes;
                }
                Singleton<UIMgr>.Instance.OpenUI(UIResource.ExploreBoatUI, this, param);
                return true;
            }
            else
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0002"));
                if (dockFragment != null)
                {
                    SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.FocusMove(dockFragment.gameObject);
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the base refresh, then chooses which bubble to show. A pending egg or dinosaur
        /// shows the egg bubble, hides the energy bubble and returns early.
        /// </summary>
        protected override void UpdateProduceUI()
        {
            base.UpdateProduceUI();
            DinoEggData eggData = DinoEggMgr.Instance.GetBuilidngEggData(m_buildData.m_rtData.m_id);
            if (buildData.DinoData != null || eggData != null)
            {
                if (this.m_eggUI == null)
                {
                    m_eggUI = EggUI.OpenUI(this);
                }
                else
                {
                    m_eggUI.InitUI(this);
                }

                if(m_dockFullUI != null)
                {
                    m_dockFullUI.SetShow(false);
                }
                return;
            }
            else
            {
                // When nothing is pending, the egg bubble is destroyed.
                if (this.m_eggUI != null)
                {
                    Destroy(this.m_eggUI.gameObject);
                }
            }

            // The energy bubble appears only at level 1 or higher, in the Start upgrade stage,
            // with the gate on, and only when DockEnergyMgr has energy data. Otherwise an existing
            // bubble is hidden.
            if(buildData.m_rtData.m_level >= 1 && buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Start && m_showDockFullUI)
            {
                DockEnergyData energyData = DockEnergyMgr.Instance.dockEnergyData;
                if (energyData != null)
                {
                    if (m_dockFullUI == null)
                    {
                        m_dockFullUI = DockEnergyFullUI.Open(this);
                    }

                    // InitUI runs on both new and existing bubbles, so the bubble shows current
                    // data after every refresh.
                    m_dockFullUI.InitUI(this);
                }
            }
            else
            {
                if(m_dockFullUI != null)
                {
                    m_dockFullUI.SetShow(false);
                }
            }


        }

        /// <summary>
        /// DockEnergyMgr is notified only after the base level-up has finished.
        /// </summary>
        public override void FinishLevelUp()
        {
            base.FinishLevelUp();

            DockEnergyMgr.Instance.DockFinishLevelUp();

        }

        protected override void DestroySelf()
        {
            base.DestroySelf();

            if(m_dockFullUI != null)
            {
                GameObject.Destroy(m_dockFullUI.gameObject);
            }
            // The energy bubble reference is cleared after destruction; the egg bubble is only
            // destroyed.
            m_dockFullUI = null;

            if(m_eggUI != null)
            {
                GameObject.Destroy(m_eggUI.gameObject);
            }
        }
    }

}
