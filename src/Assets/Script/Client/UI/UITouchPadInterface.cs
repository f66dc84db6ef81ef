/*
 * Turns UITouchPad's raw touch events into gestures: single tap, double tap, long tap, second
 * touch, drag and drag end. These are raised as static events, and the matching UITouchPad effect
 * plays for taps. A single tap is held back for m_doubleTapInterval so that a second nearby tap
 * can become a double tap, and Update runs that countdown and the long-tap timer. Handlers are
 * attached in OnEnable and removed in OnDisable, OnDestroy and BlockInput.
 */
using UnityEngine;

[RequireComponent(typeof(UITouchPad))]
public class UITouchPadInterface : MonoBehaviour {

    private static UITouchPadInterface m_instance;
    public static UITouchPadInterface Instance { get { return m_instance; } }

    public float m_doubleTapInterval = 0.2f; //s
    public float m_doubleTapTolerateByInch = 0.5f; //inch

    public float m_longTapDuration = 0.5f;

    public delegate void LogicInputHandler(Vector2 pos);
    public static event LogicInputHandler OnInput_SingleTap;
    public static event LogicInputHandler OnInput_DoubleTap;
    public static event LogicInputHandler OnInput_LongTap;
    public static event LogicInputHandler OnInput_SecondTouch;
    public static event LogicInputHandler OnInput_Drag;
    public static event LogicInputHandler OnInput_UnDrag;

    Vector2 m_touchBeginPos = Vector2.zero;
    Vector2 m_touchingPos = Vector2.zero;
    Vector2 m_dragDir = Vector2.zero;

    bool m_isTouching = false;
    bool m_isLongTap = false;
    bool m_isDrag = false;

    Vector2 m_singleTapPosition = Vector2.zero;
    /// <summary>
    /// Above zero while a single tap waits to see whether a second tap follows; -1 cancels it.
    /// </summary>
    float m_applySingleTapTimer = 0;
    float m_applyLongTapTimer = 0;

    public Vector2 DragDir
    {
        get
        {
            return m_dragDir;
        }
    }

    void Awake()
    {
        m_instance = this;
    }

    void OnEnable()
    {
        RegisterCallBack();
    }

    void OnDisable()
    {
        UnRegisterCallBack();
    }

    /// <summary>
    /// Removing a handler that is not attached has no effect, so running after OnDisable changes
    /// nothing.
    /// </summary>
    void OnDestroy()
    {
        UnRegisterCallBack();
    }

    #region Register & UnRegister UITouchPad EVENT
    private void RegisterCallBack()
    {
        UITouchPad.On_TouchBegin += On_TouchBegin;
        UITouchPad.On_TouchEnd += On_TouchEnd;
        UITouchPad.On_SecondTouch += On_SecondTouch;
        UITouchPad.On_Drag += On_Drag;
    }

    private void UnRegisterCallBack()
    {
        UITouchPad.On_TouchBegin -= On_TouchBegin;
        UITouchPad.On_TouchEnd -= On_TouchEnd;
        UITouchPad.On_SecondTouch -= On_SecondTouch;
        UITouchPad.On_Drag -= On_Drag;
    }
    #endregion

    #region callbacks
    void On_TouchBegin(UnityEngine.EventSystems.PointerEventData p)
    {
        m_isTouching = true;
        m_touchBeginPos = p.position;
        m_touchingPos = p.position;
        m_applyLongTapTimer = 0;
    }

