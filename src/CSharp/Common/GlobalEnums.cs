/// <summary>
/// Declares game-wide enums and a few small interfaces: attribute layers and types, database query
/// actions, server message codes, remote routes, UI, sound and quest kinds. Some enums end in a
/// count member (max_num, max or Max) whose value equals the number of members above it; here
/// AttribLayer.max_num is 3, one past talent, battle and basic. Enums with explicit codes keep
/// their numbers when members are reordered. Implicitly numbered ones, DBQueryAction above all,
/// renumber every later member when one is inserted.
/// </summary>
public enum AttribLayer
{
    basic,
    talent,
    battle,
    max_num
}

/// <summary>
/// Counts up by position from bubble_per_min at 0 to qte_cd at 19.
/// </summary>
public enum AttribType
{
    bubble_per_min,
    move_speed,
    rot_speed,
    boost_speed,
    strength,
    boost_dist,
    max_boost,
    boost_restore_still,
    boost_restore_move,
    max_stamina,
    bubble_radius,
    influence_slip,
    influence_speed,
    influence_force,
    revive_stamina,
    load,
    special_dash_last,
    special_dash_atk,
    common_atk,
    qte_cd,
    /// <summary>
    /// Equals 20, the number of attributes above it, so it can size an array indexed by AttribType;
    /// it stays equal to the count only while new attributes are added above it.
    /// </summary>
    max_num
}

public enum BuildingTab
{
    Common,
    Decoration,
    InBag
}

/// <summary>
/// Numbered by position, so Common is 0.
/// </summary>
public enum Chart
{
    Common,
    Survival,
    TeamSurvival,
    /// <summary>
    /// None comes last with value 3, so a default Chart of 0 is Common, not None.
    /// </summary>
    None
}

public enum ChatItemType
{
    Dialogue,
    AskFor,
    AskForReward,
    SystemMessage,
    Time,
    TeamExplore,
    TeamExploreInvite,
    TeamExploreReward
}

public enum CurrencyConfirmType
{
    CurrencyConfirmItem,
    CurrencyConfirmTime
}

/// <summary>
/// Queries sit in four groups. Each group is bracketed by a _start and an _end marker whose values
/// lie just outside it, so a value v belongs to a group when start &lt; v &lt; end.
/// </summary>
public enum DBQueryAction
{
    /// <summary>
    /// Value 0; the no-condition queries run from 1 to 24 and their end marker is 25.
    /// </summary>
    select_no_condition_start,
    select_map_goi_spawn,
    select_achievement_all,
    select_daily_mission_reward_all,
    select_map_spawner_prob,
    select_quest_list,
    select_island_list,
    select_building_list,
    select_dinobase_list,
    select_market_item_list,
    select_config,
    select_building_upgrade,
    select_dino_guard_prefab_all,
    select_talent_effect,
    select_dino_talking_all,
    select_morder_resource_all,
    select_dinosaur_avatar_all,
    select_blue_print_all,
    select_blue_print_piece_all,
    select_internal_deco_all,
    select_maplist_all,
    select_mapMode_all,
    select_skip_time,
    select_all_hatch_egg_resource,
    select_all_buy_energy,
    select_no_condition_end,
    /// <summary>
    /// Value 26; the one-key queries run from 27 to 64 and end at 65. For example, select_map is
    /// 33, which lies between 26 and 65.
    /// </summary>
    select_by_one_key_start,
    select_playerlevel,
    select_dinosaur_avatar,
    select_order_item,
    select_power_up,
    select_buff,
    select_map_group,
    select_map,
    select_mapLevel,
    select_dinobase,
    select_map_environment,
    select_spawner,
    select_dino_dream,
    select_spawnable,
    select_enemy,
    select_enemy_skill,
    select_enemy_group,
    select_reward,
    select_dino_egg,
    select_item,
    select_resource,
    select_dino_mood,
    select_free_roaming,
    select_fast_food,
    select_moicon,
    select_lock_area,
    select_building_picture,
    select_story_data,
    select_translation,
    select_player_level_up_card,
    select_dino_talking,
    select_talent_stone,
    select_talent_stone_group,
    select_talent_stone_unidentified,
    select_activity_dino_level_multiplier,
    select_build_upgrade,
    select_talent_effect_type,
    select_maplevel,
    select_dino_pedia_reward,
    select_by_one_key_end,
    /// <summary>
    /// Value 66; the two-key queries are 67 to 70, closed by the end marker at 71.
    /// </summary>
    select_by_two_key_start,
    select_dinolevel,
    select_breeding,
    select_stable_prefab,
    select_free_roaming_animation,
    select_by_two_key_end,
    /// <summary>
    /// Value 72; the specific queries run from 73 to 85, closed by select_specific_end at 86.
    /// </summary>
    select_specific_start,
    select_sp_all_worlds,
    select_sp_all_map_group_in_world,
    select_sp_get_map_by_scene,
    select_sp_get_first_time_map,
    select_sp_lootlist_with_tag_level_limit,
    select_sp_goitype_totalweight,
    select_sp_random_spawner,
    select_sp_item_by_typeId_and_itemId,
    select_sp_resource_by_buildingId,
    select_sp_lock_areas_by_isalndId,
    select_sp_lock_area_by_islandId_and_index,
    select_sp_resource_by_player_level,
    select_sp_all_resource,
    select_specific_end
}

