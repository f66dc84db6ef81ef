namespace Farmland.Data {
    /// <summary>
    /// 悬浮图片 类型
    /// </summary>
    public enum FloatingBoardType {
        /// <summary> 体力 </summary>
        Stamina = 0,
        /// <summary> 积分 </summary>
        Score = 1,
    }
}
