/*
 * Times one enemy skill as a preparing phase of areaDuration followed by a casting phase of
 * skillDuration, both counted down by the dt passed to Update. AICommon calls BeginSkill when
 * entering its skill state and polls Update each frame; Update returns false once casting runs out
 * and EndSkill has cleared the in-use flag, which sends the AI to attack_idle.
 */
using UnityEngine;

public class AISkill
{
	public enum AISkillState
	{
		preparing = 0,
		casting = 1
	}
	
	public string param_type;
	public string param_area;
	public MapEnemySkillData config;

	protected AICommon m_ai;

	protected AISkillState m_state;

	// 技能使用中
	protected bool m_isUsingSkill;

	// 可用时间
	protected float m_nextAvailableTime;
	
	// 准备持续时间记录
	protected float m_timerPreparing;
	
	// 施法持续时间记录
	protected float m_timerCasting;

	public void SetAI(AICommon ai, int skillId)
	{
		m_ai = ai;
		// Config is loaded through DataMgr by the skill id as a string.
		config = Singleton<DataMgr>.Instance.GenericSelect<MapEnemySkillData>(
			DBQueryAction.select_enemy_skill, skillId.ToString());
	}

	// 施放技能
	public virtual void BeginSkill()
	{
		// 设施技能中
		m_isUsingSkill = true;

		// 进入准备阶段
		EnterPreparing();
	}

	// 技能施放 
	public virtual void EndSkill()
	{
		m_isUsingSkill = false;
	}

	// 执行 Update
	public bool Update(float dt)
	{
		// 使用表格状态机
		switch (m_state)
		{
			// 准备区域
			case AISkillState.preparing:
			{
				UpdatePreparing(dt);
				break;
			}

			// 施法阶段
			case AISkillState.casting:
			{
				UpdateCasting(dt);
				break;
			}
		}

		return m_isUsingSkill;
	}

	// 技能是否可用
	public virtual bool SkillAvailable()
	{
		// 使用情况
		if (Time.realtimeSinceStartup < m_nextAvailableTime)
		{
			return false;
		}
		
		// 获取目标距离
		float dist = m_ai.FromTarget.sqrMagnitude;
		// Distance is compared squared with both ends inclusive: distanceMin 2 and distanceMax 8
		// allow a target from 2 to 8 units away.
		if (dist < config.distanceMin * config.distanceMin || dist > config.distanceMax * config.distanceMax)
		{
			return false;
		}

		return true;
	}

	// 进入准备技能状态
	public virtual void EnterPreparing()
	{
		// 复位计时器
		m_timerPreparing = config.areaDuration;

		// 转换状态
		m_state = AISkillState.preparing;
	}

	// 进入施法阶段
	public virtual void EnterCasting()
	{
		// 重置施法计时
		m_timerCasting = config.skillDuration;

		// 转换状态
		m_state = AISkillState.casting;
	}

	public virtual void UpdateCasting(float dt)
	{
		// 计算技能持续时间
		m_timerCasting -= dt;

		// 时间达到则离开
		if (m_timerCasting < 0)
		{
			EndSkill();
		}
	}

	public virtual void UpdatePreparing(float dt)
	{
		// 计算技能持续时间
		m_timerPreparing -= dt;

		// 时间达到则离开
		if (m_timerPreparing < 0)
		{
			// A phase ends when its timer drops below zero, so even a zero duration lasts one
			// Update with a positive dt.
			EnterCasting();
		}
	}
}
