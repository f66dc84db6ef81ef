/*
 * Fills influence_force: the basic layer takes the upgrade's influenceWind, and the talent layer
 * is that value times the Influence_WindDown overlay parameter.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_InfluenceForce : DinoPropBase 
	{
	    public DinoProp_InfluenceForce(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.influence_force, data.m_upgradeData.influenceWind);
        }

	    public override void CalcTalent()
	    {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.Influence_WindDown);
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.influence_force);
			// For example, basic 10 with parameter 0.8 gives talent 8.
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.influence_force, final);
	    }
	}
}
