/*
 * Fills max_boost: the basic layer copies the upgrade's maxBoost, and the talent layer is basic
 * times the MaxBoostUp overlay parameter.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_MaxBoost : DinoPropBase 
	{
	    public DinoProp_MaxBoost(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.max_boost, data.m_upgradeData.maxBoost);
        }

	    public override void CalcTalent()
	    {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.MaxBoostUp);
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.max_boost);
			// For example, basic 100 with parameter 1.1 gives talent 110.
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.max_boost, final);
	    }
	}
}
