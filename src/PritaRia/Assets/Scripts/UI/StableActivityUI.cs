/*
 * Shows a floating marker above a stable in the world. The marker shows a bubble-collect icon, the
 * current activity's icon, or nothing. Open builds it from a prefab and starts it. LateUpdate
 * keeps it positioned over the stable every frame and refreshes its contents every half second. A
 * click either harvests bubbles or opens the stable's main UI.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class StableActivityUI : MonoBehaviour
{
    public Image m_imgActivity;
    public GameObject m_actRoot;

    public Image m_imgCurrency;
    public GameObject m_currencyRoot;

    public RectTransform m_rtRoot;

    private Stable m_stable;

    private float m_startTime;
    public Sprite m_spTalkingDino;
    public Sprite m_spBath;
    public Sprite m_sleep;
    public Sprite m_spFreeRoaming;
    public Sprite m_spFreeRoamingReward;

    /// <summary>
    /// The marker is created under the building UI root, and its anchored position is reset before
    /// it is filled in.
    /// </summary>
    public static StableActivityUI Open(Stable stable)
    {
        GameObject stableActivityUI = Utility.CreateGameObject("UI/StableActivityUI", Core.Instance.m_buildingUIRoot);
        StableActivityUI ui = stableActivityUI.GetComponent<StableActivityUI>();
        RectTransform rtStableActivityUI = stableActivityUI.GetComponent<RectTransform>();
        rtStableActivityUI.anchoredPosition = Vector3.zero;

        ui.InitUI(stable);
        return ui;
    }

    public void InitUI(Stable stable)
    {
        m_stable = stable;
        UpdateUI();
    }

    private void UpdateUI()
    {
        // Moving the marker to the first sibling draws it behind the other building UI siblings.
        transform.SetAsFirstSibling();

        ActivityItemData data = m_stable.activityData;
        // Collectable bubbles win over the activity icon. The activity icon shows only when there
        // is activity data and the animal's status is Free.
        if (m_stable.CanCollectBubble)
        {
            m_currencyRoot.SetActive(true);
            m_actRoot.SetActive(false);
        }
        else
        {
			if(data != null && m_stable.curAnimalData.m_rtData.m_animalStatus == AnimalStatus.Free)
            {
                UpdateActivityUI();
            }
            else
            {
                m_actRoot.SetActive(false);
                m_currencyRoot.SetActive(false);
            }
        }
        SetShow(true);
    }

    private void UpdateActivityUI()
    {
        ActivityItemData data = m_stable.activityData;

        Sprite spAct = null;
        m_actRoot.SetActive(true);
        // For Sleep and FreeRoaming, the reward sprite shows once the activity is finished and the
        // activity sprite before it starts. While it runs the marker is hidden. For Feed the food
        // item's icon is used. Any other type leaves the sprite null.
        switch ((AnimalActivity)data.m_actType)
        {
            case AnimalActivity.TalkingDino:
                spAct = m_spTalkingDino;
                break;
            case AnimalActivity.Bath:
                spAct = m_spBath;
                break;
            case AnimalActivity.Sleep:
                if (data.m_finished)
                {
                    spAct = m_spFreeRoamingReward;
                }
                else if (!data.m_start)
                {
                    spAct = m_sleep;
                }
                else
                {
                    m_actRoot.SetActive(false);
                }
                break;
            case AnimalActivity.FreeRoaming:
                if (data.m_finished)
                {
                    spAct = m_spFreeRoamingReward;
                }
                else if (!data.m_start)
                {
                    spAct = m_spFreeRoaming;
                }
                else
                {
                    m_actRoot.SetActive(false);
                }
                break;
            case AnimalActivity.Feed:
                ItemConfigData foodData = StorageMgr.Instance.GetItemConfigData(data.m_itemId);
				spAct = ResourceCacheMgr.Instance.LoadSprite(foodData.icon);
                break;
            default:
                break;
        }
        m_imgActivity.sprite = spAct;
        m_currencyRoot.SetActive(false);
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
        {
            return;
        }
        gameObject.SetActive(show);
    }

    /// <summary>
    /// Clicks are ignored when building clicks are disabled, when more than one touch is down, or
    /// when CanDrean reports true.
    /// </summary>
    public void OnClick()
    {
        if (!BuildingDataMgr.Instance.CanClick)
        {
            return;
        }
		if (Input.touchCount > 1)
		{
			return;
		}
		if (m_stable.CanDrean ()) 
		{
			return;
		}

        if (m_stable.CanCollectBubble)
        {
            m_stable.HarvestCurrency();
        }
        else
        {
            m_stable.OpenStableUI();
        }
    }

    void LateUpdate()
    {
        // The marker follows the stable's position raised by m_height, converted to UI
        // coordinates.
        m_rtRoot.anchoredPosition = Utility.WorldToUIPoint(m_stable.transform.position + Vector3.up * m_stable.m_height);
        if (Time.time - m_startTime >= 0.5f)
        {
            m_startTime = Time.time;
            UpdateUI();
        }
    }
}
