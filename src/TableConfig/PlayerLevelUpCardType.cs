namespace Farmland.Data {
        /// <summary>
        /// Building_Unlock is 0, so an unset value reads as a building unlock, and there is no none
        /// member. Values run 0 to 6.
        /// </summary>
        public enum PlayerLevelUpCardType {
                /// <summary> 建筑解锁 </summary>
                Building_Unlock = 0,
                /// <summary> 建筑升级 </summary>
                Building_Upgrade = 1,
                ///<summary> 资源解锁 </summary>
                Resource_Unlock = 2,
                ///<summary> 活动解锁 </summary>
                Activity_Unlock = 3,
                /// <summary> 动物解锁 </summary>
                Animal_Unlock = 4,
                /// <summary> 世界解锁 </summary>
                World_Unlock = 5,
                /// <summary>区域解锁</summary>
                Island_Unlock = 6,
        }
}
