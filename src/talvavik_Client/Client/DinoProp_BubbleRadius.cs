/*
 * Copies the upgrade's bubbleRadius into the basic layer of bubble_radius, and its talent layer is
 * always set to 0.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_BubbleRadius : DinoPropBase 
	{
	    public DinoProp_BubbleRadius(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.bubble_radius, data.m_upgradeData.bubbleRadius);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.bubble_radius, 0);
	    }
	}
}
