/*
 * Copies the upgrade's qteCD into the basic layer of qte_cd, and its talent layer is always set to
 * 0.
 */
using UnityEngine;

namespace Farmland.Data
{
	public class DinoProp_QteCD : DinoPropBase 
	{
	    public DinoProp_QteCD(DinosaurData d) : base(d)
	    {
	    }

        public override void CalcBasic()
        {
			data.SetSingleAttrib(AttribLayer.basic, AttribType.qte_cd, data.m_upgradeData.qteCD);
        }

	    public override void CalcTalent()
	    {
			data.SetSingleAttrib(AttribLayer.talent, AttribType.qte_cd, 0);
	    }
	}
}
