/*
 * Runs a timed tap challenge that either reaches a damage target or runs out of time. OnEnter
 * reads a time limit and a target from its arguments and resets the bars. Each OnQTE call adds the
 * dinosaur controller's Strength as damage and spawns a floating damage number. Update counts the
 * time down. Reaching the target ends with success, and running out of time ends with failure.
 * Either ending closes the current UI and broadcasts OnQteAttackFinish with the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class QteAttackUI : BaseUI
{
    private int max_fill = 100;
    private int cur_fill;

    private float max_time = 1.0f;
    private float cur_time;

    private Image m_progressFill;
    private Image m_progressTimer;

    private GameObject m_prefab;
    private Transform m_prefabRoot;

    private Animator m_animtor;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        // objs must hold a boxed float and then a boxed int, in that order; a boxed value of any
        // other type makes the unboxing cast throw.
        max_time = (float)objs[0];
        max_fill = (int)objs[1];

        cur_time = max_time;
        cur_fill = 0;

        m_animtor = transform.Find("bar/root").GetComponent<Animator>();
        m_progressFill = transform.Find("bar/root/progress_act").GetComponent<Image>();
        m_progressTimer = transform.Find("bar/root/progress_time").GetComponent<Image>();

        m_progressFill.fillAmount = 0;
        m_progressTimer.fillAmount = 0;

        m_prefabRoot = transform.Find("bar/root_dmg");
        m_prefab = transform.Find("bar/root_dmg/damage").gameObject;

        transform.Find("bar/root/edge/max/text").GetComponent<Text>().text = max_fill.ToString();
        transform.Find("bar/root/edge/time").GetComponent<Text>().text = max_time.ToString("F1") + "s";
    }
    private void Update()
    {
        // Unscaled time keeps the countdown at real speed even while Time.timeScale is changed.
        cur_time -= Time.unscaledDeltaTime;

        if (cur_time < 0)
        {
            QteFinish(false);
            return;
        }

        m_progressFill.fillAmount = (cur_fill * 1.0f / max_fill);
        // The timer bar fills as time is used up: with max_time 2 and cur_time 0.5 it shows 0.75.
        m_progressTimer.fillAmount = 1.0f - (cur_time / max_time);
    }

    private void QteFinish(bool success)
    {
        UIMgr.Instance.Exit();
        MsgMgr.Instance.BroadCast(MsgType.OnQteAttackFinish, success);
    }

    public void OnQTE()
    {
        int damage = ExploreMgr.Instance.DinoCtrller.Strength;

        GameObject go = GameObject.Instantiate(m_prefab) as GameObject;
        go.transform.SetParent(m_prefabRoot, false);
        // Each damage number lands at a random point within 200 units of the damage root's anchor.
        go.GetComponent<RectTransform>().anchoredPosition = Random.insideUnitCircle * 200;
        go.transform.localScale = Vector3.one;

        AutoDestroy des = go.AddComponent<AutoDestroy>();
        des.m_lifeTime = 1.0f;

        go.transform.Find("text").GetComponent<Text>().text = damage.ToString();

        go.SetActive(true);

        m_animtor.SetTrigger("tap");

        // Damage accumulates across taps: with Strength 30 and max_fill 100, the fourth tap
        // reaches 120 and finishes with success.
        cur_fill += damage;
        if (cur_fill >= max_fill)
        {
            QteFinish(true);
        }
    }
}
