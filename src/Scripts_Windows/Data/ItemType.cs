/*
 * Item categories coded 1 through 13 with no gaps; zero, which an unset ItemType field holds,
 * matches no member.
 */
namespace Farmland.Data
{
        /// <summary> 物品道具类型 </summary>
        public enum ItemType
        {
                    Currency =    1,
                Resource =    2,
                Egg =     3 , 
                Exp = 4,
                Dino = 5,
                Blue_print = 6,
                Internal_deco = 7, //内购
                TalentStone = 8,
                TalentStoneUnidentified = 9,
                collection =  10, //收藏品
                bluePrintPiece = 11,
                HatchEggResource = 12,
                Hubikat = 13
        }
}
