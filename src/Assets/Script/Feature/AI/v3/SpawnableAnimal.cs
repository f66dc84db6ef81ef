/*
 * Wires a map animal to its AICommon brain, movement controller, animation, damage zone and config
 * row, then lets the AI run from LateUpdate once spawning has finished. Calls from the player, QTE
 * battles, traps and despawners become AI state requests, knockbacks, damage and effects. At each
 * attack animation hit point, the animal deals melee damage, misses, starts a QTE battle or
 * launches a Projectile. State effects live as named children under StateEffectRoot, so each Hide
 * call finds its Show call's instance by name. Death disables collision and movement and leaves a
 * loot spawner behind.
 */
using UnityEngine;

public class SpawnableAnimal : Spawnable
{
    // 储存信息 & 引用 ////////////
    AICommon m_ai;
    /// <summary>
    /// These components are fetched in Init; m_hp is runtime health that starts from the config
    /// value and is counted down in TakeDamage.
    /// </summary>
    RigidMovementCtrl m_movementCtrl;
    DamagingZone m_dmgZone;
    PhantomBody m_phantomBody;
    MapEnemyData m_config;
    public AnimCtrl AnimController { get; set; }
    GameObject m_effectInBattleLink;
    int m_hp; 

    public override void Init()
    {
        // 0.数据
        m_movementCtrl = GetComponent<RigidMovementCtrl>();
        // Collider and movement are re-enabled because the death path in TakeDamage switches them
        // off; the AICommon instance is kept between Init calls.
        AnimController = GetComponent<AnimCtrl>();

        GetComponent<Collider>().enabled = true;
        GetComponent<RigidMovementCtrl>().enabled = true;

        if (m_ai == null)
        {
            m_ai = new AICommon();
        }

        // 1.配置数据
        m_config = Singleton<DataMgr>.Instance.GenericSelect<MapEnemyData>(DBQueryAction.select_enemy, m_param);

        // 2.绑定注入
        AnimController.OnAttackTriggered_HitPoint += OnAttackAnimReachHitPoint;

        // Movement tuning is copied from the config row selected with m_param.
        m_movementCtrl.m_movementSpeed = m_config.spd;
        m_movementCtrl.m_externalForceInfluence = m_config.forceInfluence;
        m_movementCtrl.m_speedInfluence = m_config.spdInfluence;
        m_movementCtrl.m_slipInfluence = m_config.slipInfluence;

        m_ai.BindComponent(this, m_movementCtrl, AnimController);
        m_ai.Init(m_config, transform.position);

        // 初始化运行时变量
        m_hp = m_config.hp;
        m_dmgZone = GetComponentInChildren<DamagingZone>();
        m_dmgZone.AISetTarget(); // 这个换个位置，因为idle状态也需要获取角色状态
        m_phantomBody = GetComponentInChildren<PhantomBody>();
        m_phantomBody.SetLogicOwnerAsAnimal(this);

        // The projector is created hidden and only shown by UpdateGroundCircle; the caster child
        // is created once and left active.
        InitProjector();
        InitGrassCaster();

        if (m_autoFinishSpawning)
        {
            // MarkFinishSpawn is invoked by name 0.5 s later, so the method name must stay in step
            // with this string.
            Invoke("MarkFinishSpawn", 0.5f);
        }
    }

    #region Self处理逻辑
    void InitProjector()
    {
        Transform trans = transform.Find("projector");
        if (trans == null)
        {
            GameObject projectorPrefab = PreHoldEffectMgr.instance.m_objProjector;
            GameObject o = GameObject.Instantiate(projectorPrefab);
            o.transform.SetParent(transform);
            o.transform.localPosition = Vector3.zero;
            o.name = "projector";
            trans = o.transform;
        }
        trans.gameObject.SetActive(false);
    }

    void HideProjector()
    {
        Transform trans = transform.Find("projector");
        if (trans != null)
        {
            trans.gameObject.SetActive(false);
        }
    }

