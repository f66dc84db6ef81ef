/*
 * Resource kinds coded 1 to 8; Bubble and Diamond have different codes here than in Currency, so
 * casting between the two enums mismatches them.
 */
namespace Farmland.Data
{
        /// <summary> 资源类型 </summary>
        public enum ResourceType
        {
                    Coin =   1,
                    Stamina = 2,
                    Key = 3,
                    Bubble = 4,
                    TreasureBox = 5,
                    Gathering = 6,
                    DinosaurEgg = 7,
                    Diamond =  8,
        }
}
