/*
 * Floating egg icon over a building that follows the building on screen. Tapping it collects the
 * egg when the building manager allows clicks.
 */
using UnityEngine;
using UnityEngine.UI;

using Farmland;

public class EggUI : MonoBehaviour {

    public Image m_imgEgg;
    public RectTransform m_rtTrans;

    Build m_build;
    Transform m_buildTrans;
    public static EggUI OpenUI(Build build)
    {
        GameObject go = Utility.CreateGameObject("UI/EggUI", SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot);
        EggUI us = go.GetComponent<EggUI>();
        us.InitUI(build);
        return us;
    }
    /// <summary>
    /// Can be called again on an existing marker. It reactivates the marker if it was hidden, moves
    /// it to the first sibling and rebinds the building transform that LateUpdate follows.
    /// </summary>
    public void InitUI(Farmland.Build build)
    {
        m_build = build;

        var dinoData = m_build.buildData.DinoData;
        var eggData = Singleton<DinoEggMgr>.Instance.GetBuilidngEggData(m_build.buildData.m_rtData.m_id);
        // The dinosaur's icon takes priority over the egg's. With neither present, the sprite is
        // left as it was.
        if (dinoData != null)
        {
            m_imgEgg.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(dinoData.Icon);
        }
        else if (eggData != null)
        {
            m_imgEgg.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(eggData.m_cfgData.icon);
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        transform.SetAsFirstSibling();
        m_buildTrans = m_build.transform;
    }

    public void OnBtnEgg()
    {
        // Taps are ignored while BuildingDataMgr reports that clicks are not allowed.
        if (!Singleton<Farmland.Data.BuildingDataMgr>.Instance.CanClick)
        {
            return;
        }
        m_build.CollectEgg();
    }
    void LateUpdate()
    {
        // Uses the cached building transform and places the icon m_height world units above the
        // building.
        m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_buildTrans.position + Vector3.up * m_build.m_height);
    }
}
