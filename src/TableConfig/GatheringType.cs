namespace Farmland.Data {
    /// <summary>
    /// 采集方式
    /// </summary>
    public enum GatheringType {
        /// <summary>
        /// 公式购买
        /// </summary>
        BuyFormSystem = 1,
    }
}
