namespace Farmland.Data
{
        /// <summary>
        /// 游戏地图场景
        /// </summary>
        public enum GameLocation
        {
                    /// <summary>
                    /// None is 0, so an unassigned GameLocation reads as None.
                    /// </summary>
                    None = 0,
                  Homeland = 1,             //牧场
                    Explore = 2,            //探索
        }
}
