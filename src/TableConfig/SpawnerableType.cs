namespace Farmland.Data {
    /// <summary>
    /// 可生产的类型
    /// </summary>
    public enum SpawnerableType {
        /// <summary> 无  </summary>
        none = 0, // 无
        /// <summary> 小花  </summary>
        flower = 1,
        
        /// <summary> 道具 </summary>
        item = 2,
        
        /// <summary> BUFF </summary>
        power_up = 3,
        
        /// <summary> 动物 </summary>
        animal = 4,
        
        /// <summary> 宝箱 </summary>
        treasure = 5,
    }
}