    void On_TouchEnd(UnityEngine.EventSystems.PointerEventData p)
    {
        m_isTouching = false;

        //找不到食指
        if (p == null)
        {
            if (m_isDrag) OnAdvancedEvent_UnDrag(m_touchingPos);
            m_isDrag = false;
            m_isLongTap = false;
            m_applySingleTapTimer = -1;
            return;
        }

        if (!m_isDrag)
        {
            if (!m_isLongTap)
            {
                // If a tap is pending, a release within the tolerance becomes a double tap.
                // Otherwise the earlier tap fires as a single tap and this release becomes the new
                // pending tap.
                if (m_applySingleTapTimer > 0)
                {
                    var touchingDistance = p.position - m_singleTapPosition;

                    // Tolerance in pixels, compared as squares: 0.5 inch at 320 dpi is 160 px, so
                    // the squared distance must be under 25600.
                    var distanceRadius = m_doubleTapTolerateByInch * Screen.dpi;

                    if (touchingDistance.sqrMagnitude < distanceRadius * distanceRadius)
                    {
                        m_applySingleTapTimer = -1;
                        OnAdvancedEvent_DoubleTap(p.position);
                    }
                    else
                    {
                        OnAdvancedEvent_SingleTap(m_singleTapPosition);
                        m_applySingleTapTimer = m_doubleTapInterval;
                        m_singleTapPosition = p.position;
                    }
                }
                else
                {
                    // With the default interval, the tap fires from Update after 0.2 s unless a
                    // second tap arrives first.
                    m_applySingleTapTimer = m_doubleTapInterval;
                    m_singleTapPosition = p.position;
                }
            }
        }
        else
        {
            m_isDrag = false;
            OnAdvancedEvent_UnDrag(m_touchingPos);
        }

        // Ends a long tap on release, including one that turned into a drag, and returns the
        // effect to idle.
        if (m_isLongTap)
        {
            m_isLongTap = false;
            UITouchPad.Instance.OnLongTapEnd(p.position);
        }
    }

    void On_SecondTouch(UnityEngine.EventSystems.PointerEventData p)
    {
        OnAdvancedEvent_SecondTouch(p.position);
    }

    void On_Drag(UnityEngine.EventSystems.PointerEventData p)
    {
        // Any drag callback marks the touch as a drag, which stops the long-tap timer and rules
        // out taps on release.
        m_isDrag = true;
        m_touchingPos = p.position;

        if (m_isLongTap)
        {
            UITouchPad.Instance.OnLongTapEnd(p.position);
        }

        // Offset in screen pixels from the press point, not normalized; it is also exposed through
        // DragDir.
        m_dragDir = m_touchingPos - m_touchBeginPos;

        OnAdvancedEvent_Drag(m_dragDir);
    }
    #endregion

    #region event call
    void OnAdvancedEvent_SingleTap(Vector2 p)
    {
        UITouchPad.Instance.OnSingleTap(p);

        if (OnInput_SingleTap != null)
        {
            OnInput_SingleTap(p);
        }
    }

    void OnAdvancedEvent_DoubleTap(Vector2 p)
    {
        UITouchPad.Instance.OnDoubleTap(p);

        if (OnInput_DoubleTap != null)
        {
            OnInput_DoubleTap(p);
        }
    }

    void OnAdvancedEvent_LongTap(Vector2 p)
    {
        UITouchPad.Instance.OnLongTap(p);

        if (OnInput_LongTap != null)
        {
            OnInput_LongTap(p);
        }
    }

    void OnAdvancedEvent_SecondTouch(Vector2 p)
    {
        // The second touch reuses the double-tap effect.
        UITouchPad.Instance.OnDoubleTap(p);

        if (OnInput_SecondTouch != null)
        {
            OnInput_SecondTouch(p);
        }
    }

    void OnAdvancedEvent_Drag(Vector2 dir)
    {
        if (OnInput_Drag != null)
        {
            OnInput_Drag(dir);
        }
    }

    void OnAdvancedEvent_UnDrag(Vector2 p)
    {
        if (OnInput_UnDrag != null)
        {
            OnInput_UnDrag(p);
        }
    }
    #endregion

    void Update()
    {
        // Holding without dragging for more than m_longTapDuration fires one long tap; m_isLongTap
        // keeps it from repeating until release.
        if (m_isTouching && !m_isLongTap && !m_isDrag)
        {
            m_applyLongTapTimer += Time.deltaTime;

            if (m_applyLongTapTimer > m_longTapDuration)
            {
                m_isLongTap = true;
                OnAdvancedEvent_LongTap(m_touchingPos);
            }
        }

        if (m_applySingleTapTimer > 0)
        {
            m_applySingleTapTimer -= Time.deltaTime;

            // The countdown ran out with no second tap, so the pending tap is reported as a single
            // tap.
            if (m_applySingleTapTimer <= 0)
            {
                OnAdvancedEvent_SingleTap(m_singleTapPosition);
            }
        }
    }

    public void BlockInput()
    {
        // Handlers come back only on the next OnEnable.
        UnRegisterCallBack();
    }

    public bool IsTouching()
    {
        return m_isTouching;
    }
}
