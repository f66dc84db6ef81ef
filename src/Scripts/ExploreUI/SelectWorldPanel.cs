/*
 * Drives the explore screen for choosing a world and an island. It uses a horizontally paged strip
 * of world backgrounds under the parent ExploreEntryUI, a row of world icons, mode tags, island
 * buttons and an energy bar. Awake and OnEnable each start a coroutine that polls until the entry
 * has a chart: WaitToAwake sets up the title and island widgets for that chart, and WaitToEnable
 * rebuilds the strip and icons, then calls ShowSelectedWorld for ExploreMgr.Instance.CurrentWorld.
 * Picking a world by icon click or by drag-snap writes the global world id (chart value times
 * MaxWorldNum plus 1-based position) into ExploreMgr.Instance.CurrentWorld, moves the highlight
 * and refills the islands through _ShowAllIslandCo. Switching tags resets CurrentWorld to 0 and
 * reruns both setup coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Farmland;
using Farmland.Data;

public class SelectWorldPanel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Maps a 1-based tag slot number to the slot's GameObject and the chart it currently shows.
    /// Entries start as Chart.None, and InitTags and SwitchTag rewrite them.
    /// </summary>
    private Dictionary<int, KeyValuePair<GameObject, Chart> > m_tags = new Dictionary<int, KeyValuePair<GameObject, Chart> >();
    public Sprite m_starFull;
    public Sprite m_starEmpty;
    public Sprite m_islandLocked;
    /// <summary>
    /// Prefab cloned under each Common island whose first level group has a dino icon and is not
    /// yet completed.
    /// </summary>
    public GameObject m_levelDino;
    public Color m_selectedWorldColor;

    private ExploreEntryUI m_entry;
    /// <summary>
    /// Holds the global id of the previously highlighted world, not a list position, so its outline
    /// and tint can be cleared before the new world is highlighted.
    /// </summary>
    private int m_curSelectedWorldIdx;
    /// <summary>
    /// Assigned in WaitToAwake only for the two survival charts, which is why UpdateTime checks it
    /// for null.
    /// </summary>
    private Text m_time;
    private Image m_modeBG;
    private Image m_modeTitleBG;

    /// <summary>
    /// Blocks the panel while loading. It is shown on Awake and on chart switches, and hidden once
    /// the islands for the chart are populated.
    /// </summary>
    private GameObject m_mask;
    /// <summary>
    /// Count of unlocked worlds in the current chart. OnDrag keeps the strip within the first
    /// m_unlockNum pages.
    /// </summary>
    private int m_unlockNum = 0;
    /// <summary>
    /// Pixel distance between adjacent pages of the background strip. Page p sits at anchored x =
    /// -p * m_dragLength.
    /// </summary>
    private int m_dragLength = 0;
    private Slider energyProgress;
    private Text energyText;
    private GameObject m_tips;
    private Text m_fullyTip;
    private Text m_nextTip;
    /// <summary>
    /// Cached in OnBeginDrag so OnDrag does not repeat the hierarchy lookup on every event.
    /// </summary>
    private RectTransform m_content;
    private Transform m_worldIconContent;

    /// <summary>
    /// Negating CompareTo gives descending unlockDockLevel, e.g. levels 1, 5, 10 sort as 10, 5, 1.
    /// </summary>
    private static System.Comparison<MapMode> s_modeComparison = delegate (MapMode x, MapMode y) {
        int val = x.unlockDockLevel.CompareTo(y.unlockDockLevel);
        return -val;
    };

    private void Awake()
    {
        // Shown at once so taps are blocked until the chart-dependent setup coroutines finish.
        m_mask = transform.Find("mask").gameObject;
        m_mask.SetActive(true);
        // The panel must be a direct child of an ExploreEntryUI. All chart checks read through
        // this reference.
        m_entry = transform.parent.GetComponent<ExploreEntryUI>();
        m_modeBG = m_entry.transform.Find("bg/Image").GetComponent<Image>();
        this.energyProgress = base.transform.Find("energy/progress").GetComponent<Slider>();
        this.energyText = base.transform.Find("energy/num").GetComponent<Text>();
        Button component = base.transform.Find("energy/Add").GetComponent<Button>();
        // Clearing runtime listeners first leaves BuyEnergy as the only code-added handler on the
        // Add button.
        component.onClick.RemoveAllListeners();
        component.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BuyEnergy));
        this.m_tips = base.transform.Find("energy/tips").gameObject;
        this.m_fullyTip = base.transform.Find("energy/tips/fullyTime").GetComponent<Text>();
        this.m_nextTip = base.transform.Find("energy/tips/nextTime").GetComponent<Text>();
        // Clicking the energy bar toggles the recovery tips, and clicking the panel itself
        // (component3) hides them.
        Button component2 = base.transform.Find("energy").GetComponent<Button>();
        component2.onClick.RemoveAllListeners();
        component2.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnShowTipsClick));
        Button component3 = base.transform.GetComponent<Button>();
        component3.onClick.RemoveAllListeners();
        component3.onClick.AddListener(new UnityEngine.Events.UnityAction(this.HideTips));

        m_worldIconContent = transform.Find("panel/viewport/content");
        Transform tagsTrans  = transform.Find("tags");
        // Tag slots are keyed 1..childCount in child order. InitTags fills them starting from key
        // 1.
        for (int i = 0; i < tagsTrans.childCount; i++)
        {
            m_tags.Add(i+1, new KeyValuePair<GameObject, Chart>(tagsTrans.GetChild(i).gameObject, Chart.None));
            Button btn = tagsTrans.GetChild(i).GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            // btn is declared inside the loop, so each closure captures its own button and reports
            // its own tag.
            btn.onClick.AddListener(() => {
                OnSelectChart(btn.gameObject);
            });
        }

        // The chart may still be Chart.None during Awake, so chart-dependent setup is deferred to
        // a coroutine.
        StartCoroutine(WaitToAwake());
    }

    /// <summary>
    /// Polls once per frame until the entry has a chart, then switches between the multi-island
    /// group (Common) and the single island_go button (both survival charts). It also picks title
    /// widgets and sprites from the MapMode entry for that chart and finally mirrors the chart into
    /// ExploreMgr. OnSelectChart reruns it after a switch, so every branch sets both sides of each
    /// visibility toggle.
    /// </summary>
    IEnumerator WaitToAwake()
    {
        while(m_entry.GetChart() == Chart.None)
        {
            yield return null;
        }

        switch (m_entry.GetChart())
        { 
        case Chart.Common:
        {
            Transform island_group = transform.Find("island_group");
            island_group.gameObject.SetActive(true);
            transform.Find("island_go").gameObject.SetActive(false);
            for (int i=0; i<island_group.childCount; i++)
            {
                // Declared per iteration so each island button's closure passes its own GameObject
                // to OnSelectIsland.
                Button btn = island_group.GetChild(i).GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(()=>{
                    OnSelectIsland(btn.gameObject);
                });
            }
            transform.Find("title/bg").gameObject.SetActive(true);
            transform.Find("title/bgsurvival").gameObject.SetActive(false);
            transform.Find("title/desc").gameObject.SetActive(true);
            transform.Find("title/descsurvival").gameObject.SetActive(false);
            transform.Find("title/DescTeamSurvival").gameObject.SetActive(false);
            // The mode background lives on the entry, while the title background lives on this
            // panel. Both sprites come from the chart's MapMode entry.
            m_modeBG.sprite = ResourceCacheMgr.Instance.LoadSprite(ExploreMgr.Instance.GetMapMode(Chart.Common).modeBG);
            m_modeTitleBG = transform.Find("title/bg").GetComponent<Image>();
            m_modeTitleBG.sprite = ResourceCacheMgr.Instance.LoadSprite(ExploreMgr.Instance.GetMapMode(Chart.Common).modeTitleBG);
        }
            break;
        case Chart.Survival:
        case Chart.TeamSurvival:
        {
            transform.Find("title/bg").gameObject.SetActive(false);
            transform.Find("title/bgsurvival").gameObject.SetActive(true);
            transform.Find("title/desc").gameObject.SetActive(false);
            m_modeTitleBG = transform.Find("title/bgsurvival").GetComponent<Image>();
            Transform island_go = transform.Find("island_go");
            island_go.gameObject.SetActive(true);
            transform.Find("island_group").gameObject.SetActive(false);

            // island_go is shared by Survival and TeamSurvival, so old listeners are removed
            // before the handler for the current chart is bound.
            Button btn = island_go.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            if (m_entry.GetChart() == Chart.Survival)
            {
                btn.onClick.AddListener(OnSelectSurvivalIsland);
                m_modeBG.sprite = ResourceCacheMgr.Instance.LoadSprite(ExploreMgr.Instance.GetMapMode(Chart.Survival).modeBG);
                m_modeTitleBG.sprite = ResourceCacheMgr.Instance.LoadSprite(ExploreMgr.Instance.GetMapMode(Chart.Survival).modeTitleBG);
            }
            else
            {
                btn.onClick.AddListener(OnSelectTeamIsland);
                m_modeBG.sprite = ResourceCacheMgr.Instance.LoadSprite(ExploreMgr.Instance.GetMapMode(Chart.TeamSurvival).modeBG);
                m_modeTitleBG.sprite = ResourceCacheMgr.Instance.LoadSprite(ExploreMgr.Instance.GetMapMode(Chart.TeamSurvival).modeTitleBG);
            }
            
            if (m_entry.GetChart() == Chart.Survival)
            {
                transform.Find("title/DescTeamSurvival").gameObject.SetActive(false);
                transform.Find("title/descsurvival").gameObject.SetActive(true);
                // m_time is pointed at the countdown text of the active survival variant.
                // UpdateTime writes to it every tick.
                m_time = transform.Find("title/descsurvival/timebg/Text").GetComponent<Text>();
            }
            else
            {
                transform.Find("title/descsurvival").gameObject.SetActive(false);
                transform.Find("title/DescTeamSurvival").gameObject.SetActive(true);
                m_time = transform.Find("title/DescTeamSurvival/timebg/Text").GetComponent<Text>();
            }
        }
            break;
        }
        // Runs only after the widgets are configured, so other code reading CurrentChart sees the
        // chart this panel has set up.
        ExploreMgr.Instance.CurChart = m_entry.GetChart();
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable so a hidden panel stops receiving ticks. The
        // two must stay paired or UpdateTime runs once more per extra subscription.
        ExploreMgr.OnTimeTick += UpdateTime;
       
        Button close = transform.Find("close").GetComponent<Button>();
        close.onClick.RemoveAllListeners();
        close.onClick.AddListener(()=>{
            OnClose();
        });

        // Like Awake, waits for a chart before rebuilding, because OnEnable may also run before
        // the entry has one.
        StartCoroutine(WaitToEnable());
    }

    void OnDisable()
    {
        ExploreMgr.OnTimeTick -= UpdateTime;
    }

    /// <summary>
    /// For Survival, shows the refresh countdown of the current world's map group, but only once a
    /// world is chosen. For TeamSurvival, shows ConfigDataMgr's time. For Common, it writes
    /// nothing.
    /// </summary>
    void UpdateTime()
    {
        if (m_entry.GetChart() == Chart.Survival)
        {
            if (ExploreMgr.Instance.CurrentWorld != 0 && m_time != null)
            {
                MapGroup mapGroup = ExploreSurvivalMgr.Instance.GetMapByWorldId(ExploreMgr.Instance.CurrentWorld);
                m_time.text = Utility.GetTimeBySeconds(mapGroup.refreshRemainTime, true);
            }
        }
        else if (m_entry.GetChart() == Chart.TeamSurvival)
        {
            if (m_time != null)
            {
                m_time.text = Utility.GetTimeBySeconds(ConfigDataMgr.Instance.GetTime(), true);
            }
        }
    }

    /// <summary>
    /// Rebuilds the world strip and icon row for the current chart, then calls InitTags and
    /// ShowSelectedWorld. Both survival charts also send a query here, and the map tags in its
    /// reply are what ShowAllIslandsSurvivalC and ShowAllIslandsTeamC wait for.
    /// </summary>
    IEnumerator WaitToEnable()
    {
        while(m_entry.GetChart() == Chart.None)
        {
            yield return null;
        }

        List<MapWorldData> worlds = null;

        if (m_entry.GetChart() == Chart.Common)
        {
            worlds = ChapterMgr.Instance.CommonWorldList;
        }
        else if (m_entry.GetChart() == Chart.Survival)
        {
            worlds = ChapterMgr.Instance.SurvivalWorldList;
            ExploreSurvivalMgr.Instance.SendSurvivalQuery();
        }
        else if (m_entry.GetChart() == Chart.TeamSurvival)
        {
            TribeTeamExploreMgr.Instance.SendTeamSurvivalQuery();
            worlds = ChapterMgr.Instance.TeamSurvivalWorldList;
        }

        // Zero means no world is chosen (OnClose and OnSelectChart set it), so the chart's first
        // world is used. This requires the list to be non-empty.
        if (ExploreMgr.Instance.CurrentWorld == 0)
        {
            ExploreMgr.Instance.CurrentWorld = worlds[0].id;
        }
        m_curSelectedWorldIdx = ExploreMgr.Instance.CurrentWorld;

        Transform content = m_entry.transform.Find("bg/worldRoot/viewport/content");
        ContentDynamicRegulationLength contentlength = content.GetComponent<ContentDynamicRegulationLength>();

        // Stops at index 1 so child 0, the "world" template, survives to be cloned again in
        // InitWorld. Each removed width is subtracted so ContentDynamicRegulationLength stays in
        // step with the children.
        for (int i=content.childCount-1; i>0; i--)
        {
            contentlength.RemoveWidth(content.GetChild(i).GetComponent<RectTransform>().sizeDelta.x);
            GameObject.Destroy(content.GetChild(i).gameObject);
        }

        // Destroy only takes effect at the end of the frame. Waiting one frame lets the old clones
        // leave the hierarchy before child indices are relied on again.
        yield return null;

        RectTransform bg = m_entry.transform.Find("bg/worldRoot/viewport/content/world").GetComponent<RectTransform>();
        HorizontalLayoutGroup layout = bg.transform.parent.GetComponent<HorizontalLayoutGroup>();
        // left is half the spare screen width. Example: Screen.width 1920 with a 1080-wide
        // background gives left 420 and spacing 840, so the page pitch is 1080 + 840 = 1920, which
        // matches m_dragLength = Screen.width.
        int left = (Screen.width - (int)bg.sizeDelta.x) / 2;

        if (left > 0)
        {
            layout.padding.left = left;
            layout.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(layout.padding.left*2, layout.transform.GetComponent<RectTransform>().sizeDelta.y);
            layout.transform.GetComponent<ContentDynamicRegulationLength>().m_space = layout.padding.left * 2;
            layout.spacing = layout.padding.left*2;
            m_dragLength = Screen.width;
        }
        else
        {
            // When the background is at least as wide as the screen, padding is untouched and the
            // page pitch is fixed at 1080.
            m_dragLength = 1080;
        }

        for (int i=0; i<worlds.Count; i++)
        {
            InitWorld(i, worlds);
        }

        InitTags();
        ShowSelectedWorld(ExploreMgr.Instance.CurrentWorld);
    }

    /// <summary>
    /// Fills icon slot "world_&lt;index&gt;" in the icon row with its sprite and click handler. It
    /// then appends a clone of the background template to the strip, adds the clone's width, tags
    /// it with the world id, and sets lock and badge state through CheckProgress.
    /// </summary>
    private void InitWorld(int index, List<MapWorldData> worlds)
    {
        Transform world = m_worldIconContent.Find("world_" + index);
        MapWorldData curWorld = null;

        if (m_entry.GetChart() == Chart.Common)
        {
            curWorld = ChapterMgr.Instance.CommonWorldList[index];
        }
        else if (m_entry.GetChart() == Chart.Survival)
        {
            curWorld = ChapterMgr.Instance.SurvivalWorldList[index];
        }
        else if (m_entry.GetChart() == Chart.TeamSurvival)
        {
            curWorld = ChapterMgr.Instance.TeamSurvivalWorldList[index];
        }

        world.Find("outline").GetComponent<Image>().enabled = false;
        world.Find("button").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(curWorld.icon);
        Button btn = world.Find("button").GetComponent<Button>();
        btn.onClick.AddListener(()=>{
            OnSelectWorld(btn.gameObject);
        });

        // Clones are appended after the template, so strip child i+1 holds worlds[i].
        // ShowSelectedWorld and OnEndDrag rely on this offset of one.
        Transform bg = GameObject.Instantiate(m_entry.transform.Find("bg/worldRoot/viewport/content/world"), m_entry.transform.Find("bg/worldRoot/viewport/content"));
        bg.gameObject.SetActive(true);
        bg.GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(worlds[index].backgroundIcon);
        bg.parent.GetComponent<ContentDynamicRegulationLength>().AddWidth(bg.GetComponent<RectTransform>().rect.width);
        bg.GetComponent<ExploreWorldInfo>().m_id = worlds[index].id;

        CheckProgress(index, worlds, world, bg);
    }

    /// <summary>
    /// Sets the lock, exclamation and dot badges on a world icon, and records on the strip clone
    /// whether the world is unlocked. OnEndDrag reads that flag to skip locked pages. Exclamation
    /// wins when the world is red-dotted and island 1 has no score. Otherwise a dot appears when
    /// the island is unlocked and unscored.
    /// </summary>
    void CheckProgress(int index, List<MapWorldData> worlds, Transform world, Transform worldbg)
    {
        bool unlocked = false;

        if (m_entry.GetChart() == Chart.Common)
        {
            unlocked = ChapterMgr.Instance.CheckUnlockCommon(worlds[index].id);
        }
        else if (m_entry.GetChart() == Chart.Survival)
        {
            unlocked = ChapterMgr.Instance.CheckUnlockSurvivalIsland(worlds[index].id);
        }
        else if (m_entry.GetChart() == Chart.TeamSurvival)
        {
            unlocked = ChapterMgr.Instance.CheckUnlockTeamSurvivalsIsland(worlds[index].id);
        }

        if (unlocked)
        {
            world.Find("button/lock").gameObject.SetActive(false);

            ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
            // Only island 1's score is checked, so a world counts as unplayed until its first
            // island has a record.
            ScoreRecord sr = record.FindScoreRecord(worlds[index].id, 1);
            if (Singleton<RedDotMgr>.Instance.IsDot_World(worlds[index].id) && sr == null)
            {
                world.Find("button/exclamation").gameObject.SetActive(true);
                world.Find("button/dot").gameObject.SetActive(false);
            }
            else
            {
                world.Find("button/exclamation").gameObject.SetActive(false);
                if (ChapterMgr.Instance.CheckUnlockIsland(worlds[index].id) && sr == null)
                {
                    world.Find("button/dot").gameObject.SetActive(true);
                }
                else
                {
                    world.Find("button/dot").gameObject.SetActive(false);
                }
            }

            worldbg.GetComponent<ExploreWorldInfo>().m_isUnlocked = true;
        }
        else
        {
            world.Find("button/lock").gameObject.SetActive(true);
            world.Find("button/dot").gameObject.SetActive(false);
            world.Find("button/exclamation").gameObject.SetActive(false);

            worldbg.GetComponent<ExploreWorldInfo>().m_isUnlocked = false;
        }
    }

    /// <summary>
    /// On the first call, builds the MapMode cache from the database rows, then lays out the tag
    /// slots in cache order. The current chart's tag is enlarged 1.3 times with its name shown,
    /// other tags are shown at normal size without a name, and unused slots are hidden. The cache
    /// must have no more entries than there are tag slots, or m_tags[index] throws.
    /// </summary>
    void InitTags()
    {
        if (ExploreMgr.Instance.MapMode.Count == 0)
        {
            List<MapModeData> mapMode = DataMgr.Instance.GenericSelectAll<MapModeData>(DBQueryAction.select_mapMode_all);
            List<MapMode> mapModel = new List<MapMode>();

            for (int i=0; i<mapMode.Count; i++)
            {
                // The loop breaks at the first row above the player's level, so any later rows are
                // skipped even if they have a lower requirement.
                if (PlayerMgr.Instance.playerInfo.m_level < mapMode[i].unlockDockLevel)
                {
                    break;
                }

                MapMode model = new MapMode();
                // Row ids are 1-based, so row id 2 becomes (Chart)1.
                model.chart = (Chart)(mapMode[i].id - 1);
                model.icon = mapMode[i].icon;
                model.name = mapMode[i].name;
                model.unlockDockLevel = mapMode[i].unlockDockLevel;
                model.modeBG = mapMode[i].modeBG;
                model.modeTitleBG = mapMode[i].modeTitleBG;

                mapModel.Add(model);
            }

            mapModel.Sort(s_modeComparison);
           
            ExploreMgr.Instance.MapMode = mapModel;
        }

        int index = 1;
        for (int i=0; i<ExploreMgr.Instance.MapMode.Count; i++)
        {
            m_tags[index].Key.SetActive(true);
            m_tags[index] = new KeyValuePair<GameObject, Chart>(m_tags[index].Key, ExploreMgr.Instance.MapMode[i].chart);
            m_tags[index].Key.GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(ExploreMgr.Instance.MapMode[i].icon);

            Transform text = m_tags[index].Key.transform.Find("Text");
            text.GetComponent<Text>().text = ExploreMgr.Instance.MapMode[i].name;

            if (ExploreMgr.Instance.MapMode[i].chart != m_entry.GetChart())
            {
                m_tags[index].Key.transform.localScale = Vector3.one;
                text.gameObject.SetActive(false);
            }
            else
            {
                m_tags[index].Key.transform.localScale = Vector3.one * 1.3f;
                text.gameObject.SetActive(true);
            }

            index++;
        }

        // index continues after the last filled slot. For example, with 3 slots and 2 modes, slot
        // 3 is hidden.
        for (; index<=m_tags.Count; index++)
        {
            m_tags[index].Key.SetActive(false);
        }
    }

    /// <summary>
    /// Searches strip children from 1 to skip the template, and converts the matching child index
    /// to a page index by subtracting one.
    /// </summary>
    void ShowSelectedWorld(int wid)
    {
        ExploreMgr.Instance.CurrentWorld = wid;

        Transform content = m_entry.transform.Find("bg/worldRoot/viewport/content");
        int index = 1;
        for (; index<content.childCount; index++)
        {
            if (content.GetChild(index).GetComponent<ExploreWorldInfo>().m_id == wid)
            {
                break;
            }
        }

        StartCoroutine(ShowSelectedWorldC(index-1));
    }

    /// <summary>
    /// Slides the strip to page index in up to 10 frames. It then refreshes the icon highlight,
    /// badges, title and islands, starts energy polling, and broadcasts that the explore UI has
    /// loaded. Example: index 2 with m_dragLength 1920, starting from x 0, targets -3840 and moves
    /// 384 per frame. When the gap is 10 pixels or less, dis ≤ 1 and the strip snaps directly.
    /// </summary>
    IEnumerator ShowSelectedWorldC(int index)
    {
        HideIsland();

        Transform content = m_entry.transform.Find("bg/worldRoot/viewport/content");
        Vector2 contentPos = m_entry.transform.Find("bg/worldRoot/viewport/content").GetComponent<RectTransform>().anchoredPosition;
        int pos = -index * m_dragLength;

        int signal = 1;
        if (pos < contentPos.x)
        {
            signal = -1;
        }

        int times = 10;
        float dis = Mathf.Abs(pos - contentPos.x) / times;
        while (dis > 1 && times > 0)
        {
            yield return null;
            content.GetComponent<RectTransform>().anchoredPosition += signal * new Vector2(dis, 0);
            times--;
        }

        // The exact assignment removes float drift from the stepped moves and also resets y to 0.
        content.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos, 0);

        // Waits one frame after the final position is set, then shows the islands again.
        yield return null;

        ShowIsland();

        ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
        MapWorldData world = ChapterMgr.Instance.GetWorldById(ExploreMgr.Instance.CurrentWorld);

        // rate is the chart block of the current id. Example: MaxWorldNum 10 and CurrentWorld 13
        // give rate 1 and indexCur 13 - 1 - 10 = 2, i.e. "world_2". indexPre uses the same rate on
        // the previous id.
        int rate = (ExploreMgr.Instance.CurrentWorld - 1) / UtilityDataMgr.Instance.ConfigData.MaxWorldNum;
        int indexPre = m_curSelectedWorldIdx - 1 - rate * UtilityDataMgr.Instance.ConfigData.MaxWorldNum;
        int indexCur = ExploreMgr.Instance.CurrentWorld - 1 - rate * UtilityDataMgr.Instance.ConfigData.MaxWorldNum;
        // The previous highlight is turned off before the current one is turned on, so when both
        // are the same world the outline ends up enabled.
        transform.Find("panel/viewport/content/world_" + indexPre + "/outline").GetComponent<Image>().enabled = false;
        transform.Find("panel/viewport/content/world_" + indexCur + "/outline").GetComponent<Image>().enabled = true;
        transform.Find("panel/viewport/content/world_" + indexPre + "/button").GetComponent<Image>().color = Color.white;
        transform.Find("panel/viewport/content/world_" + indexCur + "/button").GetComponent<Image>().color = m_selectedWorldColor;

        m_curSelectedWorldIdx =  ExploreMgr.Instance.CurrentWorld;

        transform.Find("panel/viewport/content/world_" + indexCur + "/button/exclamation").gameObject.SetActive(false);
        // Viewing a world clears its red-dot state, matching the exclamation that was just hidden.
        Singleton<RedDotMgr>.Instance.Undot_World(ExploreMgr.Instance.CurrentWorld);

        ScoreRecord sr = record.FindScoreRecord(ExploreMgr.Instance.CurrentWorld, 1);
        if (ChapterMgr.Instance.CheckUnlockIsland(ExploreMgr.Instance.CurrentWorld) && sr == null)
        {
            transform.Find("panel/viewport/content/world_" + indexCur + "/button/dot").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("panel/viewport/content/world_" + indexCur + "/button/dot").gameObject.SetActive(false);
        }

        if (m_entry.GetChart() == Chart.Common)
        {
            transform.Find("title/bg/text").GetComponent<Text>().text = world.name;
            transform.Find("title/desc").GetComponent<Text>().text = world.description;

            Transform island_group = transform.Find("island_group");
            // Every island is hidden here, and _ShowAllIslandCo re-enables only the first
            // numberOfLevels of them.
            for (int i = 0; i < island_group.childCount; i++)
            {
                island_group.GetChild(i).gameObject.SetActive(false);
            }
        }
        else if (m_entry.GetChart() == Chart.Survival || m_entry.GetChart() == Chart.TeamSurvival)
        {
            transform.Find("title/bgsurvival/imgandtext/Text").GetComponent<Text>().text = world.name;

            Transform island_go = transform.Find("island_go"); 
            island_go.gameObject.SetActive(false);
        }

        _ShowAllIslandCo(ExploreMgr.Instance.CurrentWorld);
        

        // UpdateEnergy first runs after 0.01 s and then every second.
        InvokeRepeating("UpdateEnergy", 0.01f, 1f);

        MsgMgr.Instance.BroadCast(MsgType.OnExploreUILoaded);
    }

    /// <summary>
    /// Finds the tag entry for the clicked button. A TeamSurvival tag only opens a message box. Any
    /// other chart must pass CheckModeUnlock. The method then clears CurrentWorld so WaitToEnable
    /// falls back to the first world, sets the new chart, shows the mask and reruns both setup
    /// coroutines.
    /// </summary>
    void OnSelectChart(GameObject btn)
    {
        HideTips();

        foreach (var tag in m_tags)
        {
            if (tag.Value.Key == btn)
            {
                if (tag.Value.Value == Chart.TeamSurvival)
                {
                    UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, string.Empty, LocalizationMgr.Instance.GetString("UI_Text_0141"), false);
                    return;
                }

                if (!CheckModeUnlock(tag.Value.Value))
                {
                    return;
                }

                // 帮会探险未建立帮会
                if (tag.Value.Value == Chart.TeamSurvival && PlayerMgr.Instance.playerInfo.m_tribeId == 0)
                {
                    UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0132"), false);
                    return;
                }
                // Switch Chart

                Chart preChart = m_entry.GetChart();
                ExploreMgr.Instance.CurrentWorld = 0;

                m_entry.SetChart(tag.Value.Value);
                m_mask.SetActive(true);

                StartCoroutine(WaitToAwake());
                StartCoroutine(WaitToEnable());

                // SwitchTag puts the previous chart's icon and value into the clicked slot.
                // InitTags, reached later through WaitToEnable, rewrites every slot from MapMode
                // order.
                SwitchTag(tag.Key, preChart);
                break;
            }
        }
    }

    /// <summary>
    /// Returns true when the chart is in the MapMode cache and the dock building's level meets its
    /// unlockDockLevel. A low level opens a message with the required level and returns false. A
    /// chart missing from the cache returns false with no message.
    /// </summary>
    bool CheckModeUnlock(Chart chart)
    {
        List<MapMode> mapMode = ExploreMgr.Instance.MapMode;
        for (int i=0; i<mapMode.Count; i++)
        {
            if (mapMode[i].chart == chart)
            {
                // The building is fetched with arguments 1015 and 1 and cast with as, which gives
                // null if the result is not a Dock.
                Dock dock = BuildingMgr.Instance.GetBuilding(1015, 1) as Dock;
                if (dock.buildData.m_rtData.m_level < mapMode[i].unlockDockLevel)
                {
                    UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0133"), string.Format(LocalizationMgr.Instance.GetString("UI_Text_0134"), mapMode[i].unlockDockLevel), false);
                    return false;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Rewrites slot index with the given chart and its icon from the MapMode cache. The slot is
    /// left untouched if the chart is not cached.
    /// </summary>
    void SwitchTag(int index, Chart chart)
    {
        for (int i=0; i<ExploreMgr.Instance.MapMode.Count; i++)
        {
            if (ExploreMgr.Instance.MapMode[i].chart == chart)
            {
                m_tags[index] = new KeyValuePair<GameObject, Chart>(m_tags[index].Key, ExploreMgr.Instance.MapMode[i].chart);
                m_tags[index].Key.GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(ExploreMgr.Instance.MapMode[i].icon);
                break;
            }
        }
    }

    /// <summary>
    /// The float casts avoid integer division. Example: 30 of 120 gives a slider value of 0.25 and
    /// the text "30/120".
    /// </summary>
    void UpdateEnergy()
    {
        DockEnergyData mData = DockEnergyMgr.Instance.dockEnergyData;
        float value = (float)mData.m_rtData.m_curEnergy / (float)mData.m_cfgData.m_maxEnergy;
        this.energyProgress.value = value;
        this.energyText.text = string.Format("{0}/{1}", mData.m_rtData.m_curEnergy, mData.m_cfgData.m_maxEnergy);
    }

    /// <summary>
    /// Common islands are populated in place and the mask is hidden at once. For the survival
    /// charts this hands off to coroutines that first wait for server tags. m_entry.Loaded() is
    /// called before those coroutines finish.
    /// </summary>
    void _ShowAllIslandCo(int wid)
    {
        ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
        MapWorldData world = ChapterMgr.Instance.GetWorldById(wid);

        Sprite buttonIcon = ResourceCacheMgr.Instance.LoadSprite(world.buttonIcon);

        if (m_entry.GetChart() == Chart.Common)
        {
            for (int i = 0; i < world.numberOfLevels; i ++)
            {
                Transform island = this.transform.Find("island_group/island_" + i);
                island.gameObject.SetActive(true);

                Transform levelDino = island.Find("levelDino");
                // DestroyImmediate removes the object right away, so Find moves on to the next
                // leftover. With Destroy the same object would still be found and the loop would
                // not end.
                while (levelDino != null)
                {
                    DestroyImmediate(levelDino.gameObject);
                    levelDino = island.Find("levelDino");
                }

                MapGroupData mData = ChapterMgr.Instance.GetLevelGroupFirst(wid, (i + 1));
                // A dino marker is added only when the first group of this island has a dino icon
                // and the island is not yet completed.
                if (mData.dinoIcon != string.Empty && mData.dinoIcon != null && !record.IsCompleteRecord(wid, (i+1)))
                {
                    GameObject obj = GameObject.Instantiate(m_levelDino);
                    obj.transform.SetParent(island);
                    RectTransform dino = obj.transform.GetChild(0).GetComponent<RectTransform>();
                    
                    Sprite icon = ResourceCacheMgr.Instance.LoadSprite(mData.dinoIcon);
                    obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-50, 230);
                    dino.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, icon.rect.width);
                    dino.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, icon.rect.height);
                    obj.transform.GetChild(0).GetComponent<Image>().sprite = icon;
                    // SetParent keeps world scale by default, so local scale is reset to one after
                    // parenting under the island.
                    obj.transform.localScale = Vector3.one;
                    obj.name = "levelDino";
                    
                    obj.SetActive(true);
                }

                MapGroup island_data = ChapterMgr.Instance.GetLevelGroup(wid, (i + 1));
                // An island is open when the player's level is at least its unlockLevel. Otherwise
                // it gets the locked sprite with stars and dot hidden.
                if (island_data.unlockLevel <= PlayerMgr.Instance.playerInfo.m_level)
                {
                    island.GetComponent<Image>().sprite = buttonIcon;
                    island.Find("allstar").gameObject.SetActive(false);
                    ScoreRecord sr = record.FindScoreRecord(wid, (i + 1));
                    if (Singleton<RedDotMgr>.Instance.IsDot_Island(wid, (i+1)) && sr == null)
                    {
                        island.Find("dot").gameObject.SetActive(true);
                    }
                    else
                    {
                        island.Find("dot").gameObject.SetActive(false);
                    }

                    if (sr != null)
                    {
                        island.Find("allstar").gameObject.SetActive(true);
                        // The three star images are named "0".."2", and star j is full when j <
                        // m_star. Example: m_star 2 fills stars 0 and 1 and leaves star 2 empty.
                        for (int j = 0; j < 3; j++)
                        {
                            Transform star = island.Find("allstar/" + j);
                            if (j < sr.m_star)
                            {
                                star.GetComponent<Image>().sprite = m_starFull;
                            }
                            else
                            {
                                star.GetComponent<Image>().sprite = m_starEmpty;
                            }
                        }
                    }
                }
                else
                {
                    island.GetComponent<Image>().sprite = m_islandLocked;
                    island.Find("allstar").gameObject.SetActive(false);
                    island.Find("dot").gameObject.SetActive(false);
                }
            }

            m_unlockNum = ChapterMgr.Instance.GetCommonUnlockNum();

            m_mask.SetActive(false);
        }
        else if (m_entry.GetChart() == Chart.Survival)
        {
            StartCoroutine(ShowAllIslandsSurvivalC(wid, world.numberOfLevels));
        }
        else if (m_entry.GetChart() == Chart.TeamSurvival)
        {
            StartCoroutine(ShowAllIslandsTeamC(wid, world.numberOfLevels));
        }

        m_entry.Loaded();
    }

    /// <summary>
    /// For an unlocked world, waits frame by frame until the survival query has filled the map
    /// group's tags. It then writes the countdown and tag icons, shows the description, sets the
    /// island dot and hides the mask.
    /// </summary>
    IEnumerator ShowAllIslandsSurvivalC(int wid, int num)
    {
        Transform trans = this.transform.Find("island_go");
        trans.gameObject.SetActive(true);

        MapGroup mapGroupData = ExploreSurvivalMgr.Instance.GetMapByWorldId(wid);
        Transform desc = transform.Find("title/descsurvival");
        // The description is hidden while its tag slots are rewritten and shown again afterwards.
        desc.gameObject.SetActive(false);
        desc.Find("timechange").GetComponent<Text>().text = "change in";

        if (ChapterMgr.Instance.CheckUnlockSurvivalIsland(ExploreMgr.Instance.CurrentWorld))
        {
            while (mapGroupData.tags.Count == 0)
            {
                yield return null;
                mapGroupData = ExploreSurvivalMgr.Instance.GetMapByWorldId(wid);
            }
        }
                
        m_time.text = Utility.GetTimeBySeconds(mapGroupData.refreshRemainTime, true);

        for (int j = 0; j < num; j++)
        {
            int count = 0;
            for (; count < mapGroupData.tags.Count; count++)
            {
                // The sprite path is built from the DinoTag enum name of each tag value.
                desc.Find("tag" + (count + 1)).GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + (DinoTag)mapGroupData.tags[count]);
                // The description's children are laid out as tag at 0, then separator at 2k-1 and
                // tag at 2k. Example: with 2 tags, children 0–2 are shown and children 3 and 4 are
                // hidden by the next loop.
                if(count == 0){
                    desc.GetChild(0).gameObject.SetActive(true);
                }else{
                    desc.GetChild(count*2-1).gameObject.SetActive(true);
                    desc.GetChild(count*2).gameObject.SetActive(true);
                }
            }
            for (; count < 3; count++)
            {
                if(count != 0){
                    desc.GetChild(count*2-1).gameObject.SetActive(false);
                }
                desc.GetChild(count*2).gameObject.SetActive(false);
            }
        }
        desc.gameObject.SetActive(true);
        ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
        ScoreRecord sr = record.FindScoreRecord(wid, 1);
        if (Singleton<RedDotMgr>.Instance.IsDot_Island(wid, 1) && sr == null)
        {
            trans.Find("dot").gameObject.SetActive(true);
        }
        else
        {
            trans.Find("dot").gameObject.SetActive(false);
        }

        m_unlockNum = ChapterMgr.Instance.GetSurvivalUnlockNum();

        m_mask.SetActive(false);
    }

    /// <summary>
    /// Same flow as ShowAllIslandsSurvivalC for team mode, using TribeTeamExploreMgr data. The
    /// label reads "Ends in" once team explore has started and "Starts in" before, and there are up
    /// to nine tag slots under "tags".
    /// </summary>
    IEnumerator ShowAllIslandsTeamC(int wid, int num)
    {
        Transform trans = this.transform.Find("island_go");
        trans.gameObject.SetActive(true);

        MapGroup mapGroupData = null;
        string description = string.Empty;
        mapGroupData = TribeTeamExploreMgr.Instance.GetMapByWorldId(wid);
        
        if (ChapterMgr.Instance.CheckUnlockTeamSurvivalsIsland(ExploreMgr.Instance.CurrentWorld))
        {
            while (mapGroupData.tags.Count == 0)
            {
                yield return null;
                mapGroupData = TribeTeamExploreMgr.Instance.GetMapByWorldId(wid);
            }
        }
        if (ConfigDataMgr.Instance.CheckTeamExploreStart())
        {
            description = "Ends in";
        }
        else
        {
            description = "Starts in";
        }
        for (int j = 0; j < num;j++)
        {
            Transform desc = transform.Find("title/DescTeamSurvival/");
            desc.Find("timechange").GetComponent<Text>().text = description;
            desc.Find("timebg/Text").GetComponent<Text>().text = Utility.GetTimeBySeconds(ConfigDataMgr.Instance.GetTime(), true);

            Transform tags = desc.Find("tags");
            int count = 0;
            for (; count < mapGroupData.tags.Count; count++)
            {
                tags.Find("tag" + (count + 1)).GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + (DinoTag)mapGroupData.tags[count]);
            }
            
            // Hides slots from the first unused one up to slot 9. Example: with 4 tags, children 7
            // and 8 through 15 and 16 are hidden. Filled slots are not re-activated here.
            for (; count < 9; count++)
            {
                if(count != 0){
                    tags.GetChild(count*2-1).gameObject.SetActive(false);
                }
                tags.GetChild(count*2).gameObject.SetActive(false);
            }
        }

        ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
        ScoreRecord sr = record.FindScoreRecord(wid, 1);
        if (Singleton<RedDotMgr>.Instance.IsDot_Island(wid, 1) && sr == null)
        {
            trans.Find("dot").gameObject.SetActive(true);
        }
        else
        {
            trans.Find("dot").gameObject.SetActive(false);
        }

        m_unlockNum = ChapterMgr.Instance.GetTeamSurvivalUnlockNum();

        m_mask.SetActive(false);
    }

    /// <summary>
    /// Opens the pre-battle UI for island 1 of the current survival world. It first checks that the
    /// world is unlocked and that dock energy covers the map group's cost, showing a message or tip
    /// on failure.
    /// </summary>
    public void OnSelectSurvivalIsland()
    {
        HideTips(); 
        if (!ChapterMgr.Instance.CheckUnlockSurvival(ExploreMgr.Instance.CurrentWorld))
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), ChapterMgr.Instance.FormatLock(Chart.Survival, ExploreMgr.Instance.CurrentWorld), false);
            return;
        }
        bool _haveAnimals = false;

        List<int> tags = ExploreSurvivalMgr.Instance.GetTagsByWorldId(ExploreMgr.Instance.CurrentWorld);
        var daMapInfo = DinosaurDataMgr.Instance.GetAllDinos();
        foreach (var item in daMapInfo.Values)
        {
            if (item.m_rtData.m_animalStatus == AnimalStatus.Free && item.m_growthStage == GrowthStage.Adult)
            {
                for (int j = 0; j < tags.Count; j++)
                {
                    if (!item.m_cfgData.tag.Contains(tags[j]))
                    {
                        continue;
                    }
                }
                _haveAnimals = true;
                break;
            }            
        }

        DockEnergyData dockData = DockEnergyMgr.Instance.dockEnergyData;
        MapGroup mapgroup = ExploreSurvivalMgr.Instance.GetMapByWorldId(ExploreMgr.Instance.CurrentWorld);
        // Energy must be at least the group's cost. Equal energy is enough.
        if (dockData.CurrentEnergy < mapgroup.energy)
        {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0058"));
            return;
        }
        ExploreMgr.Instance.CurrentIsland = 1;
        UIMgr.Instance.OpenUI(UIResource.PreBattleUI, m_entry.GetChart());
    }

    /// <summary>
    /// Checks, in order, that team explore has started, that the world is unlocked and that no team
    /// exists yet for the world, showing a message box for each failure. It then checks energy
    /// against the team map group before opening the pre-battle UI for island 1.
    /// </summary>
    void OnSelectTeamIsland()
    {
        HideTips(); 
        if(!ConfigDataMgr.Instance.CheckTeamExploreStart())
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0152"), false);
            return;
        }
        if (!ChapterMgr.Instance.CheckUnlockTeamSurvivals(ExploreMgr.Instance.CurrentWorld))
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), ChapterMgr.Instance.FormatLock(Chart.TeamSurvival, ExploreMgr.Instance.CurrentWorld), false);
            return;
        }
        if (TribeTeamExploreMgr.Instance.HaveCreateTeam(ExploreMgr.Instance.CurrentWorld))
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0135"), false);
            return;
        }
        bool _haveAnimals = false;

        List<int> tags = TribeTeamExploreMgr.Instance.GetTagsByWorldId(ExploreMgr.Instance.CurrentWorld);
        var daMapInfo = DinosaurDataMgr.Instance.GetAllDinos();
        foreach (var item in daMapInfo.Values)
        {
            if (item.m_rtData.m_animalStatus == AnimalStatus.Free && item.m_growthStage == GrowthStage.Adult)
            {
                for (int j = 0; j < tags.Count; j++)
                {
                    if (item.m_cfgData.tag.Contains(tags[j]))
                    {
                        _haveAnimals = true;
                        break;
                    }
                }
            }
        }

        DockEnergyData dockData = DockEnergyMgr.Instance.dockEnergyData;
        MapGroup mapgroup = TribeTeamExploreMgr.Instance.GetMapByWorldId(ExploreMgr.Instance.CurrentWorld);
        if (dockData.CurrentEnergy < mapgroup.energy)
        {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0058"));
            return;
        }
        ExploreMgr.Instance.CurrentIsland = 1;
        UIMgr.Instance.OpenUI(UIResource.PreBattleUI, m_entry.GetChart());
    }

    /// <summary>
    /// Opens the pre-battle UI for a Common island. It checks, in order, the player's level, that
    /// the previous island has a score, that a free adult animal exists, and dock energy.
    /// </summary>
    public void OnSelectIsland(GameObject sender)
    {
        Utility.Log(sender.name);
        HideTips(); 
        // Only the last character of the name is parsed, so "island_3" gives id 3 and level group
        // 4. Island names must therefore end in a single digit.
        string index = sender.name.Substring(sender.name.Length - 1, 1);
        int id = 0;
        int.TryParse(index, out id);
        MapGroup level = ChapterMgr.Instance.GetLevelGroup(ExploreMgr.Instance.CurrentWorld, id + 1);
        if (level.unlockLevel > PlayerMgr.Instance.playerInfo.m_level)
        {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, string.Format(LocalizationMgr.Instance.GetString("UI_Text_0020"), level.unlockLevel));
            return;
        }

        // For id 3 this looks up the score of group 3, the island before the clicked one. The
        // first island needs no prior score.
        if (id != 0)
        {
            ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
            ScoreRecord temp = record.FindScoreRecord(ExploreMgr.Instance.CurrentWorld, id);
            if (temp == null)
            {
                UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0243"));
                return;
            }
        }

        // Both flags are set in one pass. The loop stops at the first free adult, so
        // _haveAdultAnimals is only consulted when no free adult exists. The message then depends
        // on whether any adult exists at all.
        bool _haveAnimals = false;
        bool _haveAdultAnimals = false;

        var daMapInfo = DinosaurDataMgr.Instance.GetAllDinos();
        foreach (var item in daMapInfo.Values)
        {
            if (item.m_growthStage == GrowthStage.Adult)
            {
                _haveAdultAnimals = true;
            }

            if (item.m_rtData.m_animalStatus == AnimalStatus.Free && item.m_growthStage == GrowthStage.Adult)
            {               
                _haveAnimals = true;
                break;
            }            
        }

        if (!_haveAnimals)
        {
            var str = LocalizationMgr.Instance.GetString("UI_Text_0001");
            if (!_haveAdultAnimals)
            {
                str = LocalizationMgr.Instance.GetString("UI_Text_0109");
            }
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, string.Format(str, UtilityDataMgr.Instance.ConfigData.Animal_Adult_Level));
            return;
        }

        DockEnergyData dockData = DockEnergyMgr.Instance.dockEnergyData;
        MapGroup mapgroup = ChapterMgr.Instance.GetLevelGroup(ExploreMgr.Instance.CurrentWorld, id + 1);
        if (dockData.CurrentEnergy < mapgroup.energy)
        {
            UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0058"));
            return;
        }
        ExploreMgr.Instance.CurrentIsland = id + 1;
        UIMgr.Instance.OpenUI(UIResource.PreBattleUI, m_entry.GetChart());
    }

    /// <summary>
    /// Converts the clicked icon's parent name to a global world id and shows that world if it is
    /// unlocked and differs from the current one.
    /// </summary>
    public void OnSelectWorld(GameObject sender)
    {
        HideTips(); 
        string index = sender.transform.parent.name.Substring(sender.transform.parent.name.Length - 1, 1);
        int idd = 0;
        int.TryParse(index, out idd);
        // Example: parent "world_4" with chart value 1 and MaxWorldNum 10 gives id 4 + 1 + 10 =
        // 15.
        int id = idd + 1 + (int)m_entry.GetChart() * UtilityDataMgr.Instance.ConfigData.MaxWorldNum;
        bool unlocked = false;
        if (m_entry.GetChart() == Chart.Common)
        {
            unlocked = ChapterMgr.Instance.CheckUnlockCommon(id);
        }
        else if (m_entry.GetChart() == Chart.Survival)
        {
            unlocked = ChapterMgr.Instance.CheckUnlockSurvivalIsland(id);
        }
        else if (m_entry.GetChart() == Chart.TeamSurvival)
        {
            unlocked = ChapterMgr.Instance.CheckUnlockTeamSurvivalsIsland(id);
        }

        if (!unlocked)
        {           
             // The lock tip shows the unlock level of the world's first level group.
             var data = ChapterMgr.Instance.GetLevelGroup(id, 1);
             UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, string.Format(LocalizationMgr.Instance.GetString("UI_Text_0020"), data.unlockLevel));
            return;
        }

        // Clicking the world already shown does nothing, which avoids rerunning the scroll and
        // island refresh.
        if (ExploreMgr.Instance.CurrentWorld == id)
        {
            return;
        }
        
        ShowSelectedWorld(idd + 1 + (int)m_entry.GetChart() * UtilityDataMgr.Instance.ConfigData.MaxWorldNum);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        HideTips();

        // Islands stay hidden while dragging. They come back after DragEndC settles on a page.
        HideIsland();

        m_content = m_entry.transform.Find("bg/worldRoot/viewport/content").GetComponent<RectTransform>();
    }

    /// <summary>
    /// Keeps x within [-(m_unlockNum - 1) * m_dragLength, 0], so only unlocked pages can be reached
    /// by dragging. Example: 3 unlocked worlds at 1920 give a lower bound of -3840.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if ((m_content.anchoredPosition.x + eventData.delta.x) < -(m_unlockNum - 1) * m_dragLength)
        {
            // Sets x exactly to the lower bound rather than applying the delta.
            m_content.anchoredPosition = m_content.anchoredPosition + new Vector2(-(m_unlockNum - 1) * m_dragLength - m_content.anchoredPosition.x, 0);
        }
        else if ((m_content.anchoredPosition.x + eventData.delta.x) > 0)
        {
            m_content.anchoredPosition = new Vector2(0, m_content.anchoredPosition.y);
        }
        else
        {
            m_content.anchoredPosition = m_content.anchoredPosition + new Vector2(eventData.delta.x, 0);
        }
    }

    /// <summary>
    /// Picks the page to snap to after a drag, stepping one page right whenever the candidate page
    /// is locked. Strip child index equals page + 1 because of the template. remainder is taken
    /// once from the release position. Example with pitch 1920: x -2500 has remainder 580, which is
    /// under half a page, so it targets child 2 and snaps to -1920. x -3000 has remainder 1080, so
    /// it targets child 3 and snaps to -3000 - 840 = -3840.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        Transform content = m_entry.transform.Find("bg/worldRoot/viewport/content");
        float remainder = content.GetComponent<RectTransform>().anchoredPosition.x % m_dragLength;
        float targetPos = content.GetComponent<RectTransform>().anchoredPosition.x;

        float retargetpos = 0;

        while(true)
        {
            // Released to the right of the first page: the strip is set to 0 now and retargetpos
            // stays 0.
            if (targetPos > 0)
            {
                content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                break;
            }
            else if (targetPos < -(content.GetComponent<RectTransform>().sizeDelta.x - m_dragLength))
            {
                if (!content.GetChild(content.childCount - 1).GetComponent<ExploreWorldInfo>().m_isUnlocked)
                {
                    targetPos += m_dragLength;
                }
                else
                {
                    retargetpos = -(content.GetComponent<RectTransform>().sizeDelta.x - m_dragLength);
                    break;
                }
            }
            else if (Mathf.Abs(remainder) >= m_dragLength * 0.5)
            {
                int index = (int)(Mathf.Abs(targetPos) / m_dragLength) + 2;
                if (!content.GetChild(index).GetComponent<ExploreWorldInfo>().m_isUnlocked)
                {
                    targetPos += m_dragLength;
                }
                else
                {
                    retargetpos = targetPos - (m_dragLength - Mathf.Abs(remainder));
                    break;
                }
            }
            else
            {
                int index = (int)(Mathf.Abs(targetPos) / m_dragLength) + 1;
                if (!content.GetChild(index).GetComponent<ExploreWorldInfo>().m_isUnlocked)
                {
                    targetPos += m_dragLength;
                }
                else
                {
                    retargetpos = targetPos + Mathf.Abs(remainder);
                    break;
                }
            }
        }

        // The coroutine animates to the chosen page and derives the selected world from it.
        StartCoroutine(DragEndC(retargetpos));
    }

    /// <summary>
    /// Slides the strip to targetPos like ShowSelectedWorldC. It then derives the world id from the
    /// page and refreshes the highlight, badges, title and islands.
    /// </summary>
    IEnumerator DragEndC(float targetPos)
    {
        Transform content = m_entry.transform.Find("bg/worldRoot/viewport/content");
        Vector2 contentPos = m_entry.transform.Find("bg/worldRoot/viewport/content").GetComponent<RectTransform>().anchoredPosition;

        int signal = 1;
        if (targetPos < contentPos.x)
        {
            signal = -1;
        }

        int times = 10;
        float dis = Mathf.Abs(targetPos - contentPos.x) / times;
        while (dis > 1 && times > 0)
        {
            yield return null;
            content.GetComponent<RectTransform>().anchoredPosition += signal * new Vector2(dis, 0);
            times--;
        }

        content.GetComponent<RectTransform>().anchoredPosition = new Vector2(targetPos, 0);

        yield return null;

        // The page is rounded to the nearest whole number. Example: -3840 / 1920 gives page 2, so
        // with chart value 0 the id is 2 + 0 + 1 = 3.
        ExploreMgr.Instance.CurrentWorld = (int)(Mathf.Abs(targetPos / m_dragLength) + 0.5) + UtilityDataMgr.Instance.ConfigData.MaxWorldNum * (int)m_entry.GetChart() + 1;

        ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
        MapWorldData world = ChapterMgr.Instance.GetWorldById(ExploreMgr.Instance.CurrentWorld);

        int rate = (ExploreMgr.Instance.CurrentWorld - 1) / UtilityDataMgr.Instance.ConfigData.MaxWorldNum;
        int indexPre = m_curSelectedWorldIdx - 1 - rate * UtilityDataMgr.Instance.ConfigData.MaxWorldNum;
        int indexCur = ExploreMgr.Instance.CurrentWorld - 1 - rate * UtilityDataMgr.Instance.ConfigData.MaxWorldNum;
        transform.Find("panel/viewport/content/world_" + indexPre + "/outline").GetComponent<Image>().enabled = false;
        transform.Find("panel/viewport/content/world_" + indexCur + "/outline").GetComponent<Image>().enabled = true;
        transform.Find("panel/viewport/content/world_" + indexPre + "/button").GetComponent<Image>().color = Color.white;
        transform.Find("panel/viewport/content/world_" + indexCur + "/button").GetComponent<Image>().color = m_selectedWorldColor;

        m_curSelectedWorldIdx = ExploreMgr.Instance.CurrentWorld;

        transform.Find("panel/viewport/content/world_" + indexCur + "/button/exclamation").gameObject.SetActive(false);
        Singleton<RedDotMgr>.Instance.Undot_World(ExploreMgr.Instance.CurrentWorld);

        ScoreRecord sr = record.FindScoreRecord(ExploreMgr.Instance.CurrentWorld, 1);
        if (ChapterMgr.Instance.CheckUnlockIsland(ExploreMgr.Instance.CurrentWorld) && sr == null)
        {
            transform.Find("panel/viewport/content/world_" + indexCur + "/button/dot").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("panel/viewport/content/world_" + indexCur + "/button/dot").gameObject.SetActive(false);
        }

        // Titles are only rewritten for Common and Survival. TeamSurvival keeps its current title
        // here.
        if (m_entry.GetChart() == Chart.Common)
        {
            transform.Find("title/bg/text").GetComponent<Text>().text = world.name;
            transform.Find("title/desc").GetComponent<Text>().text = world.description;
        }
        else if (m_entry.GetChart() == Chart.Survival)
        {
            transform.Find("title/bgsurvival/imgandtext/Text").GetComponent<Text>().text = world.name;
        }

        if (m_entry.GetChart() == Chart.Common)
        {
            Transform island_group = transform.Find("island_group");
            for (int i = 0; i < island_group.childCount; i++)
            {
                island_group.GetChild(i).gameObject.SetActive(false);
            }
        }
        else if (m_entry.GetChart() == Chart.Survival)
        {
            Transform island_go = transform.Find("island_go"); 
            island_go.gameObject.SetActive(false);
        }

        ShowIsland();

        _ShowAllIslandCo(ExploreMgr.Instance.CurrentWorld);

        InvokeRepeating("UpdateEnergy", 0.01f, 1f);
    }

    /// <summary>
    /// Hides both island containers whatever the chart. ShowIsland re-shows only the one for the
    /// chart.
    /// </summary>
    void HideIsland()
    {
        this.transform.Find("island_group").gameObject.SetActive(false);
        transform.Find("island_go").gameObject.SetActive(false);
    }

    /// <summary>
    /// Only Common and Survival containers are re-shown here. TeamSurvival's island_go is activated
    /// by ShowAllIslandsTeamC.
    /// </summary>
    void ShowIsland()
    {
        if (m_entry.GetChart() == Chart.Common)
        {
            this.transform.Find("island_group").gameObject.SetActive(true);
        }
        else if (m_entry.GetChart() == Chart.Survival)
        {
            transform.Find("island_go").gameObject.SetActive(true);
        }
    }

    void BuyEnergy()
    {
        HideTips();
        if (DockEnergyMgr.Instance.CheckBuyEnergy())
        {
            // UpdateEnergy is passed as the callback, so the bar refreshes once energy is bought.
            DockEnergyMgr.Instance.ShowBuyEnergyUI(UpdateEnergy);
        }
        else
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0241"), false);
        }
    }

    /// <summary>
    /// Toggles the energy tips. When opening, it fills the "fully recovered" and "next point"
    /// times, then subscribes ShowTips so DockEnergyMgr can push live values.
    /// </summary>
    void OnShowTipsClick()
    {
        if (this.m_tips.activeInHierarchy)
        {
            this.HideTips();
        }
        else
        {
            this.m_tips.SetActive(true);
            int curTime = 0;
            int recoverTime = DockEnergyMgr.Instance.GetRecoverTime(out curTime);
            int nextTime = DockEnergyMgr.Instance.GetNextTime();
            if (recoverTime == 0)
            {
                this.m_fullyTip.text = Utility.GetTimeBySeconds(0, true);
            }
            else
            {
                // Example: recoverTime 600, curTime 100 and nextTime 50 show 550 seconds until
                // full.
                this.m_fullyTip.text = Utility.GetTimeBySeconds(recoverTime - curTime + nextTime, true);
            }
            this.m_nextTip.text = Utility.GetTimeBySeconds(nextTime, true);
            DockEnergyMgr.Instance.ShowEnergyTipsAction += this.ShowTips;
        }
    }

    /// <summary>
    /// The activeInHierarchy guard makes each unsubscribe follow exactly one subscribe from
    /// OnShowTipsClick, so repeated calls are harmless.
    /// </summary>
    void HideTips()
    {
        if (!this.m_tips.activeInHierarchy)
        {
            return;
        }
        this.m_tips.SetActive(false);
        DockEnergyMgr.Instance.ShowEnergyTipsAction -= this.ShowTips;
    }

    /// <summary>
    /// Called by DockEnergyMgr while the tips are open, with the values already in seconds.
    /// </summary>
    void ShowTips(int recoverTime, int nextTime)
    {
        this.m_fullyTip.text = Utility.GetTimeBySeconds(recoverTime, true);
        this.m_nextTip.text = Utility.GetTimeBySeconds(nextTime, true);
    }

    public void OnClose()
    {
        // Clearing the world makes the next WaitToEnable start from the first world of the chart.
        ExploreMgr.Instance.CurrentWorld = 0;
        UIMgr.Instance.Exit();        
    }
}
