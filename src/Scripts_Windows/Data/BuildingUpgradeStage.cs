namespace Farmland.Data {
    /// <summary>
    /// Only Free has a number; the rest count on from it (Start 1, Upgrading 2, Finish 3, End 4),
    /// so inserting a member shifts every later value.
    /// </summary>
    public enum BuildingUpgradeStage {
        /// <summary>
        /// 空闲
        /// </summary>
        Free = 0,
        /// <summary>
        /// 开始升级
        /// </summary>
        Start,
        /// <summary>
        /// 升级中
        /// </summary>
        Upgrading,
        /// <summary>
        /// 结束
        /// </summary>
        Finish,
        /// <summary>
        /// 结束领取升级奖励
        /// </summary>
        End,
    }
}
