namespace Farmland.Data {
    /// <summary>
    /// 成长阶段
    /// </summary>
    public enum GrowthStage {
        /// <summary>
        /// Baby is 0, so an unassigned GrowthStage reads as Baby.
        /// </summary>
        Baby = 0,
        Adult = 1
    }
}
