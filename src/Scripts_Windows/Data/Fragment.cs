namespace Farmland.Data
{
        /// <summary> 碎片品质类型 </summary>
        public enum Fragment
        {
                    /// <summary>
                    /// Values rise with quality, so Golden compares greater than Copper; None is 0
                    /// and is the default.
                    /// </summary>
                    None    = 0,     //无
                    Copper  = 1,      //铜
                    Silver  = 2,       //银
                    Golden  = 3        //金
        }
}
