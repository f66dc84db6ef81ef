/*
 * Drives one enemy animal's behaviour as a per-frame state machine and holds the helpers its
 * states share. After BindComponent supplies the animal, movement and animation components, Init
 * stores the config and home point, builds the move proxy and an optional skill, and enters born.
 * Each Update first refreshes the target (the current dinosaur) and the flattened vector
 * m_fromTarget from it to the animal, which every range and angle test reads, then ticks the proxy
 * and runs the handler for m_curState. Handlers and outside callers switch states only through
 * ChangeState, which runs the old state's exit step, then the new state's entry step, and then
 * stores the state.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Farmland;
using Farmland.Data;

// 只用于保存共用逻辑和数据
public class AICommon
{
	// 配置
	protected MapEnemyData					m_config;
	
	// 初始位置
	protected Vector3						m_homePos;

	// 跟随对象
	protected Transform						m_target;

	// 到目标向量
	protected Vector3 						m_fromTarget;

	
	
	// <<<<<<<<<<< 状态管理 >>>>>>>>>>>
	// 当前状态
	protected AIState						m_curState = AIState.wander;
	
	// 怪物脚底圈类型
	protected AnimalCircleType				m_circleType;

	// <<<<<<<<<<< 计时器 >>>>>>>>>>>
	// 发呆计时器
	protected float							m_idleTimer;
	
	// 睡眠计时器
	protected float							m_sleepTimer;
	
	// 游荡计时器
	protected float							m_wanderTimer;

	// 戒备计时器
	protected float							m_alertTimer;
	
	// 攻击后摇计时器
	protected float							m_attackIdleTimer;

	// 眩晕计时器
	protected float							m_dizzyTimer;

	// 僵直计时器
	protected float							m_flawTimer;

	// 被动攻击休戚
	protected float							m_passiveAttackIdleTimer;
	// <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<

	// <<<<<<<<<<< 组件们 >>>>>>>>>>>
	// 自身类
	protected SpawnableAnimal				m_animal;
	
	// 运动
	protected RigidMovementCtrl				m_mc;

	// 动画
	protected AnimCtrl						m_ac;
	
	// 代理
	protected MoveProxy						m_moveProxy;
	// <<<<<<<<<<<<<<<<<<<<<<<<<

	// 技能相关
	protected AISkill						m_curSkill;

	/// <summary>
	/// With the post-decrement test in CheckObstacle, a value of 5 gives one raycast per 7 calls:
	/// after a reset the count is tested at 5, 4, 3, 2, 1 and 0, all failing, and only the next
	/// call sees -1 and casts.
	/// </summary>
	protected int							m_obstacleCheckFrameFrequency = 5;
	// 障碍检测计数
	protected int							m_obstacleCheckCount;
	
	// 障碍检测层
	protected int							m_layerMask;

	// 是否处于战斗中
	protected bool							m_isInBattle;

	// 阻塞标记
	protected bool							m_isBlocked;

	// 是否以开始qte
	protected bool							m_qteStarted;

	// 是否攻击命中后等待攻击完成
	protected bool							m_attackAfterHitPoint;
	
	// 攻击是否miss
	protected bool							m_attackMiss;

	// 被消失器记录
	protected GameObject 					m_despawner;

	// 消失起始点
	protected Vector3						m_despawnStartPos = Vector3.zero;

	// 消失结束点
	protected Vector3						m_despawnEndPos = Vector3.zero;


	public Transform Target { get { return this.m_target; } }
	public Vector3 FromTarget { get { return this.m_fromTarget; } }

	public DamagingZone	GetDamageZone()
	{
		return m_animal.GetDamageZone();
	}

	public MapEnemyData	GetConfig()
	{
		return m_config;
	}

	/// <summary>
	/// Must run before Init, since Init reads m_mc through SelfTransform and its ChangeState call
	/// uses m_animal and m_ac.
	/// </summary>
	public void BindComponent(SpawnableAnimal animal, RigidMovementCtrl mc, AnimCtrl ac)
	{
		m_animal = animal;
		m_mc = mc;
		m_ac = ac;
	}

	/// <summary>
	/// Resets the timers, flags and ground-circle cache for a fresh spawn and ends in born, whose
	/// handler moves to wander on the first Update that finds a target.
	/// </summary>
	public void Init(MapEnemyData config, Vector3 spawnPos)
	{
		// 读取配置
		m_config = config;

		// 绑定初始位置
		m_homePos = spawnPos;	
		
		// 初始化计时器	
		m_idleTimer = 0;
		m_wanderTimer = 0;
		m_alertTimer = 0;
		m_attackIdleTimer = 0;
		m_passiveAttackIdleTimer = 0;
		m_dizzyTimer = 0;
		m_flawTimer = 0;

		// 其他参数初始化
		m_isInBattle = false;

		m_qteStarted = false;

		// 圈圈类型
		m_circleType = AnimalCircleType.None;

		// 获取障碍检测层级
		m_layerMask = LayerMask.GetMask("Wall", "Ground");

		// 创建技能
		if (m_config.skill != 0 && m_curSkill == null)
		{
			// The skill is built only when config.skill is nonzero and none exists yet, so a
			// second Init keeps the first skill and the id it was set up with.
			m_curSkill = new AISkill_Boost();
			m_curSkill.SetAI(this, m_config.skill);
		}

		// 创建代理
		m_moveProxy = new MoveProxy();
		// The proxy is rebuilt on every Init; SetTargetPos, StopMove and CheckReachTarget all go
		// through it.
		m_moveProxy.Init(new AnimalMoveProxyHelper(this.SelfTransform(), m_mc));

		// 执行出生操作
		ChangeState(AIState.born);
	}

	public void SetHomePos(Vector3 pos)
	{
		m_homePos = pos;
	}

	// @param	sneakPossible 可偷袭
	public bool CanbeSneaked()
	{
		// 怪物可被偷袭
		if (m_config.sneakPossible == 1)
		{
			// 怪物当前状态为游荡或者发呆，则可被偷袭
			if (m_curState == AIState.wander || m_curState == AIState.idle)
			{
				return true;
			}
		}
		
		// 不可被偷袭
		return false;
	}
	
	// 是否可以被攻击
	public bool CanbeAttacked()
	{
		// 怪物可以被攻击
		if (m_config.attackedPossible == 1)
		{
			// 怪物状态为逃跑，眩晕，或者自绝，则可被攻击
			if (m_curState == AIState.evade || m_curState == AIState.dizzy || m_curState == AIState.try_despawn)
			{
				return true;
			}
		}
		
		// 不可被攻击
		return false;
	}

	public bool CanAutoDespawn()
	{
		return m_config.despawnType != -1 && m_curState == AIState.evade;
	}

	public bool HasAttackTarget()
	{
		return m_animal.HasAttackTarget();
	}

	public AIState GetCurrentState()
	{
		return m_curState;
	}

	// 请求播放动作
	public void RequestAnim(AnimCtrl.State state)
	{
		m_ac.RequestPlayAnim(state);
	}
	
	// 请求变换动作，来自攻击和行为树操作
	public void RequestState(AIState state)
	{
		ChangeState(state);
	}
	
	// 请求眩晕，来自被击，重操作
	public void RequestDizzy(float d)
	{
		// The deadline is absolute: at realtime 10.0 with d = 1.5, UpdateState_Dizzy moves to
		// evade once the clock passes 11.5.
		m_dizzyTimer = Time.realtimeSinceStartup + d;
		ChangeState(AIState.dizzy);
	}
	
	// 请求被qte特殊dash眩晕
	public void RequestDizzy_SpecialDash(float d)
	{
		m_dizzyTimer = Time.realtimeSinceStartup + d;
		ChangeState(AIState.dizzy_special_dash);
	}

	/// <summary>
	/// The despawner's current position becomes the end point of the exit walk; when the target is
	/// not within despawnPrepareDistance the animal first plays despawn_1 in try_despawn, otherwise
	/// it goes straight to prepare_despawn.
	/// </summary>
	public void RequestAutoDespawn(GameObject despawner)
	{
		m_despawner = despawner;
		m_despawnEndPos = despawner.transform.position;

		// 判定玩家是否靠近队员
		if(!CheckTargetInsideRange(m_config.despawnPrepareDistance))
		{
			ChangeState(AIState.try_despawn);
		}
		else
		{
			ChangeState(AIState.prepare_despawn);
		}	
	}
	
	// 攻击动作，命中经过后设置标志
	public void MarkAttackAfterHitPoint()
	{
		// Read by UpdateState_Attack, which leaves attack only after this flag is set and the
		// attack animation is no longer current; entering attack clears it again.
		m_attackAfterHitPoint = true;
	}

	// 攻击动作miss
	public void MarkAttackMiss()
	{
		m_attackMiss = true;
	}

	// 自身坐标
	public Transform SelfTransform()
	{
		// Position, facing and the obstacle ray origin all come from the movement controller's
		// transform.
		return this.m_mc.transform;
	}

	// 设置移动速度乘
	public void SetSpeedMul(float mul)
	{
		m_mc.SetSpeedMultiply(mul);
	}

	public bool CheckReachTarget()
	{
		return m_moveProxy.HasReachTarget();
	}

	// 设置移动目标
	public void SetTargetPos(Vector3 pos)
	{
		// Goes through the move proxy, whose HasReachTarget feeds every arrival check, while
		// SetTargetDir below only turns the movement controller.
		m_moveProxy.MoveRequest(pos);
	}

	// 设置移动向量
	public void SetTargetDir(Vector3 dir)
	{
		m_mc.SetTargetDir(dir);
	}

	public void StopMove()
	{
		m_moveProxy.Stop();
	}

	public void RotToTarget()
	{
		// m_fromTarget points from the target to the animal, so its negation faces the animal
		// toward the target.
		m_mc.SetTargetDir(-m_fromTarget);
	}

	// 刷新脚底圈
	private void UpdateGroundCircle()
	{
		// 判定干扰恐龙
		AnimalCircleType circleType = (IsDinoGigantism()) ?
			AnimalCircleType.Green :
			(m_config.afterAlertType == 1 || m_config.passiveAttack == 1) ?
				AnimalCircleType.Red : AnimalCircleType.Yellow;

		// Green while the dinosaur is gigantic, else red for animals that chase after alert or
		// attack passively, else yellow; the animal is told only on a change, and because Init
		// sets None the first Update always pushes a colour.
		if(circleType != m_circleType)
		{
            m_animal.UpdateGroundCircle(circleType);
			m_circleType = circleType;
		}
	}
	
	private bool IsDinoInvisible()
	{
        return ExploreMgr.Instance.DinoCtrller.IsInvisible();
	}

	private bool IsDinoGigantism()
	{
        return ExploreMgr.Instance.DinoCtrller.IsGigantism();
	}

	// 恐龙是否进入戒备范围, 包括距离和角度
	public bool CheckTargetInAlertArea()
	{
		if (!CheckTargetInsideRange(m_config.alertRange))
		{
			return false;
		}

		// Vector3.Angle gives 0 to 180 degrees between forward and the direction to the target, so
		// alertAngle is a half-angle: 60 covers a 120-degree cone in front.
		if (Vector3.Angle(-m_fromTarget, SelfTransform().forward) > m_config.alertAngle)
		{
			return false;
		}

		return true;
	}

	// 恐龙正在挖挖掘地面
	public bool CheckTargetDigging()
	{
        return ExploreMgr.Instance.DinoCtrller.IsCharging();
	}

	// 恐龙在范围内
	public bool CheckTargetInsideRange(float range)
	{
		// Squared lengths avoid a square root; the bound is strict, so with m_fromTarget (3, 0, 4)
		// a range of 5 gives 25 < 25, which is false.
		if (m_fromTarget.sqrMagnitude < range * range)
		{
			return true;
		}
		return false;
	}

	// 是否出去太远
	public bool CheckHomeTooFar(float dist)
	{
		Vector3 homeDir = m_homePos - SelfTransform().position;
		// Height is dropped so only horizontal distance to home counts; the comparison below is
		// strict.
		homeDir.y = 0;
		if(homeDir.sqrMagnitude > dist * dist)
		{
			return true;
		}

		return false;
	}

	// 技能是否可用
	public bool CheckSkillAvailable()
	{
		// m_curSkill is null when config.skill was 0, which makes every skill check false.
		if (m_curSkill != null && m_curSkill.SkillAvailable())
		{
			return true;
		}

		return false;
	}

	// 障碍检测
	public bool CheckObstacle()
	{
		// 计数帕控制检测频率
		if (m_obstacleCheckCount-- < 0)
		{
			// 重置帕计数
			m_obstacleCheckCount = m_obstacleCheckFrameFrequency;

			// 执行检测
			if (Physics.Raycast(this.SelfTransform().position + Vector3.up, this.SelfTransform().forward, 1.0f, m_layerMask, QueryTriggerInteraction.Ignore))
			{
				// The ray starts one unit above the pivot and reaches 1 unit forward against the
				// Wall and Ground layers, ignoring triggers.
				return true;
			}
		}

		return false;
	}

	// 寻找横滩点
	public Vector3 GetWanderPos()
	{
		// 半径
		float r = UnityEngine.Random.Range(0, m_config.wanderRange);
		// 角度
		float a = UnityEngine.Random.Range(0, Mathf.PI * 2);
		
		// 游荡点
		Vector3 pos = m_homePos + new Vector3(r * Mathf.Cos(a), 0, r * Mathf.Sin(a));
		// Radius and angle are both uniform, so points fall anywhere within wanderRange of home at
		// home's height, more densely near the centre; r = 2 with a = π/2 gives about home + (0,
		// 0, 2).
		return pos;
	}
	
	public virtual void	Update()
	{
		// While the dinosaur is unavailable the whole tick is skipped, so no handler runs and any
		// deadline that passes meanwhile is acted on at the next tick that finds a target.
		if(!this.CheckTarget())
		{
			return;
		}

		// 刷新脚底圈
		this.UpdateGroundCircle();

		// 更新移动代理
		m_moveProxy.Update();
		
		// A handler that calls ChangeState lets the new state's handler run from the next Update
		// on.
		switch(m_curState)
		{
			case AIState.born:
			{	
				UpdateState_Born();
				break;
			}
			
			case AIState.wander:
			{
				UpdateState_Wander();
				break;
			}

			case AIState.sleep:
			{
				UpdateState_Sleep();
				break;
			}

			case AIState.idle:
			{
				UpdateState_Idle();
				break;
			}

			case AIState.alert:
			{	
				UpdateState_Alert();
				break;
			}

			case AIState.chase:
			{	
				UpdateState_Chase();
				break;
			}

			case AIState.evade:
			{
				UpdateState_Evade();
				break;
			}
			
			case AIState.lost:
			{
				UpdateState_Lost();
				break;
			}
			
			case AIState.attack:
			{
				UpdateState_Attack();
				break;
			}

			case AIState.skill:
			{
				UpdateState_Skill();
				break;
			}

			case AIState.attack_idle:
			{
				UpdateState_AttackIdle();
				break;
			}

			case AIState.passive_attack_idle:
			{
				UpdateState_PassiveAttackIdle();
				break;
			}
			
			case AIState.dizzy:
			{
				UpdateState_Dizzy();
				break;
			}

			case AIState.flaw_attack_miss:
			{
				UpdateState_Flaw_Attack_Miss();
				break;
			}

			case AIState.flaw_qte:
			{
				UpdateState_Flaw_Qte();
				break;
			}

			case AIState.dizzy_special_dash:
			{
				UpdateState_Dizzy_SpecialDash();
				break;
			}

			case AIState.die:
			{
				UpdateState_Die();
				break;
			}

			case AIState.try_despawn:
			{
				UpdateState_TryDespawn();
				break;
			}

			case AIState.prepare_despawn:
			{
				UpdateState_PrepareDespawn();
				break;
			}
		}
	}
	
	// 检查是否有目标
	public virtual bool CheckTarget()
	{
		// 恐龙不可用
		if (ExploreMgr.Instance.DinoCtrller.IsUnavailable())
		{
			return false;
		}

		// 计算目标恐龙的方向参数
		m_target = ExploreMgr.Instance.CurrentDinosaurGO.transform;
		// CurrentDinosaurGO is read fresh each tick, so m_target follows whichever dinosaur is
		// current; y is zeroed so range and angle tests ignore height.
		m_fromTarget = this.SelfTransform().position - m_target.position;
		m_fromTarget.y = 0;

		return true;
	}

	// 出生
	public virtual void UpdateState_Born()
	{
		// 设置状态为游走
		ChangeState(AIState.wander);
	}

	/// <summary>
	/// Checks run in priority order, so a passive attack beats every other reaction and gigantism
	/// makes alertType 2 animals flee before any roaming; the later branches are reached only when
	/// alertType is not 3 and the dinosaur is visible inside the alert area.
	/// </summary>
	public virtual void UpdateState_Wander()
	{
		// 被动攻击
		if (m_config.passiveAttack == 1 && m_animal.HasAttackTarget() && !IsDinoGigantism())
		{
			// The hit is dealt at once without an attack animation, and the passive_attack_idle
			// pause that follows keeps this branch from firing again every frame.
			m_animal.OnAttackAnimReachHitPoint();

			// 进入
			ChangeState(AIState.passive_attack_idle);
		}
		// 巨变不可发现则逃跑
		else if(m_config.alertType == 2 && IsDinoGigantism())
		{
			// 进入逃跑
			ChangeState(AIState.evade);
		}
		else if(m_config.alertType == 3 || IsDinoInvisible() || !CheckTargetInAlertArea())
		{
			// 检查是否拥有睡眠几率，
			// 是否抵达横滩点
			if (m_isBlocked || this.CheckReachTarget())
			{
				// 每100次睡眠几率水平检测睡眠几率
				if(m_config.sleepProb > RandomTool.Roll(100) * 0.01f)
				{
					// 进入睡眠状态
					ChangeState(AIState.sleep);
				}
				// 是否到横滩时间，则设置定时
				else if (Time.realtimeSinceStartup > m_wanderTimer)
				{
					// 重置横滩点
					m_wanderTimer = Time.realtimeSinceStartup + UnityEngine.Random.Range(m_config.wanderMin, m_config.wanderMax);

					// 请求移动
					this.SetTargetPos(GetWanderPos());
					// New roaming points are picked only on arrival or block and after the wander
					// deadline; entering wander zeroes m_wanderTimer so the first arrival picks
					// one at once. The sleep roll, sleepProb against RandomTool.Roll(100) scaled
					// by 0.01, comes first and repeats on every frame spent waiting at a point.
					this.RequestAnim(AnimCtrl.State.walk);
				}
				else
				{
					this.RequestAnim(AnimCtrl.State.idle);
				}
			}
		}
		// 不可主动发现，进入干扰检测
		else if(m_config.disturbing == 1 && CheckTargetDigging())
		{
			// 巨化或者隐身检查
			if (!IsDinoInvisible() & !IsDinoGigantism())
			{
				// 可能追击
				// 进入追击状態
				ChangeState(AIState.chase);
			}
		}
		else if (m_config.alertType == 1)
		{
			// 玩家区域检测
			if (GOISys.Instance.IsInPlayerZone(SelfTransform().position))
			{
				// 进入戒备
				ChangeState(AIState.alert);
			}
		}
		// 逃跑怪物拥有戒备发现则进入停顿，然后逃跑
		else if (m_config.alertType == 2)
		{
			// 发呆
			ChangeState(AIState.idle);
		}
	}

	/// <summary>
	/// Ends on the deadline set at entry; meanwhile only alertType 1 animals can be woken into
	/// alert, without the angle test used when awake and at a range scaled by sleepRangeMul, so
	/// alertRange 10 with sleepRangeMul 0.5 gives 5.
	/// </summary>
	public virtual void	UpdateState_Sleep()
	{
		// 睡眠时间结算
		if (Time.realtimeSinceStartup > m_sleepTimer )
		{
			// 醒来继续游荡
			ChangeState(AIState.wander);
		}
		// 是否需要检测怪物发现
		else if (m_config.alertType == 1 && !IsDinoInvisible() && CheckTargetInsideRange(m_config.alertRange * m_config.sleepRangeMul) && !CheckTargetDigging() && GOISys.Instance.IsInPlayerZone(SelfTransform().position))
		{
			// 进入警戒状态
			ChangeState(AIState.alert);
		}
		
	}

	/// <summary>
	/// Each time the proxy reports arrival while the animal is more than 0.1 units from home
	/// horizontally, home becomes the target, so wander resumes only within 0.1 of home.
	/// </summary>
	public virtual void UpdateState_Lost()
	{
		// 确认到达目标位置
		if (this.CheckReachTarget())
		{
			// 离家过远则返回活动点
			if (CheckHomeTooFar(0.1f))
			{
				SetTargetPos(m_homePos);
			}
			else
			{
				ChangeState(AIState.wander);
			}
		}
	}

	/// <summary>
	/// Losing the dinosaur comes first, then closing within detectRange, then the alert deadline;
	/// gigantism turns any chase outcome into evade. Inside detectRange with a detectedType other
	/// than 1 or 2 and no gigantism, nothing changes that frame and the deadline is not checked.
	/// </summary>
	public virtual void UpdateState_Alert()
	{
        if (IsDinoInvisible() || !CheckTargetInsideRange(m_config.loseAlertDistance))
        {
			ChangeState(AIState.idle);
		}
		else if(CheckTargetInsideRange(m_config.detectRange))
		{
			if (m_config.detectedType == 1 && !IsDinoGigantism())
			{
				ChangeState(AIState.chase);
			}
			else if (m_config.detectedType == 2 || IsDinoGigantism())
			{
				ChangeState(AIState.evade);
			}
		}
		else if(Time.realtimeSinceStartup > m_alertTimer)
		{
			if (m_config.afterAlertType == 1 && !IsDinoGigantism())
			{
				ChangeState(AIState.chase);
			}
			else if (m_config.afterAlertType == 2 || IsDinoGigantism())
			{
				ChangeState(AIState.evade);
			}
		}		
		else
		{
			// 持续方向朝向
			SetTargetDir(-m_fromTarget);
		}
	}
	
	/// <summary>
	/// ChangeIntensity scales intensityChase by deltaTime, making it a per-second rate. Skill beats
	/// attack, and a disturbing animal follows the digging dinosaur with no lostRange or
	/// chaseMaxDistance limit, dropping back to wander as soon as it leaves the alert area or stops
	/// digging.
	/// </summary>
	public virtual void UpdateState_Chase()
	{
		// 改变霸体槽
		ChangeIntensity(m_config.intensityChase);

		// 检查技能
		if(CheckSkillAvailable())
		{
			ChangeState(AIState.skill);
		}
		// 检查攻击
		else if(m_animal.HasAttackTarget())
		{
			ChangeState(AIState.attack);
		}
		// 变巨逃跑
		else if(IsDinoGigantism())
		{
			ChangeState(AIState.evade);
		}
		// 干扰追踪状态
		else if(m_config.disturbing == 1)
		{
			// 非戒备区域则返回大滩点
			if(!(CheckTargetInAlertArea()))
			{
				ChangeState(AIState.wander);
			}
			// 恐龙停止挖土则返回大滩点
			else if (!(CheckTargetDigging()))
			{
				ChangeState(AIState.wander);
			}
			else
			{
				// 特殊Chase状态，无歩距离限制，持续追踪
				SetTargetPos(m_target.position);
			}
		}
		// 发现追踪状态
		// 触发脱离条件，超出触发范围或者超出领地
		else if(IsDinoInvisible() || !CheckTargetInsideRange(m_config.lostRange) || CheckHomeTooFar(m_config.chaseMaxDistance ))
		{
			ChangeState(AIState.lost);
		}
		// 一直朝向玩家
		else
		{
			SetTargetPos(m_target.position);
		}
	}

	/// <summary>
	/// Evade ends in idle only beyond lostRange; a new flee point and speed are chosen only when
	/// the proxy reports arrival, and the run animation is requested on every other frame.
	/// </summary>
	public virtual void UpdateState_Evade()
	{
		// 每帧改变霸体槽
		ChangeIntensity(m_config.intensityFlee);

		// 逃跑脱离追踪范围判定
		if(!CheckTargetInsideRange(m_config.lostRange))
		{
			ChangeState(AIState.idle);
		}
		else
		{
			// 干扰怪物触发追踪
			if (m_config.disturbing == 1 && CheckTargetDigging() && !IsDinoInvisible() && !IsDinoGigantism() && !CheckTargetInsideRange(m_config.disturbMinDistance))
			{
				// A disturbing animal turns back to chase only while the digging dinosaur stays
				// outside disturbMinDistance.
				ChangeState(AIState.chase);
			}
			// 戒备逃跑怪物触发追踪
			else if(m_config.afterAlertType == 1 && !IsDinoGigantism())
			{
				ChangeState(AIState.chase);
			}
			// 到达目标点则重新寻找目标点
			else if (CheckReachTarget())
			{
				// 通过逃跑概率区分方式
				if (m_config.evadeRationalProb < UnityEngine.Random.value)
				{
					// 寻求最近路点
					Vector3 navPos = GOISys.Instance.FindNearByNavPos(SelfTransform().position, m_fromTarget, m_config.navEvadeAngle, (int)m_config.fleeMaxDistance);
					// Random.value lies in [0, 1], so evadeRationalProb 0.3 takes this
					// nearby-point branch about 70% of the time; fleeMaxDistance is truncated to
					// int, so 12.7 becomes 12.
					SetTargetPos(navPos);
				}
				else
				{
					// 随机寻求路点
					Vector3 navPos = GOISys.Instance.RandSelectNavPos();
					SetTargetPos(navPos);
				}

				// 重新计算逃跑速度
				SetSpeedMul(UnityEngine.Random.Range(m_config.evadeMulMin, m_config.evadeMulMax));
			}
			// 逃跑途中保持奔跑动作
			else
			{
				RequestAnim(AnimCtrl.State.run);
			}
		}
	}

	/// <summary>
	/// Update returns false once the skill has called EndSkill; the exit step for skill in
	/// ChangeState then calls EndSkill again.
	/// </summary>
	public virtual void UpdateState_Skill()
	{
		// 技能执行
		if (!m_curSkill.Update(Time.deltaTime))
		{
			ChangeState(AIState.attack_idle);   // 技能施放完成之后认为结束后摆
		}
	}

	/// <summary>
	/// Both MarkAttackAfterHitPoint and the attack animation no longer being current are needed;
	/// m_attackMiss, set through MarkAttackMiss during the swing, selects the flaw branch. Entering
	/// attack clears all three flags.
	/// </summary>
	public virtual void UpdateState_Attack()
	{
		// 改变霸体槽
		ChangeIntensity(m_config.intensityAttack);

		// 攻击动作播放完成
		if ((m_attackAfterHitPoint == true) && !m_ac.CheckCurAnimState(AnimCtrl.State.attack))
		{
			// 攻击没打到则 flaw
			if(m_attackMiss)
			{
				ChangeState(AIState.flaw_attack_miss);
			}
			// 攻击完成
			else
			{
				// 进入后摇
				ChangeState(AIState.attack_idle);
			}
		}
	}

	/// <summary>
	/// Closes the chase, attack, attack_idle loop: after attackIdleTime the animal resumes chase,
	/// unless it is a disturbing animal whose dinosaur has stopped digging.
	/// </summary>
	public virtual void UpdateState_AttackIdle()
	{
		// 干扰非挖土则结束警戒改变状态
		if (m_config.disturbing == 1 && !CheckTargetDigging())
		{
			// 进入游荡
			ChangeState(AIState.wander);
		}
		// 攻击后摇结束判定
		else if (Time.realtimeSinceStartup > m_attackIdleTimer)
		{
			ChangeState(AIState.chase);
		}
	}

	public virtual void UpdateState_PassiveAttackIdle()
	{
		// 被动攻击结束判定
		if (Time.realtimeSinceStartup > m_passiveAttackIdleTimer)
		{
			ChangeState(AIState.idle);
		}
	}

	public virtual void UpdateState_Dizzy()
	{
		// 眩晕时间结束
		if (Time.realtimeSinceStartup > m_dizzyTimer)
		{
			ChangeState(AIState.evade);
		}
	}

	/// <summary>
	/// The dodgeFlawTime stun after a missed attack ends in attack_idle, so the usual post-attack
	/// pause follows it.
	/// </summary>
	public virtual void UpdateState_Flaw_Attack_Miss()
	{
		if (Time.realtimeSinceStartup > m_flawTimer)
		{
			ChangeState(AIState.attack_idle);
		}
	}

	public virtual void UpdateState_Flaw_Qte()
	{
		// QTE 按时间判定成功失败
		if (Time.realtimeSinceStartup > m_flawTimer)
		{
			ChangeState(AIState.attack_idle);
		}
	}

	/// <summary>
	/// Once m_flawTimer has passed, TakeDamage is called each frame with the current dinosaur's
	/// CommonAtk until it returns false, and only then does the state change.
	/// </summary>
	public virtual void UpdateState_Dizzy_SpecialDash()
	{
		// 时间到后直接掉血
		if ((Time.realtimeSinceStartup > m_flawTimer) && (!m_animal.TakeDamage(ExploreMgr.Instance.CurrentDinosaurData.CommonAtk)))
		{
			// 置入 后摇
			ChangeState(AIState.attack_idle);
		}
	}

	public virtual void UpdateState_Die()
	{
	}

	/// <summary>
	/// Animator layer 0 is polled until it is in the despawn_1 state, matched by the enum's name,
	/// so frames before the requested animation takes over are skipped; until normalizedTime
	/// reaches 1 the animal keeps turning toward the end point.
	/// </summary>
	public virtual void UpdateState_TryDespawn()
	{
		// 等待状态机动作完成
		AnimatorStateInfo aktStateInfo = m_ac.animator.GetCurrentAnimatorStateInfo(0);
		if(!aktStateInfo.IsName(AnimCtrl.State.despawn_1.ToString()))
		{
			return;
		}

		// 检测状态机动作是否已经结束
		if(aktStateInfo.normalizedTime >= 1.0f)
		{
			ChangeState(AIState.prepare_despawn);
		}
		else
		{
			// 调整位置指向
			m_mc.SetTargetDir(m_despawnEndPos - m_animal.transform.position);
		}
	}

	/// <summary>
	/// Position is written directly, lerped by the clip's normalized time, so 0.5 puts the animal
	/// midway; the Rigidbody was made kinematic on entry so physics does not move it meanwhile. At
	/// 1 the animal enters die, and that transition runs _DespawnEnd.
	/// </summary>
	public virtual void UpdateState_PrepareDespawn()
	{
		// 等待状态机动作完成
		AnimatorStateInfo aktStateInfo = m_ac.animator.GetCurrentAnimatorStateInfo(0);
		if(!aktStateInfo.IsName(AnimCtrl.State.despawn_2.ToString()))
		{
			return;
		}

		// 检测状态机动作是否已经结束
		if(aktStateInfo.normalizedTime >= 1.0f)
		{
			ChangeState(AIState.die);
		}
		else
		{
			// 修正移动位置
			m_animal.transform.position = Vector3.Lerp(m_despawnStartPos, m_despawnEndPos, aktStateInfo.normalizedTime);
		}
	}

	// 发呆状态
	public virtual void UpdateState_Idle()
	{
		// 被动攻击检测
		if (m_config.passiveAttack == 1 && m_animal.HasAttackTarget() && !IsDinoGigantism())
		{
			m_animal.OnAttackAnimReachHitPoint();
			ChangeState(AIState.passive_attack_idle);
		}
		// 戒备怪物加入移动判定，被检测到则进入警戒状态
		else if (m_config.alertType == 1)
		{
			// 发呆到时间结束则进入游走
			if (Time.realtimeSinceStartup > m_idleTimer)
			{
				// For alertType 1, idle is a timed pause that returns to wander unless the
				// dinosaur is spotted first.
				ChangeState(AIState.wander);
			}
			// 发现恐龙触发
			else if (!IsDinoInvisible() && CheckTargetInAlertArea() && GOISys.Instance.IsInPlayerZone(SelfTransform().position))
			{
				ChangeState(AIState.alert);
			}
		}
		// 逃跑怪物失去目标则进入游荡
		else if (m_config.alertType == 2)
		{
			if (IsDinoInvisible() || !CheckTargetInAlertArea())
			{
				ChangeState(AIState.wander);
			}
			// 停顿结束后逃跑
			else if (Time.realtimeSinceStartup > m_idleTimer)
			{
				// For alertType 2, idle is the hesitation before fleeing, cancelled back to wander
				// if the dinosaur turns invisible or leaves the alert area.
				ChangeState(AIState.evade);
			}
		}
	}

	// 改变状态
	public virtual void ChangeState(AIState state)
	{
		// 复位移动速度
		this.SetSpeedMul(1.0f);

		// Speed has just been reset to 1, and chase, lost and evade set their own multiplier
		// below; each exit step hides the effect its state showed.
		switch (m_curState)
		{
			case AIState.alert :
			{
				// 关闭预警
				m_animal.HideAlertEffect();
				break;
			}

			case AIState.dizzy:
			{
				// 关闭眩晕
				m_animal.HideDizzyEffect();
				break;
			}

			case AIState.sleep:
			{
				// 关闭睡眠
				m_animal.HideSleepEffect();
				break;
			}

			case AIState.evade:
			{
				// 关闭逃跑
				m_animal.HideEvadeEffect();
                break;
			}

			// This exit step returns early: the new state is stored without running its entry case
			// below, so only m_attackIdleTimer is primed and movement stopped here.
			case AIState.dizzy_special_dash:
			{
				// 关闭眩晕
				m_animal.HideDizzyEffect();

				// 给予状态机 quit_dash 完成恐龙动作
				m_ac.animator.SetTrigger("qte_dizzy_finish");

				// 初始化为后摇
				m_attackIdleTimer = Time.realtimeSinceStartup + m_config.attackIdleTime;

				// 停止移动
				this.StopMove();

				// 将状态转换为后摇
				this.m_curState = state;

				// 不触发正常切换逻辑
				return;
			}

			case AIState.flaw_attack_miss:
			{
				// 关闭僵直效果
				m_animal.HideFlawEffect();
				break;
			}

			case AIState.skill:
			{
				// 结束技能施放
				m_curSkill.EndSkill();
				break;
			}

			case AIState.prepare_despawn:
			{
				// 离开消失位置
				_DespawnEnd();
				break;
			}

			default:
			{
				break;
			}
		}
		
		// Entry steps set each state's deadline from realtimeSinceStartup plus a config time, stop
		// or restyle movement and request its animation; states with no case, such as born, only
		// get the speed reset.
		switch (state)
		{
			case AIState.wander:
			{
				// 清理横滩时间
				m_wanderTimer = 0;
				
				// 停止移动
				this.StopMove();

				// 闲散动作
				RequestAnim(AnimCtrl.State.idle);

				break;
			}

			case AIState.sleep:
			{
				// 请求停止
				StopMove();

				// 请求睡眠动作
				RequestAnim(AnimCtrl.State.sleep);

				// 设置计时器
				m_sleepTimer = Time.realtimeSinceStartup + UnityEngine.Random.Range(m_config.sleepTimeMin, m_config.sleepTimeMax);

				// 开启睡眠
				m_animal.ShowSleepEffect();

				break;
			}

			case AIState.idle:
			{
				// 设置待机时限
				m_idleTimer = Time.realtimeSinceStartup + UnityEngine.Random.Range(m_config.idleMin, m_config.idleMax);
				
				// 请求停止
				this.StopMove();

				// 请求待机动作
				RequestAnim(AnimCtrl.State.idle);

				break;
			}

			case AIState.alert:
			{
				// 设置警戒时限
				m_alertTimer = Time.realtimeSinceStartup + m_config.alertTime;

				// 请求停止
				this.StopMove();

				// 预警动作
				RequestAnim(AnimCtrl.State.alert);

				// 显示预警
				m_animal.ShowAlertEffect();

				break;
			}

			case AIState.dizzy:
			{
				// 请求停止
				this.StopMove();

				// 眩晕动作
				RequestAnim(AnimCtrl.State.dizzy);

				// 显示眩晕
				m_animal.ShowDizzyEffect();

				break;
			}

			// 冲撞眩晕动作
			case AIState.dizzy_special_dash:
			{
				// 请求停止
				this.StopMove();

				// 眩晕动作
				RequestAnim(AnimCtrl.State.dizzy_special_dash);

				// 显示眩晕
				m_animal.ShowDizzyEffect();

				break;
			}

			// 攻击miss击晕
			case AIState.flaw_attack_miss:
			{
				// 僵直时限
				m_flawTimer = Time.realtimeSinceStartup + m_config.dodgeFlawTime;

				// 请求停止
				this.StopMove();

				// 眩晕动作
				RequestAnim(AnimCtrl.State.dizzy);

				// 显示僵直
				m_animal.ShowFlawEffect();

				break;
			}

			case AIState.flaw_qte:
			{
				m_flawTimer = Time.realtimeSinceStartup + m_config.dodgeFlawTime;

				// 请求停止
				this.StopMove();

				// 僵直动作
				RequestAnim(AnimCtrl.State.flaw_qte);

				break;
			}

			case AIState.chase:
			{
				// 设置移动速度
				this.SetSpeedMul(m_config.chaseMul);

				// 奔跑动作
				RequestAnim(AnimCtrl.State.run);

				// 开始战斗
				this.EnterBattle();

				break;
			}

			case AIState.attack:
			{
				// 停止移动
				this.StopMove();

				// 攻击标识
				m_attackMiss = false;
				m_attackAfterHitPoint = false;
				m_qteStarted = false;

				// 攻击动作
				RequestAnim(AnimCtrl.State.attack);

				break;
			}

			case AIState.attack_idle:
			{
				// 进入后摇时间
				m_attackIdleTimer = Time.realtimeSinceStartup + m_config.attackIdleTime;

				// 停止移动
				this.StopMove();				

				// 闲散动作
				RequestAnim(AnimCtrl.State.idle);

				break;
			}

			case AIState.passive_attack_idle:
			{
				// 进入被动攻击后摇时间
				// 避免与 被攻击逻辑冲突，导致进入 dizzy
				m_passiveAttackIdleTimer = Time.realtimeSinceStartup + m_config.passiveAttackIdleTime;

				// 停止移动
				this.StopMove();

				// 闲散动作
				RequestAnim(AnimCtrl.State.idle);

				break;
			}

			case AIState.lost:
			{
				// 返回速度
				this.SetSpeedMul(m_config.returnMul);

				// 设置返回动作
				RequestAnim(AnimCtrl.State.run);

				// 退出战斗
				this.QuitBattle();

				break;
			}

			case AIState.evade:
			{
				// 逃跑速度
				this.SetSpeedMul(UnityEngine.Random.Range(m_config.evadeMulMin, m_config.evadeMulMax));

				// 奔跑动作
				RequestAnim(AnimCtrl.State.run);

				// 退出战斗
				this.QuitBattle();

				// 显示逃跑
				m_animal.ShowEvadeEffect();

                break;
			}

			case AIState.skill:
			{
				StopMove();
				m_curSkill.BeginSkill();
				break;
			}

			case AIState.die:
			{
				// 改变霸体槽
				ChangeIntensity(m_config.intensityDie, true);

				// 退出战斗
				this.QuitBattle();

				break;
			}

			case AIState.try_despawn:
			{
				// 停止移动
				this.StopMove();
				
				// 展示前摇动作
				RequestAnim(AnimCtrl.State.despawn_1);

				break;
			}

			case AIState.prepare_despawn:
			{
				// 展示后摇动作
				RequestAnim(AnimCtrl.State.despawn_2);

				// 记录起始位置
				_DespawnBegin();

				// 退出战斗
				this.QuitBattle();

				break;
			}
		}
		
		// Stored last, so every step above still sees the old state in m_curState.
		m_curState = state;
	}

	// 消失器相关
	private void _DespawnBegin()
	{
		// The start point and facing are fixed here for the lerp in UpdateState_PrepareDespawn; a
		// kinematic Rigidbody is not moved by physics while the position is written directly.
		m_despawnStartPos = m_animal.transform.position;
		m_animal.transform.forward = m_despawnEndPos - m_despawnStartPos;
		m_animal.GetComponent<Rigidbody>().isKinematic = true;
	}

	private void _DespawnEnd()
	{
		// SendMessage reaches the despawner by method name, so one of its components needs
		// OnAnimalDespawned or Unity logs an error.
		m_despawner.SendMessage("OnAnimalDespawned");
		m_animal.GetComponent<Rigidbody>().isKinematic = false;

		// 反向激活消失
		m_animal.ForceUnSpawn();
	}
	

	// 改变霸体槽
	public void ChangeIntensity(int intensity_change, bool once = false)
	{
		// Without once, the amount is a per-second rate: 20 at deltaTime 0.02 adds 0.4 this frame;
		// die passes once to apply intensityDie whole.
		float final_change = intensity_change;
		if (!once)
		{
			// 时间系数
			final_change *= Time.deltaTime;
		}

		// 霸体槽变化
		GOISys.Instance.ChangeIntensity(final_change);
	}

	// 进入战斗状态
	public void EnterBattle()
	{
		// Guarded so repeated chase entries show the in-battle effect only once; QuitBattle
		// mirrors the guard.
		if(m_isInBattle == false)
		{
			// 设置状态
			m_isInBattle = true;

			// 激活对象
			m_animal.ShowInBattleEffect(m_target);
		}
	}

	// 退出战斗状态
	public void QuitBattle()
	{
		if(m_isInBattle == true)
		{
			m_isInBattle = false;

			// 关闭对象
			m_animal.HideInBattleEffect();
		}
	}

	public void MarkQteStarted()
	{
		m_qteStarted = true;
	}

	// 查询可用位置，并返回对应索引，非法索引为 -1
	public int FindAvailableClosestPos(Vector3 self, Vector3 fromChaser, float angle, List<Vector3> posList, int lastTimePosIdx, ref Vector3 navPos)
	{
		// 要返回的值们
		int ret = -1;
		
		// Picks the horizontally nearest point whose direction from self lies within angle degrees
		// of fromChaser, skipping lastTimePosIdx; ties keep the earlier index. navPos is written
		// only when a point qualifies, so on -1 it keeps the caller's value.
		Vector3 tempPos = Vector3.zero;
		float closestSqr = Mathf.Infinity;
		
		// 遍历缓存的路点
		for (int i = 0; i < posList.Count; i++)
		{	
			// 计算目标方向
			tempPos = posList[i] - self;
			tempPos.y = 0;
			
			// 排重处置
			if (i == lastTimePosIdx)
			{
				continue;
			}
			
			// 角度限制判定
			if (Vector3.Angle(tempPos, fromChaser) > angle)
			{
				continue;
			}
			
			// 距离过滤
			if (tempPos.sqrMagnitude < closestSqr)
			{
				closestSqr = tempPos.sqrMagnitude;
				navPos = posList[i];
				
				// 数值缓存
				ret = i;
			}
		}
		
		return ret;
	}
}
