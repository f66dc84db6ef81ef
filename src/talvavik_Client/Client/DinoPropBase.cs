/*
 * Base for per-attribute calculators bound to one DinosaurData. CalcBasic and CalcTalent fill the
 * basic and talent layers, and battle buffs are applied or undone one at a time through the
 * buff_delta and buff_mul accumulators.
 */
using System;
using UnityEngine;

namespace Farmland.Data
{
	public abstract class DinoPropBase
	{
		protected DinosaurData data;

		/// <summary>
		/// The battle value is (orig + buff_delta) * buff_mul, so add and remove calls must pair up
		/// for these to return to 0 and 1.
		/// </summary>
		public float buff_delta = 0;
		public float buff_mul = 1.0f;

		public int Type{get;set;}

		protected DinoPropBase(DinosaurData d){
			data = d;
		}

		protected void ClearBattleBuff()
		{
			buff_delta = 0;
			buff_mul = 1.0f;
		}

		// 计算 基础属性
		public abstract void CalcBasic();
		// 计算 天赋加成
		public abstract void CalcTalent();

		// 计算 战斗buff
	    public virtual void CalcBattleOrig()
	    {
	        this.ClearBattleBuff();
			data.SetSingleAttrib(AttribLayer.battle, (AttribType)Type, data.GetSingleAttrib_Default((AttribType) Type));
	    }	

		// buff是数值 因为属性多时 按属性多做的loop少 所以这里是反向计算buff值
		public virtual float CalcBattleBuff_Add(MapBuffData b)
		{
			return 0;
		}

		public virtual float CalcBattleBuff_Remove(MapBuffData b)
		{
			return 0;
		}

		public static void _NonNegative(ref float p)
		{
			if(p < 0){
				p = 0;
			}
		}

		public static void _Clamp(ref float p, float min, float max)
		{
			if(p > max){
				p = max;
			}
			if(p < min){
				p = min;
			}
		}

		// orig 为原值
		// param 为新值
		// final 为结果
		public static void _TakeEffect_Common(float orig, float param, int paramType, ref float delta, ref float mul, ref float final)
		{
			// Example with orig 5: trans 2 makes delta 2 and final 7, then scale 0.5 makes mul 1.5
			// and final 10.5. Overwrite sets final without touching delta or mul, and an unmatched
			// type leaves final unchanged.
			switch((DinosaurControl.BuffParamType)paramType){
				case DinosaurControl.BuffParamType.overwrite:{
					final = param;
				}break;
				case DinosaurControl.BuffParamType.trans:{
					delta += param;
					final = (orig + delta) * mul;
				}break;
				case DinosaurControl.BuffParamType.scale:{
					mul += param;
					final = (orig + delta) * mul;
				}break;
			}
		}

		public static void _RemoveEffect_Common(float orig, float param, int paramType, ref float delta, ref float mul, ref float final)
		{
			switch((DinosaurControl.BuffParamType)paramType){
				// Undoing an overwrite only recomputes from the accumulators, because overwrite
				// never changed them.
				case DinosaurControl.BuffParamType.overwrite:{
					final = (orig + delta) * mul;
				}break;
				case DinosaurControl.BuffParamType.trans:{
					delta -= param;
					final = (orig + delta) * mul;
				}break;
				case DinosaurControl.BuffParamType.scale:{
					mul -= param;
					final = (orig + delta) * mul;
				}break;
			}
		}	

		public static bool RequireSwitchFlag(int signal, ref bool flag)
		{
			//是否需要关闭原有效果
			bool need_switch = false;
			// Example: signal 1 with flag false returns true and sets flag true, and a second
			// signal 1 returns false and leaves it.
			if(signal > 0)
			{
				need_switch = !flag;
			}else{
				need_switch = flag;
			}
			//确定新开关
			if(need_switch){
				flag = !flag;
			}
			return need_switch;
		}		
	}
}
