/*
 * Drives the stable's main panel for the selected animal and its current activity. InitUI stores
 * the Stable, asks it to prepare its activity data, and fills both sections from that shared
 * Stable state. UpdateActivityUI sends the activity type to one per-type method. The button
 * handlers open a tooltip on the tapped element, the detail screen, or a confirm-then-network flow
 * that fills stamina for diamonds. Update redraws the stamina figures at most every half second.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class ActivityMainUI : MonoBehaviour
{
    public Image m_imgRarity;
    public Image m_imgGender;
    public Text m_txtIncome;
    public Image m_imgMood;
    public Text m_txtStamina;
    public Text m_txtStaminaTime;
    public Transform m_tagRoot;

    public AutoHideTipUI m_autoHideTipUI;

    public Image m_imgActivity;
    public Text m_txtActivity;

    public GameObject m_animalRoot;
    public GameObject m_activityRoot;

    public Sprite   m_spTalkingDino;
    public Sprite   m_spBath;
    public Sprite   m_spSleep;
    public Sprite   m_spFreeRoaming;

    public Image m_imgFavorite;
    public Text m_txtFavorite;
    public Text  m_txtFavCnt;

    public Text  m_txtFeedCnt;

    private Stable m_stable;
    /// <summary>
    /// Time of the last stamina redraw, used by Update to limit how often it runs.
    /// </summary>
    private float m_startTime;

    public void InitUI(Stable stable)
    {
        m_stable = stable;
        // This has to run before activityData is read below.
        m_stable.InitActivity();

		// The animal section is shown only when an animal is present and its status is Free. The
		// activity section is shown whenever activity data exists.
		m_animalRoot.SetActive(m_stable.curAnimalData != null && m_stable.curAnimalData.m_rtData.m_animalStatus == AnimalStatus.Free);
        m_activityRoot.SetActive(m_stable.activityData != null);
        UpdateAnimalInfo();
        UpdateActivityUI();
    }

    /// <summary>
    /// When no animal is selected this does nothing, so the widgets keep whatever they showed
    /// before.
    /// </summary>
    private void UpdateAnimalInfo()
    {
        if (m_stable.curAnimalData != null)
        {
            AnimalRarity rarity = (AnimalRarity)m_stable.curAnimalData.m_cfgData.rarity;
            // The sprite path is built from the enum name, so every rarity value needs a texture
            // of that name under UI/Texture. The same holds for gender below.
            m_imgRarity.sprite = ResourceCacheMgr.Instance.LoadSprite("UI/Texture/" + rarity);

            Gender gender = (Gender)m_stable.curAnimalData.m_cfgData.gender;
			m_imgGender.sprite = ResourceCacheMgr.Instance.LoadSprite("UI/Texture/" + gender);

            // The per-minute rate is turned into a per-hour figure and truncated, for example 1.25
            // per minute becomes "75/h".
            m_txtIncome.text = (int)(m_stable.curAnimalData.BubblePerMin * 60) + "/h";
            DinoMoodConfigData cfgData = DinoMoodMgr.Instance.GetDinoMoodConfigData(m_stable.curAnimalData.m_rtData.m_mood);
            if (cfgData != null)
            {
                m_imgMood.sprite = ResourceCacheMgr.Instance.LoadSprite(cfgData.icon);
            }
            // Tag slots are children named "0", "1" and so on. With 4 slots and 2 tags, slots 0
            // and 1 get icons and slots 2 and 3 are hidden.
            for (int i = 0; i < m_tagRoot.childCount; i++)
            {
                Image img = m_tagRoot.Find(i.ToString()).GetComponent<Image>();
                if (i < m_stable.curAnimalData.m_cfgData.tag.Count)
                {
                    DinoTag tag = (DinoTag)m_stable.curAnimalData.m_cfgData.tag[i];
					img.sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + tag);
                }
                img.gameObject.SetActive(i < m_stable.curAnimalData.m_cfgData.tag.Count);
            }
        }
    }

    public void UpdateActivityUI()
    {
        // The favorite panel and feed count are cleared first, so activities other than feeding
        // never show values left over from an earlier feed.
        m_imgFavorite.transform.parent.gameObject.SetActive(false);
        m_txtFeedCnt.text = string.Empty;

        if (m_stable.curAnimalData != null && m_stable.activityData != null)
        {
            switch ((AnimalActivity)m_stable.activityData.m_actType)
            {
                case AnimalActivity.Feed:
                    UpdateFeedUI();
                    break;
                case AnimalActivity.TalkingDino:
                    UpdateTalkingDinoUI();
                    break;
                case AnimalActivity.Bath:
                    UpdateBathUI();
                    break;
                case AnimalActivity.Sleep:
                    UpdateSleepUI();
                    break;
                case AnimalActivity.FreeRoaming:
                    UpdateFreeRoamingUI();
                    break;
                default:
                    Utility.LogError("do not support activity ::  " + m_stable.activityData.m_actType);
                    break;
            }
        }
    }

    private void UpdateFeedUI()
    {
        ItemConfigData itemData = StorageMgr.Instance.GetItemConfigData(m_stable.activityData.m_itemId);

        m_txtFeedCnt.text = "x" + m_stable.activityData.m_itemCnt;
        // The count turns red when the player holds fewer of the item than the activity needs.
        if (StorageMgr.Instance.GetItemCount(m_stable.activityData.m_itemId) < m_stable.activityData.m_itemCnt)
        {
            m_txtFeedCnt.color = Color.red;
        }
        else
        {
            m_txtFeedCnt.color = Color.white;
        }

        m_imgActivity.sprite = ResourceCacheMgr.Instance.LoadSprite(itemData.icon);
        m_txtActivity.text = m_stable.activityData.m_strActName;

        ItemConfigData favoriteItem = StorageMgr.Instance.GetItemConfigData(m_stable.activityData.m_favItemId);
        if (favoriteItem != null)
        {
            // The favorite panel's animator plays only when the player has enough of the favorite
            // item.
            var anim = m_imgFavorite.transform.parent.GetComponent<Animator>();
            anim.gameObject.SetActive(true);
            anim.enabled = StorageMgr.Instance.GetItemCount(m_stable.activityData.m_favItemId) >= m_stable.activityData.m_favItemCnt;
            m_imgFavorite.sprite = ResourceCacheMgr.Instance.LoadSprite(favoriteItem.icon);
            // The favorite item's XP as a percent of the normal XP, rounded. For example 30
            // against 20 gives 150, shown as "150% Exp".
            int percent = Mathf.RoundToInt((float)m_stable.activityData.m_favXpForDino / m_stable.activityData.m_xpForDino * 100);
			string strFav = string.Format("{0}% Exp", percent);
            m_txtFavorite.text = strFav;
            m_txtFavCnt.text = "x"+m_stable.activityData.m_favItemCnt;
            if (StorageMgr.Instance.GetItemCount(m_stable.activityData.m_favItemId) < m_stable.activityData.m_favItemCnt)
            {
                m_txtFavCnt.color = Color.red;
            }
            else
            {
                m_txtFavCnt.color = Color.white;
            }
        }
    }

    private void UpdateTalkingDinoUI()
    {
        m_imgActivity.sprite = m_spTalkingDino;
        m_txtActivity.text = m_stable.activityData.m_strActName;
    }

    private void UpdateBathUI()
    {
        m_imgActivity.sprite = m_spBath;
        m_txtActivity.text = m_stable.activityData.m_strActName;
    }

    private void UpdateSleepUI()
    {
        m_imgActivity.sprite = m_spSleep;
        m_txtActivity.text = m_stable.activityData.m_strActName;
    }

    private void UpdateFreeRoamingUI()
    {
        m_imgActivity.sprite = m_spFreeRoaming;
        m_txtActivity.text = m_stable.activityData.m_strActName;
    }

    /// <summary>
    /// Calls SetActive only when the state actually changes.
    /// </summary>
    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
        {
            return;
        }
        gameObject.SetActive(show);
    }
    
    /// <summary>
    /// The shared tooltip is moved under the rarity icon and centered on its anchor before opening.
    /// The gender, income and mood handlers follow the same pattern.
    /// </summary>
    public void OnBtnRarity()
	{
        if (m_stable.curAnimalData == null)
        {
            return;
        }

        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_tips_rarity);
        m_autoHideTipUI.rtTrans.SetParent(m_imgRarity.transform);
        m_autoHideTipUI.rtTrans.anchoredPosition = Vector2.zero;
        AnimalRarity rarity = (AnimalRarity)m_stable.curAnimalData.m_cfgData.rarity;
        m_autoHideTipUI.Open(rarity.ToString());
    }

    public void OnBtnGender()
    {
        if (m_stable.curAnimalData == null)
        {
            return;
        }

        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_tips_gender);
        m_autoHideTipUI.rtTrans.SetParent(m_imgGender.transform);
        m_autoHideTipUI.rtTrans.anchoredPosition = Vector2.zero;
        Gender gender = (Gender)m_stable.curAnimalData.m_cfgData.gender;
        m_autoHideTipUI.Open(gender.ToString());
    }
    public void OnBtnIncome()
    {
        if (m_stable.curAnimalData == null)
        {
            return;
        }

        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.ui_tips_bubble);
        m_autoHideTipUI.rtTrans.SetParent(m_txtIncome.transform.parent);
        m_autoHideTipUI.rtTrans.anchoredPosition = Vector2.zero;
        string str = "Collect Bubbles " + m_stable.CurrentBubble + "/" + m_stable.BubbleCapacity;
        m_autoHideTipUI.Open(str);
    }

    /// <summary>
    /// Unlike the other tooltips, this one sends no analytics event and opens only when a mood
    /// config is found.
    /// </summary>
    public void OnBtnMood()
    {
        if (m_stable.curAnimalData == null)
        {
            return;
        }
        m_autoHideTipUI.rtTrans.SetParent(m_imgMood.transform);
        m_autoHideTipUI.rtTrans.anchoredPosition = Vector2.zero;
        DinoMoodConfigData cfgData = DinoMoodMgr.Instance.GetDinoMoodConfigData(m_stable.curAnimalData.m_rtData.m_mood);
        if (cfgData != null)
        {
            m_autoHideTipUI.Open(cfgData.name);
        }
    }

    /// <summary>
    /// Time to full stamina is the missing points times the recovery time per point, minus
    /// m_staminaTime. For example, max 10, current 7, 300 per point and 120 gives 3*300-120 = 780.
    /// That time goes to the currency confirm dialog, which calls ConfirmBuyDinoStamina.
    /// </summary>
    public void OnBtnStamina()
    {
		int staminaNeeded = m_stable.curAnimalData.m_upgradeData.maxStamina - m_stable.curAnimalData.m_rtData.m_stamina;
		if (staminaNeeded > 0) 
		{
            int totalTimeNeeded = staminaNeeded * m_stable.curAnimalData.staminaRecoverTime - 
                (int)m_stable.curAnimalData.m_rtData.m_staminaTime;

			UIMgr.Instance.OpenUI(UIResource.CurrencyConfirmUI, ConfirmBuyDinoStamina, null, 
                LocalizationMgr.Instance.GetString("UI_Text_0105"),
                LocalizationMgr.Instance.GetString("UI_Text_0106"),
                CurrencyConfirmType.CurrencyConfirmTime, totalTimeNeeded, true);
		}
    }

    /// <summary>
    /// The dialog is closed first. The cost is then worked out again from the current stamina at
    /// confirm time, not from the figure shown when the dialog opened.
    /// </summary>
    private void ConfirmBuyDinoStamina()
    {
        UIMgr.Instance.Exit();

		int staminaNeeded = m_stable.curAnimalData.m_upgradeData.maxStamina - m_stable.curAnimalData.m_rtData.m_stamina;
		if (staminaNeeded > 0) 
		{
			int totalTimeNeeded = staminaNeeded * m_stable.curAnimalData.staminaRecoverTime - 
				(int) m_stable.curAnimalData.m_rtData.m_staminaTime;

			// If the player has enough diamonds, the complete-now request is sent with
			// FullStaminaCallback. Otherwise the store is opened.
			int need = UtilityDataMgr.Instance.TimeToGems( totalTimeNeeded );
			if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, need))
			{
                NetworkingInterface.Instance.SendCompleteNow(CompleteNowType.CompleteDinosaurFullStamina, m_stable.curAnimalData.m_rtData.m_id,
					totalTimeNeeded, need, FullStaminaCallback);
			}
			else
			{
				Core.Instance.OpenStoreUI();
			}
		}

    }
    /// <summary>
    /// Runs when the server responds and ignores the response text. It works out the cost again,
    /// deducts the diamonds locally, sets stamina to full with a zero timer, and logs the purchase.
    /// </summary>
    private void FullStaminaCallback(string strResp)
    {
		int staminaNeeded = m_stable.curAnimalData.maxStamina - m_stable.curAnimalData.m_rtData.m_stamina;
		if (staminaNeeded > 0) 
		{

			int totalTimeNeeded = staminaNeeded * m_stable.curAnimalData.staminaRecoverTime - 
				(int) m_stable.curAnimalData.m_rtData.m_staminaTime;

			int need = UtilityDataMgr.Instance.TimeToGems( totalTimeNeeded );
			PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, need);
			m_stable.curAnimalData.m_rtData.m_stamina = m_stable.curAnimalData.maxStamina;
			m_stable.curAnimalData.m_rtData.m_staminaTime = 0;

			AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.diamond_buyitem_stamina, 
				AnalyticsMgr.GetParam("id", m_stable.curAnimalData.m_cfgData.id, "diamond", need));
		}
    }

    public void OnBtnDetial()
    {
        if (m_stable.curAnimalData != null)
        {
            UIMgr.Instance.OpenUI(UIResource.AnimalDetail, SendDinoCallback, null, m_stable.curAnimalData, true);
        }
    }

    /// <summary>
    /// Runs after the detail screen confirms. It closes that screen, shows the island scene root
    /// again and asks the stable to switch.
    /// </summary>
    private void SendDinoCallback()
    {
        UIMgr.Instance.Exit();
			
        Core.Instance.CurrentIsland.m_sceneRoot.SetActive(true);
        m_stable.SwitchStable();
    }

    void Update()
    {
        // Limits the redraw to once every 0.5 seconds of game time.
        if (Time.time - m_startTime < 0.5f)
        {
            return;
        }
        if (m_stable.curAnimalData != null)
        {
            m_txtStamina.text = m_stable.curAnimalData.m_rtData.m_stamina + "/" + m_stable.curAnimalData.maxStamina;

            // The countdown is cleared first, so it stays empty when stamina is already full.
            m_txtStaminaTime.text = string.Empty;
            int staminaNeeded = m_stable.curAnimalData.m_upgradeData.maxStamina - m_stable.curAnimalData.m_rtData.m_stamina;
            if (staminaNeeded > 0)
			{
                int totalTimeNeeded = staminaNeeded * m_stable.curAnimalData.staminaRecoverTime - 
                    (int)m_stable.curAnimalData.m_rtData.m_staminaTime;
                m_txtStaminaTime.text = Utility.GetTimeBySeconds(totalTimeNeeded, true);
            }
        }
        m_startTime = Time.time;
    }
}
