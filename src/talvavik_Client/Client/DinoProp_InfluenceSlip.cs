/*
 * Fills influence_slip: the basic layer takes the upgrade's influenceIce, and the talent layer is
 * that value times the Influence_IceDown overlay parameter.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_InfluenceSlip : DinoPropBase 
	{
	    public DinoProp_InfluenceSlip(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.influence_slip, data.m_upgradeData.influenceIce);
        }

	    public override void CalcTalent()
	    {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.Influence_IceDown);
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.influence_slip);
			// For example, basic 4 with parameter 0.5 gives talent 2.
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.influence_slip, final);
	    }
	}
}
