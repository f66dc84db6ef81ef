/*
 * Calculates strength. The basic layer comes from the upgrade's strength, and the talent layer is
 * basic times the StrengthUp parameter. Battle buffs are added or removed through the shared
 * accumulators, with the result floored at zero.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_Strength : DinoPropBase 
	{
	    public DinoProp_Strength(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.strength, data.m_upgradeData.strength);
        }

	    public override float CalcBattleBuff_Add(MapBuffData b)
	    {
			// Every call starts again from GetSingleAttrib_Default, so the stored battle value is
			// never read back.
			float orig  = data.GetSingleAttrib_Default(AttribType.strength);
			float final = 0;
			_TakeEffect_Common(orig, b.para, b.changeType, ref buff_delta, ref buff_mul, ref final);
			_NonNegative(ref final);
			data.SetSingleAttrib(AttribLayer.battle, AttribType.strength, final);
			return final;
	    }

	    public override float CalcBattleBuff_Remove(MapBuffData b)
	    {
			float orig  = data.GetSingleAttrib_Default(AttribType.strength);
			float final = 0;
			// Undoes the matching add: with orig 4, adding scale 0.5 gives mul 1.5 and 6, and
			// removing it restores mul 1 and 4.
			_RemoveEffect_Common(orig, b.para, b.changeType, ref buff_delta, ref buff_mul, ref final);
			_NonNegative(ref final);
			data.SetSingleAttrib(AttribLayer.battle, AttribType.strength, final);
			return final;
	    }

	    public override void CalcTalent()
	    {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.StrengthUp);
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.strength);
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.strength, final);
	    }
	}
}
