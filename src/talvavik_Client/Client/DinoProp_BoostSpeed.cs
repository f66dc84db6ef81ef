/*
 * Copies the upgrade's boostSpeed into the basic layer of boost_speed, and its talent layer is
 * always set to 0.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_BoostSpeed : DinoPropBase 
	{
	    public DinoProp_BoostSpeed(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.boost_speed, data.m_upgradeData.boostSpeed);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.boost_speed, 0);
	    }
	}
}
