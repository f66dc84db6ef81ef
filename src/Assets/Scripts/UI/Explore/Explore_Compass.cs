/*
 * Shows indicators at the screen edge that point toward an exit portal and nearby animals when
 * they are off screen or behind the main camera. Each LateUpdate casts a ray through the viewport
 * centre and moves the exit indicator; unless the current dinosaur is dreaming, it also refreshes
 * the animal indicators. Animal targets are rebuilt on a timer from a sphere overlap around the
 * current dinosaur, and their indicators are pooled, up to m_maxIndicatorNum copies of the
 * "prefab" child. Awake must run first to build the lists and pool, and Init must be called to
 * find the portal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ExploreCompassUI : MonoBehaviour
{
    /// <summary>
    /// Pairs a tracked world transform with the indicator it borrowed from the pool; the indicator
    /// goes back to the pool when the pair is dropped.
    /// </summary>
    class CompassTarget
    {
        public Transform target = null;
        public RectTransform indicator = null;
    }

    public Sprite m_red = null;
    public Sprite m_green = null;
    public Sprite m_yellow = null;

    /// <summary>
    /// Caps how many indicators are ever instantiated, and the collider buffer is sized at twice
    /// this value.
    /// </summary>
    public int m_maxIndicatorNum = 10;
    public float m_updateInterval = 1.0f;
    public float m_checkRadius = 10f;

    /// <summary>
    /// Adds up deltaTime between animal scans; the interval is subtracted rather than reset, so the
    /// leftover time carries into the next wait.
    /// </summary>
    float m_timer = 0.0f;
    GameObject m_prefab = null;

    List<CompassTarget> m_targetList = null;
    List<CompassTarget> m_tempList = null;
    /// <summary>
    /// OverlapSphereNonAlloc fills at most this many colliders, so animals beyond the buffer size
    /// are not seen in a scan.
    /// </summary>
    Collider[] m_colliderBuffer = null;
    /// <summary>
    /// Holds a bitmask from LayerMask.GetMask, not a layer index.
    /// </summary>
    int layer = 0;

    /// <summary>
    /// Free indicators handed back by _ReleaseIndicator; they are reused before any new one is
    /// instantiated.
    /// </summary>
    List<RectTransform> m_indicatorList = null;

    Transform m_exitGate = null;
    RectTransform m_exitIndicator = null;

    /// <summary>
    /// Counts indicators instantiated so far; it only goes up, because released indicators stay in
    /// the free list.
    /// </summary>
    int m_curIndicatorNum = 0;

    Vector3 m_midViewPortVec = new Vector3(0.5f, 0.5f, 0f);
    Ray m_midRay;
    Plane m_tempPlane;

    void Awake()
    {
        m_targetList = new List<CompassTarget>();
        m_tempList = new List<CompassTarget>();
        m_indicatorList = new List<RectTransform>();
        m_colliderBuffer = new Collider[m_maxIndicatorNum * 2];
        layer = LayerMask.GetMask("Animal");

        // The exit indicator is a fixed child and never enters the pool.
        m_exitIndicator = transform.Find("exit") as RectTransform;
        m_prefab = transform.Find("prefab").gameObject;
    }

    public void Init()
    {
        // If no object carries the PortalBoard tag, UpdateExitGate returns early and the exit
        // indicator is never moved or shown.
        GameObject portal = GameObject.FindGameObjectWithTag("PortalBoard");
        if (portal != null)
        {
            m_exitGate = portal.transform;
        }
        else
        {
            m_exitGate = null;
        }
    }

    void LateUpdate()
    {
        if (SingletonMonoBehaviour<Core>.Instance.IsLoading)
        {
            return;
        }
        if (Camera.main == null)
        {
            return;
        }
        // The centre ray is shared with _UpdateIndicator, so it must be set before either update
        // runs this frame.
        m_midRay = Camera.main.ViewportPointToRay(m_midViewPortVec);
        UpdateExitGate();
        if (!ExploreMgr.Instance.CurrentDinosaurData.m_isDreaming)
        {
            UpdateAnimal();
        }
    }

    /// <summary>
    /// Takes an indicator from the free list first, otherwise instantiates one while under the cap;
    /// returns null once the cap is reached and the free list is empty.
    /// </summary>
    RectTransform _GetIndicator()
    {
        RectTransform result = null;

        //优先从空闲列表取
        if (m_indicatorList.Count > 0)
        {
            result = m_indicatorList[0];
            m_indicatorList.RemoveAt(0);
        }
        else if (m_curIndicatorNum < m_maxIndicatorNum)
        {
            GameObject obj = GameObject.Instantiate(m_prefab) as GameObject;
            obj.transform.SetParent(transform);
            result = obj.transform as RectTransform;
            // Anchored position stays zero, so the indicator's placement comes only from the
            // anchors set in _UpdateIndicator.
            result.anchoredPosition = Vector2.zero;
            result.localScale = Vector3.one;

            m_curIndicatorNum++;
        }
        
        return result;
    }

    void _ReleaseIndicator(RectTransform trans)
    {
        // A released indicator stays hidden until _UpdateIndicator finds its next target off
        // screen.
        trans.gameObject.SetActive(false);
        m_indicatorList.Add(trans);
    }

    /// <summary>
    /// Returns false when no indicator is available, and the target is then not tracked; type
    /// selects the enemy group whose icon fills the portrait.
    /// </summary>
    public bool AddTarget(Transform target, int type, int level)
    {
        RectTransform indicator = _GetIndicator();
        if (indicator == null)
        {
            return false;
        }

        CompassTarget icomTarget = new CompassTarget();
        icomTarget.target = target;
        icomTarget.indicator = indicator;

        string iconName = ExploreMgr.Instance.GetEnemyGroup(type).icon;
        indicator.Find("bg/portrait").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(iconName);
        Image bg = indicator.Find("bg").GetComponent<Image>();
        bg.sprite = m_yellow;

        m_targetList.Add(icomTarget);

        return true;
    }

    void _UpdateIndicator(Transform refObj, RectTransform indicator, bool isExit = false)
    {
        bool needIndicator = false;
        Vector3 screenPoint = Camera.main.WorldToViewportPoint(refObj.position);
        // Viewport z at or below zero means the point is behind the camera; otherwise the
        // indicator shows only when x or y falls outside 0..1.
        if (screenPoint.z <= 0 || screenPoint.x < 0 || screenPoint.x > 1 || screenPoint.y < 0 || screenPoint.y > 1)
        {
            needIndicator = true;
        }
        if (needIndicator)
        {
            if (!indicator.gameObject.activeSelf)
                indicator.gameObject.SetActive(true);

            // 计算正屏幕方向朝向被追踪物体的射线
            m_tempPlane.SetNormalAndPosition(m_midRay.direction, refObj.position);
            float dis = 0.0f;
            m_tempPlane.Raycast(m_midRay, out dis);
            // 指南针箭头方向角度
            Vector3 targetArrow = refObj.position - m_midRay.GetPoint(dis);

            // The z angle of the rotation taking world up onto that offset turns the indicator: 0
            // points up, and larger angles turn counter-clockwise.
            Quaternion baseRot = Quaternion.FromToRotation(Vector3.up, targetArrow);
            // The portrait (or the exit text) is then turned by the negative angle, so it stays
            // upright while the arrow rotates.
            indicator.localEulerAngles = new Vector3(0, 0, baseRot.eulerAngles.z);

            // 头像保持垂直

            if (isExit)
            {
                (indicator.Find("text") as RectTransform).localEulerAngles = new Vector3(0, 0, -baseRot.eulerAngles.z);
            }
            else
            {
                (indicator.Find("bg/portrait") as RectTransform).localEulerAngles = new Vector3(0, 0, -baseRot.eulerAngles.z);
            }

            // The nested arrow portrait is optional and gets the same counter-rotation when
            // present.
            Transform tmpTransform = indicator.Find("arrow/bg/portrait");
            if (tmpTransform != null)
            {
                (tmpTransform as RectTransform).localEulerAngles = new Vector3(0, 0, -baseRot.eulerAngles.z);
            }

            //计算偏移后的世界坐标，画图计算比较简单，手动计算偏移   
            float x = 0.0f;
            float y = 0.0f;
            float angle = baseRot.eulerAngles.z;

            if (angle < 0)
                angle += 360;
            // Picks the screen edge by angle and places the point relative to the centre. For
            // example, 30 degrees gives x = -0.5 * tan 30 ≈ -0.289 and y = 0.5, which is the top
            // edge left of centre; 90 gives (-0.5, 0), the middle of the left edge.
            if (angle < 45)
            {
                x = -0.5f * Mathf.Tan(angle * Mathf.Deg2Rad);
                y = 0.5f;
            }
            else if (angle < 135)
            {
                x = -0.5f;
                y = 0.5f * Mathf.Tan((90 - angle) * Mathf.Deg2Rad);
            }
            else if (angle < 225)
            {
                // At 180 degrees the tangent is 0, so the point is bottom centre (0, -0.5); at
                // 270, the next branch gives the middle of the right edge (0.5, 0).
                x = 0.5f * Mathf.Tan(angle * Mathf.Deg2Rad);
                y = -0.5f;
            }
            else if (angle < 315)
            {
                x = 0.5f;
                y = -0.5f * Mathf.Tan((90 - angle) * Mathf.Deg2Rad);
            }
            else
            {
                x = -0.5f * Mathf.Tan(angle * Mathf.Deg2Rad);
                y = 0.5f;
            }

            // Adding 0.5 maps the centre-relative point into 0..1 anchor space, and setting
            // anchorMin equal to anchorMax pins the indicator there. For example, (-0.289, 0.5)
            // becomes (0.211, 1.0).
            Vector2 indicatorPos = new Vector2(x + 0.5f, y + 0.5f);
            indicator.anchorMin = indicatorPos;
            indicator.anchorMax = indicatorPos;
        }
        else
        {
            if (indicator.gameObject.activeSelf)
            {
                indicator.gameObject.SetActive(false);
            }
        }
    }

    void UpdateAnimal()
    {
        m_timer += Time.deltaTime;
        if (m_timer > m_updateInterval)
        {
            // At most one scan runs per frame, even if several intervals have passed.
            m_timer -= m_updateInterval;
            int num = Physics.OverlapSphereNonAlloc(ExploreMgr.Instance.CurrentDinosaurGO.transform.position, m_checkRadius, m_colliderBuffer, layer, QueryTriggerInteraction.Ignore);

            // Every scan releases all indicators and rebuilds the target list from the new overlap
            // result.
            for (int i = 0; i < m_targetList.Count; i++)
            {
                CompassTarget target = m_targetList[i];
                if (target.indicator == null)
                {
                    continue;
                }
                _ReleaseIndicator(target.indicator);
            }

            m_targetList.Clear();

            if (num > 0)
            {
                for (int i = 0; i < num; i++)
                {
                    // Each collider on the Animal layer is expected to carry SpawnableAnimal. The
                    // result of AddTarget is not checked, so animals beyond the pool's capacity
                    // simply get no indicator.
                    SpawnableAnimal spawnableAnimal = m_colliderBuffer[i].GetComponent<SpawnableAnimal>();
                    AddTarget(m_colliderBuffer[i].transform, spawnableAnimal.GetSpecies(), 0);
                }
            }
        }
        // Runs every frame and walks backward, so RemoveAt does not skip entries. Destroyed
        // targets (Unity null) and inactive targets give their indicator back.
        for (int i = m_targetList.Count - 1; i >= 0; i--)
        {
            CompassTarget target = m_targetList[i];
            if (target.target == null)
            {
                _ReleaseIndicator(target.indicator);
                m_targetList.RemoveAt(i);
            }
            else if (!target.target.gameObject.activeSelf)
            {
                _ReleaseIndicator(target.indicator);
                m_targetList.RemoveAt(i);
            }
            else
            {
                _UpdateIndicator(target.target, target.indicator);
            }
        }
    }

    void UpdateExitGate()
    {
        if (m_exitGate == null)
        {
            return;
        }
        _UpdateIndicator(m_exitGate, m_exitIndicator, true);
    }
}
