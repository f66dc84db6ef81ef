/*
 * Drives one locked region of the current island: it looks up its config by island and index,
 * shows grass while locked and reacts to taps. A tap shows the region's description when the
 * player's level is below the unlock level, and otherwise asks the player to pay the unlock cost.
 * Paying directly, through gem conversion, or with gems up front all end in UnlockArea. UnlockArea
 * records the region in AreaMgr, tells the server, plays an effect and raises the grass, then
 * unlocks the chunk and destroys this object. A region already open at Start is unlocked and
 * removed after one second.
 */
using UnityEngine;
using System.Collections;
using Farmland.Data;
using Farmland;
using System.Collections.Generic;

/// <summary>
/// 区域对象
/// </summary>
public class LockArea : MonoBehaviour {

    /// <summary>
    /// 区域索引
    /// </summary>
    public int m_index;
    public AutoGenerateLockAreaGrass m_grass;
    public bool m_isUnlockAnimPlaying = false;

    public AreaConfigData ConfigData
    {
        get
        {
            // The row is looked up on first read, using the current island's id together with
            // m_index, and kept once found; a null result is queried again on the next read.
            if (m_cfgData == null)
            {
                m_cfgData = Singleton<DataMgr>.Instance.GenericSelect<AreaConfigData>(DBQueryAction.select_sp_lock_area_by_islandId_and_index,
                                    Singleton<IslandDataMgr>.Instance.CurrentIsland.id, m_index);
            }

            return m_cfgData;
        }
    }

    /// <summary>
    /// 配置数据表
    /// </summary>
    AreaConfigData m_cfgData;

    /// <summary>
    /// 开启动画持续时间
    /// </summary>
    float m_unlockTime = 2;
    Vector3 m_startClickPos;        // 点击的屏幕坐标
    bool m_clickDown;               // 是否已鼠标按下
    float m_clickOffset = 60;       // 允许的偏移值

    bool m_isAnimPlaying = false;   // 动画是否在播放中

    // 锁区建筑按压形变动画
    protected bool m_isTapAnimPlay = false;
    int m_scaleIdx = 0;
    List<Vector3> m_scaleArry = new List<Vector3>();      // 点击建筑的形变系数
    float m_scaleDamp = 6;         // 形变速率
    void Start()
    {
        // Squash-and-stretch keyframes played in order on a tap: tall, squashed, tall again,
        // slightly squashed, then back to unit scale, which ends the sequence.
        m_scaleArry.Add(new Vector3(0.95f, 1.25f, 0.95f));
        m_scaleArry.Add(new Vector3(1.0f, 0.75f, 1.0f));
        m_scaleArry.Add(new Vector3(0.95f, 1.15f, 0.95f));
        m_scaleArry.Add(new Vector3(1.0f, 0.95f, 1.0f));
        m_scaleArry.Add(new Vector3(1.0f, 1.0f, 1.0f));

        // Locked regions wait for the homeland-loaded message before growing grass; the listener
        // is removed again in UnlockArea and OnDestroy.
        if (!Singleton<AreaMgr>.Instance.IsAreaOpen(ConfigData.id))     // 默认是锁住的
        {
            Singleton<MsgMgr>.Instance.Attach(MsgType.OnLoadHomelandFinish, GenerateLockAreaGrass);
        }
        else
        {
            // Open regions are removed after a second through AreaUnlockCheck, which reads the
            // open state again at that point.
            Invoke("AreaUnlockCheck", 1.0f);
        }
    }

    void AreaUnlockCheck()
    {
        if (Singleton<AreaMgr>.Instance.IsAreaOpen(ConfigData.id))
        {
            ChunkMgr.Instance.UnlockArea(ConfigData.areaIndex);
            Destroy(this.gameObject);
        }
    }

