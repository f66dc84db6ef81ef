/*
 * Drives the panel shown before an exploration, with a layout that depends on the Chart mode given
 * to OnEnter: Common, Survival or TeamSurvival. OnEnter reads the mode. Init then finds and
 * toggles child objects and wires the go and close buttons, ShowData fills in the map, energy,
 * score and selected dinosaur, and _register subscribes to animal-data messages and the explore
 * time tick. The chart field is shared state that almost every method branches on. The go button
 * either runs the solo checks and starts exploring, or sends a team-creation request carrying the
 * isOpen visibility flag.
 */
using Farmland;
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PreBattle
{
    public class PreBattleUI : BaseUI
    {
        /// <summary>
        /// worldName and islandName both receive mapGroup.name in ShowData, whatever the mode.
        /// </summary>
        private Text worldName;
        private Text islandName;

        private List<GameObject> recordStars;

        private Text score;
        private Image mapBg;
        private Text energyConsumeLevel;
        /// <summary>
        /// Set only when OnEnter receives exactly one argument; with any other argument count it
        /// keeps its previous value, which starts as the enum's default.
        /// </summary>
        private Chart chart;

        /// <summary>
        /// stamina and refreshTime are looked up only in Init's Survival/TeamSurvival branch, so
        /// they stay null in Common mode; the methods that write to them do so only in those modes.
        /// </summary>
        private Text stamina;
        private Text refreshTime;
        /// <summary>
        /// Assigned only outside TeamSurvival, and ShowData grays it only in those same modes.
        /// </summary>
        private Image imgBtnGo;

        /// <summary>
        /// Team visibility sent with the create-team request; starts true and is changed only by
        /// the open/private buttons.
        /// </summary>
        private bool isOpen = true;

        private void Init()
        {
            // Common mode shows the plain select slot and hides the survival-only stamina and
            // requirement panels.
            if (chart == Chart.Common)
            {
                transform.Find("DinoSelect/need/select").gameObject.SetActive(true);
                transform.Find("DinoSelect/need/require").gameObject.SetActive(false);
                transform.Find("Map/stamina").gameObject.SetActive(false);
                transform.Find("Map/survivalRequest").gameObject.SetActive(false);
            }
            else if (chart == Chart.Survival || chart == Chart.TeamSurvival)
            {
                stamina = transform.Find("Map/stamina/Text").GetComponent<Text>();
                refreshTime = transform.Find("Map/survivalRequest/time").GetComponent<Text>();
                transform.Find("Map/stamina").gameObject.SetActive(true);
                transform.Find("DinoSelect/need/select").gameObject.SetActive(false);
                transform.Find("DinoSelect/need/require").gameObject.SetActive(true);
                transform.Find("Map/survivalRequest").gameObject.SetActive(true);
                // TeamSurvival reuses the survival map panels but switches the dinosaur slot back
                // to the plain select view, overriding the two lines above it.
                if (chart == Chart.TeamSurvival)
                {
                    transform.Find("DinoSelect/need/select").gameObject.SetActive(true);
                    transform.Find("DinoSelect/need/require").gameObject.SetActive(false);
                }
            }

            worldName = transform.Find("title/bg/text").GetComponent<Text>();
            islandName = transform.Find("Map/name").GetComponent<Text>();

            score = transform.Find("Record/scorebg/Value").GetComponent<Text>();
            mapBg = transform.Find("Map/Pic").GetComponent<Image>();

            // The default energy label sits under BtnGo; TeamSurvival replaces it with the one
            // under TeamCreate, so ShowData writes to whichever go button is visible.
            energyConsumeLevel = transform.Find("BtnGo/Energy").GetComponent<Text>();

            if (chart == Chart.TeamSurvival)
            {
                transform.Find("TeamCreate").gameObject.SetActive(true);
                transform.Find("BtnGo").gameObject.SetActive(false);
                // Only one of the two go buttons gets OnGoClick, and OnGoClick branches on chart
                // again to choose team creation or solo exploration.
                transform.Find("TeamCreate/BtnGo").GetComponent<Button>().onClick.AddListener(OnGoClick);
                energyConsumeLevel = transform.Find("TeamCreate/BtnGo/Energy").GetComponent<Text>();
            }
            else
            {
                transform.Find("TeamCreate").gameObject.SetActive(false);
                transform.Find("BtnGo").gameObject.SetActive(true);
                transform.Find("BtnGo").GetComponent<Button>().onClick.AddListener(OnGoClick);
                imgBtnGo = transform.Find("BtnGo").GetComponent<Image>();
            }
            transform.Find("BtnClose").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        void OnDestroy()
        {
            // Runs the same unsubscribe as OnExit, so the static OnTimeTick event does not keep
            // calling into a destroyed panel; removing a handler that is already gone is a no-op
            // for a C# event.
            _unregister();
        }

        public override void OnEnter(params object[] objs)
        {
            base.OnEnter(objs);

            // The single argument is unboxed directly to Chart, so callers must pass a Chart
            // value.
            if (objs.Length == 1)
            {
                chart = (Chart)objs[0];
            }

            // Order matters: Init must look up the child references before ShowData writes to
            // them, and the subscriptions go last so no handler runs against an unfilled panel.
            Init();
            ShowData();
            _register();
        }

        public override void OnExit()
        {
            base.OnExit();
            _unregister();
        }

        private void _register()
        {
            MsgMgr.Instance.Attach(MsgType.ExploreAnimalDataChange, new MsgMgr.OnEvent(OnExploreAnimalChange_Handler));
            // The matching -= in _unregister removes this handler because delegates built from the
            // same method and instance compare equal.
            ExploreMgr.OnTimeTick += UpdateRefreshTime;
        }

        private void _unregister()
        {
            MsgMgr.Instance.Detach(MsgType.ExploreAnimalDataChange, new MsgMgr.OnEvent(OnExploreAnimalChange_Handler));
            ExploreMgr.OnTimeTick -= UpdateRefreshTime;
        }

        void UpdateRefreshTime()
        {
            // Survival shows the world map's own refreshRemainTime, and TeamSurvival a time from
            // ConfigDataMgr; Common shows nothing, which matters because refreshTime is null
            // there.
            if (chart == Chart.Survival)
            {
                MapGroup mg = ExploreSurvivalMgr.Instance.GetMapByWorldId(ExploreMgr.Instance.CurrentWorld);
                refreshTime.text = Utility.GetTimeBySeconds(mg.refreshRemainTime, true);
            }
            else if (chart == Chart.TeamSurvival)
            {
                refreshTime.text = Utility.GetTimeBySeconds(ConfigDataMgr.Instance.GetTime(), true);
            }
        }

        private void ShowData()
        {
            int world = ExploreMgr.Instance.CurrentWorld;
            int island = ExploreMgr.Instance.CurrentIsland;
            // Opening the panel clears the red dot for the current world and island.
            RedDotMgr.Instance.Undot_Island(world, island);

            // Each mode takes its map from a different manager; the code below dereferences
            // mapGroup, so chart must be one of the three modes and the lookup must find a map.
            MapGroup mapGroup = null;
            if (chart == Chart.Common)
            {
                mapGroup = ChapterMgr.Instance.GetLevelGroup(world, island);
            }
            else if (chart == Chart.Survival)
            {
                mapGroup = ExploreSurvivalMgr.Instance.GetMapByWorldId(world);
            }
            else if (chart == Chart.TeamSurvival)
            {
                mapGroup = TribeTeamExploreMgr.Instance.GetMapByWorldId(world);
            }


            DockEnergyData dockEnergyData = DockEnergyMgr.Instance.dockEnergyData;
            // Shows map cost over current dock energy; for example, a map costing 5 with 12 stored
            // shows "5/12".
            energyConsumeLevel.text = string.Format("{0}/{1}", mapGroup.energy, dockEnergyData.CurrentEnergy);


            PlayerData playerInfo = Farmland.Data.PlayerMgr.Instance.playerInfo;
            ExploreRecord exploreRecord = playerInfo.m_exploreRecord;

            // When the player has no record for this world and island, the score shows "0".
            ScoreRecord scoreRecord = exploreRecord.FindScoreRecord(world, island);
            if (scoreRecord != null)
            {
                score.text = scoreRecord.m_score.ToString();

            }
            else
            {
                score.text = "0";
            }

            mapBg.sprite = ResourceCacheMgr.Instance.LoadSprite(mapGroup.previewPic);
            // With a dinosaur chosen, its card replaces the "need" prompt and the go button is
            // enabled; with none, the button is made non-interactable (TeamSurvival) or grayed
            // (other modes).
            if (ExploreMgr.Instance.CurrentDinosaurData != null)
            {

                transform.Find("DinoSelect/need").gameObject.SetActive(false);
                var dino = transform.Find("DinoSelect/dino");
                dino.gameObject.SetActive(true);
                dino.Find("dinoHead").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(ExploreMgr.Instance.CurrentDinosaurData.m_cfgData.iconAdult);
                dino.Find("dinoName").GetComponent<Text>().text = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_strNickName;
                dino.Find("dinolevel/dinolevel").GetComponent<Text>().text = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_level.ToString();
                // The sprite path is "UI/Texture/" followed by the Gender enum's name.
                dino.Find("dinoGender").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite("UI/Texture/" + (Farmland.Data.Gender)ExploreMgr.Instance.CurrentDinosaurData.m_cfgData.gender);
                dino.Find("dinoloadbg/Text").GetComponent<Text>().text = ExploreMgr.Instance.CurrentDinosaurData.load.ToString();
                var tag = dino.Find("tags");
                int i;
                // Tag icons fill the first children of "tags" in order and the next loop hides the
                // rest; for example, 2 tags with 4 children shows children 0–1 and hides 2–3.
                for (i = 0; i < ExploreMgr.Instance.CurrentDinosaurData.m_cfgData.tag.Count; i++)
                {
                    tag.GetChild(i).gameObject.SetActive(true);
                    tag.GetChild(i).GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + (DinoTag)ExploreMgr.Instance.CurrentDinosaurData.m_cfgData.tag[i]);
                }
                for (; i < tag.childCount; i++)
                {
                    tag.GetChild(i).gameObject.SetActive(false);
                }
                if (chart == Chart.TeamSurvival)
                {
                    transform.Find("TeamCreate/BtnGo").GetComponent<Button>().interactable = true;
                }
                else
                {
                    Utility.SetGray(imgBtnGo, false);
                }

            }
            else
            {
                if (chart == Chart.TeamSurvival)
                {
                    transform.Find("TeamCreate/BtnGo").GetComponent<Button>().interactable = false;
                }
                else
                {
                    Utility.SetGray(imgBtnGo, true);
                }
            }

            if (chart == Chart.Common)
            {
                // Listeners are cleared before adding, so the repeated ShowData calls triggered by
                // data-change messages leave a single handler.
                Button selectButton = transform.Find("DinoSelect/need/select/select").GetComponent<Button>();
                selectButton.onClick.RemoveAllListeners();
                selectButton.onClick.AddListener(OnSelectClick);
                worldName.text = mapGroup.name;
                islandName.text = mapGroup.name;
            }
            else if (chart == Chart.Survival)
            {
                islandName.text = mapGroup.name;
                worldName.text = mapGroup.name;
                MapGroup mpo = ExploreSurvivalMgr.Instance.GetMapByWorldId(ExploreMgr.Instance.CurrentWorld);
                // The stamina penalty comes from the MapLevelData row for the map's difficulty
                // level and is shown as "-N%".
                MapLevelData mapLevelData = DataMgr.Instance.GenericSelect<MapLevelData>(DBQueryAction.select_mapLevel, mpo.difficultyLevel.ToString());
                stamina.text = "-" + mapLevelData.staminaConsumptionAdd.ToString() + "%";
                var require = transform.Find("DinoSelect/need/require");
                var req = transform.Find("Map/survivalRequest/tags");

                int i;
                // require holds two children per tag: the even child i*2 is switched on and the
                // odd child i*2+1 gets the icon. req is filled in reverse, so with 3 tags, req
                // children 2, 1 and 0 receive tags 0, 1 and 2.
                for (i = 0; i < mapGroup.tags.Count; i++)
                {
                    require.GetChild(i * 2).gameObject.SetActive(true);
                    require.GetChild(i * 2 + 1).GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + (DinoTag)mapGroup.tags[i]);
                    req.GetChild(mapGroup.tags.Count - i - 1).GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + (DinoTag)mapGroup.tags[i]);
                }
                // Hides the req children from index tags.Count onward.
                for (int j = i; j < req.childCount; j++)
                {
                    req.GetChild(j).gameObject.SetActive(false);
                }
                // Converts the tag count into a child index in require and hides the leftover pair
                // children, but always leaves the last two children alone, since "select" is found
                // among them below. For example, 2 tags with 8 children hides 4–5 and keeps 6–7.
                i = i * 2;
                for (; i < require.childCount - 2; i++)
                {
                    require.GetChild(i).gameObject.SetActive(false);
                }
                var button = require.Find("select").GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(OnSelectClick);
            }
            else if (chart == Chart.TeamSurvival)
            {
                islandName.text = mapGroup.name;
                worldName.text = mapGroup.name;
                var req = transform.Find("Map/survivalRequest/tags");

                int i;
                for (i = 0; i < mapGroup.tags.Count; i++)
                {
                    // Same reverse fill as in Survival; team mode has no require panel to fill.
                    req.GetChild(mapGroup.tags.Count - i - 1).GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + (DinoTag)mapGroup.tags[i]);
                }
                for (; i < req.childCount; i++)
                {
                    req.GetChild(i).gameObject.SetActive(false);
                }

                // The open/private buttons switch isOpen and play the matching animator trigger.
                var button = transform.Find("TeamCreate/status/open").GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(OnBtnOpenClick);

                var ppbutton = transform.Find("TeamCreate/status/private").GetComponent<Button>();
                ppbutton.onClick.RemoveAllListeners();
                ppbutton.onClick.AddListener(OnBtnPrivateClick);

                Button selectButton = transform.Find("DinoSelect/need/select/select").GetComponent<Button>();
                selectButton.onClick.RemoveAllListeners();
                selectButton.onClick.AddListener(OnSelectClick);
            }

        }

        private void OnBeginExplore()
        {

            // lg is resolved only for Common and Survival; OnGoClick sends TeamSurvival to
            // CreateExploreTeam, so that mode never reaches this method.
            MapGroup lg = null;
            if (chart == Chart.Common)
            {
                lg = ChapterMgr.Instance.GetLevelGroup(ExploreMgr.Instance.CurrentWorld, ExploreMgr.Instance.CurrentIsland);
            }
            else if (chart == Chart.Survival)
            {
                lg = ExploreSurvivalMgr.Instance.GetMapByWorldId(ExploreMgr.Instance.CurrentWorld);
            }

            DockEnergyData dockEnergyData = DockEnergyMgr.Instance.dockEnergyData;
            // The checks run in order: no dinosaur returns silently, then a baby, a busy or an
            // inactive dinosaur, then too little energy; each failure shows a localized tip and
            // stops before anything is consumed.
            if (ExploreMgr.Instance.CurrentDinosaurData == null)
            {
                return;
            }
            if (ExploreMgr.Instance.CurrentDinosaurData.m_growthStage == Farmland.Data.GrowthStage.Baby)
            {
                UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0001"));

                return;
            }
            if (!ExploreMgr.Instance.CurrentDinosaurData.IsFree)
            {
                UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0011"));

                return;
            }
            if (!ExploreMgr.Instance.CurrentDinosaurData.IsActive)
            {
                UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0059"));
                return;
            }
            if (dockEnergyData.CurrentEnergy < lg.energy)
            {
                UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0058"));

                return;
            }

            // Energy is charged, and reported to analytics, from the map chosen above, before
            // _checkFirstTimeExplore may swap lg.
            DockEnergyMgr.Instance.ConsumeDockEnergy(lg.energy);

            ExploreMgr.Instance.CurrentDinosaurData.SetAnimalStatus(Farmland.Data.AnimalStatus.Explore);

            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.explore_start, AnalyticsMgr.GetParam("dino", ExploreMgr.Instance.CurrentDinosaurData.m_cfgData.id, "cost", lg.energy));

            // Passed by ref so the helper can replace lg with a first-time map.
            _checkFirstTimeExplore(ref lg);

            UIMgr.Instance.Exit();
            UIMgr.Instance.Exit();

            SoundMgr.instace.PlaySound(SoundType.ClickExplore);

            // Set after the possible first-time swap, so exploration runs on the replacement map
            // when there is one.
            ExploreMgr.Instance.CurLevelGroup = lg;
            Core.Instance.StartExplore();
        }

        private void _checkFirstTimeExplore(ref MapGroup lg)
        {
            PlayerData playerInfo = Farmland.Data.PlayerMgr.Instance.playerInfo;
            ExploreRecord exploreRecord = playerInfo.m_exploreRecord;

            ScoreRecord scoreRecord = exploreRecord.FindScoreRecord(ExploreMgr.Instance.CurrentWorld, ExploreMgr.Instance.CurrentIsland);
            // Only when there is no score record is the first-time map queried by world and
            // worldIndex; if the query returns null, lg stays as it was.
            if (scoreRecord == null)
            {
                MapGroupData mapgroup = DataMgr.Instance.GenericSelect<MapGroupData>(DBQueryAction.select_sp_get_first_time_map, lg.world.ToString(), lg.worldIndex.ToString());
                if (mapgroup != null)
                {
                    MapGroup t_lg = ChapterMgr.Instance.ChangeToMapGroup(mapgroup);
                    lg = t_lg;
                }
            }
        }

        /// 创建探险队
        private void CreateExploreTeam()
        {
            // Sends the current isOpen, the selected dinosaur's runtime id and the map's tid, then
            // charges the map's energy and opens the tribe UI on its MyRequest tab.
            MapGroup mapGroup = TribeTeamExploreMgr.Instance.GetMapByWorldId(ExploreMgr.Instance.CurrentWorld);
            TribeTeamExploreMgr.Instance.SendCreateTeam(isOpen, ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_id, mapGroup.tid);

            DockEnergyMgr.Instance.ConsumeDockEnergy(mapGroup.energy);
            UIMgr.Instance.Exit();
            UIMgr.Instance.Exit();
            UIMgr.Instance.Exit(UIResource.MainUI);
            UIMgr.Instance.OpenUI(UIResource.TribeUI, TribeTab.MyRequest);
        }

        ///前往按钮
        private void OnGoClick()
        {
            // This null check covers both paths, so CreateExploreTeam can dereference
            // CurrentDinosaurData.
            if (ExploreMgr.Instance.CurrentDinosaurData == null)
            {
                UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0107"));
                return;
            }
            if (chart == Chart.TeamSurvival)
            {
                //创建探险队
                CreateExploreTeam();
            }
            else
            {
                OnBeginExplore();
            }
        }

        ///关闭当前界面
        private void OnCloseClick()
        {
            // Closing clears the chosen dinosaur, so the next time the panel opens it starts with
            // no selection.
            ExploreMgr.Instance.CurrentDinosaurData = null;
            UIMgr.Instance.Exit();
        }

        public void OnSelectClick()
        {
            // Common mode keeps the default Explore list type.
            DinoListType type = DinoListType.Explore;
            if (chart == Chart.Survival)
            {
                type = DinoListType.SurvivalExplore;
            }
            else if (chart == Chart.TeamSurvival)
            {
                type = DinoListType.TeamExplore;
            }
            UIMgr.Instance.OpenUI(UIResource.DinoListUI, SelectExploreDinoCallback, null, type);
        }

        private void SelectExploreDinoCallback()
        {
            // Copies the list's current pick into ExploreMgr and then closes the list UI.
            ExploreMgr.Instance.CurrentDinosaurData = DinoListDataMgr.Instance.CurrentDinoData;
            UIMgr.Instance.Exit();
        }

        /// 队伍公开状态
        private void OnBtnOpenClick()
        {
            // Clicking the state that is already active does nothing, so the animator trigger
            // fires only on a real change.
            if (isOpen)
            {
                return;
            }
            transform.Find("TeamCreate/status").GetComponent<Animator>().SetTrigger("open");
            isOpen = true;
        }

        /// 队伍隐身状态
        private void OnBtnPrivateClick()
        {
            if (!isOpen)
            {
                return;
            }
            transform.Find("TeamCreate/status").GetComponent<Animator>().SetTrigger("private");
            isOpen = false;
        }

        void OnExploreAnimalChange_Handler(params object[] param)
        {
            // Refreshes only while a dinosaur is selected; the message parameters are ignored.
            if (ExploreMgr.Instance.CurrentDinosaurData != null)
            {
                ShowData();
            }
        }
    }
}
