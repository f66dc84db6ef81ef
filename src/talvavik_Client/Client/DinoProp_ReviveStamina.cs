/*
 * Fills revive_stamina: the basic layer copies the upgrade's reviveStamina, and the talent layer
 * is basic times the ReviveStaminaUp overlay parameter.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_ReviveStamina : DinoPropBase 
	{
	    public DinoProp_ReviveStamina(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.revive_stamina, data.m_upgradeData.reviveStamina);
        }

	    public override void CalcTalent()
	    {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.ReviveStaminaUp);
			// Reads the basic layer back, so CalcBasic has to run first.
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.revive_stamina);
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.revive_stamina, final);
	    }
	}
}
