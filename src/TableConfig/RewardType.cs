namespace Farmland.Data {
    /// <summary> 奖励类型 </summary>
    public enum RewardType {
        /// <summary>
        /// none, coin, bubble and diamond share 0 to 3 with Currency; stamina and the later members
        /// have no Currency counterpart.
        /// </summary>
        none = 0,// 无
        coin = 1,//金币
        bubble = 2,//泡泡币
        diamond = 3,//钻石
        stamina = 4,//体力   
        gathering = 5,//繁殖材料
        egg = 6,//恐龙蛋
        meat = 7,//肉类
        crystal = 8,//水晶
    }
}
