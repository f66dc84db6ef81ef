/*
 * Harvest popup placed next to a field. It shows the field's name, level and harvested/capacity
 * counter, and a spade the player drags over ripe crops to harvest them. OnEnter takes the Field,
 * clamps the panel onto the screen and pans the camera when clamping moved it, then subscribes to
 * HideHarvestCropUI. Update refreshes the counter every half second and closes the UI on a tap
 * that hits nothing tagged "HarvestCropUI". Speed-up opens a confirm dialog whose callback sends a
 * complete-now request; the reply deducts diamonds and backdates the first task so the field reads
 * full.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class HarvestCropUI : BaseUI
{
    /// <summary>
    /// Padding as fractions of the screen width (left and right) and height (top and bottom), used
    /// by ResetPos.
    /// </summary>
    public float m_leftRange;
    public float m_rightRange;
    public float m_topRange;
    public float m_bottomRange;

    public HarvestSpade m_dragSpade;
    public RectTransform m_spade;
    public RectTransform m_spadeRoot;

    public RectTransform m_dragRoot;
    public RectTransform m_bg;
    public RectTransform m_rtTrans;

    public Text m_txtName;
    public Text m_txtLv;
    public Text m_txtCount;
    public Slider m_sliderCnt;

    public Button m_btnUpgrade;
    public GameObject m_btnSpeedUp;

    public GameObject m_redDot;

    public DinoGuardBuilidngUI m_guardDino;

    List<RaycastResult> m_rayCastResults = new List<RaycastResult>();
    
    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);   
        // objs[0] must be a Build; InitUI then treats it as a Field.
        InitUI(objs[0] as Farmland.Build);
        m_bg.gameObject.SetActive(true);
        // Puts the spade back at its resting parent and origin in case an earlier drag left it
        // elsewhere.
        m_spade.SetParent(m_spadeRoot);
        m_spade.anchoredPosition = Vector2.zero;
        Singleton<MsgMgr>.Instance.Attach(MsgType.HideHarvestCropUI, HideBackgroud);
    }

    public override void OnPause() 
	{
		base.OnPause ();
		// The popup hides itself while another UI is on top and shows again on resume.
		gameObject.SetActive (false);
	}
	
	public override void OnResume() 
	{
		base.OnResume ();
		gameObject.SetActive (true);
	}

    public override void OnExit()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.HideHarvestCropUI, HideBackgroud);
        base.OnExit();
    }

    void OnEnable()
    {
        // The general building UI root is hidden for as long as this popup is enabled, and
        // restored in OnDisable.
        SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        // Also detaches here, so the subscription does not outlive the object if it is destroyed
        // without OnExit.
        Singleton<MsgMgr>.Instance.Detach(MsgType.HideHarvestCropUI, HideBackgroud);
    }

    /// <summary>
    /// The spade's anchored position at drag start, restored once the drop is handled.
    /// </summary>
    private Vector2 m_prePos;
    private Field m_field;
    private void InitUI(Farmland.Build bld)
    {
        m_field = bld as Field;
        ResetPos();

        m_dragSpade.InitUI(OnBeginDragSpade, OnDragSpade, OnEndDragSpade);
        m_txtName.text = m_field.buildData.m_cfgData.name;
        m_txtLv.text = "Lv" + m_field.buildData.m_rtData.m_level;

        m_btnUpgrade.interactable = m_field.buildData.canUpgrade;
        m_redDot.SetActive(Singleton<RedDotMgr>.Instance.IsDot_Building(m_field.buildData.m_rtData.m_id));

        // The guard widget gets ReOpen so it can reopen this popup for a build.
        m_guardDino.Init(m_field, ReOpen);
    }

    /// <summary>
    /// Projects the field to the screen, then clamps that point so the background panel and its
    /// padding stay on screen. The panel is placed at the clamped point.
    /// </summary>
    private void ResetPos()
    {
        var worldPos = Camera.main.WorldToScreenPoint(m_field.transform.position);
        bool bChange = false;
        // Rates convert a 1080x1920 reference layout into pixels. Example: at a screen width of
        // 540, rateX is 2, so a 600-wide background with pivot 0.5 gives leftW of 150 pixels.
        float rateX = 1080f / Screen.width;
        float rateY = 1920f / Screen.height;
        float leftW = m_bg.sizeDelta.x * m_bg.pivot.x / rateX;
        float rightW = m_bg.sizeDelta.x * (1 - m_bg.pivot.x) / rateX;
        float lPading = m_leftRange * Screen.width;
        float rPading = m_rightRange * Screen.width;
        // Continuing the example: with m_leftRange 0.05, lPading is 27, so any x below 177 is
        // raised to 177.
        if (worldPos.x < leftW + lPading)
        {
            worldPos.x = leftW + lPading;
            bChange = true;
        }
        else if (worldPos.x > Screen.width - rightW - rPading)
        {
            worldPos.x = Screen.width - rightW - rPading;
            bChange = true;
        }

        float topH = m_bg.sizeDelta.y * (1 - m_bg.pivot.y) / rateY;
        float downH = m_bg.sizeDelta.y * m_bg.pivot.y / rateY;
        float botPading = Screen.height * m_bottomRange;
        float topPading = Screen.height * m_topRange;
        if (worldPos.y < downH + botPading)
        {
            worldPos.y = downH + botPading;
            bChange = true;
        }
        else if (worldPos.y > Screen.height - topH - topPading)
        {
            worldPos.y = Screen.height - topH - topPading;
            bChange = true;
        }
        m_rtTrans.anchoredPosition = Utility.ScreenToUIPoint(worldPos);
        // When clamping moved the point, the clamped screen point is cast onto a horizontal plane
        // through the field, and the camera is moved by the world offset from that hit to the
        // field. A missed ray leaves the offset at zero.
        if (bChange)
        {
            Vector3 offsetPos = Vector3.zero;
            Plane plane = new Plane(Vector3.up, m_field.transform.position);
            Ray ray = Camera.main.ScreenPointToRay(worldPos);
            float distance = 0;
            if (plane.Raycast(ray, out distance))
            {
                offsetPos = ray.GetPoint(distance);
            }
            SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.AutoMoveForUI(m_field.transform.position - offsetPos);
        }
    }
    private void ReOpen(Farmland.Build build)
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestCropUI, build);
    }
    /// <summary>
    /// Handler for HideHarvestCropUI. It hides the panel and spade root; if this happens during a
    /// drag, DelayEndDrag then closes the UI.
    /// </summary>
    public void HideBackgroud(params object[] param)
    {
        if (m_bg.gameObject.activeSelf)
        {
            m_bg.gameObject.SetActive(false);
        }
        if (m_spadeRoot.gameObject.activeSelf)
        {
            m_spadeRoot.gameObject.SetActive(false);
        }
    }
    public void OnBeginDragSpade(PointerEventData eventData)
    {
        // Records the resting position, then moves the spade to the pointer and reparents it to
        // the drag root so it follows the pointer freely.
        m_prePos = m_spade.anchoredPosition;
        UpdateDragRootPos(eventData);
        m_spade.SetParent(m_dragRoot);
    }

    public void OnDragSpade(PointerEventData eventData)
    {
        UpdateDragRootPos(eventData);
        // Every drag event tries to harvest the ripe field under the pointer.
        CheckRipenFieldToHarvest();
    }

    public void OnEndDragSpade(PointerEventData eventData)
    {
        // Restores the spade 0.1 seconds later; the string must match the DelayEndDrag method
        // name.
        Invoke("DelayEndDrag", 0.1f);
    }

    void DelayEndDrag()
    {
        m_spade.SetParent(m_spadeRoot);
        m_spade.anchoredPosition = m_prePos;

        if (!m_bg.gameObject.activeSelf)
        {
            Singleton<UIMgr>.Instance.Exit();
        }
    }

    public void OnBtnSpeedUp()
    {
        // Seconds needed to fill the remaining capacity, for example 60 / 10 * (100 - 40) = 360.
        int second = Mathf.RoundToInt(m_field.buildData.baseHarvestTime / m_field.buildData.baseHarvestUnit * (m_field.buildData.maxCapacity - m_field.buildData.harvestTotalCnt));
        var cur = m_field.listTasks[0].m_startTime.AddSeconds(second);
        m_costDiamond = Singleton<UtilityDataMgr>.Instance.TimeToGems(second);
        // A zero cost does nothing and leaves the popup open.
        if (m_costDiamond <= 0)
        {
            return;
        }
        Singleton<UIMgr>.Instance.Exit();
        // The span equals the computed seconds and is passed to the confirm dialog as a time to
        // price.
        var span = cur - m_field.listTasks[0].m_startTime;
        Singleton<UIMgr>.Instance.OpenUI(UIResource.CurrencyConfirmUI, new System.Action(SpeedUpCallback), null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0027"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0066"), CurrencyConfirmType.CurrencyConfirmTime, (int)span.TotalSeconds, true);
    }

    private void SpeedUpCallback()
    {
        Singleton<UIMgr>.Instance.Exit();
        // The full duration is capacity / unit * time, minus the seconds elapsed since the first
        // task started. For example, 100 / 10 * 60 = 600, less 240 elapsed, leaves 360.
        int totalTime = Mathf.CeilToInt(m_field.buildData.maxCapacity / m_field.buildData.baseHarvestUnit * m_field.buildData.baseHarvestTime);
        int curTime = (int)(System.DateTime.Now - m_field.listTasks[0].m_startTime).TotalSeconds;
        totalTime -= curTime;
        m_costDiamond = Singleton<UtilityDataMgr>.Instance.TimeToGems(totalTime);
        if (m_costDiamond > 0)
        {
            if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, m_costDiamond))
            {
                // The popup is reopened right after the request is sent, without waiting for the
                // reply.
                Singleton<NetworkingInterface>.Instance.SendCompleteNow(CompleteNowType.CompleteAutoGrowTime, m_field.buildData.m_rtData.m_id, totalTime, m_costDiamond, CompleteCallback);
                Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestCropUI, m_field);
            }
            else
            {
                SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
            }
        }
    }
    

    private void CompleteCallback(string strResp)
    {
        // On the reply, the start is backdated by the full duration so elapsed time reads as
        // complete, and the cached income is set to the capacity still unfilled.
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, m_costDiamond);
        int totalTime = Mathf.CeilToInt(m_field.buildData.maxCapacity / m_field.buildData.baseHarvestUnit * m_field.buildData.baseHarvestTime);
        m_field.listTasks[0].m_startTime = System.DateTime.Now.AddSeconds(-totalTime);
        m_field.buildData.m_rtData.m_cacheIncome = m_field.buildData.maxCapacity - (int)m_field.buildData.harvestTotalCnt;
    }

    public void OnBtnUpgrade()
    {
        if (m_field.buildData.canUpgrade)
        {
            // Closes this popup before opening the level-up UI, and clears the red dot.
            Singleton<UIMgr>.Instance.Exit();
            BuildingMgr.Instance.OpenBuildingLevelUpUI(null, m_field);
            m_redDot.SetActive(false);
        }
    }
    
    private void UpdateDragRootPos(PointerEventData eventData)
    {
        m_spade.anchoredPosition = Utility.ScreenToUIPoint(eventData.position);
    }

    /// <summary>
    /// m_startTime throttles UpdateUI; m_costDiamond carries the price from SpeedUpCallback to
    /// CompleteCallback.
    /// </summary>
    private float m_startTime;
    private int m_costDiamond;
    void Update()
    {
        UpdateUI();
        UpdateClick();
    }
    

    void UpdateClick()
    {
        if (UnityEngine.Input.GetMouseButtonDown(0))
        {

            PointerEventData eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventData.position = new UnityEngine.Vector2(Input.mousePosition.x, Input.mousePosition.y);
            m_rayCastResults.Clear();
            EventSystem.current.RaycastAll(eventData, m_rayCastResults);
            foreach (RaycastResult rrs in m_rayCastResults)
            {
                // Only the first hit tagged "mask" is removed; the break avoids changing the list
                // while the foreach is still enumerating it.
                if (rrs.gameObject.tag == "mask")
                {
                    m_rayCastResults.Remove(rrs);
                    break;
                }
            }
            bool exit = false;
            if (m_rayCastResults.Count > 0)
            {
                for (int i = 0; i < m_rayCastResults.Count; i++)
                {
                    // The flag is set when a hit belongs to this popup, which keeps it open. No
                    // hits, or only other hits, close it.
                    if (m_rayCastResults[i].gameObject.CompareTag("HarvestCropUI"))
                    {
                        exit = true;
                        break;
                    }
                }
            }
            if (!exit)
            {
                Singleton<UIMgr>.Instance.Exit();
            }
        }
    }

    void UpdateUI()
    {
        if (Time.time - m_startTime < 0.5f)
        {
            return;
        }
        m_startTime = Time.time;
        // Refreshes only while a crop is planted.
        if (m_field.m_crop != null)
        {
            m_sliderCnt.maxValue = m_field.buildData.maxCapacity;
            // Example: 60 units still missing at 0.5 units per second gives 120 seconds. The
            // speed-up button appears only if those seconds cost gems, and the spade appears only
            // when the crop is ripe.
            int remainSecond = Mathf.CeilToInt((m_field.buildData.maxCapacity - m_field.buildData.harvestTotalCnt) / m_field.buildData.unitTimeSpeed);
            int cost = Singleton<UtilityDataMgr>.Instance.TimeToGems(remainSecond);
            m_btnSpeedUp.SetActive(cost > 0);
            m_spadeRoot.gameObject.SetActive(m_field.m_crop.growStage == Crop.CropGrowStage.Ripen);
            m_txtCount.text = m_field.buildData.harvestTotalCnt + "/" + m_field.buildData.maxCapacity;
            m_sliderCnt.value = m_field.buildData.harvestTotalCnt;
        }
    }

    void CheckRipenFieldToHarvest()
    {
        // Uses the current mouse position, not the drag event's position.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if(Physics.Raycast(ray, out hit))
        {
            Field field = null;
            // A hit on the Build layer reads the Field directly; a hit on a crop maps to that
            // crop's field.
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Build"))
            {
                field = hit.collider.gameObject.GetComponent<Field>();
            }
            else if (hit.collider.gameObject.GetComponent<Crop>() != null)
            {
                field = hit.collider.gameObject.GetComponent<Crop>().field;
            }
            if (field != null && field.m_crop != null && field.m_crop.growStage == Crop.CropGrowStage.Ripen)
            {
                // When storage is full, the popup closes and a message box opens whose two
                // callbacks both move the camera to the storage building.
                if (Singleton<StorageMgr>.Instance.IsFull)
                {
                    Singleton<UIMgr>.Instance.Exit();
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, MoveCameraToStorage, MoveCameraToStorage, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0025"), false);                   
                }
                else
                {
                    field.HarvestCrop();
                }
            }
        }
    }

    void MoveCameraToStorage()
    {
        BuildingUtility.MoveCameraToBuilding(BuildingFunction.STORAGE);
    }
}

/// <summary>
/// Drag handle for the spade. While dragging it tracks the world point under the pointer on a
/// horizontal plane.
/// </summary>
public class HarvestSpade : DragableItemBase 
{
    /// <summary>
    /// The inspector limits this value to the range 0.5 to 2.
    /// </summary>
    [Range(0.5f, 2.0f)]
    public float m_moveRange = 0.5f;
    private RectTransform m_rtTrans;

    private Vector3 m_preWorldPos;
    private Plane m_curPlane;

    private void Awake()
    {
        m_rtTrans = this.transform as RectTransform;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        // The plane is horizontal and passes through the world origin, so tracked points lie at
        // height 0.
        m_curPlane.SetNormalAndPosition(Vector3.up, Vector3.zero);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // The world point is stored before the base drag handling runs. GetWorldPos returns
        // Vector3.zero when the ray is parallel to the plane or points away from it.
        m_preWorldPos = GetWorldPos(eventData.position);
        base.OnDrag(eventData);
    }

    Vector3 GetWorldPos(Vector2 screenPos)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        float distance = 0;
        if (m_curPlane.Raycast(ray, out distance))
        {
            Vector3 pos = ray.GetPoint(distance);
            return pos;
        }
        return Vector3.zero;
    }
}
