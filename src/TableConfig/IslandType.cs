namespace Farmland.Data {
    /// <summary>
    /// 海岛类型
    /// </summary>
    public enum IslandType {
        /// <summary>
        /// Starts at 1 with no zero member, so a default value is unnamed.
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 超大马厩
        /// </summary>
        HugeStable = 2,
    }
}
