/*
 * While enabled, scrolls two background strips to the left, moving each strip that leaves on the
 * left back to the right so the two tile endlessly across a width of 936.
 */
using UnityEngine;

public class MoveableBackGround : MonoBehaviour
{
    public RectTransform m_rtBg1;
    public RectTransform m_rtBg2;
    public float m_speed = 50;

    const float Width = 936;

    bool m_isMoving = false;
    
    public void SetMove(bool move)
    {
        m_isMoving = move;
    }

    void Update()
    {
        if(m_isMoving)
        {
            UpdateBg(m_rtBg1);
            UpdateBg(m_rtBg2);
        }
    }

    void UpdateBg(RectTransform rtTrans)
    {
        Vector2 pos = rtTrans.anchoredPosition;
        // A Lerp toward x minus speed with t equal to deltaTime moves the strip by speed times
        // deltaTime, for example 50 × 0.02 = 1 unit; Lerp clamps t at 1.
        pos.x = Mathf.Lerp(pos.x, pos.x - m_speed, Time.deltaTime);

        // Past -936 the strip moves forward by two widths (1872), behind the other strip; for
        // example, -937 becomes 935.
        if(pos.x <= -Width)
        {
            pos.x = Width * 2 + pos.x;
        }

        rtTrans.anchoredPosition = pos;
    }
}
