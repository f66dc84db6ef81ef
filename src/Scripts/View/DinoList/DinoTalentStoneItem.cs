/*
 * Shows one talent stone in the dinosaur list with its icon, rarity background and level. A click
 * broadcasts DinoListClickStone carrying the item's transform and its stone data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using UnityEngine.EventSystems;

public class DinoTalentStoneItem : MonoBehaviour,IPointerClickHandler
{
    TalentStoneData m_stoneData;

    Image m_imgStone;
    Image m_imgRarity;
    Text m_txtLevel;

    public List<Sprite> m_listRarityBg;

    /// <summary>
    /// Child images and text are looked up on the first call only and reused after that, so the
    /// same item can be re-initialised with different stones.
    /// </summary>
    public void Init(TalentStoneData stoneData)
    {
        m_stoneData = stoneData;

        if (m_imgStone == null)
        {
            m_imgStone = transform.Find("imgStone").GetComponent<Image>();
        }
        m_imgStone.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(m_stoneData.m_cfgData.icon);

        if (m_imgRarity == null)
        {
            m_imgRarity = transform.Find("imgRarity").GetComponent<Image>();
        }
        // Rarity starts at 1, so rarity 1 uses the first background sprite.
        m_imgRarity.sprite = m_listRarityBg[m_stoneData.m_cfgData.rarity - 1];

        if (m_txtLevel == null)
        {
            m_txtLevel = transform.Find("txtLevel").GetComponent<Text>();
        }
        // A level of 3 displays as "Lv.3".
        m_txtLevel.text = "Lv." + m_stoneData.m_cfgData.level;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The item's own transform is sent along with the data, so a receiver gets both the stone
        // and the item that was clicked.
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.DinoListClickStone, transform, m_stoneData);
    }
}
