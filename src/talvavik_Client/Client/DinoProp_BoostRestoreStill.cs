/*
 * Writes the upgrade's boostRestoreRateStill to the basic layer of boost_restore_still and always
 * writes 0 to its talent layer.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_BoostRestoreStill : DinoPropBase 
	{
	    public DinoProp_BoostRestoreStill(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.boost_restore_still, data.m_upgradeData.boostRestoreRateStill);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.boost_restore_still, 0);
	    }
	}
}
