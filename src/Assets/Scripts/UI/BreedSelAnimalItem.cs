/*
 * Adds tag icons to a selectable animal entry. After the base setup, it loads one sprite per
 * configured tag from the AnimalTag icon folder and shows the matching image slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class BreedSelAnimalItem : SelectDinoItem
{
    public List<Image> m_listTag;

    public override void InitUI(DinosaurData dinoData, bool active)
    {
        base.InitUI(dinoData, active);

        if (m_dinoData == null) return;

        // m_listTag must have at least as many images as the config has tags. Slots past the tag
        // count are left as they were.
        for (int i = 0; i < m_dinoData.m_cfgData.tag.Count; i++)
        {
            DinoTag tag = (DinoTag)dinoData.m_cfgData.tag[i];
            m_listTag[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + tag);
            m_listTag[i].gameObject.SetActive(true);
        }
    }
}
