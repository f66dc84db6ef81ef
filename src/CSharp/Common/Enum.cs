/*
 * Declares the data-layer enums for animal status, activities, events and rarity, building
 * functions, building guide types and achievement kinds. Most count up from 0. BuildingFunction,
 * BuildingGuideType and AchievementType use 1-based or explicit codes, so 0 is either unnamed or
 * an explicit None.
 */
namespace Farmland.Data
{

    public enum AnimalStatus
    {
        Free,
        InOrder,
        Breeding,
        Explore,
        FreeRoaming,
        InActivity,
        Sending,
        Guarding
    }

    /// <summary>
    /// Numbering starts at 1, so 0, the default of an unset field, matches no member; the last
    /// member, HatchCave, is 18.
    /// </summary>
    public enum BuildingFunction
    {
        FARM_CENTER = 1,
        STORAGE,
        STABLE,
        FIELD,
        FEED_MILL,
        BREED_HOUSE,
        ORDER,
        EXPLORE,
        AUTO_EXPLORE,
        DECORATION,
        Market,
        DESTROYABLE_DECORATION,
        Talent,
        HugeHabitat,
        HugeHabitatBuilding,
        Eleme,
        Clan,
        HatchCave
    }


    public enum AnimalActivity
    {
        None,
        /// <summary>
        /// The explicit 1 matches what the sequence after None at 0 would give anyway.
        /// </summary>
        Feed = 1,
        Dreaming,
        Bath,
        Athletics,
        /// <summary>
        /// The explicit 5 equals the value the sequence already gives (Feed 1 through Athletics 4),
        /// so nothing shifts; Fever ends at 10.
        /// </summary>
        TalkingDino = 5,
        FreeRoaming,
        Sleep,
        Clean,
        Touch,
        Fever
    }

    public enum AnimalCircleType
    {
        None,
        Green,
        Yellow,
        Red
    }

    public enum AnimalEvent
    {
        Activity,
        AutoExplore,
        Breeding
    }

    public enum BuildingGuideType
    {
        PlayerLevelUp = 1,
        Quest = 2
    }

    public enum AchievementType
    {
        /// <summary>
        /// None stays at 0 as the default, while real kinds use codes from 1001 upward.
        /// </summary>
        None = 0,
        Achiev_Rarity = 1001,
        Achiev_Tag = 1002,
        Achiev_Genus = 1003
    }

    public enum AnimalRarity
    {
        None,
        Common,
        Rare,
        Elite,
        Legend
    }
}
