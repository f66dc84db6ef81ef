namespace Farmland.Data {
    /// <summary>
    /// 天赋效果
    /// </summary>
    public enum TalentEffectType {
    ///<summary>
    /// 建筑单元生产加成
    /// </summary>
    Buillding_Unit_Up = 1,
    ///<summary>
    /// 建筑容量加成
    /// </summary>
    Building_Capacity_Up = 2,
    ///<summary>
    /// 磨坊时间减少百分比
    /// </summary>
    Mill_Time_Down = 3,
    ///<summary>
    /// 建筑额外产出加成(金币,泡泡币,钻石)
    /// </summary>
    Building_Extra_Bonus = 4,
    ///<summary>
    /// 恢复体力速度增加
    /// </summary>
    Stamina_Restore_RateUp = 5,
    ///<summary>
    /// 补货中心金额奖励加成
    /// </summary>
    TradeCenter_Coin_RewardUp = 6,
    ///<summary>
    /// 补货中心特殊道具奖励概率提升
    /// </summary>
    TradeCenter_Special_Reward_RateUp = 7,
    ///<summary>
    /// 速度增加
    /// </summary>
    SpeedUp = 8,
    ///<summary>
    /// 最大喝宝增加
    /// </summary>
    MaxBoostUp = 9,
    ///<summary>
    /// 喝宝距离增加
    /// </summary>
    BoostDistanceUp = 10,
    ///<summary>
    /// 体力增加
    /// </summary>
    StaminaUp = 11,
    ///<summary>
    /// 恐龙强壮增加
    /// </summary>
    StrengthUp = 12,
    ///<summary>
    /// 恐龙负重增加
    /// </summary>
    LoadUp = 13,
    ///<summary>
    /// 天气影响:减速降低
    /// </summary>
    Influence_SlowDown = 14,
    ///<summary>
    /// 天气影响:结冰降低
    /// </summary>
    Influence_IceDown = 15,
    ///<summary>
    /// 天气影响:吹雪降低
    /// </summary>
    Influence_WindDown = 16,
    ///<summary>
    /// 复活恢复体力增加
    /// </summary>
    ReviveStaminaUp = 17,
    ///<summary>
    /// 每秒体力消耗降低
    /// </summary>
    Stamina_ConsumeDown = 18,
    ///<summary>
    /// 击杀掉落金币增加
    /// </summary>
    Enemy_LootUp = 19,
    ///<summary>
    /// 打开宝箱掉率提升
    /// </summary>
    Treasure_LootUp = 20,
    ///<summary>
    /// 摧毁小花掉落金币提升
    /// </summary>
    Flower_LootUp = 21,
    ///<summary>
    /// 金币小怪出现概率提升
    /// </summary>
    Map_BubbleUp = 22,
    ///<summary>
    /// 地图金币范围增加
    /// </summary>
    Map_BubbleRadiusUp = 23,
    ///<summary>
    /// BUFF持续时间增加
    /// </summary>
    PowerUp_DurationUp = 24,
    ///<summary>
    /// 繁育所增加稀有度概率
    /// </summary>
    Breeding_Rarity_ProbUp = 25,
    ///<summary>
    /// 增加基因突变概率
    /// </summary>
    Breeding_Mutant_ProbUp = 26,
    ///<summary>
    /// 繁育所增加性别概率
    /// </summary>
    Breeding_Gender_ProbUp  = 27,
    ///<summary>
    /// 繁育所增加tag数量概率
    /// </summary>
    Breeding_TagNumber_ProbUp = 28,
    ///<summary>
    /// 繁育所减少繁育速度
    /// </summary>
    Breeding_TimeDown = 29,
    }
}
