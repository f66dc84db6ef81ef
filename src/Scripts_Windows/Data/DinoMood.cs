namespace Farmland.Data
{
        /// <summary> 恐龙心情类型 </summary>
        public enum DinoMood
        {
                    /// <summary>
                    /// The thousands digit groups moods: 1xxx for Happy, 2xxx for Normal, 3xxx for
                    /// the other six.
                    /// </summary>
                    Happy = 1001,        //愉快
                    Normal = 2001,      //正常
                    Tired = 3001,        //疲惫
                    Hurt = 3002,        //受伤
                    Weak = 3003,         //虚弱
                    Boring = 3004,       //无聊
                    Cold = 3005,         //着凉
                    Stomachache = 3006 //腹痛
        }
}
