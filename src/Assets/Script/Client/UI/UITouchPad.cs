/*
 * Receives raw pointer callbacks as BaseEventData and treats pointer id 0 as the main finger and
 * id 1 as a second finger. It republishes them as static events while driving the UITouchBubble;
 * mouse pointers use negative ids and fall through to the ignored default case. A static Instance
 * is set in Awake. ForceTouchEnd ends the touch with null events and blocks TouchEnd and Drag
 * until the next TouchBegin. The tap methods place an Animator-driven effect and switch it to a
 * named state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UnityEngine.UI.Graphic))]
public class UITouchPad : UnityEngine.UI.Graphic
{
    public enum TouchID
    {
        FirstTouch = 0,
        SecondTouch = 1,
    }

    public delegate void TouchEventHandler(PointerEventData evt);

    public static event TouchEventHandler On_TouchBegin;
    public static event TouchEventHandler On_TouchEnd;
    public static event TouchEventHandler On_Drag;
    public static event TouchEventHandler On_SecondTouch;

    public UITouchBubble m_bubble;

    public Animator m_effectController;

    private static UITouchPad m_instance;
    public static UITouchPad Instance { get { return m_instance; } }

    bool m_firstTouch;
    bool m_secondTouch;

    bool m_forceTouchEnd;

    protected override void Awake()
    {
        m_instance = this;

        // The effect square is sized from the bubble's inch radius and m_scaleCoe: at 320 dpi,
        // (int)(0.375 × 1.1 × 320) = 132, doubled to 264 px.
        int size = (int)(m_bubble.m_fromCircleRadiusByInch * m_bubble.m_scaleCoe * Screen.dpi) * 2;
        m_effectController.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
    }

    public void SetShow(bool show)
    {
        // Skips SetActive when the object is already in the requested state.
        if (gameObject.activeSelf == show)
            return;

        gameObject.SetActive(show);
    }

    public void TouchBegin(BaseEventData evt)
    {
        // A new press lifts any block set by ForceTouchEnd.
        m_forceTouchEnd = false;

        PointerEventData pEvt = evt as PointerEventData;

        switch (pEvt.pointerId)
        {
            case (int)TouchID.FirstTouch:
            {
                m_firstTouch = true;

                // The bubble deactivates itself once its release animation ends, so each press and
                // drag reactivates it.
                m_bubble.gameObject.SetActive(true);
                m_bubble.TouchBegin(pEvt);

                if (On_TouchBegin != null)
                {
                    On_TouchBegin(pEvt);
                }

                break;
            }
            case (int)TouchID.SecondTouch:
            {
                // A second finger is reported only while the first is down.
                if (m_firstTouch && On_SecondTouch != null)
                {
                    On_SecondTouch(pEvt);
                }
                break;
            }
            default:
            {
                break;
            }
        }
    }

    public void TouchEnd(BaseEventData evt)
    {
        if (m_forceTouchEnd)
        {
            return;
        }

        PointerEventData pEvt = evt as PointerEventData;

        switch (pEvt.pointerId)
        {
            case (int)TouchID.FirstTouch:
            {
                m_firstTouch = false;

                m_bubble.TouchEnd(pEvt);

                if (On_TouchEnd != null)
                {
                    On_TouchEnd(pEvt);
                }

                break;
            }
            default:
            {
                break;
            }
        }
    }

    public void Drag(BaseEventData evt)
    {
        if (m_forceTouchEnd)
        {
            return;
        }

        PointerEventData pEvt = evt as PointerEventData;

        switch (pEvt.pointerId)
        {
            case (int)TouchID.FirstTouch:
            {
                m_bubble.gameObject.SetActive(true);
                m_bubble.Swipe(pEvt);

                if (On_Drag != null)
                {
                    On_Drag(pEvt);
                }

                break;
            }
            default:
            {
                break;
            }
        }
    }

    public void ForceTouchEnd()
    {
        m_forceTouchEnd = true;
        // Passes null to the bubble and to TouchEnd subscribers; UITouchPadInterface reads null as
        // the finger being lost.
        m_bubble.TouchEnd(null);

        if (On_TouchEnd != null)
        {
            On_TouchEnd(null);
        }
    }

    public void OnSingleTap(Vector2 pos)
    {
        m_effectController.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
        m_effectController.gameObject.SetActive(true);
        // A fade time of 0 switches to the state at once.
        m_effectController.CrossFade("SingleTap", 0);
    }

    public void OnDoubleTap(Vector2 pos)
    {
        m_effectController.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
        m_effectController.gameObject.SetActive(true);
        m_effectController.CrossFade("DoubleTap", 0);
    }

    public void OnLongTap(Vector2 pos)
    {
        // A long tap also hides the bubble.
        m_bubble.gameObject.SetActive(false);
        m_effectController.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
        m_effectController.gameObject.SetActive(true);
        m_effectController.CrossFade("LongTap", 0);
    }

    public void OnLongTapEnd(Vector2 pos)
    {
        m_effectController.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
        m_effectController.gameObject.SetActive(true);
        m_effectController.CrossFade("Idle", 0);
    }
}
