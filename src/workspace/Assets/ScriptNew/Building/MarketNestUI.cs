/*
 * OpenUI creates the bubble under the building UI root and binds it to one Market. InitUI picks
 * the icon and rebinds the click, and it may be called again on the same bubble. A dinosaur wins
 * over an egg for both the icon and the click. LateUpdate pins the bubble every frame to the point
 * m_height above the market, so it needs InitUI to have set m_market first.
 */
using Farmland;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 市场上方的气泡：市场里有买到的恐龙或蛋时显示，点击后领恐龙或把蛋送去孵化屋
/// </summary>
public class MarketNestUI : MonoBehaviour
{
    public Image m_imgNest;
    public RectTransform m_rtTrans;

    Market m_market;

    public static MarketNestUI OpenUI(Market market)
    {
        GameObject go = Utility.CreateGameObject("UI/MarketNestUI", SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot);
        MarketNestUI us = go.GetComponent<MarketNestUI>();
        us.InitUI(market);
        return us;
    }

    public void InitUI(Market market)
    {
        m_market = market;

        DinosaurData dinoData = Singleton<DinosaurDataMgr>.Instance.GetDinoByBuildingID(m_market.buildData.m_rtData.m_id);
        DinoEggData eggData = Singleton<DinoEggMgr>.Instance.GetBuilidngEggData(m_market.buildData.m_rtData.m_id);
        // With neither a dino nor an egg, the sprite keeps whatever it showed before.
        if (dinoData != null)
        {
            m_imgNest.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(dinoData.Icon);
        }
        else if (eggData != null)
        {
            m_imgNest.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(eggData.m_cfgData.icon);
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // As the first child under the root, the bubble is drawn behind the building UI elements
        // added after it.
        transform.SetAsFirstSibling();

        Button btn = GetComponent<Button>();
        // Clearing first keeps repeated InitUI calls from stacking handlers, so one click runs
        // OnBtnNest once.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(OnBtnNest);
    }

    public void OnBtnNest()
    {
        if (!Singleton<Farmland.Data.BuildingDataMgr>.Instance.CanClick)
        {
            return;
        }

        // Looked up again at click time, because the market's dino or egg may have changed since
        // InitUI chose the icon.
        DinosaurData dinoData = Singleton<DinosaurDataMgr>.Instance.GetDinoByBuildingID(m_market.buildData.m_rtData.m_id);
        if (dinoData != null)
        {
            BornNewAnimalUI.Open(dinoData, null, true);
        }
        else if (Singleton<DinoEggMgr>.Instance.GetBuilidngEggData(m_market.buildData.m_rtData.m_id) != null)
        {
            Singleton<MarketData>.Instance.AddEggToBreedHouse();
        }
    }

    void LateUpdate()
    {
        // Running in LateUpdate places the bubble after this frame's movement, so it does not lag
        // a frame behind the market.
        m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_market.transform.position + Vector3.up * m_market.m_height);
    }
}
