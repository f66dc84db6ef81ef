/*
 * Shows a popup beside a destroyable decoration, with a spade the player drags onto that
 * decoration to remove it for a configured cost and reward. OpenUI creates the prefab under the
 * building UI root. InitUI reads the cost and reward, colours the price, places the panel and
 * hooks the spade's drag callbacks. While the spade is dragged, each drag event raycasts the scene
 * under the mouse. A hit on the decoration either pays and destroys it, or opens a gem conversion
 * dialog whose callback buys the missing currency from the server before destroying. A left click
 * that lands on neither the panel background nor the spade hides the popup.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class DestroyDecorationUI : MonoBehaviour
{
    /// <summary>
    /// Margins in screen pixels that ResetPos keeps between the panel and the screen edges; left
    /// and right limit x, top and bottom limit y.
    /// </summary>
    public float m_leftRange;
    public float m_rightRange;
    public float m_topRange;
    public float m_bottomRange;

    public DragableItemBase m_dragSpade;
    public RectTransform m_spade;
    public RectTransform m_dragRoot;
    public RectTransform m_bg;
    public RectTransform m_rtTrans;
    public Image m_imgCurrency;
    public Text m_txtPrice;

    /// <summary>
    /// One list reused by Update for UI raycast hits, cleared before each click.
    /// </summary>
    private List<RaycastResult> m_rayCastResults = new List<RaycastResult>();
    private DestroyAbleDecoration m_decoration;
    /// <summary>
    /// Spade's anchored position when a drag starts, restored when the drag ends.
    /// </summary>
    private Vector2 m_prePos;
    private ItemData m_cost;
    private ItemData m_reward;

    public static DestroyDecorationUI OpenUI(DestroyAbleDecoration decoration)
    {
        var ui = Utility.CreateGameObject("UI/DestroyDecorationUI", SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot);
        var comp = ui.GetComponent<DestroyDecorationUI>();
        comp.InitUI(decoration);
        return comp;
    }

    public void InitUI(DestroyAbleDecoration decoration)
    {
        m_decoration = decoration;
        // mainParams needs at least four entries: indices 0 and 1 build the cost item and its
        // count, and indices 2 and 3 build the reward.
        m_cost = new ItemData(m_decoration.buildData.m_upgradeData.mainParams[0], m_decoration.buildData.m_upgradeData.mainParams[1]);
        m_reward = new ItemData(m_decoration.buildData.m_upgradeData.mainParams[2], m_decoration.buildData.m_upgradeData.mainParams[3]);
        m_imgCurrency.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(m_cost.m_cfgData.icon);
        m_txtPrice.text = m_cost.m_rtData.m_cnt.ToString();

        // The price colour is chosen once, when the popup opens: white if the player can pay, red
        // if not.
        if (PlayerMgr.Instance.IsCurrencyEnough((Currency)m_cost.m_cfgData.itemID, m_cost.m_rtData.m_cnt))
        {
            m_txtPrice.color = Color.white;
        }
        else
        {
            m_txtPrice.color = Color.red;
        }

        ResetPos(decoration);
        m_dragSpade.InitUI(OnBeginDragSpade, OnDragSpade, OnEndDragSpade);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Clamps the decoration's screen position so the panel stays inside the margins, anchors the
    /// panel there and, if clamping changed the point, pans the play camera. Panel size is turned
    /// into pixels by dividing by 1080/Screen.width and 1920/Screen.height. For example, on a
    /// 540-pixel-wide screen the ratio is 2, so a 400-unit panel is 200 pixels wide, and with
    /// m_leftRange 20 any x below 220 is raised to 220.
    /// </summary>
    private void ResetPos(Build bld)
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(bld.transform.position);
        bool needMove = false;

        float orthoRatiov = 1080.0f / Screen.width;
        float orthoRatioh = 1920.0f / Screen.height;
        float widthScreen = m_bg.sizeDelta.x / orthoRatiov;
        float heightScreen = m_bg.sizeDelta.y / orthoRatioh;

        // The left bound uses the full panel width and the right bound uses half of it, so the
        // allowed x range is not symmetric.
        if (screenPos.x < widthScreen + m_leftRange)
        {
            screenPos.x = widthScreen + m_leftRange;
            needMove = true;
        }
        else if (screenPos.x > Screen.width - widthScreen * 0.5f - m_rightRange)
        {
            screenPos.x = Screen.width - widthScreen * 0.5f - m_rightRange;
            needMove = true;
        }

        // The bottom bound uses only the margin; the top bound also subtracts the full panel
        // height.
        if (screenPos.y < m_bottomRange)
        {
            screenPos.y = m_bottomRange;
            needMove = true;
        }
        else if (screenPos.y > Screen.height - heightScreen - m_topRange)
        {
            screenPos.y = Screen.height - heightScreen - m_topRange;
            needMove = true;
        }

        m_rtTrans.anchoredPosition = Utility.ScreenToUIPoint(screenPos);

        if (needMove)
        {
            // screenPos.z still holds the decoration's depth from WorldToScreenPoint, so the
            // clamped point maps back to the same distance from the camera and the difference is
            // the offset to pan by.
            var worldPos = Camera.main.ScreenToWorldPoint(screenPos);
            SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera.AutoMoveForUI(bld.transform.position - worldPos);
        }

        m_spade.anchoredPosition = Vector2.zero;
    }

    public void OnBeginDragSpade(PointerEventData eventData)
    {
        // Read before SetParent, because anchoredPosition is relative to the current parent.
        m_prePos = m_spade.anchoredPosition;
        UpdateDragRootPos(eventData);
        m_spade.SetParent(m_dragRoot);
    }

    public void OnDragSpade(PointerEventData eventData)
    {
        UpdateDragRootPos(eventData);
        // The hit test runs on every drag movement, not only on release.
        CheckDestroyDecoration();
    }

    public void OnEndDragSpade(PointerEventData eventData)
    {
        // Puts the spade back in the panel at its saved spot; if the background has been hidden,
        // the whole popup is hidden too.
        m_spade.SetParent(m_bg);
        m_spade.anchoredPosition = m_prePos;
        if (!m_bg.gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void UpdateDragRootPos(PointerEventData eventData)
    {
        m_dragRoot.anchoredPosition = Utility.ScreenToUIPoint(eventData.position);
    }

    private void CheckDestroyDecoration()
    {
        // Uses Input.mousePosition rather than the event position, and only the first collider
        // along the ray counts, so the decoration must be the nearest thing hit.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.gameObject == m_decoration.gameObject)
            {
                if (!PlayerMgr.Instance.IsCurrencyEnough((Currency)m_cost.m_cfgData.itemID, m_cost.m_rtData.m_cnt))
                {
                    // The player lacks the cost currency: this opens the gem conversion dialog
                    // with the cost item id and count, and passes UseGemToDestroyDecoration as its
                    // callback.
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI, UseGemToDestroyDecoration, null, m_cost.m_cfgData.id, m_cost.m_rtData.m_cnt);
                }
                else
                {
                    // The currency is deducted locally before the destroy is sent.
                    PlayerMgr.Instance.ConsumeCurrency((Currency)m_cost.m_cfgData.itemID, m_cost.m_rtData.m_cnt);
                    DestroyDecoration();
                }
            }
        }
    }

    /// <summary>
    /// Closes the conversion dialog and prices the cost in diamonds. If the player has enough
    /// diamonds, it asks the server to buy the cost item and destroys in BuyCurrencyCallback;
    /// otherwise it opens the store.
    /// </summary>
    private void UseGemToDestroyDecoration()
    {
        Singleton<UIMgr>.Instance.Exit();

        int diamondCnt = Utility.CurrencyConvertToGem((Currency)m_cost.m_cfgData.itemID, m_cost.m_rtData.m_cnt);
        if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, diamondCnt))
        {
            string itemData = Utility.ConvertItemToNetItem(m_cost.m_cfgData.id, m_cost.m_rtData.m_cnt);
            Singleton<NetworkingInterface>.Instance.SendItemBuy(itemData, BuyCurrencyCallback);
        }
        else
        {
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
        }
    }

    private void BuyCurrencyCallback(string strResp)
    {
        // Runs on the server reply and does not read the response text. It recomputes the same
        // diamond price and deducts it locally before destroying.
        int diamondCnt = Utility.CurrencyConvertToGem((Currency)m_cost.m_cfgData.itemID, m_cost.m_rtData.m_cnt);
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, diamondCnt);
        DestroyDecoration();
    }

    private void DestroyDecoration()
    {
        // Deletes on the server by the building's runtime id, removes the decoration from the
        // scene and hides the popup. After that it grants the reward and plays the harvest effect
        // on the decoration's object.
        Singleton<NetworkingInterface>.Instance.SendBuildingDelete(m_decoration.buildData.m_rtData.m_id);
        m_decoration.DestroyDecoration();
        gameObject.SetActive(false);

        PlayerMgr.Instance.GainItemReward(m_reward, 0);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, m_decoration.gameObject, m_reward.m_cfgData.id, m_reward.m_rtData.m_cnt);
    }

    private void Update()
    {
        // On each left press, the UI elements under the pointer are collected to decide whether
        // the click stayed inside the popup.
        if (Input.GetMouseButtonDown(0))
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            m_rayCastResults.Clear();
            EventSystem.current.RaycastAll(eventData, m_rayCastResults);
            foreach (var res in m_rayCastResults)
            {
                if (res.gameObject.tag == "mask")
                {
                    // Only the first result tagged "mask" is dropped, and the loop breaks at once
                    // because enumerating a List after Remove throws.
                    m_rayCastResults.Remove(res);
                    break;
                }
            }

            bool inUI = false;
            if (m_rayCastResults.Count > 0)
            {
                for (int i = 0; i < m_rayCastResults.Count; i++)
                {
                    var obj = m_rayCastResults[i].gameObject;
                    // Only direct hits on the background or the spade object count as inside; a
                    // hit on some other child of the background does not match.
                    if (obj == m_bg.gameObject || obj == m_spade.gameObject)
                    {
                        inUI = true;
                        break;
                    }
                }
            }

            if (!inUI)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
