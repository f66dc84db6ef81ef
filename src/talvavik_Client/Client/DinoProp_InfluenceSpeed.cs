/*
 * Fills influence_speed: the basic layer takes the upgrade's influenceSlow, and the talent layer
 * is that value times the Influence_SlowDown overlay parameter.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_InfluenceSpeed : DinoPropBase 
	{
	    public DinoProp_InfluenceSpeed(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.influence_speed, data.m_upgradeData.influenceSlow);
        }

	    public override void CalcTalent()
	    {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.Influence_SlowDown);
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.influence_speed);
			// For example, basic 6 with parameter 0.5 gives talent 3.
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.influence_speed, final);
	    }
	}	
}
