/*
 * Keeps effect prefabs assigned in the Inspector and instantiates them at requested positions,
 * with one Show method for each effect. The last instance to run Awake becomes the static
 * instance. Effects made through CreateEffect are parented under this object, so Clear removes
 * them all. ShowDashEffect and the building up/down effects are placed under a transform the
 * caller passes in instead.
 */
using DinosaurControl;
using UnityEngine;


public class PreHoldEffectMgr : MonoBehaviour
{
    private static PreHoldEffectMgr m_instance;
    /// <summary>
    /// Stays null until an instance's Awake runs.
    /// </summary>
    public static PreHoldEffectMgr instance { get { return m_instance; } }

    public GameObject m_objCrop;
    public GameObject m_objGatheringPopRoot;

    public Material m_matGray;

    public GameObject m_objMovingBuildCamera;
    public GameObject m_objProjector;
    public GameObject m_objCaster;

    /// <summary>
    /// Each prefab from here down is used by a Show method below. If a prefab is unassigned, the
    /// method that uses it creates nothing and returns null, except ShowDashEffect.
    /// </summary>
    public GameObject m_attackAreaPrefab;
    public GameObject m_deadExplosionPrefab;
    public GameObject m_alertPrefab;      //  战斗时显示在恐龙头顶用于提示玩家的预制体
    public GameObject m_effectDigPrefab;
    public GameObject m_effectPickCoinPrefab;
    public GameObject m_effectPickBubblePrefab;
    public GameObject m_effectPickItemPrefab;
    public GameObject m_effectPickStaminaPrefab;
    public GameObject m_effectEvolvePrefab;
    public GameObject m_effectDefeatAnimalPrefab;
    public GameObject m_effectDizzy;
    public GameObject m_effectEvade;
    public GameObject m_effectSleep;
    public GameObject m_effectDodgeFlaw;
    public GameObject m_effectHitAnimalPrefab;
	public GameObject m_effectDashPrefab;
    public GameObject m_effectBuildingLevelUp;
    public GameObject m_effectHarvest;
	public GameObject m_effectHarvestCoin;
	public GameObject m_effectHarvestBubble;
    public GameObject m_effectFlyStar;

    public GameObject m_effectProductionFly_Manioc;
    public GameObject m_effectProductionFly_Mushroom;
    public GameObject m_effectProductionFly_Pineapple;
    public GameObject m_effectProductionFly_Sugarcane;
    public GameObject m_effectProductionFly_Taro;

    public GameObject m_effectCurrencyFly_Bubble;
    public GameObject m_effectCurrencyFly_Coin;
    public GameObject m_effectCurrencyFly_Diamond;

    public GameObject m_effectCollectExpFly;

    public GameObject m_effectBuildingDown;
    public GameObject m_effectBuildingUp;

    public GameObject m_effectAISkillIndicator;
    public GameObject m_effectAIChaseIndicator;
    public GameObject m_effectQTEPrepare;
    public GameObject m_effectQTESuccess;
    public GameObject m_effectQTEFail;

    public GameObject m_effMoodEffect;
    public GameObject m_effUnlockArea;
    public GameObject m_effDestroyDecoration;
    public GameObject m_effFeedDino;
    public GameObject m_stableBoard;
    public GameObject m_effEgg;

    private void Awake()
    {
        m_instance = this;
    }

