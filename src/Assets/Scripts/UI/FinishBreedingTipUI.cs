/*
 * Tip panel that offers to end breeding at once. The breeding data is fetched from BreedingMgr by
 * the building id on each access. InitUI sets the gem price. Each frame, Update refreshes the time
 * and slider, hides the panel when the data is gone or time runs out, and re-initialises the
 * building's progress UI on a click that does not land only on the finish button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;

public class FinishBreedingTipUI : MonoBehaviour
{
    public Text m_txtTime;
    public Slider m_slider;
    public Text m_txtPrice;
    public Button m_btnFinish;

    BreedHouse m_building;
    float m_totalTime;

    public Farmland.Data.BreedingData breedingData
    {
        get
        {
            return Singleton<BreedingMgr>.Instance.GetBreedingData(m_building.buildData.m_rtData.m_id);
        }
    }

    public void InitUI(BreedHouse bld)
    {
        m_building = bld;
        // The price is computed once here and not updated as time passes; a cost of 0 shows
        // "Free". breedingData must not be null at this point.
        int cost = Singleton<UtilityDataMgr>.Instance.TimeToGems(breedingData.m_leftTime);
        m_txtPrice.text = cost > 0 ? cost.ToString() : "Free";
    }

    void UpdateUI()
    {
        if (breedingData == null)
        {
            SetShow(false);
            return;
        }

        if (breedingData.m_leftTime > 0)
        {
            DinosaurData maleDino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(breedingData.m_maleID);
            DinosaurData femaleDino = Singleton<DinosaurDataMgr>.Instance.GetDinoByID(breedingData.m_femaleID);
            BreedingConfigData breedingCfgData = Singleton<BreedingMgr>.Instance.GetBreedCfgData(maleDino.m_cfgData.id, femaleDino.m_cfgData.id);

            m_txtTime.text = Utility.GetTimeBySeconds(breedingData.m_leftTime, true);
            // For example, 60 seconds left of 240 gives a slider value of 0.75.
            float t = (float)breedingData.m_leftTime / (float)breedingCfgData.duration;
            m_slider.value = 1f - t;
        }
        else
        {
            SetShow(false);
        }
    }


    void Update()
    {
        UpdateUI();
        CheckClick();
    }

    /// <summary>
    /// Reused for every click so that no new list is allocated per raycast.
    /// </summary>
    List<UnityEngine.EventSystems.RaycastResult> m_rayCastResults = new List<UnityEngine.EventSystems.RaycastResult>();
    void CheckClick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            UnityEngine.EventSystems.PointerEventData data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            data.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            m_rayCastResults.Clear();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(data, m_rayCastResults);
            // Removes only the first hit tagged "mask". The break right after Remove is required,
            // because changing a list during foreach throws on the next step.
            foreach (var item in m_rayCastResults)
            {
                if (item.gameObject.tag == "mask")
                {
                    m_rayCastResults.Remove(item);
                    break;
                }
            }
            if (m_rayCastResults.Count > 0)
            {
                // The first hit that is not the finish button re-initialises the progress UI,
                // which hides its tip panel while time remains.
                for (int i = 0; i < m_rayCastResults.Count; i++)
                {
                    var o = m_rayCastResults[i].gameObject;
                    if (o != m_btnFinish.gameObject)
                    {
                        m_building.m_breedingProgressUI.InitUI(m_building);
                        return;
                    }
                }
            }
            else
            {
                // A click that hits no UI at all re-initialises the progress UI the same way.
                m_building.m_breedingProgressUI.InitUI(m_building);
            }
        }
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
    /// 快速交配
    /// </summary>
    public void OnBtnFinishBreeding()
    {
        // Completion is left to the building.
        m_building.FinishBreeding();
    }
}
