/*
 * Draws a progress badge above a hatch cave in the world. OpenUI creates it under the building UI
 * root and binds it to the cave. LateUpdate follows the cave on screen every frame and refreshes
 * the content every half second. The badge shows the hatched dino with a collect button, or the
 * remaining hatch time, and destroys itself when the cave has neither.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class HatchEggProgressUI : MonoBehaviour
{
    private HatchCave m_hatchCave;
    private float m_startTime;

    public Text m_txtTime;
    public Slider m_progress;
    public Image m_imgDino;
    public GameObject m_btnCollect;

    private RectTransform m_rtTrans;

    /// <summary>
    /// Calls InitUI right after creation, so m_rtTrans and m_hatchCave are set before the first
    /// LateUpdate reads them.
    /// </summary>
    public static HatchEggProgressUI OpenUI(HatchCave hatchCave)
    {
        GameObject go = Utility.CreateGameObject("UI/HatchCave/HatchEggProgressUI", Core.Instance.m_buildingUIRoot);
        HatchEggProgressUI ui = go.GetComponent<HatchEggProgressUI>();
        ui.InitUI(hatchCave);
        return ui;
    }

    public void InitUI(HatchCave hatchCave)
    {
        m_hatchCave = hatchCave;
        m_rtTrans = GetComponent<RectTransform>();
    }

    private void LateUpdate()
    {
        // Placed in LateUpdate so it runs after the frame's movement. The anchor sits m_height
        // units above the cave's position.
        m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_hatchCave.transform.position + Vector3.up * m_hatchCave.m_height);
        if (Time.time - m_startTime < 0.5f)
        {
            return;
        }

        UpdateUI();
        m_startTime = Time.time;
    }

    private void UpdateUI()
    {
        if (m_hatchCave.dinoData != null)
        {
            m_imgDino.sprite = ResourceCacheMgr.Instance.LoadSprite(m_hatchCave.dinoData.Icon);
            m_progress.gameObject.SetActive(false);
            m_btnCollect.SetActive(true);
        }
        else if (m_hatchCave.hatchEggData != null && m_hatchCave.hatchEggData.m_leftTime > 0)
        {
            m_progress.maxValue = 1;
            m_progress.value = 1 - ((float)m_hatchCave.hatchEggData.m_leftTime / m_hatchCave.eggData.m_cfgData.hatchTime);
            m_progress.gameObject.SetActive(true);
            m_btnCollect.SetActive(false);
            m_txtTime.text = Utility.GetTimeBySeconds(m_hatchCave.hatchEggData.m_leftTime);
        }
        else
        {
            // With no dino and no running egg, the badge has nothing to show and removes itself. A
            // new one has to be created through OpenUI.
            Destroy(gameObject);
        }
    }

    public void OnBtnCollect()
    {
        m_hatchCave.OpenHatchCaveUI();
    }
}
