/*
 * Gives a UI element press-and-pop feedback. Pointer down shrinks it to m_pressScale times its
 * resting scale, and pointer up restores it. A click starts a short pop that Update drives along a
 * sine curve up to m_popScale and back. The resting scale is captured only while idle, so a press
 * or pop in progress is never taken as the resting size.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of clickable list items (bag items, food items): it shrinks while pressed and pops when clicked.
/// Items override OnPointerClick for what the click does.
/// </summary>
public class ClickAnimItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public float m_pressScale = 0.9f;
    public float m_popScale = 1.1f;
    public float m_popTime = 0.15f;

    Vector3 m_normalScale = Vector3.one;
    bool m_pressed;
    float m_popTimer = -1f;    // < 0: not popping

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        KeepNormalScale();
        m_pressed = true;
        // A new press cancels any pop that is still running.
        m_popTimer = -1f;
        transform.localScale = m_normalScale * m_pressScale;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (!m_pressed)
            return;
        m_pressed = false;
        transform.localScale = m_normalScale;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        KeepNormalScale();
        m_popTimer = 0f;
    }

    void KeepNormalScale()
    {
        if (!m_pressed && m_popTimer < 0f)
            m_normalScale = transform.localScale;
    }

    void Update()
    {
        if (m_popTimer < 0f)
            return;
        m_popTimer += Time.unscaledDeltaTime;
        float t = m_popTimer / m_popTime;
        if (t >= 1f)
        {
            m_popTimer = -1f;
            transform.localScale = m_normalScale;
            return;
        }
        // With the defaults, at 0.075 s t is 0.5 and sin(π/2) is 1, so the scale peaks at 1.1
        // times resting; at t = 0 and t = 1 it is resting. Unscaled time keeps the pop running
        // while Time.timeScale is 0.
        transform.localScale = m_normalScale * (1f + (m_popScale - 1f) * Mathf.Sin(t * Mathf.PI));
    }
}