    /// <summary>
    /// Returns null when the prefab is unassigned. The effect is parented under this transform
    /// before being placed at pos in world space.
    /// </summary>
    GameObject CreateEffect(GameObject effectPrefab, Vector3 pos)
    {
        if (effectPrefab == null)
            return null;

        GameObject effect = GameObject.Instantiate(effectPrefab);
        effect.transform.parent = transform;
        effect.transform.position = pos;
        return effect;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount and the child indices stay valid
    /// for the whole loop.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    public void ShowPickCoinEffect(Vector3 pos)
    {
        CreateEffect(m_effectPickCoinPrefab, pos);
    }

    public void ShowPickBubbleEffect(Vector3 pos)
    {
        CreateEffect(m_effectPickBubblePrefab, pos);
    }

    public void ShowPickItemEffect(Vector3 pos)
    {
        CreateEffect(m_effectPickItemPrefab, pos);
    }

    public void ShowPickStaminaEffect(Vector3 pos)
    {
        CreateEffect(m_effectPickStaminaPrefab, pos);
    }

    public void ShowBuildingLevelupEffect(Vector3 pos)
    {
        CreateEffect(m_effectBuildingLevelUp, pos);
    }

    public void ShowHarvestEffect(Vector3 pos)
    {
        CreateEffect(m_effectHarvest, pos);
    }

	public void ShowHarvestCoinEffect(Vector3 pos)
	{
		CreateEffect(m_effectHarvestCoin, pos);
	}

	public void ShowHarvestBubbleEffect(Vector3 pos)
	{
		CreateEffect(m_effectHarvestBubble, pos);
	}
    public void ShowHitAnimalEffect(Vector3 pos)
    {
        CreateEffect(m_effectHitAnimalPrefab, pos);
    }

    public GameObject ShowExpFlyEffect(Vector3 pos)
    {
        return CreateEffect(m_effectCollectExpFly, pos);
    }

    /// <summary>
    /// Any currency other than Bubble, Coin or Diamond leaves effPrefab null, so nothing is
    /// created.
    /// </summary>
    public GameObject ShowCurrencyFlyEffect(Farmland.Data.Currency currency, Vector3 pos)
    {
        GameObject effPrefab = null;

        switch (currency)
        {
            case Farmland.Data.Currency.Bubble:
                effPrefab = m_effectCurrencyFly_Bubble;
                break;
            case Farmland.Data.Currency.Coin:
                effPrefab = m_effectCurrencyFly_Coin;
                break;
            case Farmland.Data.Currency.Diamond:
                effPrefab = m_effectCurrencyFly_Diamond;
                break;
        }

        return CreateEffect(effPrefab, pos);
    }

    /// <summary>
    /// Only the type codes 213 to 217 select a prefab, following the case labels. Any other code
    /// returns null.
    /// </summary>
    public GameObject ShowProductionFlyEffect(int type,Vector3 pos)
    {
        GameObject effPrefab = null;

        switch (type)
        {
            case 215:
                effPrefab = m_effectProductionFly_Manioc;
                break;
            case 217:
                effPrefab = m_effectProductionFly_Mushroom;
                break;
            case 213:
                effPrefab = m_effectProductionFly_Pineapple;
                break;
            case 216:
                effPrefab = m_effectProductionFly_Sugarcane;
                break;
            case 214:
                effPrefab = m_effectProductionFly_Taro;
                break;
        }

        return CreateEffect(effPrefab, pos);
    }

    public GameObject ShowAnimalLvUpStarEffect(Vector3 pos)
    {
        return CreateEffect(m_effectFlyStar, pos);
    }

    /// <summary>
    /// The effect is first made under this object and then moved to parent, so Clear does not
    /// remove it. pos becomes a local position in parent's space. The result is used without a null
    /// check, so m_effectDashPrefab must be assigned.
    /// </summary>
    public GameObject ShowDashEffect(Transform parent, Vector3 pos)
	{
		GameObject effect = CreateEffect(m_effectDashPrefab, pos);
		effect.transform.parent = parent;
		effect.transform.localPosition = pos;
		effect.transform.localEulerAngles = Vector3.zero;
        return effect;
	}

    /// <summary>
    /// Skips CreateEffect and parents the effect directly to parent, with pos as a local position
    /// and rotation reset, so Clear never removes it. Returns null if the prefab is unassigned.
    /// </summary>
    public GameObject ShowBuildingDownEffect(Transform parent, Vector3 pos)
    {
        if (m_effectBuildingDown != null)
        {
            GameObject effect = GameObject.Instantiate(m_effectBuildingDown);
            effect.transform.parent = parent;
            effect.transform.localPosition = pos;
            effect.transform.localEulerAngles = Vector3.zero;
            return effect;
        }
        return null;
    }

    /// <summary>
    /// Works like ShowBuildingDownEffect, but with the building-up prefab.
    /// </summary>
    public GameObject ShowBuildingUpEffect(Transform parent, Vector3 pos)
    {
        if (m_effectBuildingUp != null)
        {
            GameObject effect = GameObject.Instantiate(m_effectBuildingUp);
            effect.transform.parent = parent;
            effect.transform.localPosition = pos;
            effect.transform.localEulerAngles = Vector3.zero;
            return effect;
        }
        return null;
    }

    public GameObject ShowAISkillIndicator(Vector3 pos)
    {
        return CreateEffect(m_effectAISkillIndicator, pos);
    }


    /// <summary>
    /// Uses the chase-indicator prefab.
    /// </summary>
    public GameObject ShowAIInBattleIndicator(Vector3 pos)
    {
        return CreateEffect(m_effectAIChaseIndicator, pos);
    }

    public GameObject ShowQTEPrepareEffect(Vector3 pos)
    {
        return CreateEffect(m_effectQTEPrepare, pos);
    } 

    public GameObject ShowQTESuccessEffect(Vector3 pos)
    {
        return CreateEffect(m_effectQTESuccess, pos);
    }

    public GameObject ShowQTEFailEffect(Vector3 pos)
    {
        return CreateEffect(m_effectQTEFail, pos);
    }

    /// <summary>
    /// Uses the death-explosion prefab.
    /// </summary>
    public GameObject ShowExplosionEffect(Vector3 pos)
    {
        return CreateEffect(m_deadExplosionPrefab, pos);
    }
}
