/*
 * Shows a collectable-coin badge that floats above a farm center building and collects its first
 * production task when clicked. Open spawns the badge under the building UI root and binds it to
 * the building through InitUI, and LateUpdate then keeps it over the building every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FarmCenterCoinUI : MonoBehaviour
{
    FarmCenter m_farmCenter;

    public RectTransform m_rtCoin;
    public Image m_imgCoin;

    public static FarmCenterCoinUI Open(FarmCenter farmCenter)
    {
        GameObject go = Utility.CreateGameObject("UI/FarmCenterCoinUI", Core.Instance.m_buildingUIRoot);
        FarmCenterCoinUI sc = go.GetComponent<FarmCenterCoinUI>();
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchoredPosition = Vector3.zero;
        sc.InitUI(farmCenter);
        return sc;
    }

    public void InitUI(FarmCenter farmCenter)
    {
        m_farmCenter = farmCenter;
        SetShow(m_farmCenter.CanCollect);
        // As first sibling the badge draws beneath the other building UI under the same root.
        transform.SetAsFirstSibling();

        ItemConfigData produceData = StorageMgr.Instance.GetItemConfigData(m_farmCenter.produceItemID);
        m_imgCoin.sprite = ResourceCacheMgr.Instance.LoadSprite(produceData.icon);

        SetShow(m_farmCenter.CanCollect);
    }

    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show)
        {
            return;
        }
        gameObject.SetActive(show);
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    //收
    public void OnClickCoin()
    {
        // Expects listTasks to hold at least one task whenever the badge can be clicked.
        m_farmCenter.CollectProduction(m_farmCenter.listTasks[0]);
    }

    void LateUpdate()
    {
        //位置同步
        m_rtCoin.anchoredPosition = Utility.WorldToUIPoint(m_farmCenter.transform.position + Vector3.up * m_farmCenter.m_height);
    }
}
