/*
 * Flies a projectile from `from` to `to` on an arc that peaks `height` above the straight line,
 * stepping its position every frame in a coroutine. Touching a non-trigger Player collider sets a
 * flag, which Update turns into one damage call and self-destruction. Reaching the end of the arc
 * destroys it without damage.
 */
using UnityEngine;
using System.Collections;

// 抛物线？暂时无视实际的空气阻力运动！
public class Projectile : MonoBehaviour
{
    public Vector3 from;
    public Vector3 to;
    public float speed;
    public float height;
    public int damage;

    bool hasReachTarget;

    void Start()
    {
        StartCoroutine(_ProjectileCo());
    }

    private void OnTriggerStay(Collider col)
    {
        if (hasReachTarget)
            return;
        if (col.isTrigger)
            return;
        if (!col.CompareTag("Player"))
        {
            return;
        }
        hasReachTarget = true;
    }

    IEnumerator _ProjectileCo()
    {
        Vector3 diff = to - from;
        diff.y = 0;
        Vector3 vel_horizontal = diff.normalized * speed;
        float dist = diff.magnitude;
        float t = (dist / speed) * 0.5f; // 抛物线运动1/2时间的时间
        float h = height;
        // 竖直方向运动抛物线公式：H = H - 0.5 * a * t ^ 2 => a = H * 2 / (t * t) 可算出加速度
        float a = h * 2 / (t * t);
        Vector3 pos = from;
        // 方便起见每帧更新，而不是根据总时间更新位置
        // 加速度 = -a
        Vector3 acc = new Vector3(0, -a, 0);
        // With a = 2h/t², a starting vertical speed of a·t rises to the peak at t and lands at 2t;
        // e.g. distance 10, speed 5 and height 2 give t = 1, a = 4 and an upward speed of 4.
        Vector3 vel = new Vector3(0, a * t, 0) + vel_horizontal;
        float lifeTime = 0;
        while (lifeTime < t * 2)
        {
            lifeTime += Time.deltaTime;
            vel = vel + acc * Time.deltaTime;
            pos = pos + vel * Time.deltaTime + 0.5f * acc * Time.deltaTime * Time.deltaTime;
            transform.position = pos;
            transform.forward = vel;
            yield return null;
        }

        DestroySelf(false);
    }

    void Update()
    {
        if (hasReachTarget)
        {
            StopAllCoroutines();
            ExploreMgr.Instance.OnHit_Player(damage);
            DestroySelf(true);
        }
    }

    void DestroySelf(bool hit)
    {
        Destroy(gameObject);
    }
}