public enum DevicePlatform
{
    ios,
    android
}

public enum DinoAccessoryPart
{
    head,
    eye,
    bowknot,
    earrings,
    necklace,
    jaw_upper,
    jaw,
    body,
    tail,
    arm_left,
    arm_right,
    knee_left,
    knee_right,
    foot_left,
    foot_right,
    pelvis,
    /// <summary>
    /// Equals 16, the number of accessory parts above it, counting head at 0 through pelvis at 15.
    /// </summary>
    max
}

public enum DinoGenus
{
    None,
    TRex,
    Nanuqsaurus,
    Allosaurus,
    Velociraptor,
    Giganotosaurus,
    Spinosaurus,
    Diamoneus
}

/// <summary>
/// Starts at 1, so 0 names no list type.
/// </summary>
public enum DinoListType
{
    Normal = 1,
    HugeHabit,
    Breeding,
    Explore,
    BuildingGuard,
    Talent,
    Eleme,
    TeamExplore,
    SurvivalExplore,
    Order,
    TeamExploreChangeDino
}

public enum DinoTag
{
    None,
    RedRcok,
    Ice,
    Wind,
    Grass,
    Sand,
    Sea,
    Diamond
}

/// <summary>
/// The two tap gestures come first, then the start, ongoing and end steps of a drag, numbered 0 to
/// 4.
/// </summary>
public enum GestureType
{
    On_SimpleTap,
    On_LongTap,
    On_DragStart,
    On_Drag,
    On_DragEnd
}

/// <summary>
/// Exposes a Transform, accepts a target position, reports arrival and rotation as two bools, and
/// has a Stop that takes no arguments.
/// </summary>
public interface IMoveProxyHelper
{
    UnityEngine.Transform GetTransform();
    void MoveToPos(UnityEngine.Vector3 pos);
    bool HasReachTarget();
    bool IsRotating();
    void Stop();
}

/// <summary>
/// Dur returns a float; Execute and Finish take and return nothing, and the interface itself sets
/// no call order between them.
/// </summary>
public interface ISequnceFunc
{
    float Dur();
    void Execute();
    void Finish();
}

/// <summary>
/// Explicit codes, heartbeat 1 and register 99, fix these numbers no matter how members are
/// ordered.
/// </summary>
public enum MSG_C_TO_S
{
    heartbeat = 1,
    register = 99
}

/// <summary>
/// Codes fall in bands: Action_ codes in the 100s, tribe codes from 10000, StorageUpdate at 20000
/// and team codes from 30000. StorageUpdate is declared last but sits numerically between the tribe
/// and team bands.
/// </summary>
public enum MSG_S_TO_C
{
    Action_Kick = 100,
    Action_Version_Upgrade = 101,
    Join_Tribe = 10000,
    Exit_Tribe = 10001,
    Chief_handover = 10002,
    Resquest_tribe = 10003,
    Support_tribe = 10004,
    Create_Team = 30000,
    Dismiss_Team = 30001,
    Join_Team = 30002,
    Quit_Team = 30003,
    Invite_Team = 30004,
    Change_Team = 30005,
    Kick_Team = 30006,
    Select_Dino_Team = 30007,
    StorageUpdate = 20000
}

