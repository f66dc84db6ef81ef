/*
 * Copies the upgrade's specialDashLastTime into the basic layer of special_dash_last and always
 * sets the talent layer to 0.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_SpecialDashTime : DinoPropBase 
	{
	    public DinoProp_SpecialDashTime(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.special_dash_last, data.m_upgradeData.specialDashLastTime);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.special_dash_last, 0);
	    }
	}
}
