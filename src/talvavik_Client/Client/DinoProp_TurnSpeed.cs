/*
 * Copies the upgrade's rotatingBlend into the basic layer of rot_speed, and its talent layer is
 * always set to 0.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_TurnSpeed : DinoPropBase 
	{
	    public DinoProp_TurnSpeed(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.rot_speed, data.m_upgradeData.rotatingBlend);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.rot_speed, 0);
	    }
	}
}
