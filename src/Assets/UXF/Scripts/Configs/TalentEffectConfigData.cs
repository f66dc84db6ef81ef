/*
 * Talent effect record with no [Key] field; canOverlay casts effectType to TalentEffectType and
 * asks TalentDataMgr for that type's overlayClient flag on every read.
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "talentStoneEffect")]
public class TalentEffectConfigData
{
    public int id;
    public string effectTypeName;
    public int effectType;
    public List<float> effectPara;
    public bool canOverlay
    {
        get
        {
            TalentEffectType effectType = (TalentEffectType)this.effectType;
            return Singleton<TalentDataMgr>.Instance.GetEffectTypeCfgData(effectType).overlayClient;
        }
    }
}
