/*
 * Fills boost_dist: the basic layer copies the upgrade's boostDistance, and the talent layer is
 * that basic value times the BoostDistanceUp overlay parameter.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_BoostDist : DinoPropBase 
	{
	    public DinoProp_BoostDist(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.boost_dist, data.m_upgradeData.boostDistance);
        }

	    public override void CalcTalent()
	    {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.BoostDistanceUp);
			// Reads the basic layer back, so CalcBasic has to run first.
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.boost_dist);
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.boost_dist, final);
	    }
	}
}
