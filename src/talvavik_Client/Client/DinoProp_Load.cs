/*
 * Fills load: the basic layer copies the upgrade's load, and the talent layer is basic times the
 * LoadUp overlay parameter.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_Load : DinoPropBase 
	{
	    public DinoProp_Load(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.load, data.m_upgradeData.load);
        }

	    public override void CalcTalent()
	    {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.LoadUp);
			// Reads the basic layer back, so CalcBasic must run before this.
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.load);
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.load, final);
	    }
	}
}
