/*
 * Copies the upgrade's commonAttack into the basic layer of common_atk, and its talent layer is
 * always set to 0.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_CommonATK : DinoPropBase 
	{
	    public DinoProp_CommonATK(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.common_atk, data.m_upgradeData.commonAttack);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.common_atk, 0);
	    }
	}
}
