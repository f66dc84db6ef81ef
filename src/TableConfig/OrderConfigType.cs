/*
 * Product sources, with None as zero, the default for an unset field.
 */
namespace Farmland.Data
{
    /// <summary>储物站 : 产品来源</summary>
    public enum OrderConfigType
    {
        None = 0,
        /// <summary>储物站：探险队</summary>
        FromExplore = 1,
        /// <summary>储物站：牧场生产</summary>
        FromFarm = 2,
        /// <summary>储物站：动物</summary>
        Animal = 3,
    }
}
