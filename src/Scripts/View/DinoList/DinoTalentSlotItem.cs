/*
 * Shows one talent slot on a dinosaur: the tag icon, a frame sprite chosen by the equipped stone's
 * tag, and a highlight effect. The effect is shown when the stone's config marks it as relevant to
 * the current list type. Clicks go back to the owner through the callback given to InitUI.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using UnityEngine.EventSystems;
using Farmland.Data;

public class DinoTalentSlotItem : MonoBehaviour, IPointerClickHandler
{
    TalentSlotData m_slotData;

    Image m_imgTag;
    public Sprite m_spEmptySlot;
    public List<Sprite> m_listEquipSlot;

    Action<DinoTalentSlotItem> m_clickCallbaack;

    public TalentSlotData SlotData
    {
        get { return m_slotData; }
    }

    /// <summary>
    /// Null when the item has no slot data. Otherwise it is the slot's stone, which may itself be
    /// null for an empty slot.
    /// </summary>
    public TalentStoneData stoneData
    {
        get
        {
            if (m_slotData == null)
            {
                return null;
            }
            return m_slotData.stoneData;
        }
    }

    /// <summary>
    /// The slot data may be null. In that case the frame image is disabled and neither the frame
    /// sprite nor the effect is changed.
    /// </summary>
    public void InitUI(DinoTag tag, TalentSlotData slotData, Action<DinoTalentSlotItem> clickCallback)
    {
        m_slotData = slotData;
        m_clickCallbaack = clickCallback;

        var imgTag = transform.Find("imgTag").GetComponent<Image>();
        Image imgEquipSlot = transform.GetComponent<Image>();


        // The tag's enum name is the sprite file name under Icons/AnimalTag.
        imgTag.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + tag);
        //透明并且特效不可见
        var effTrans = transform.Find("Eff_dinoTalent");
        imgEquipSlot.enabled = m_slotData != null;
        if (m_slotData != null)
        {
            if (m_slotData.stoneData != null)
            {
                // Stone tags start at 1, so tag 1 picks the first sprite in m_listEquipSlot and
                // tag n needs at least n entries.
                imgEquipSlot.sprite = m_listEquipSlot[m_slotData.stoneData.m_cfgData.tag - 1];
                // The effect is only toggled when the config has a non-empty highlight list. With
                // no highlight entries, the effect keeps whatever state it already had.
                if (slotData.stoneData.m_cfgData.highlight != null && slotData.stoneData.m_cfgData.highlight.Count > 0)
                {
                    bool isShowLight = false;
                    for (int i = 0; i < slotData.stoneData.m_cfgData.highlight.Count; ++i)
                    {
                        // Each highlight entry is a DinoListType stored as an int. A match with
                        // the current list type makes the stone a candidate for the glow.
                        if (slotData.stoneData.m_cfgData.highlight[i]== (int)Singleton<DinoListDataMgr>.Instance.dinoListType)
                        {
                            // For building guard lists, a match on type is not enough. One of the
                            // stone's talent effects must also have a first parameter equal to the
                            // config id of the building being filtered for. The filter data must
                            // then be a BuildingData.
                            if (Singleton<DinoListDataMgr>.Instance.dinoListType == DinoListType.BuildingGuard)
                            {
                                BuildingData data = Singleton<DinoListDataMgr>.Instance.dinoFilterData as BuildingData;
                                for (int j = 0; j < slotData.stoneData.m_cfgData.effectID.Count; ++j)
                                {
                                    var effectData = Singleton<TalentDataMgr>.Instance.GetTalentEffectConfigData(slotData.stoneData.m_cfgData.effectID[j]);
                                    if (effectData.effectPara[0] == data.m_cfgData.id)
                                    {
                                        isShowLight = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                isShowLight = true;
                            }
                        }                        
                    }
                    effTrans.gameObject.SetActive(isShowLight);
                }
            }
            else
            {
                // An empty slot shows the empty frame and always hides the effect.
                imgEquipSlot.sprite = m_spEmptySlot;
                effTrans.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Passes this item itself to the callback, so the owner can read SlotData or stoneData from
    /// it.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_clickCallbaack != null)
        {
            m_clickCallbaack(this);
        }
    }
}
