/*
 * Currency kinds; None is zero, so it is what an uninitialized Currency field holds.
 */
namespace Farmland.Data
{
        /// <summary> 货币类型 </summary>
        public enum Currency
        {
                    None =    0,
                    Coin =    1,
                 Bubble =    2,
                 Diamond =    3,
                 Bird =    4,
        }
}
