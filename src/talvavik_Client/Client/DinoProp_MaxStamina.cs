/*
 * Fills max_stamina: the basic layer copies the upgrade's maxStamina, and the talent layer is
 * basic times the StaminaUp overlay parameter.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_MaxStamina : DinoPropBase 
	{
	    public DinoProp_MaxStamina(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.max_stamina, data.m_upgradeData.maxStamina);
        }

	    public override void CalcTalent()
	    {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.StaminaUp);
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.max_stamina);
			// For example, basic 50 with parameter 1.2 gives talent 60.
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.max_stamina, final);
	    }
	}
}