    void InitGrassCaster()
    {
        Transform trans = transform.Find("caster");
        if (trans == null)
        {
            GameObject casterPrefab = PreHoldEffectMgr.instance.m_objCaster;
            GameObject o = GameObject.Instantiate(casterPrefab);
            o.transform.SetParent(transform);
            o.transform.localPosition = Vector3.zero;
            o.name = "caster";
            trans = o.transform;
        }
    }
    #endregion

    #region Animal交互逻辑-游乐场版本
    void LateUpdate()
    {
        if (m_isSpawning)
        {
            return;
        }
        // The AI ticks in LateUpdate and not at all while m_isSpawning is set.
        m_ai.Update();
    }

    #region Dino.C.接口 替换PunchDistance
    public void UpdateGroundCircle(Farmland.Data.AnimalCircleType type)
    {
        // Types other than green, yellow and red keep the current material, but the projector is
        // still shown.
        Projector proj = transform.Find("projector").GetComponent<Projector>();
        switch (type)
        {
            case Farmland.Data.AnimalCircleType.Green:
                proj.material = ExploreMgr.Instance.m_green;
                break;
            case Farmland.Data.AnimalCircleType.Yellow:
                proj.material = ExploreMgr.Instance.m_yellow;
                break;
            case Farmland.Data.AnimalCircleType.Red:
                proj.material = ExploreMgr.Instance.m_red;
                break;
        }

        transform.Find("projector").gameObject.SetActive(true);
    }
    #endregion
    #region Dino.C.接口 交战逻辑

    // Hitable!
    public DamagingZone GetDamageZone()
    {
        return m_dmgZone;
    }

    public bool HasAttackTarget()
    {
        return m_dmgZone.HasTarget();
    }
    // 这个动画在Attack生成的碰撞检测时间点调用，进行命中评估
    public void OnAttackAnimReachHitPoint()
    {
        // attackType 1 is melee. Passive attackers always apply damage through the zone; others
        // miss without a target, start a QTE battle when the player allows one, and otherwise
        // apply damage. attackType 2 launches a projectile, and any other value only marks the hit
        // point.
        m_ai.MarkAttackAfterHitPoint();

        if (m_config.attackType == 1)
        {
            if (m_config.passiveAttack == 1)
            {
                m_dmgZone.ApplyDamage(m_config.atk);
            }
            else
            {
                if (!HasAttackTarget())
                {
                    AttackMiss();
                }
                else
                {
                    if (ExploreMgr.Instance.DinoCtrller.IsQteBattleAvailable()) // 主角踉跄状态
                    {
                        ExploreMgr.Instance.EnterQTEBattleMode(this);
                    }
                    else
                    {
                        m_dmgZone.ApplyDamage(m_config.atk);
                    }
                }
            }
        }
        else if (m_config.attackType == 2) // ranged/projectile
        {
            // The projectile aims at a snapshot of the player's position two units up; its fields
            // are filled in this same call, before Unity runs Projectile.Start, which begins the
            // flight.
            MapEnemyGroupData group = ExploreMgr.Instance.GetEnemyGroup(m_config.species);
            GameObject projectilePrefab = Utility.CreateGameObject(group.rangedAttackPrefab, null);
            if (projectilePrefab == null)
            {
                // Without a prefab, a half-size cube is created so the attack still fires.
                projectilePrefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
                projectilePrefab.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }

            Collider col = projectilePrefab.GetComponent<Collider>();
            if (col == null)
            {
                // A collider is added as a trigger only when none exists, so Projectile receives
                // OnTriggerStay with the player.
                col = projectilePrefab.AddComponent<BoxCollider>();
                col.isTrigger = true;
            }

            Projectile p = projectilePrefab.AddComponent<Projectile>();
            p.from = transform.position + Vector3.up * 2f;
            p.to = ExploreMgr.Instance.CurrentDinosaurGO.transform.position + Vector3.up * 2f;
            p.speed = m_config.rangedAttackSpeed;
            p.height = m_config.rangedAttackPeak;
            p.damage = m_config.atk;

            projectilePrefab.transform.position = p.from;
        }
    }