    void OnDestroy()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnLoadHomelandFinish, GenerateLockAreaGrass);
    }

    /// <summary>
    /// 点击区域事件
    /// </summary>
    public void On_SimpleTap()
    {
        if (Utility.IsPointerOverUIObject())
            return;

        // Setting the flag starts the bounce in UpdateTapBuildingAnimation; a tap during a running
        // bounce continues from the current keyframe instead of restarting.
        if (!m_isTapAnimPlay)
            m_isTapAnimPlay = true;

        if (PlayerMgr.Instance.playerInfo.m_level < ConfigData.unlockLevel)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.AreaDescUI, this);
        }
        else
        {
            // ConfirmUnlockArea is passed as the confirm callback, and the config's cost pair
            // fills the dialog.
            Singleton<UIMgr>.Instance.OpenUI(UIResource.CurrencyConfirmUI,
                                            ConfirmUnlockArea, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0060"),
                                           Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0061"), CurrencyConfirmType.CurrencyConfirmItem, ConfigData.cost.Key, ConfigData.cost.Value);
        }


    }

    void ConfirmUnlockArea()
    {
        // The confirm dialog is closed before any further UI is opened.
        Singleton<UIMgr>.Instance.Exit();
        if (PlayerMgr.Instance.IsCurrencyEnough(ConfigData.m_currency, ConfigData.m_price))
        {
            PlayerMgr.Instance.ConsumeCurrency(ConfigData.m_currency, ConfigData.m_price);
            UnlockArea(false);
        }
        else
        {
            // A shortfall in a non-diamond currency offers to make up the difference with gems; a
            // diamond shortfall only closes the dialog.
            if (ConfigData.m_currency != Currency.Diamond)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI,
                                                UseGemToUnlockArea,
                                                null,
                                               ConfigData.cost.Key,
                                               ConfigData.cost.Value);
            }
        }
    }

    /// <summary>
    /// 使用宝石提前解锁区域
    /// </summary>
    public void PreUnlockArea()
    {
        // Reads m_cfgData directly, so it relies on ConfigData having been read earlier, which
        // Start does.
        if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, m_cfgData.aheadCost.Value))
        {
            PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, m_cfgData.aheadCost.Value);
            UnlockArea(true);
        }
        else
        {
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
        }
    }

    void UnlockArea(bool preUnlock)
    {
        // Recording the id first makes IsAreaOpen return true at once, both for AreaUnlockCheck
        // and for the island's open-area list.
        Singleton<AreaMgr>.Instance.AddOpenArea(ConfigData.id);       

        // 发送解锁区域信息
        Singleton<NetworkingInterface>.Instance.SendIslandUnlockZone(ConfigData.id, preUnlock);

        // The grass listener is dropped so that a later homeland-loaded message does not regrow
        // grass on a region that is being unlocked.
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnLoadHomelandFinish, GenerateLockAreaGrass);
        GameObject eff_unlock = GameObject.Instantiate<GameObject>(PreHoldEffectMgr.instance.m_effUnlockArea);
        eff_unlock.transform.position = transform.position;
        eff_unlock.transform.localScale = Vector3.one;
        eff_unlock.transform.localEulerAngles = Vector3.zero;
        AutoDestroy ad = eff_unlock.AddComponent<AutoDestroy>();
        ad.m_lifeTime = m_unlockTime;

        // Removing the box colliders stops UpdateClick's raycasts from hitting this object, so it
        // cannot be tapped again during the animation.
        BoxCollider[] bcs = GetComponents<BoxCollider>();
        if (bcs != null && bcs.Length > 0)
        {
            for (int i = 0; i < bcs.Length; i++)
            {
                Destroy(bcs[i]);
            }
        }
        StartCoroutine("PlayUnlockAnimation");

        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Unlock_Area, ConfigData.id.ToString());
    }

    public void UseGemToUnlockArea()
    {
        Singleton<UIMgr>.Instance.Exit();
        // The price is converted to its gem equivalent, but the gems are deducted and the region
        // unlocked only in BuyCurrencyCallback, after the server responds to the purchase.
        int gemNum = Utility.CurrencyConvertToGem(ConfigData.m_currency, ConfigData.m_price);
        if (PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, gemNum))
        {
            string itemNetType = Utility.ConvertItemToNetItem(ConfigData.cost.Key, ConfigData.cost.Value);
            Singleton<NetworkingInterface>.Instance.SendItemBuy(itemNetType, BuyCurrencyCallback);
        }
        else
        {
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
        }
    }

    void BuyCurrencyCallback(string strResp)
    {
        // The gem amount is recomputed from the same config, so it matches the amount
        // UseGemToUnlockArea checked.
        int gemNum = Utility.CurrencyConvertToGem(ConfigData.m_currency, ConfigData.m_price);
        Farmland.Data.PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, gemNum);

        UnlockArea(false);
    }

    void Update()
    {
        UpdateClick();
        UpdateTapBuildingAnimation();
    }

    /// <summary>
    /// 简易思路：点击屏幕->射线检测以检测出区域对象->判定为点击
    /// （如果有检测到读条按钮或其他UI也点击的话，判定为自己点击按钮 UI已屏蔽3D点击？）
    /// </summary>
    void UpdateClick()
    {
        // A tap counts only if the press and the release both hit this object's collider, neither
        // is over UI, and the pointer moved only a little in between.
        if (Input.GetMouseButtonDown(0))           // 点击  鼠标按下
        {
            if (Utility.IsPointerOverUIObject())
                return;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit) && hit.collider.gameObject == this.gameObject)  // 先决条件是该对象有盒子碰撞器（射线检测到目标对象上）
            {
                m_startClickPos = Input.mousePosition;
                m_clickDown = true;
            }
        }
        else if (Input.GetMouseButtonUp(0))    // 抬起
        {
            if (!m_clickDown)    // 检测到非自己对象按下抬起时return
                return;
            if (Utility.IsPointerOverUIObject())
            {
                // Clearing the flag cancels the tap, so a later release cannot complete it.
                m_clickDown = false;
                return;
            }

            // The allowed drift scales with screen width against a 1080-pixel reference: 60 px at
            // 1080 wide, 120 px at 2160.
            if (Vector3.Distance(Input.mousePosition, m_startClickPos) > m_clickOffset * Screen.width / 1080)   // 规定了允许点击后移动的偏移距离
            {
                m_clickDown = false;
                return;
            }

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit) && hit.collider.gameObject == this.gameObject)  // 先决条件是该对象有盒子碰撞器（射线检测到目标对象上）
            {
                On_SimpleTap();
            }

            m_clickDown = false;
        }
    }

    void GenerateLockAreaGrass(params object[] param)
    {
        // No grass is generated in editor mode.
        if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
            return;
        // The grass object is reset to the world origin before GenerateGrass runs with this
        // region's index.
        m_grass.transform.position = Vector3.zero;
        m_grass.GenerateGrass(m_index);
    }

    /// <summary>
    /// 更新点击区域时形变动画
    /// </summary>
    void UpdateTapBuildingAnimation()
    {
        if (!m_isTapAnimPlay)
            return;

        Vector3 tempScale = transform.localScale;
        tempScale = Vector3.Lerp(tempScale, m_scaleArry[m_scaleIdx], m_scaleDamp * Time.deltaTime);

        // A keyframe counts as reached once the y scale is within 0.1 of it; after the fifth
        // keyframe the index wraps to 0 and the bounce stops.
        if (Mathf.Abs(tempScale.y - m_scaleArry[m_scaleIdx].y) < 0.1f)
        {
            ++m_scaleIdx;
            if (m_scaleIdx == m_scaleArry.Count)
            {
                m_scaleIdx = 0;
                m_isTapAnimPlay = false;
            }
        }

        transform.localScale = tempScale;
    }

    IEnumerator PlayUnlockAnimation()
    {
        // Raises HeightCor by 0.02 per frame until its magnitude reaches 1; starting from 0 that
        // takes 50 frames, so the duration depends on the frame rate.
        while (Mathf.Abs(m_grass.HeightCor) < 1f)
        {
            m_grass.HeightCor += 0.02f;
            yield return null;
        }

        // The chunk is unlocked only after the grass has risen, and then this object removes
        // itself.
        ChunkMgr.Instance.UnlockArea(ConfigData.areaIndex);
        Destroy(gameObject);
    }
}
