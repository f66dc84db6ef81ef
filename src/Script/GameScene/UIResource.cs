/*
 * Names a UI prefab by its resource path and derives a short name from it. The static fields are
 * the shared instances that UIMgr is called with: it loads and clones the prefab from Path and
 * keys its open-screen and cache dictionaries by Name.
 */
using System;

/// <summary>
/// Has no Equals or == override, so UIMgr's comparison against MainUI is by reference and only the
/// static field itself matches.
/// </summary>
public class UIResource
{
    /// <summary>
    /// Name is the text after the last '/', so "UI/HatchCave/HatchCaveUI" gives "HatchCaveUI". A
    /// path with no '/' makes LastIndexOf return -1, so Substring(0) keeps the whole path.
    /// </summary>
    public UIResource(string path)
    {
        Path = path;
        Name = path.Substring(path.LastIndexOf('/') + 1);
    }

    /// <summary>
    /// Relative path handed unchanged to ResourceCacheMgr and Utility.CreateGameObject. None of the
    /// paths below carries a file extension.
    /// </summary>
    public string Path { get; private set; }

    /// <summary>
    /// Used as the key in UIMgr's dictionaries. Since only the last segment is kept, two paths
    /// ending in the same segment would share one entry.
    /// </summary>
    public string Name { get; private set; }

    #region 静态属性

    //常驻UI
    public static readonly UIResource MainUI = new UIResource("UI/MainUI");
    public static readonly UIResource EditMainUI = new UIResource("UI/EditMainUI");

    /// <summary>
    /// Each field is built once, when the type is first used, and is shared from then on. Name is
    /// computed in the constructor, not on each read.
    /// </summary>
    public static readonly UIResource PlayerInfoTopUI = new UIResource("UI/PlayerInfoTopUI");

    public static readonly UIResource QuestUI = new UIResource("UI/QuestUI");
    public static readonly UIResource OrderUI = new UIResource("UI/OrderUI");
    public static readonly UIResource SelectOrderAnimalUI = new UIResource("UI/SelectOrderAnimalUI");
    public static readonly UIResource AnimalMemoUI = new UIResource("UI/AnimalMemoUI");

    public static readonly UIResource HarvestEffectUI = new UIResource("UI/HarvestEffectUI");

    public static readonly UIResource StorageUI = new UIResource("UI/StorageUI");

    //农家乐升级
    public static readonly UIResource FarmCenterUI = new UIResource("UI/FarmCenterUI");
    public static readonly UIResource FieldLevelUpUI = new UIResource("UI/FieldLevelUpUI");
    public static readonly UIResource HatchCaveLevelUpUI = new UIResource("UI/HatchCaveLevelUpUI");
    public static readonly UIResource CommonBuildingLevelUpUI = new UIResource("UI/CommonBuildingLevelUpUI");
    /// <summary>
    /// Its name differs from FarmCenterUI only in letter case. Dictionary keys use the default
    /// case-sensitive string comparison, so the two are separate entries and each lookup must match
    /// the spelling here.
    /// </summary>
    public static readonly UIResource FarmcenterLevelUpUI = new UIResource("UI/FarmcenterLevelUpUI");
    public static readonly UIResource BuildingMaxLevelUpUI = new UIResource("UI/BuildingMaxLevelUpUI");


    public static readonly UIResource ProduceUI = new UIResource("UI/ProduceUI");

    //牧场
    public static readonly UIResource BreedHouseUI = new UIResource("UI/BreedHouseUI");

    //训练场
    public static readonly UIResource StableUI = new UIResource("UI/StableUI");

    //宝石兑换
    public static readonly UIResource CurrencyConfirmUI = new UIResource("UI/CurrencyConfirmUI");

    public static readonly UIResource GemConvertUI = new UIResource("UI/GemConvertUI");
    public static readonly UIResource MessageBoxUI = new UIResource("UI/MessageBoxUI");
    public static readonly UIResource SimpleTipUI = new UIResource("UI/SimpleTipUI");

    public static readonly UIResource PlayerLevelUpUI = new UIResource("UI/PlayerLevelUpUI");
    public static readonly UIResource AnimalLevelupUI = new UIResource("UI/AnimalLevelupUI");

    public static readonly UIResource StoryUI = new UIResource("UI/StoryUI");

    public static readonly UIResource AutoExploreSelectDinoUI = new UIResource("UI/AutoExploreSelectDinoUI");
    public static readonly UIResource BornNewAnimalUI = new UIResource("UI/BornNewAnimalUI");
    public static readonly UIResource PlaceNewAnimalUI = new UIResource("UI/PlaceNewAnimalUI");
    public static readonly UIResource BuildingDescUI = new UIResource("UI/BuildingDescUI");
    public static readonly UIResource GetAutoExploreRewardUI = new UIResource("UI/GetAutoExploreRewardUI");

    public static readonly UIResource HarvestCropUI = new UIResource("UI/HarvestCropUI");
    public static readonly UIResource BreedSelectAnimalUI = new UIResource("UI/BreedSelectAnimalUI");
    public static readonly UIResource AnimalListPanelUI = new UIResource("UI/AnimalListPanelUI");
    /// <summary>
    /// Has no UI suffix, so its Name is "AnimalDetail", and that exact string is the key UIMgr
    /// stores it under.
    /// </summary>
    public static readonly UIResource AnimalDetail = new UIResource("UI/AnimalDetail");


