/*
 * Fills a card showing how one animal stat changed, using AnimalLevelupCardData. Texts, colours,
 * arrows and the title come from comparing m_current with m_before, and the card is activated at
 * the end. ResetPos moves the card to x 1080 and hides it.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class AnimalLevelupCardUI : MonoBehaviour
{
    public Image m_imgAnimal;
    public Text m_txtAnimalName;
    public Image m_imgCard;
    public Text m_txtName;
    public Image m_imgBg;
    public Text m_txtBefore;
    public Text m_txtCurrent;
    public Text m_txtAdd;
    public GameObject m_imgIncrease;
    public GameObject m_imgDecrease;
    public Text m_txtTitle;
    private RectTransform m_rtTrans;

    public void Open(AnimalLevelupCardData cardData)
    {
        m_imgAnimal.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(cardData.m_AnimalIcon);
        m_txtAnimalName.text = cardData.m_animalName;
        m_imgCard.sprite = cardData.m_spriteIcon;
        m_imgCard.SetNativeSize();
        m_txtName.text = cardData.m_cardName;
        m_imgBg.sprite = cardData.m_spriteBg;

        // The before and after numbers show only when the value actually changed.
        if (cardData.m_current != cardData.m_before)
        {
            m_txtBefore.text = cardData.m_before.ToString();
            m_txtCurrent.text = cardData.m_current.ToString();
        }
        else
        {
            m_txtBefore.text = string.Empty;
            m_txtCurrent.text = string.Empty;
        }

        // For example, before 3 and current 5 shows "+2" in white with the increase arrow and
        // "UPGRADED!". A drop shows "-" in red with the decrease arrow.
        if (cardData.m_current > cardData.m_before)
        {
            float addValue = cardData.m_current - cardData.m_before;
            m_txtAdd.text = "+" + addValue;
            m_txtAdd.color = Color.white;
            m_imgIncrease.SetActive(true);
            m_imgDecrease.SetActive(false);
            m_txtTitle.text = "UPGRADED!";
        }
        else if (cardData.m_current < cardData.m_before)
        {
            float decreaseValue = cardData.m_before - cardData.m_current;
            m_txtAdd.text = "-" + decreaseValue;
            m_txtAdd.color = Color.red;
            m_imgIncrease.SetActive(false);
            m_imgDecrease.SetActive(true);
            m_txtTitle.text = "CHANGED!";
        }
        else
        {
            m_txtAdd.text = string.Empty;
            m_imgIncrease.SetActive(false);
            m_imgDecrease.SetActive(false);

            // When the value is unchanged, the card type decides the result. Ice and Wind set no
            // title, so the title keeps its previous text. Instead they swap the card sprite for
            // one named by the value; current 2 loads "UI/Texture/Ice_2".
            if (cardData.m_cardType == AnimalLevelUpCardType.Breed)
            {
                m_txtTitle.text = "Adult";
            }
            else if (cardData.m_cardType == AnimalLevelUpCardType.Explore)
            {
                m_txtTitle.text = "NEW!";
            }
            else if (cardData.m_cardType == AnimalLevelUpCardType.Ice)
            {
                m_imgCard.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("UI/Texture/Ice_" + cardData.m_current);
            }
            else if (cardData.m_cardType == AnimalLevelUpCardType.Wind)
            {
                m_imgCard.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("UI/Texture/Wind_" + cardData.m_current);
            }
        }

        m_txtTitle.color = cardData.m_clrTitle;
        m_txtName.color = cardData.m_clrContent;

        gameObject.SetActive(true);
    }

    public void ResetPos()
    {
        // The RectTransform is fetched once and then cached.
        if (m_rtTrans == null)
        {
            m_rtTrans = GetComponent<RectTransform>();
        }

        Vector2 pos = m_rtTrans.anchoredPosition;
        // Only x changes; y keeps its current anchored value.
        pos.x = 1080;
        m_rtTrans.anchoredPosition = pos;
        gameObject.SetActive(false);
    }
}

/// <summary>
/// The animal icon is given as a resource path and loaded when the card opens. The card and
/// background sprites are given ready to use. m_before and m_current are floats, so differences
/// print as float values.
/// </summary>
public class AnimalLevelupCardData
{
    public string m_AnimalIcon;
    public string m_animalName;
    public AnimalLevelUpCardType m_cardType;
    public string m_cardName;
    public float m_before;
    public float m_current;
    public Sprite m_spriteIcon;
    public Sprite m_spriteBg;
    public Color m_clrTitle;
    public Color m_clrContent;
}
