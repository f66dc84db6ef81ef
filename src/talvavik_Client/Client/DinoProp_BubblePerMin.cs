/*
 * Copies the upgrade's produceBubbleMinute into the basic layer of bubble_per_min and always sets
 * the talent layer to 0.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_BubblePerMin : DinoPropBase 
	{
	    public DinoProp_BubblePerMin(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.bubble_per_min, data.m_upgradeData.produceBubbleMinute);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.bubble_per_min, 0);
	    }
	}
}