    public static readonly UIResource ExploreBoatUI = new UIResource("UI/ExploreBoatUI");
    public static readonly UIResource ExploreEntryUI = new UIResource("UI/ExploreEntryUI");
    public static readonly UIResource ExplorePauseUI = new UIResource("UI/ExplorePauseUI");
    public static readonly UIResource ExploreFailUI = new UIResource("UI/ExploreFailUI");
    public static readonly UIResource ExploreFinishUI = new UIResource("UI/ExploreFinishUI");
    public static readonly UIResource ExploreMainUI = new UIResource("UI/ExploreMainUI");
    // 市场
    public static readonly UIResource MarketUI = new UIResource("UI/MarketUI");
    public static readonly UIResource QteAttackUI = new UIResource("UI/QteAttackUI");
    public static readonly UIResource QteResultUI = new UIResource("UI/QteResultUI");
    public static readonly UIResource PokedexUI = new UIResource("UI/PokedexUI");
    public static readonly UIResource PokedexListUI = new UIResource("UI/PokedexListUI");
    public static readonly UIResource PokedexBuyUI = new UIResource("UI/PokedexBuyUI");
    // 市场 兑换 方案
    public static readonly UIResource MarketConvertUI = new UIResource("UI/MarketConvertUI");
    public static readonly UIResource ExploreBagUI = new UIResource("UI/ExploreBagUI");
    public static readonly UIResource PreBattleUI = new UIResource("UI/PreBattleUI");
    public static readonly UIResource DinoSelectUI = new UIResource("UI/DinoSelectUI");
    public static readonly UIResource EndBattleUI = new UIResource("UI/EndBattleUI");
    public static readonly UIResource RewardUI = new UIResource("UI/RewardUI");
    public static readonly UIResource DinoListUI = new UIResource("UI/DinoListUI");
    //消除界面
    public static readonly UIResource ElemeUI = new UIResource("UI/ElemeUI");
    //UI 消除界面 领取奖励界面
    public static readonly UIResource ElemeRewardUI = new UIResource("UI/ElemeRewardUI");

    //非凡栖息地界面
    public static readonly UIResource HugeHabitatUI = new UIResource("UI/HugeHabitatUI");
    public static readonly UIResource HugeHabitatInteractUI = new UIResource("UI/HugeHabitatInteractUI");

    //蓝图兑换界面CombineBluePrintFragmentUI
    public static readonly UIResource CombineBluePrintFragmentUI = new UIResource("UI/CombineBluePrintFragmentUI");


    public static readonly UIResource TalentUI = new UIResource("UI/TalentUI");
    public static readonly UIResource TalentIdentifyUI = new UIResource("UI/TalentIdentifyUI");
    public static readonly UIResource UpgradeStoneUI = new UIResource("UI/UpgradeStoneUI");
    //内饰界面
    public static readonly UIResource InternalDecorationUI = new UIResource("UI/InternalDecorationUI");

    //获取奖励界面
    public static readonly UIResource GetRewardUI = new UIResource("UI/GetRewardUI");

    //部落
    public static readonly UIResource TribeUI = new UIResource("UI/TribeUI");
    //部落小于30级弹窗
    public static readonly UIResource LowLevelToJoinTribeUI = new UIResource("UI/LowLevelToJoinTribeUI");
    //部落勋章界面
    public static readonly UIResource BadgeListUI = new UIResource("UI/BadgeListUI");
    //部落小队探索选择恐龙与随机的界面
    public static readonly UIResource TribeTeamExploreUI = new UIResource("UI/TribeTeamExploreUI");
    //部落提案的界面
    public static readonly UIResource TribeProposeUI = new UIResource("UI/TribeProposeUI");
    //部落赠送的弹窗
    public static readonly UIResource TribeGiftUI = new UIResource("UI/TribeGiftUI");
    //部落编辑部落的界面
    public static readonly UIResource TribeEditUI = new UIResource("UI/TribeEditUI");
    //部落邀请界面
    public static readonly UIResource TribeRequestUI = new UIResource("UI/TribeRequestUI");

    /// <summary>
    /// These two lie one folder deeper, yet Name drops the folder, giving "EmptyHatchCaveUI" and
    /// "HatchCaveUI". The folder matters only for loading through Path.
    /// </summary>
    public static readonly UIResource EmptyHatchCaveUI = new UIResource("UI/HatchCave/EmptyHatchCaveUI");
    public static readonly UIResource HatchCaveUI = new UIResource("UI/HatchCave/HatchCaveUI");
    public static readonly UIResource StoreUI = new UIResource("UI/StoreUI");

    // 区域描述
    public static readonly UIResource AreaDescUI = new UIResource("UI/AreaDescUI");


    /// <summary>
    /// Only the path string defines a screen here. Any new screen needs a path whose last segment
    /// is not already used above, or it would share a key in UIMgr.
    /// </summary>
    public static readonly UIResource DailyRewardCurrentUI = new UIResource("UI/DailyRewardCurrentUI");
    public static readonly UIResource DailyRewardAllUI = new UIResource("UI/DailyRewardAllUI");

    // 玩家姓名
    public static readonly UIResource PlayerNameUI = new UIResource("UI/PlayerNameUI");
    public static readonly UIResource PlayerNameCompleteUI = new UIResource("UI/PlayerNameCompleteUI");

    // 设置
    public static readonly UIResource SettingPanelUI = new UIResource("UI/SettingPanelUI");
    //购买体力
    public static readonly UIResource EnergyBuyUI = new UIResource("UI/EnergyBuyUI");
    //成就
    public static readonly UIResource AchievementUI = new UIResource("UI/AchievementUI");
    //每日活动
    public static readonly UIResource DailyMissionUI = new UIResource("UI/DailyMissionUI");
    #endregion
}
