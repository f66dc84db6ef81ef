/*
 * The three hatching parameters, coded 1 to 3.
 */
namespace Farmland.Data {
    /// <summary>
    /// 孵化参数类型
    /// </summary>
    public enum HatchEggParamType {
        Temperature = 1,
        Humidity = 2,
        Light = 3
    }
}
