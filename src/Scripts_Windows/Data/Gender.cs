/*
 * Female is zero, so an unset Gender field reads as Female.
 */
namespace Farmland.Data
{
        /// <summary> 性别类型 </summary>
        public enum Gender
        {
                    Female =    0,
                    Male =     1
        }
}