public enum MsgType
{
    /// <summary>
    /// Value 0, so a default MsgType is None; later members are numbered by position, so an
    /// insertion shifts all that follow.
    /// </summary>
    None,
    BabyDinoGrowUpEnd,
    AdultDinoGrowUpEnd,
    DinoGrowUpEnd,
    UpdatePlayerInfo,
    UpdateMainUI,
    UpdateAutoExploreList,
    UpdateBuildingListGuide,
    SelectQuestType,
    SelectAutoExploreMap,
    SelectBreedingAnimal,
    HideHarvestCropUI,
    OpenOrderBoard,
    OpenExplore,
    MarketBuyDino,
    UpdateOrderBoardAnimStates,
    UpdateFreeRomingReward,
    ExploreAnimalDataChange,
    ExploreIslandChange,
    ClickDinoItem,
    UseDinoItem,
    UseDinoToConvoy,
    UseDinoToTalent,
    OnSdkLoginSucceed,
    OnExploreStart,
    OnLoadExploreLevelFinish,
    OnLoadingFadeInEnd,
    OnLoadingFadeOutEnd,
    OnExploreDinosaurDataReady,
    OnAboutToLeaveExploreLevel,
    OnChangeSceneManuallyReleaseRsc,
    OnExploreFinish,
    OnLoadHomelandFinish,
    BreedingHouseExit,
    OnConnectServerSuc,
    OnNetworkingBlockInput,
    OnReturnToTitle,
    BeginActivityResponse,
    DinoState_GuidingFinish,
    DinoState_ChargingCancel,
    OnEnterCamYawArea,
    OnLeaveCamYawArea,
    OnQteAttackBegin,
    OnQteAttackFinish,
    OnQteBattleReadyToFight,
    OnSpecialDashReady,
    OnCameraShake,
    OnCameraDistMax,
    OnCameraDistRestore,
    OnPowerUpBegin,
    OnPowerUpFinish,
    UpdateMOrderNum,
    SelectTalentSlot,
    SelectStoneItem,
    DecorateStable,
    DinoListClickDinoItem,
    DinoListClickStone,
    DinoListClickEmptySlot,
    UpdateStoreProduct,
    ChangeTab,
    UpdataMemberCount,
    HideKick,
    OnLevelUp_ShowDailyReward,
    DurationActivityTimeOut,
    OnRequestChange,
    OnExploreUILoaded,
    OnHideFinishSendTipUI,
    AnalysisQuest
}

public enum OperateMemberType
{
    Propose,
    View,
    Leader,
    Kick,
    Island
}

public enum OperateType
{
    L_Propose,
    L_Relate,
    M_Propose,
    M_Relate,
    S_Partner,
    L_S_Partner
}

public enum PlatformType
{
    Local,
    Ixnelix,
    FaceBook,
    /// <summary>
    /// Equals 3, the count of platform members above it.
    /// </summary>
    Max
}

public enum ProduceStatus
{
    Free,
    Producing,
    Finish,
    Lock
}

/// <summary>
/// Explicit codes in two blocks: 1001 to 1017, with 1006, 1008 and 1009 unassigned, and 2001 to
/// 2014. Casting one of the unassigned numbers gives an unnamed value.
/// </summary>
public enum QuestCatigory
{
    Clearance_level = 1001,
    Clearance_star = 1002,
    Clearance_score_all = 1003,
    Clearance_score_new = 1004,
    Defeat_ai = 1005,
    Own_building = 1007,
    Own_dino = 1010,
    Sell_dino = 1011,
    Order_all = 1012,
    Identify_stone = 1013,
    TalentStone_levelUp = 1014,
    Complete_eleme = 1015,
    Unlock_Area = 1016,
    Own_Item = 1017,
    Complete_Eeme_Daily = 2001,
    Dino_levelUp = 2002,
    TalentStone_levelUp_Daily = 2003,
    Finish_Breeding = 2004,
    Finish_HatchEgg = 2005,
    Tribe_Donate = 2006,
    Finish_map_mode = 2007,
    Harvest_Field = 2008,
    Identify_stone_daily = 2009,
    Regulate_HatchParam = 2010,
    Equip_talent_stone = 2011,
    Equip_blue_print = 2012,
    Order_all_daily = 2013,
    Dino_activity = 2014
}

public enum QuestGuideType
{
    None,
    Explore,
    Building
}

/// <summary>
/// Explicit codes 1001 to 1005. The same numbers appear in QuestCatigory and AchievementType with
/// other meanings, so equal numbers do not mean equal members across these types.
/// </summary>
public enum QuestType
{
    MainQuest = 1001,
    Farm = 1002,
    Feature = 1003,
    Explore = 1004,
    Currency = 1005
}

