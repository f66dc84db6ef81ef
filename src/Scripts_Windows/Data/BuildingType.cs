/*
 * Ranch building kinds, each pinned to an explicit numeric code; the codes have gaps, so casting
 * an unlisted integer yields an unnamed value.
 */
namespace Farmland.Data
{
        /// <summary> 牧场建筑类型 </summary>
        public enum BuildingType
        {
                    FarmCenter = 1001,
                      STABLE = 1003,
                    FIELD = 1004,
                    FEED_MILL = 1005,
                    BreedingHouse = 1007,
                    ORDER_BOARD = 1008,
                    Talent = 1009,
                    DOCK = 1015,
                    Eleme = 1011,
                    Tribe = 1012
        }
    }
