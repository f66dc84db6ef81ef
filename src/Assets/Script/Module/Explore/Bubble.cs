/*
 * Moves a bubble toward the current exploring dinosaur once it is triggered, and on arrival plays
 * effects, claims its reward and destroys itself.
 */
using UnityEngine;

public class Bubble : MonoBehaviour
{
    public float m_initSpeed;
    public float m_speedUpAcc;

    private bool m_hasTriggered;
    private float m_currentSpeed;
    private int m_rewardId = -1;

    // Update is called once per frame
    private void Update()
    {
        if (Core.Instance.IsLoading) return;

        if (!m_hasTriggered) return;

        if (ExploreMgr.Instance.CurrentDinosaurGO == null) return;

        // Speed grows every frame by m_initSpeed plus m_speedUpAcc times frame time; with values 1
        // and 10 at 0.1 s per frame, it adds 1.1 each frame.
        m_currentSpeed += m_initSpeed + m_speedUpAcc * Time.deltaTime;

        float travelDistance = m_currentSpeed * Time.deltaTime;

        Vector3 targetPos = ExploreMgr.Instance.CurrentDinosaurGO.transform.position;
        Vector3 posDir = targetPos - transform.position;

        // Snaps to the target when it is within one step, so the bubble never overshoots.
        if (posDir.sqrMagnitude < travelDistance * travelDistance)
        {
            transform.position = targetPos;

            ClaimReward();

            Destroy(gameObject);
        }
        else
        {
            transform.position += posDir.normalized * travelDistance;
        }
    }

    private void ClaimReward()
    {
        PreHoldEffectMgr.instance.ShowPickBubbleEffect(transform.position);
        SoundMgr.instace.PlaySound(SoundType.CollectBubbles, false);
        // m_rewardId starts at -1, so no reward is claimed unless a positive id was set.
        if (m_rewardId > 0)
        {
            Farmland.Data.RewardMgr.Instance.ClaimRewardInExplore(m_rewardId);
        }
    }

    public void OnForceSetRewardId(int rid)
    {
        m_rewardId = rid;
    }

    public void OnTriggered()
    {
        m_hasTriggered = true;
        // Detaching and disabling WaveMotion leave only Update moving the bubble, in world space.
        transform.SetParent(null);

        var motion = GetComponent<WaveMotion>();
        if (motion != null)
        {
            motion.enabled = false;
        }
    }
}
