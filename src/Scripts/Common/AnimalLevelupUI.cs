/*
 * Builds and steps through a deck of level-up cards for one animal, passed as DinosaurData in
 * param[0]. InitCardDatas compares the animal's current upgrade data with the previous level's and
 * adds one card per changed stat, after a milestone card at the adult or breed level. InitUI
 * closes straight away through OnBtnOK when no card was made. Otherwise each Next press runs
 * CardFlyEnd then NextCard, which cycle the pooled card views in m_cards while m_index walks the
 * data list. When the last card is open, Next is swapped for OK, which runs the ok callback and
 * exits.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalLevelupUI : CallbackUI
{
    public GameObject m_btnNext, m_btnOK;
    /// <summary>
    /// Pool of card views reused in turn; more cards than views can be shown because the view index
    /// wraps back to 0.
    /// </summary>
    public List<AnimalLevelupCardUI> m_cards;
    public GameObject m_cardPos;
    public float m_cardFlyTime;
    /// <summary>
    /// Per-type icon and background sprites set in the Inspector; Ice and Wind have only
    /// backgrounds.
    /// </summary>
    public Sprite m_spExplore, m_spBreed, m_spLoad, m_spBubblePerMin, m_spStamina
        , m_spSpeed, m_spDash, m_spStrength, m_spIQ, m_bgExplore, m_bgBreed, m_bgLoad
        , m_bgBubblePerMin, m_bgStamina, m_bgSpeed, m_bgDash, m_bgStrength, m_bgIQ, m_bgIce, m_bgWind;

    /// <summary>
    /// Title text colours per card type; each is white unless set on the component.
    /// </summary>
    public Color m_clrExploreTitle = Color.white, m_clrBreedTitle = Color.white, m_clrLoadTitle = Color.white
        , m_clrBubblePerMinTitle = Color.white, m_clrStaminaTitle = Color.white, m_clrSpeedTitle = Color.white
        , m_clrDashTitle = Color.white, m_clrStrengthTitle = Color.white, m_clrIQTitle = Color.white
        , m_clrIceTitle = Color.white, m_clrWindTitle = Color.white;

    /// <summary>
    /// Content text colours per card type, paired with the title colours above and also white by
    /// default.
    /// </summary>
    public Color m_clrExploreContent = Color.white, m_clrBreedContent = Color.white, m_clrLoadContent = Color.white
        , m_clrBubblePerMinContent = Color.white, m_clrStaminaContent = Color.white, m_clrSpeedContent = Color.white
        , m_clrDashContent = Color.white, m_clrStrengthContent = Color.white, m_clrIQContent = Color.white
        , m_clrIceContent = Color.white, m_clrWindContent = Color.white;

    /// <summary>
    /// Cards for the current level-up, in the fixed order InitCardDatas builds them.
    /// </summary>
    private List<AnimalLevelupCardData> m_listCardDatas = new List<AnimalLevelupCardData>();
    /// <summary>
    /// Both start at -1 so the first CardFlyEnd moves them to 0; m_cardIndex picks the view in
    /// m_cards and m_index the entry in m_listCardDatas.
    /// </summary>
    private int m_cardIndex = -1, m_index = -1;
    /// <summary>
    /// Card view shown on the previous step, kept so it can be reset and hidden on a later step.
    /// </summary>
    private AnimalLevelupCardUI m_preCard = null;

    public override void OnEnter(System.Action ok, System.Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        // The as cast yields null for any other type, and InitCardDatas then reads fields from
        // that value.
        InitUI(param[0] as DinosaurData);
    }

    public void InitUI(DinosaurData animalData)
    {
        InitCardDatas(animalData);
        // No stat changed at this level, so the dialog closes without showing a card, still going
        // through the ok callback.
        if (m_listCardDatas.Count == 0)
        {
            this.OnBtnOK();
        }
        else
        {
            // OK stays hidden until NextCard reaches the last entry; the first card is opened by
            // the same path a Next press uses.
            this.m_btnOK.SetActive(false);
            this.m_btnNext.SetActive(true);
            this.OnBtnNext();
        }

        // The sound plays in both branches, including after an immediate close.
        SoundMgr.instace.PlaySound(SoundType.DinoLevelUp);                          //audio
    }

    private void NextCard()
    {
        // With three views and four entries, entries 0 to 3 use views 0, 1, 2 and then 0 again.
        AnimalLevelupCardUI card = this.m_cards[m_cardIndex];
        card.ResetPos();
        // Moving the view to the end of the sibling order draws it above the other card views in
        // the Canvas.
        card.transform.SetAsLastSibling();
        card.Open(m_listCardDatas[m_index]);
        // On the last entry the Next button is replaced by OK, leaving the user with OK alone.
        if (m_index == m_listCardDatas.Count - 1)
        {
            this.m_btnNext.SetActive(false);
            this.m_btnOK.SetActive(true);
        }
    }

    /// <summary>
    /// Advances both indices for the next card, hides the view used on the previous step and resets
    /// the one before that. Trace: the first call finds m_cardIndex at -1, hides nothing and moves
    /// to view 0, entry 0. The second hides view 0 and moves to view 1, entry 1. The third resets
    /// view 0, hides view 1 and moves to view 2, or wraps to 0.
    /// </summary>
    private void CardFlyEnd()
    {
        AnimalLevelupCardUI tmpCard = null;
        if (m_cardIndex >= 0)
        {
            tmpCard = this.m_cards[m_cardIndex];
        }
        if (null != m_preCard)
        {
            m_preCard.ResetPos();
        }
        m_preCard = tmpCard;
        if (null != m_preCard)
        {
            m_preCard.gameObject.SetActive(false);
        }
        m_cardIndex++;
        // Only the view index wraps; m_index keeps counting.
        if (m_cardIndex >= this.m_cards.Count)
        {
            m_cardIndex = 0;
        }
        m_index++;
    }

    /// <summary>
    /// Order matters: CardFlyEnd must advance the indices before NextCard reads them.
    /// </summary>
    public void OnBtnNext()
    {
        CardFlyEnd();
        NextCard();
    }

    public void OnBtnOK()
    {
        // Reached both from the OK button and from InitUI when there are no cards.
        this.OKCallback();
        Singleton<UIMgr>.Instance.Exit();
    }

    private void InitCardDatas(DinosaurData animalData)
    {
        this.m_listCardDatas.Clear();
        // The previous level's upgrade data is the baseline for every before/after card; the
        // current level's values come from animalData.m_upgradeData.
        DinosaurUpgradeData lastLevelUpgradeData = Singleton<DinosaurDataMgr>.Instance.GetDinoUpgradeData(animalData.m_cfgData.id, animalData.m_rtData.m_level - 1);
        // The adult level is checked first, so if both config levels were equal only the Explore
        // card would be added. Milestone cards carry 0 for both values.
        if (animalData.m_rtData.m_level == Singleton<UtilityDataMgr>.Instance.ConfigData.Animal_Adult_Level)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.Explore;
            data.m_cardName = "Go! Explore!";
            data.m_before = 0;
            data.m_current = 0;
            data.m_spriteIcon = this.m_spExplore;
            data.m_spriteBg = this.m_bgExplore;
            data.m_clrTitle = this.m_clrExploreTitle;
            data.m_clrContent = this.m_clrExploreContent;
            this.m_listCardDatas.Add(data);
        }
        else if (animalData.m_rtData.m_level == Singleton<UtilityDataMgr>.Instance.ConfigData.Animal_Breed_Level)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.Breed;
            data.m_cardName = "Grown Up";
            data.m_before = 0;
            data.m_current = 0;
            data.m_spriteIcon = this.m_spBreed;
            data.m_spriteBg = this.m_bgBreed;
            data.m_clrTitle = this.m_clrBreedTitle;
            data.m_clrContent = this.m_clrBreedContent;
            this.m_listCardDatas.Add(data);
        }

        // Each stat below adds its own card only when its value differs from the previous level.
        // For example, load going from 10 to 12 gives a Load card with before 10 and current 12,
        // while an unchanged stat adds nothing.
        if (animalData.m_upgradeData.load != lastLevelUpgradeData.load)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.Load;
            data.m_cardName = "Load";
            data.m_before = lastLevelUpgradeData.load;
            data.m_current = animalData.m_upgradeData.load;
            data.m_spriteIcon = this.m_spLoad;
            data.m_spriteBg = this.m_bgLoad;
            data.m_clrTitle = this.m_clrLoadTitle;
            data.m_clrContent = this.m_clrLoadContent;
            this.m_listCardDatas.Add(data);
        }

        if (animalData.m_upgradeData.produceBubbleMinute != lastLevelUpgradeData.produceBubbleMinute)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.BubblePerMinute;
            data.m_cardName = "Income";
            // Both values are scaled by 60 for display, so 0.5 becomes 30.
            data.m_before = lastLevelUpgradeData.produceBubbleMinute * 60f;
            data.m_current = animalData.m_upgradeData.produceBubbleMinute * 60f;
            data.m_spriteIcon = this.m_spBubblePerMin;
            data.m_spriteBg = this.m_bgBubblePerMin;
            data.m_clrTitle = this.m_clrBubblePerMinTitle;
            data.m_clrContent = this.m_clrBubblePerMinContent;
            this.m_listCardDatas.Add(data);
        }

        if (animalData.m_upgradeData.maxStamina != lastLevelUpgradeData.maxStamina)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.Stamina;
            data.m_cardName = "Stamina";
            data.m_before = lastLevelUpgradeData.maxStamina;
            data.m_current = animalData.m_upgradeData.maxStamina;
            data.m_spriteIcon = this.m_spStamina;
            data.m_spriteBg = this.m_bgStamina;
            data.m_clrTitle = this.m_clrStaminaTitle;
            data.m_clrContent = this.m_clrStaminaContent;
            this.m_listCardDatas.Add(data);
        }

        if (animalData.m_upgradeData.speed != lastLevelUpgradeData.speed)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.Speed;
            data.m_cardName = "Speed";
            data.m_before = lastLevelUpgradeData.speed;
            data.m_current = animalData.m_upgradeData.speed;
            data.m_spriteIcon = this.m_spSpeed;
            data.m_spriteBg = this.m_bgSpeed;
            data.m_clrTitle = this.m_clrSpeedTitle;
            data.m_clrContent = this.m_clrSpeedContent;
            this.m_listCardDatas.Add(data);
        }

        if (animalData.m_upgradeData.boostDistance != lastLevelUpgradeData.boostDistance)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.Dash;
            data.m_cardName = "Dash";
            data.m_before = lastLevelUpgradeData.boostDistance;
            data.m_current = animalData.m_upgradeData.boostDistance;
            data.m_spriteIcon = this.m_spDash;
            data.m_spriteBg = this.m_bgDash;
            data.m_clrTitle = this.m_clrDashTitle;
            data.m_clrContent = this.m_clrDashContent;
            this.m_listCardDatas.Add(data);
        }

        if (animalData.m_upgradeData.strength != lastLevelUpgradeData.strength)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.Strength;
            data.m_cardName = "Strength";
            data.m_before = lastLevelUpgradeData.strength;
            data.m_current = animalData.m_upgradeData.strength;
            data.m_spriteIcon = this.m_spStrength;
            data.m_spriteBg = this.m_bgStrength;
            data.m_clrTitle = this.m_clrStrengthTitle;
            data.m_clrContent = this.m_clrStrengthContent;
            this.m_listCardDatas.Add(data);
        }

        if (animalData.m_upgradeData.iceInd != lastLevelUpgradeData.iceInd)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.Ice;
            data.m_cardName = "Skate";
            // Both m_before and m_current take the current level's iceInd, and m_spriteIcon is
            // left unset for this card.
            data.m_before = animalData.m_upgradeData.iceInd;
            data.m_current = animalData.m_upgradeData.iceInd;
            data.m_spriteBg = this.m_bgIce;
            data.m_clrTitle = this.m_clrIceTitle;
            data.m_clrContent = this.m_clrIceContent;
            this.m_listCardDatas.Add(data);
        }

        if (animalData.m_upgradeData.windInd != lastLevelUpgradeData.windInd)
        {
            AnimalLevelupCardData data = new AnimalLevelupCardData();
            data.m_AnimalIcon = animalData.Icon;
            data.m_animalName = animalData.GetName();
            data.m_cardType = AnimalLevelUpCardType.Wind;
            data.m_cardName = "Windsurfing";
            // As with Ice, both values come from the current level and no icon sprite is set.
            data.m_before = animalData.m_upgradeData.windInd;
            data.m_current = animalData.m_upgradeData.windInd;
            data.m_spriteBg = this.m_bgWind;
            data.m_clrTitle = this.m_clrWindTitle;
            data.m_clrContent = this.m_clrWindContent;
            this.m_listCardDatas.Add(data);
        }
    }
}