    private void _KnockBackPlayer()
    {
        // knockback
        KnockBackEffect o = ExploreMgr.Instance.CurrentDinosaurGO.AddComponent<KnockBackEffect>();
        // Pushes the player at speed 10 for 0.5 s along -FromTarget and forces the player into the
        // QTE_hurt animation.
        o.spd = 10f;
        o.time = 0.5f;
        o.dir = -m_ai.FromTarget.normalized;

        ExploreMgr.Instance.DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.animating, force: true
                , param: new object[] { "QTE_hurt", "QTE_hurt", false, false });
    }

    private void _KnockedBackByPlayer()
    {
        // Pushes this animal along FromTarget at speed 10 for 0.8 s.
        KnockBackEffect o = gameObject.AddComponent<KnockBackEffect>();
        o.spd = 10f;
        o.time = 0.8f;
        o.dir = m_ai.FromTarget.normalized;
    }

    public void AttackMiss()
    {
        m_ai.MarkAttackMiss();
    }

    public void LoseQteBattle()
    {
        // Shows the prepare effect at the player, facing along FromTarget, and puts the AI into
        // flaw_qte without any knockback.
        GameObject obj = PreHoldEffectMgr.instance.ShowQTEPrepareEffect(ExploreMgr.Instance.CurrentDinosaurGO.transform.position);
        obj.transform.forward = m_ai.FromTarget;
        // Flaw时不要倒退，原地不动，显示踉跄特效

        m_ai.RequestState(AIState.flaw_qte);
    }

    public void HitBySpecialDash(float stunTime)
    {
        GameObject obj = PreHoldEffectMgr.instance.ShowQTESuccessEffect(ExploreMgr.Instance.CurrentDinosaurGO.transform.position);
        obj.transform.forward = m_ai.FromTarget;
        _KnockedBackByPlayer();
        // Stun time is divided by stunResist, e.g. 2 s against a resist of 4 gives 0.5 s; both
        // this animal and the player are then pushed along FromTarget.
        m_ai.RequestDizzy_SpecialDash(stunTime / m_config.stunResist);
        KnockBackEffect o = ExploreMgr.Instance.CurrentDinosaurGO.AddComponent<KnockBackEffect>();
        o.spd = 12f;
        o.time = 0.65f;
        o.dir = m_ai.FromTarget.normalized;
    }

    public void QteBattlePlayerLose()
    {
        // When the player loses, intensity is changed by intensityDamage and the player takes atk
        // damage. The fail effect appears midway between the two, and the AI returns to
        // attack_idle.
        m_ai.ChangeIntensity(m_config.intensityDamage, true);
        ExploreMgr.Instance.OnHit_Player(m_config.atk);
        Vector3 fx_pos = (transform.position + m_ai.Target.position) * 0.5f;
        PreHoldEffectMgr.instance.ShowQTEFailEffect(fx_pos);
        m_ai.RequestState(AIState.attack_idle);
    }
    #endregion

    #region 参数
    Transform GetStateEffectRoot()
    {
        // Effect roots are looked up by child name on every call.
        return transform.Find("StateEffectRoot");
    }
    Transform GetHitEffectRoot()
    {
        return transform.Find("HitEffectRoot");
    }
    #endregion

    #region 状态驱动特效接口

    public void ShowDizzyEffect()
    {
        if (PreHoldEffectMgr.instance.m_effectDizzy == null)
            return;
        // Each Show instance is named so its Hide counterpart can find and destroy it; a missing
        // effect prefab makes Show do nothing.
        GameObject o = GameObject.Instantiate(PreHoldEffectMgr.instance.m_effectDizzy);
        o.transform.parent = GetStateEffectRoot();
        o.transform.localPosition = Vector3.zero;
        o.transform.localRotation = Quaternion.identity;
        o.name = "dizzy";
    }

    public void HideDizzyEffect()
    {
        Transform effectTrans = GetStateEffectRoot().Find("dizzy");
        if (effectTrans != null)
            Destroy(effectTrans.gameObject);
    }

    public void ShowEvadeEffect()
    {
        if (PreHoldEffectMgr.instance.m_effectEvade == null)
            return;
        GameObject o = GameObject.Instantiate(PreHoldEffectMgr.instance.m_effectEvade);
        o.transform.parent = GetStateEffectRoot();
        o.transform.localPosition = Vector3.zero;
        o.transform.localRotation = Quaternion.identity;
        o.name = "evade";
    }

    public void HideEvadeEffect()
    {
        Transform effectTrans = GetStateEffectRoot().Find("evade");
        if (effectTrans != null)
            Destroy(effectTrans.gameObject);
    }

    public void ShowSleepEffect()
    {
        if (PreHoldEffectMgr.instance.m_effectSleep == null)
            return;
        GameObject o = GameObject.Instantiate(PreHoldEffectMgr.instance.m_effectSleep);
        o.transform.parent = GetStateEffectRoot();
        o.transform.localPosition = Vector3.zero;
        o.transform.localRotation = Quaternion.identity;
        o.name = "sleep";
    }

    public void HideSleepEffect()
    {
        Transform effectTrans = GetStateEffectRoot().Find("sleep");
        if (effectTrans != null)
            Destroy(effectTrans.gameObject);
    }

    public void ShowFlawEffect()
    {
        if (PreHoldEffectMgr.instance.m_effectDodgeFlaw == null)
            return;
        GameObject o = GameObject.Instantiate(PreHoldEffectMgr.instance.m_effectDodgeFlaw);
        o.transform.parent = GetStateEffectRoot();
        o.transform.localPosition = Vector3.zero;
        o.transform.localRotation = Quaternion.identity;
        o.name = "flaw";
    }

    public void HideFlawEffect()
    {
        Transform effectTrans = GetStateEffectRoot().Find("flaw");
        if (effectTrans != null)
            Destroy(effectTrans.gameObject);
    }

    public void ShowInBattleEffect(Transform to)
    {
        // 之前交战状态的尚未清掉
        Transform t = transform.Find("ailink");
        // Any earlier link is destroyed first so only one ailink child is kept; the camera is told
        // to widen while the link exists and to restore on hide.
        if (t != null)
            Destroy(t.gameObject);

        GameObject obj = PreHoldEffectMgr.instance.ShowAIInBattleIndicator(Vector3.zero);
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector2.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.name = "ailink";
        obj.GetComponent<AILink>().Init(transform, to);

        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnCameraDistMax);
    }

    public void HideInBattleEffect()
    {
        Transform t = transform.Find("ailink");
        if (t != null)
            Destroy(t.gameObject);

        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnCameraDistRestore);
    }

    public void ShowAlertEffect()
    {
        if (PreHoldEffectMgr.instance.m_alertPrefab == null)
            return;
        GameObject o = GameObject.Instantiate(PreHoldEffectMgr.instance.m_alertPrefab);
        o.transform.parent = GetStateEffectRoot();
        o.transform.localPosition = Vector2.zero;
        o.transform.localRotation = Quaternion.identity;
        o.name = "alert";
    }

    public void HideAlertEffect()
    {
        Transform effectTrans = GetStateEffectRoot().Find("alert");
        if (effectTrans != null)
            Destroy(effectTrans.gameObject);
    }
    #endregion
    #endregion

    #region 外部处理逻辑
    public void SetHomePos(Vector3 pos)
    {
        m_ai.SetHomePos(pos);
    }

    public void OnDespawn(int mask)
    {
        // 例外：death | prepare_despawn | none
        if (m_ai.GetCurrentState() == AIState.none
            || m_ai.GetCurrentState() == AIState.die
            || m_ai.GetCurrentState() == AIState.prepare_despawn
            )
        {
            // Animals that are dead, despawning or in the none state are left alone.
            return;
        }

        // Each AIState value selects one mask bit; e.g. state value 3 needs bit 8 set in mask,
        // otherwise the despawn is skipped.
        int stateMask = 1 << (int)m_ai.GetCurrentState();
        if ((stateMask & mask) == 0)
            return;

        // The AI is cleared first; the object is unspawned only if a spawner owns it.
        m_ai.RequestState(AIState.none);
        if (m_spawner != null)
        {
            ForceUnSpawn();
        }
    }
    #endregion

    #region 功能逻辑

    #region 主角互动逻辑

    public bool TakeDamage(int dmg)
    {
        // Returns true only on the hit that brings hp to zero or below; e.g. hp 10 takes 4 (false,
        // 6 left), then 7 (true, clamped to 0). Hits during spawning are ignored.
        if (m_isSpawning)
            return false;

        m_hp -= dmg;
        
        if (m_hp > 0)
        {
            return false;
        }

        m_hp = 0;
        ExploreMgr.Instance.DefeatAnimal(m_config.species);

        // note: die之前此生物该动画播放完毕
        m_ai.RequestState(AIState.die);
        // Init undoes disabling collision and movement; unsubscribing stops further hit-point
        // callbacks from the animation.
        GetComponent<Collider>().enabled = false;
        GetComponent<RigidMovementCtrl>().enabled = false;
        
        AnimController.OnAttackTriggered_HitPoint -= OnAttackAnimReachHitPoint;
        HideProjector();

        KnockOut o = gameObject.GetComponent<KnockOut>();
        if (o == null)
        {
            // An existing KnockOut is reused if present, then driven from the player's transform.
            o = gameObject.AddComponent<KnockOut>();
        }
        if (o != null)
        {
            o.OnKnockedOut(ExploreMgr.Instance.CurrentDinosaurGO.transform);
        }

        PreHoldEffectMgr.instance.ShowHitAnimalEffect(GetHitEffectRoot().position);
        
        // Leaves a loot spawner at the death position using the config lootID.
        GOISys.Instance.DynamicAddSpawner(transform.position, m_config.lootID);
        return true;
    }

    public void RequestAutoDespawn(GameObject despawner)
    {
        m_ai.RequestAutoDespawn(despawner);
    }
    
    // 被陷阱击中，如果没有击倒则发生眩晕
    public void DizzyOnBoosted(float dashStunTime)
    {
        // Stuns shorter than the global StunMinTime are dropped; e.g. 1.2 s against resist 2 gives
        // 0.6 s, which is ignored if the minimum is 1.
        float stunTime = dashStunTime / m_config.stunResist;
        if (stunTime < Singleton<UtilityDataMgr>.Instance.ConfigData.StunMinTime)
        {
            return;
        }
        m_ai.RequestDizzy(stunTime); // 时间驱动
    }

    #endregion

    #region 陷阱互动逻辑

    public bool CanBeTrapped()
    {
        // Any nonzero trapPossible allows trapping.
        return m_config.trapPossible != 0;
    }

    // 需要使用ai参数，自己另维护没有意义
    public bool CanBeSneaked()
    {
        // The AI answers sneak and attack eligibility.
        return m_ai.CanbeSneaked();
    }

    public bool CanBeAttacked()
    {
        return m_ai.CanbeAttacked();
    }
    #endregion

    #region 外部调用逻辑
    public int GetDespawnType()
    {
        return m_config.despawnType;
    }

    public bool CanAutoDespawn()
    {
        return m_ai.CanAutoDespawn();
    }

    public int GetSpecies()
    {
        return m_config.species;
    } 

    public MapEnemyData GetConfig()
    {
        return m_config;
    }
    #endregion
    #endregion
}
