/*
 * Breeding variant: active only when the dinosaur is breed-visible and active, and its config
 * gender equals the list's filter value as an int.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Farmland.Data;


public class DinoItemBreeding : DinoItemBase
{
    protected override void SetItemActiveValue()
    {
        m_active = DinoData.BreedVisibal && DinoData.IsActive && DinoData.m_cfgData.gender == (int)Singleton<DinoListDataMgr>.Instance.dinoFilterData;
    }
}
