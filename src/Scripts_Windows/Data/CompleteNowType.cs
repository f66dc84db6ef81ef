namespace Farmland.Data
{
    /// <summary>
    /// Values run 1 to 10 with no gaps and no zero member.
    /// </summary>
    public enum CompleteNowType
    {

        /// <summary>
        /// 成长资源
        /// </summary>
        CompleteGrowResource = 1,
        /// <summary>
        /// 升级建筑
        /// </summary>
        CompleteUpgradeBuilding = 2,
        /// <summary> 储物站冷却计时 </summary>
        CompleteOrderCoolTime = 3,
        /// <summary> 繁育计时 </summary>
        CompleteBreedDinosaur = 4,
        /// <summary>
        /// 船队冷却计时
        /// </summary>
        CompleteConvoyCoolTime = 5,

        /// <summary>
        /// A new member should take 11 so that the existing numbers keep their meaning.
        /// </summary>
        CompleteActivityTime = 6,
        CompleteAutoGrowTime = 7,
        CompleteHatchEggTime = 8,

        /// <summary>
        /// 加满体力HH:mm:ss
        /// </summary>
        CompleteDinosaurFullStamina = 9,

        /// <summary>
        /// 船队派遣计时
        /// </summary>
        CompleteConvoySendTime = 10,
    }
}
