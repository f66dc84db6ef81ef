/*
 * Fills one item of the breeding result list from an animal config, showing the baby icon, a
 * first-obtain marker, up to one icon per tag slot, and gender and rarity sprites whose paths come
 * from enum member names.
 */
using Farmland.Data;
using System.Collections.Generic;
using Script.Farmland.Data;

public class BreedChildItem : UnityEngine.MonoBehaviour
{
    public List<UnityEngine.UI.Image> m_listTag;
    public UnityEngine.UI.Image m_imgIcon;
    public UnityEngine.GameObject m_new;
    public UnityEngine.UI.Image m_imgGender;
    public UnityEngine.UI.Image m_imgRarity;
   

    public void InitUI(DinosaurBaseConfigData cfg)
    {
        m_imgIcon.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(cfg.iconBaby);
        m_new.SetActive(Singleton<PokedexMgr>.Instance.IsFirstObtain(cfg.id));

        // Slots beyond the config's tag count are hidden. For example, three slots with two tags
        // show slots 0 and 1 and hide slot 2.
        for (int i = 0; i < m_listTag.Count; i++)
        {
            if (i < cfg.tag.Count)
            {
                DinoTag tag = (DinoTag)(cfg.tag[i]);
                m_listTag[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + tag);
                m_listTag[i].gameObject.SetActive(true);
            }
            else
            {
                m_listTag[i].gameObject.SetActive(false);
            }
        }

        Gender gender = (Gender)(cfg.gender);
        m_imgGender.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("UI/Texture/" + gender);

        AnimalRarity rarity = (AnimalRarity)(cfg.rarity);
        m_imgRarity.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("UI/Texture/" + rarity);
    }
}