/// <summary>
/// Numbered by position from gray_log at 0, so a route added mid-list renumbers every route after
/// it.
/// </summary>
public enum RemotePostRoute
{
    gray_log,
    account_entry,
    platform_bind,
    player_login,
    player_rename,
    complete_now,
    check_currency,
    add_dino_exp,
    cost_item,
    gain_item,
    building_buy,
    building_delete,
    building_gain_incoming,
    building_gain_upgrade_reward,
    building_grow_resource,
    building_harvest_resource,
    building_move,
    building_pack,
    building_unlock,
    building_unpack,
    building_upgrade,
    harvest_Auto_Grow_Resource,
    install_internal_deco,
    unInstall_internal_deco,
    island_entry,
    island_unlockzone,
    item_sell,
    item_buy,
    item_exchangeBlueprint,
    gm_exec,
    dino_begin_hatch,
    dino_regulate_Hatch_Param,
    dino_set_hatch_target,
    dino_breed,
    dino_gain_income,
    dino_hatch,
    query_Egg,
    dino_place,
    dino_place_egg,
    dino_place_hugehabitat,
    gain_single_pedia_reward,
    gain_genus_peida_reward,
    dino_query_pedias,
    dino_sell,
    egg_sell,
    dino_boring,
    query_Egg_Result,
    refresh_Egg_Result,
    get_building_egg,
    dino_guard,
    cancel_guard,
    complete_dream,
    begin_Activity,
    complete_Activity,
    query_order_list,
    finish_order_item,
    gain_order_reward,
    order_select_dino,
    explore_start,
    explore_complete,
    explore_revive,
    explore_die,
    explore_quit,
    explore_query,
    quest_complete,
    query_convoy_list,
    skip_convoy,
    finish_convoy_order,
    start_convoy,
    market_buy,
    market_query,
    equip_stone,
    unload_stone,
    identify_stone,
    upgrade_stone,
    rtm_get_token,
    create_tribe,
    join_tribe,
    operate_tribe,
    query_tribe,
    queryJoin_tribe,
    quit_tribe,
    search_tribe,
    change_tribeInfo,
    change_tribeName,
    recommend_tribe,
    kick_member,
    tribe_demise,
    check_tribename,
    query_tribeRequests,
    query_tribeRequestDetial,
    query_tribeMyRequest,
    support_tribeRequest,
    gain_tribeRequest,
    send_tribeRequest,
    tribe_teamExploreTheme,
    tribe_createTeam,
    tribe_editTeam,
    tribe_teamInvite,
    tribe_joinTeam,
    tribe_teamKick,
    tribe_teamDismiss,
    tribe_teamList,
    tribe_teamInvites,
    tribe_teamOperate,
    tribe_teamQuit,
    tribe_teamSelectDino,
    tribe_myTeams,
    store_product_list,
    store_buy,
    dailyreward_claim_today,
    dailyreward_claim_accumulate,
    gain_achievement,
    buy_dock_energy
}

/// <summary>
/// All is 0, so a default RequestType is All.
/// </summary>
public enum RequestType
{
    All,
    Resource,
    WallPaper
}

public enum RewardType
{
    Common,
    Extra,
    Special
}

public enum ServerStatusType
{
    maintain,
    open
}

public enum ShowTalentType
{
    None,
    Stone,
    Dino
}

public enum SoundType
{
    CollectCoins,
    CollectBubbles,
    CollectItem,
    CollectStamina,
    CrossGrass,
    DropCoin,
    Dash,
    Attack,
    Evolve,
    FarmBgSound,
    ExploreBgSound,
    BirdSound,
    BuildingLevelUp,
    PlayerLevelUp,
    FarmCenterCollectCoin,
    HabitatCollectBubble,
    DragBuildingInBuildingList,
    ConfirmMoveBuilding,
    HarvestCrop,
    LongPressBuilding,
    DinoLevelUp,
    ClaimQuest,
    OpenUI,
    CloseUI,
    ClickQuestType,
    FinishOrderItem,
    Sell,
    FlyToBarn,
    CropRipen,
    FeedDino,
    ClickTalkItem,
    DragFastFoodItem,
    FinishActivity,
    ClickBuildingLevelUp,
    ClickExplore,
    ClickCommonButton,
    GetNewMemo,
    CollectMemoReward,
    ClickBreeding,
    ClaimQuestAnimator,
    FinishOrder,
    ExploreWin,
    ExploreLose,
    ExploreResultUI,
    ButtonNext,
    LevelUpOK,
    GetNewDino,
    FoodFly,
    Bath
}

public enum SystemMessageType
{
    Normal
}

public enum TeamStatus
{
    Prepare,
    Going,
    End
}

public enum TribeTab
{
    Tribe,
    Create,
    MyRequest,
    Chat,
    MyTribe,
    Search
}

public enum TypeAnim
{
    open,
    close
}

public enum UIShowType
{
    Normal,
    Fixed,
    Popup,
    AutoDestroy
}

/// <summary>
/// Starts at 1, so 0 matches no world type.
/// </summary>
public enum WorldType
{
    Common = 1,
    Survival,
    Team
}
