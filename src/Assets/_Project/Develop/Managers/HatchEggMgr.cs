/*
 * Drives one slider row that sets a single hatch parameter for a hatch cave. The slider's range
 * comes from the cave's stored parameter, shifted by the increase and decrease resources
 * (effectNum times maxNum) and clamped to the config limits. The building level decides whether
 * the range uses normal-quality or high-quality resources. Slider values are offsets from minVal,
 * and currentVal adds them back. When the slider moves, the row picks an increase or decrease
 * resource of normal or high quality, shows how many units are used out of the most that could be
 * used, and then runs the callback supplied to InitUI.
 */
using ch.sycoforge.Decal;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RegulateEggParamItem : MonoBehaviour {

    public Image m_imgFrame;
    public Sprite m_spBgNormal;
    public Sprite m_spBgHigh;
    public Image m_imgResource;
    public Text m_txtRscCnt;
    public Text m_txtCurrentVal;
    public Text m_txtMaxHigh;
    public Text m_txtMinHigh;
    public Text m_txtMaxNormal;
    public Text m_txtMinNormal;
    public Slider m_slider;
    public Image m_imgSliderBg;
    public Image m_imgNormalBg;
    public Sprite m_spNormal;
    public Sprite m_spHigh;

    /// <summary>
    /// Set by InitUI; every range property reads the cave's stored parameters, so InitUI must run
    /// first.
    /// </summary>
    private HatchCave m_hatchCave;
    private HatchEggParamType m_paramType;
    private Action m_callback;

    /// <summary>
    /// The resource chosen by the last slider change; it stays null until OnValueChanged runs, so
    /// useRscCount is 0 until then.
    /// </summary>
    private HatchEggResourceCfgData m_currentResourceCfgData;

    #region Param Init

    public HatchEggResourceCfgData increaseHighResourceCfgData
    {
        get
        {
            return Singleton<HatchEggMgr>.Instance.GetHatchEggResourceCfgDataByTypeAndQuality((int)m_paramType, (int)HatchEggQualityType.High, true);
        }
    }

    public HatchEggResourceCfgData decreaseHighResourceCfgData
    {
        get
        {
            return Singleton<HatchEggMgr>.Instance.GetHatchEggResourceCfgDataByTypeAndQuality((int)m_paramType, (int)HatchEggQualityType.High, false);
        }
    }

    public HatchEggResourceCfgData increaseNormalResourceCfgData
    {
        get
        {
            return Singleton<HatchEggMgr>.Instance.GetHatchEggResourceCfgDataByTypeAndQuality((int)m_paramType, (int)HatchEggQualityType.Normal, true);
        }
    }

    public HatchEggResourceCfgData decreaseNormalResourceCfgData
    {
        get
        {
            return Singleton<HatchEggMgr>.Instance.GetHatchEggResourceCfgDataByTypeAndQuality((int)m_paramType, (int)HatchEggQualityType.Normal, false);
        }
    }

    public HatchEggResourceCfgData currentResourceCfgData
    {
        get
        {
            return m_currentResourceCfgData;
        }
    }

    /// <summary>
    /// Signed distance of the slider from the stored parameter, for example current 60 against base
    /// 50 gives 10.
    /// </summary>
    public int deltaParam
    {
        get
        {
            return (int)Mathf.CeilToInt(currentVal - baseVal);
        }
    }

    public int useRscCount
    {
        get
        {
            if (currentResourceCfgData != null)
                return Mathf.Abs((int)(Mathf.CeilToInt(deltaParam / m_currentResourceCfgData.effectNum)));
            return 0;
        }
    }

    public int minHigh
    {
        get
        {
            // Parameter types index m_hatchParams and the config arrays starting at zero, so type
            // value 1 maps to slot 0.
            int type = (int)m_paramType - 1;
            float param = m_hatchCave.hatchEggData.m_hatchParams[type];
            // Shifts the base by the full decrease the high resource allows, then raises the
            // result to the config minimum if it falls below it.
            param += decreaseHighResourceCfgData.effectNum * decreaseHighResourceCfgData.maxNum;
            if (param < Singleton<UtilityDataMgr>.Instance.ConfigData.hatchParaMin[type])
            {
                param = Singleton<UtilityDataMgr>.Instance.ConfigData.hatchParaMin[type];
            }
            return (int)(param);
        }
    }

    public int maxHigh
    {
        get
        {
            int type = (int)m_paramType - 1;
            float param = m_hatchCave.hatchEggData.m_hatchParams[type];
            // Shifts the base by the full increase the high resource allows, then lowers the
            // result to the config maximum if it exceeds it.
            param += increaseHighResourceCfgData.effectNum * increaseHighResourceCfgData.maxNum;
            if (param > Singleton<UtilityDataMgr>.Instance.ConfigData.hatchParaMax[type])
            {
                param = Singleton<UtilityDataMgr>.Instance.ConfigData.hatchParaMax[type];
            }
            return (int)param;
        }
    }

    public int minNormal
    {
        get
        {
            int type = (int)m_paramType - 1;
            float param = m_hatchCave.hatchEggData.m_hatchParams[type];
            param += decreaseNormalResourceCfgData.effectNum * decreaseNormalResourceCfgData.maxNum;
            if (param < Singleton<UtilityDataMgr>.Instance.ConfigData.hatchParaMin[type])
            {
                param = Singleton<UtilityDataMgr>.Instance.ConfigData.hatchParaMin[type];
            }
            return (int)param;
        }
    }

    public int maxNormal
    {
        get
        {
            int type = (int)m_paramType - 1;
            float param = m_hatchCave.hatchEggData.m_hatchParams[type];
            param += increaseNormalResourceCfgData.effectNum * increaseNormalResourceCfgData.maxNum;
            if (param > Singleton<UtilityDataMgr>.Instance.ConfigData.hatchParaMax[type])
            {
                param = Singleton<UtilityDataMgr>.Instance.ConfigData.hatchParaMax[type];
            }
            return (int)param;
        }
    }

    public int minVal
    {
        get
        {
            // At exactly unlock level 1 the slider spans the normal range. Every other level,
            // including level 2, spans the high range.
            if (m_hatchCave.buildData.m_rtData.m_level == Singleton<UtilityDataMgr>.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1)
            {
                return minNormal;
            }
            else
            {
                return minHigh;
            }
        }
    }

    public int maxVal
    {
        get
        {
            if (m_hatchCave.buildData.m_rtData.m_level == Singleton<UtilityDataMgr>.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1)
            {
                return maxNormal;
            }
            else
            {
                return maxHigh;
            }
        }
    }

    public int baseVal
    {
        get
        {
            int type = (int)m_paramType - 1;
            return m_hatchCave.hatchEggData.m_hatchParams[type];
        }
    }

    public float currentVal
    {
        get
        {
            // The slider stores an offset from minVal, so min 20 with slider 30 gives 50. The
            // result is whole-numbered but returned as a float.
            return Mathf.CeilToInt(minVal + m_slider.value);
        }
    }

    #endregion

    #region Init UI

    public void InitUI(HatchCave hatchCave, HatchEggParamType type, Action callback)
    {
        m_hatchCave = hatchCave;
        m_paramType = type;
        
        // Places the handle at the stored parameter, for example min 20, max 80 and base 50 give
        // maxValue 60 and value 30.
        m_slider.maxValue = maxVal - minVal;
        m_slider.value = baseVal - minVal;
        m_txtMinHigh.text = minVal.ToString();
        m_txtMaxHigh.text = maxVal.ToString();
        if (m_hatchCave.buildData.m_rtData.m_level == Singleton<UtilityDataMgr>.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1)
        {
            m_imgSliderBg.sprite = m_spNormal;
            m_imgNormalBg.gameObject.SetActive(false);
            m_txtMinNormal.text = string.Empty;
            m_txtMaxNormal.text = string.Empty;
        }
        else if (m_hatchCave.buildData.m_rtData.m_level == Singleton<UtilityDataMgr>.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_2)
        {
            m_imgSliderBg.sprite = m_spHigh;
            m_imgNormalBg.gameObject.SetActive(true);
            m_txtMinNormal.text = minNormal.ToString();
            m_txtMaxNormal.text = maxNormal.ToString();
            
            RectTransform minRect = m_txtMinNormal.GetComponent<RectTransform>();
            RectTransform maxRect = m_txtMaxNormal.GetComponent<RectTransform>();
            
            Vector2 pos = minRect.anchoredPosition;
            // On a 470-unit track, the normal bounds are placed at their share of the range, for
            // example min 20, max 80 and minNormal 35 give 15/60 = 0.25, so y = 117.5. The normal
            // band's height is sized the same way.
            float val = Mathf.InverseLerp(0, m_slider.maxValue, minNormal - minVal);
            pos.y = val * 470;
            minRect.anchoredPosition = pos;
            
            pos = maxRect.anchoredPosition;
            val = Mathf.InverseLerp(0, m_slider.maxValue, maxNormal - minVal);
            pos.y = val * 470;
            maxRect.anchoredPosition = pos;

            RectTransform normalBgRect = m_imgNormalBg.GetComponent<RectTransform>();
            Vector2 size = normalBgRect.sizeDelta;
            val = Mathf.InverseLerp(0, m_slider.maxValue, maxNormal - minNormal);
            size.y = val * 470;
            normalBgRect.sizeDelta = size;
        }
        m_imgResource.gameObject.SetActive(false);
        m_txtRscCnt.text = string.Empty;
        m_txtCurrentVal.text = currentVal.ToString();

        if (m_hatchCave.buildData.m_rtData.m_level == Singleton<UtilityDataMgr>.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_2)
        {
            // The frame starts as normal when the stored value lies inside the normal band and as
            // high otherwise.
            if (currentVal <= maxNormal && currentVal >= minNormal)
                m_imgFrame.sprite = m_spBgNormal;
            else
                m_imgFrame.sprite = m_spBgHigh;
        }
        this.m_callback = callback;
    }

    public void OnSliderValChanged()
    {
        // At level 1 the slider range is the normal range itself, so this branch always picks
        // normal quality there.
        if (currentVal <= maxNormal && currentVal >= minNormal)
        {
            OnValueChanged(false);
        }
        else
        {
            OnValueChanged(true);
        }
        
        if (m_callback != null)
            m_callback();
    }

    void OnValueChanged(bool high)
    {
        // A zero delta falls to the decrease branch, so returning the slider to the base still
        // selects a decrease resource.
        if(deltaParam > 0)
        {
            if (high)
            {
                m_currentResourceCfgData = increaseHighResourceCfgData;
            }
            else
            {
                m_currentResourceCfgData = increaseNormalResourceCfgData;
            }
        }
        else
        {
            if (high)
            {
                m_currentResourceCfgData = decreaseHighResourceCfgData;
            }
            else
            {
                m_currentResourceCfgData = decreaseNormalResourceCfgData;
            }
        }
        
        if (m_currentResourceCfgData != null)
        {
            ItemConfigData itemCfg = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.HatchEggResource, m_currentResourceCfgData.id);
            if (itemCfg != null)
                m_imgResource.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(itemCfg.icon);
            float val;
            if(deltaParam > 0)
                val = maxVal;
            else
                val = minVal;
            // The second number is the units needed to reach the slider end in the current
            // direction. For example base 50, max 80 and effectNum 5 give 6, and current 60 then
            // shows "2/6".
            float delta = val - baseVal;
            int ret = Mathf.CeilToInt(delta / m_currentResourceCfgData.effectNum);
            m_txtRscCnt.text = useRscCount + "/" + Mathf.Abs(ret);
        }
        else
        {
            m_txtRscCnt.text = string.Empty;
        }
        m_imgResource.gameObject.SetActive(m_currentResourceCfgData != null);

        // The frame follows the quality chosen for this change, matching the in-band check done in
        // OnSliderValChanged.
        m_imgFrame.sprite = high ? m_spBgHigh : m_spBgNormal;
        m_txtCurrentVal.text = currentVal.ToString();
    }

    #endregion
}
