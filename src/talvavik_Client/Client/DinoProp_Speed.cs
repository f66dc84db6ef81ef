/*
 * Calculates move_speed. The basic layer comes from the upgrade's speed, and the talent layer is
 * basic times the SpeedUp parameter. Battle buffs are applied or undone through the shared
 * accumulators and floored at zero before being written to the battle layer.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_Speed : DinoPropBase 
	{
	    public DinoProp_Speed(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.move_speed, data.m_upgradeData.speed);
        }

        public override void CalcTalent()
        {
			float delta = data.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.SpeedUp);
			float orig  = data.GetSingleAttrib(AttribLayer.basic, AttribType.move_speed);
			float final = orig * delta;
			data.SetSingleAttrib(AttribLayer.talent, AttribType.move_speed, final);            
        }

	    public override float CalcBattleBuff_Add(MapBuffData b)
	    {
			// The base value comes from GetSingleAttrib_Default, not the talent layer, so each
			// call rebuilds the battle value from it plus the accumulated delta and mul.
			float orig  = data.GetSingleAttrib_Default(AttribType.move_speed);
			float final = 0;
			_TakeEffect_Common(orig, b.para, b.changeType, ref buff_delta, ref buff_mul, ref final);
			// A trans of -5 on orig 3 stores 0, while buff_delta still holds -5 for later buffs.
			_NonNegative(ref final);
			data.SetSingleAttrib(AttribLayer.battle, AttribType.move_speed, final);
			return final;
        }

	    public override float CalcBattleBuff_Remove(MapBuffData b)
	    {
			float orig  = data.GetSingleAttrib_Default(AttribType.move_speed);
			float final = 0;
			_RemoveEffect_Common(orig, b.para, b.changeType, ref buff_delta, ref buff_mul, ref final);
			_NonNegative(ref final);
			data.SetSingleAttrib(AttribLayer.battle, AttribType.move_speed, final);
			return final;
	    }
	}
}
