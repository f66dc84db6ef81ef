/*
 * Writes the upgrade's boostRestoreRateMove to the basic layer of boost_restore_move and always
 * writes 0 to its talent layer.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_BoostRestoreMove : DinoPropBase 
	{
	    public DinoProp_BoostRestoreMove(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.boost_restore_move, data.m_upgradeData.boostRestoreRateMove);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.boost_restore_move, 0);
	    }
	}	
}
