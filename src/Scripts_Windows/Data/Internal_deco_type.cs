namespace Farmland.Data {
    /// <summary>
    /// Starts at 1 with no zero member, so a default value matches no named type.
    /// </summary>
    public enum Internal_deco_type {
        /// <summary> 装饰性 </summary>
        Decoration = 1,
        /// <summary> 宠物 </summary>
        Pet = 2,
        /// <summary> 特效 </summary>
        Effect = 3,
    }
}
