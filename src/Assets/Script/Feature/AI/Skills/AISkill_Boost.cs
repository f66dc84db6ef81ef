/*
 * Runs a charge attack in two phases. Preparing reads the skill parameters, idles the animal,
 * faces it toward the target and lays a rectangular ground indicator. Casting uses that indicator
 * to decide the charge direction, then removes it, enables a collision detector on the damage zone
 * and runs forward at a multiplied speed. Each casting frame either damages the player and ends
 * the skill once the damage zone holds a target, or re-aims a point ahead so the charge keeps a
 * straight line.
 */
using UnityEngine;

public class AISkill_Boost : AISkill
{
    float spd_mul;
    float dmg;
    float length;
    float width;
    float offset;
    GameObject indicator;

    public AISkill_Boost()
    {

    }

    private void ParseParam()
    {
        spd_mul = config.typePara[0];
        dmg = config.typePara[1];

        length = config.areaPara[0];
        width = config.areaPara[1];
        offset = config.areaPara[2];
    }

    private void CreateIndicator()
    {
        indicator = PreHoldEffectMgr.instance.ShowAISkillIndicator(Vector3.zero);
        if (indicator == null)
            return;
        // The rectangle starts offset units away and reaches along -FromTarget; e.g. length 6 and
        // offset 1 put its centre 4 units out, covering 1 to 7 units.
        indicator.transform.position = m_ai.SelfTransform().position - m_ai.FromTarget.normalized * (length * 0.5f + offset) + Vector3.up * 0.5f;
        indicator.transform.forward = -m_ai.FromTarget.normalized;
        indicator.GetComponent<SkillIndArea>().InitArea(length, width);
    }

    private void DestroyIndicator()
    {
        if (indicator != null)
            Object.Destroy(indicator);
    }

    AnimalBoostDetector boostDetector;

    public override void EnterPreparing()
    {
        base.EnterPreparing();
        ParseParam();
        m_ai.RequestAnim(AnimCtrl.State.idle);
        m_ai.RotToTarget();
        CreateIndicator();
    }

    public override void EnterCasting()
    {
        base.EnterCasting();
        m_ai.RequestAnim(AnimCtrl.State.run);
        m_ai.SetSpeedMul(spd_mul);

        m_nextAvailableTime = Time.realtimeSinceStartup + Random.Range(config.cdMin, config.cdMax); // cd
        // 判定逻辑是做在OnPreparing里还是OnCasting里? 为了判定逻辑一致性放在后者
        if (indicator != null && indicator.GetComponent<SkillIndArea>().CheckPosInArea(m_ai.Target.position))
        {
            // The direction is locked to the indicator's forward only when the target is still
            // inside the rectangle at cast time.
            m_ai.SetTargetDir(-m_ai.FromTarget);
        }

        DestroyIndicator();

        // 添加碰撞监听
        boostDetector = m_ai.GetDamageZone().GetComponent<AnimalBoostDetector>();
        // The detector component is reused across casts and only added the first time.
        if (boostDetector == null)
        {
            boostDetector = m_ai.GetDamageZone().gameObject.AddComponent<AnimalBoostDetector>();
        }

        MapEnemyData md = m_ai.GetConfig();
        boostDetector.Init(md.foliageInteract[0], md.foliageInteract[1], md.foliageInteract[2]);

        boostDetector.enabled = true;
    }

    public override void UpdateCasting(float dt)
    {
        if (m_ai.HasAttackTarget())
        {
            // HitPlayer
            ExploreMgr.Instance.OnHit_Player((int)dmg);
            EndSkill();
            return;
        }

        base.UpdateCasting(dt);

        Transform selfT = m_ai.SelfTransform();
        // Steering toward a point 5 units along the current forward keeps the run straight instead
        // of homing on the target.
        m_ai.SetTargetPos(selfT.forward * 5f + selfT.position);
    }    

    public override void EndSkill()
    {
        base.EndSkill();
        m_isUsingSkill = false;
        boostDetector.enabled = false;
        DestroyIndicator();
    }
}
