/*
 * Copies the upgrade's specialDashAttack into the basic layer of special_dash_atk and always sets
 * the talent layer to 0.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_SpecialDashATK : DinoPropBase 
	{
	    public DinoProp_SpecialDashATK(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.special_dash_atk, data.m_upgradeData.specialDashAttack);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.special_dash_atk, 0);
	    }
	}	
}
