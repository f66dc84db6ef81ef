/*
 * Draws a touch bubble as a custom UI mesh: a circle near the press point that, as the finger
 * drags, stretches toward it as a teardrop made of a partial circle, a quadratic Bezier neck and a
 * half-circle tip. UITouchPad calls TouchBegin, Swipe and TouchEnd, which only set drag state and
 * mark vertices dirty. Update animates growth, fade, bounce-back and a wobble after release. Unity
 * UI calls ModifyMesh on each rebuild, where BuildMeshEX builds the shape along local +x and the
 * RectTransform rotates and stretches it toward the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UITouchBubble : Graphic, IMeshModifier
{
    #region 基本参数
    /// <summary>
    /// <para>食指头圆半径（单位：英寸）</para>
    /// </summary>
    public float m_fromCircleRadiusByInch = 0.375f;

    /// <summary>
    /// <para>手指拖曳到屏幕上界时，食指头小球半径与 m_fromCircleRadiusByInch 的比值)</para>
    /// </summary>
    public float m_toCicleRadiusCoe = 0.15f;

    /// <summary>
    /// <para>食指头圆形等分段数</para>
    /// </summary>
    public int m_fromCircleDivide = 10;

    /// <summary>
    /// <para>拖曳到顶点时小圆形等分段数</para>
    /// </summary>
    public int m_toCircleDivide = 5;

    /// <summary>
    /// <para>Bezier 曲线控制点所在位置</para>
    /// <para>（从食指小球到拖曳到顶点时小圆形圆心连线的比率）</para>
    /// </summary>
    public float m_midPosCoe = 0.3f;

    /// <summary>
    /// <para>Bezier 曲线分段数</para>
    /// </summary>
    public int m_bezierDivide = 10;

    /// <summary>
    /// <para>显示泡泡时的透明度增量</para>
    /// </summary>
    public float m_fadeSpeed = 0.5f;

    /// <summary>
    /// <para>食指往手指点击位置靠近的比率（保留手指遮罩）</para>
    /// </summary>
    public float m_offsetCoe = 0.1f;

    /// <summary>
    /// <para>显示泡泡时食指小球慢慢胀大的比值</para>
    /// <para>（食指小球胀大后的半径与 m_fromCircleRadius 的比值）</para>
    /// </summary>
    public float m_scaleCoe = 1.1f;

    /// <summary>
    /// <para>单位时间内食指小球慢慢胀大的比值</para>
    /// </summary>
    public float m_scaleSpeed = 2f;

    /// <summary>
    /// <para>食指小球被拉伸的比值，食指小球①被手指拖曳后，纵向不变，横向线性放大，比率 lerp 于 1 与 m_stretchCoe 之间</para>
    /// <para>①从放开手指到食指小圆形接近初始大小时，食指小球一直保持被拉伸的比值</para>
    /// </summary>
    public float m_stretchCoe = 1.3f;

    /// <summary>
    /// <para>食指小球被拉伸的阈值，即拖曳瞬间 lerp(1, m_stretchCoe, m_stretchThreshold) 的值</para>
    /// </summary>
    public float m_stretchThreshold = 5f;

    /// <summary>
    /// <para>放开手指后角度摆动的幅度比值</para>
    /// <para>（角度摆动时泡泡扩大后的半径与 m_fromCircleRadius 的比值）</para>
    /// </summary>
    public float m_pendularCoe = 0.1f;

    /// <summary>
    /// <para>放开手指后角度摆动的速度</para>
    /// </summary>
    public float m_pendularSpeed = 360f;

    /// <summary>
    /// <para>放开手指后食指回弹的时间</para>
    /// </summary>
    public float m_bounceTime = 0.25f;
    #endregion
    /// <summary>
    /// Fading works through this material's color alpha, since every vertex is white.
    /// </summary>
    public Material m_mat;

    float m_fromCircleRadius;
    float m_toCircleRadius;

    Vector2 m_dir = Vector2.zero;
    /// <summary>
    /// Screen distance from the press point to the finger; after release the bounce drives it back
    /// to zero.
    /// </summary>
    float m_dragDist;
    float m_rot;
    float m_curScale = 1;
    float m_curAlpha;
    float m_curPendularTime;
    public float m_pendularTime;

    float m_pendularAmp;
    float m_bounceAcc;
    float m_curBounceTime = 0f;

    bool m_showBubble;
    /// <summary>
    /// Set only by Swipe, so a release without any drag skips the wobble.
    /// </summary>
    bool m_pendularMove;

    Vector2 m_touchBeginPos = Vector2.zero;

    #region public function
    protected override void OnEnable()
    {
        canvasRenderer.SetMaterial(m_mat, null);
    }

    /// <summary>
    /// Restarts at the press point with no drag, unscaled and transparent. m_dir and m_rot keep
    /// their old values, which do not matter while the distance is zero.
    /// </summary>
    public void TouchBegin(PointerEventData pEvt)
    {
        m_touchBeginPos = pEvt.position;

        m_showBubble = true;
        m_dragDist = 0f;
        m_curScale = 1f;
        m_curAlpha = 0f;

        SetVerticesDirty();
    }

    /// <summary>
    /// pEvt is not read, so UITouchPad.ForceTouchEnd can pass null.
    /// </summary>
    public void TouchEnd(PointerEventData pEvt)
    {
        m_showBubble = false;

        m_pendularAmp = m_fromCircleRadius * m_pendularCoe;
        m_curPendularTime = 0;
        m_curBounceTime = 0f;
        // Derived from d = ½·a·t², so the drag would be undone in m_bounceTime: a 200 px drag over
        // 0.25 s gives 200.01 × 2 / 0.0625 ≈ 6400. The 0.01 keeps the value above zero when there
        // was no drag.
        m_bounceAcc = (m_dragDist + 0.01f) * 2f / (m_bounceTime * m_bounceTime);

        SetVerticesDirty();
    }

    public void Swipe(PointerEventData pEvt)
    {
        var curPos = (Vector2)pEvt.position;
        var posDragDir = curPos - m_touchBeginPos;

        m_dragDist = posDragDir.magnitude;
        m_dir = posDragDir.normalized;
        // Degrees from the +x axis: dragging straight up gives 90, and straight left gives 180.
        m_rot = Mathf.Atan2(posDragDir.y, posDragDir.x) * Mathf.Rad2Deg;

        m_pendularMove = true;

        SetVerticesDirty();
    }
    #endregion

    void Awake()
    {
        // At 320 dpi, 0.375 inch is 120 px and the tip cap is 18 px. The division then brings the
        // circle to about 109.1 px, so it reaches 120 px again only at full growth (m_curScale
        // 1.1).
        m_fromCircleRadius = Screen.dpi * m_fromCircleRadiusByInch;
        m_toCircleRadius = m_fromCircleRadius * m_toCicleRadiusCoe;

        m_fromCircleRadius /= m_scaleCoe;
    }

    /// <summary>
    /// After release, shrinking runs alongside the release phases, which run in turn: the bounce
    /// while distance remains, then the wobble for m_pendularTime, then clearing alpha and
    /// deactivating. UITouchPad reactivates the object on the next press or drag.
    /// </summary>
    void Update()
    {
        if (m_showBubble)
        {
            if (m_curScale < m_scaleCoe)
            {
                m_curScale += m_scaleSpeed * Time.deltaTime;
                SetVerticesDirty();
            }

            if (m_curAlpha < 1)
            {
                m_curAlpha += Time.deltaTime * m_fadeSpeed;
                m_mat.color = new Color(1, 1, 1, m_curAlpha);
                SetVerticesDirty();
            }
        }
        else
        {
            if (m_curScale > 1)
            {
                m_curScale -= m_scaleSpeed * Time.deltaTime;
                SetVerticesDirty();
            }

            if (m_dragDist > 0)
            {
                m_curBounceTime += Time.deltaTime;
                // Uses the total time since release rather than a per-frame step, clamped at zero.
                m_dragDist -= 0.5f * m_bounceAcc * m_curBounceTime * m_curBounceTime;
                if (m_dragDist < 0)
                {
                    m_dragDist = 0;
                }
                SetVerticesDirty();
            }
            else if(m_pendularMove)
            {
                m_curPendularTime += Time.deltaTime;

                if (m_curPendularTime > m_pendularTime)
                {
                    m_pendularMove = false;
                }
                SetVerticesDirty();
            }
            else
            {
                m_mat.color = new Color(1, 1, 1, 0);
                gameObject.SetActive(false);
            }
        }
    }

    #region IMeshModifier
    /// <summary>
    /// Clearing drops the Graphic's default quad, so only the bubble is drawn.
    /// </summary>
    public void ModifyMesh(VertexHelper vh)
    {
        vh.Clear();
        BuildMeshEX(vh);
    }

    public void ModifyMesh(Mesh mesh)
    {
        mesh.Clear();
        using (var vh = new VertexHelper(mesh))
        {
            BuildMeshEX(vh);
            vh.FillMesh(mesh);
        }
    }

    void BuildMeshEX(VertexHelper vh)
    {
        float fDragDistOffset = 0f;

        if (!m_showBubble && m_pendularMove)
        {
            // Sine wobble along the drag axis; at 360 degrees per second it completes one cycle
            // each second.
            if(m_curPendularTime > 0)
                fDragDistOffset = m_pendularAmp * Mathf.Sin(m_curPendularTime * m_pendularSpeed * Mathf.Deg2Rad);
        }
        // Stretch rises from 1 at one circle radius of drag to m_stretchCoe at m_stretchThreshold
        // radii. With radius 100, a 300 px drag gives 0.5 and 1 + 0.5 × 0.3 = 1.15.
        float fCircleScaleX = Mathf.InverseLerp(m_fromCircleRadius, m_fromCircleRadius * m_stretchThreshold, m_dragDist);
        fCircleScaleX = Mathf.Lerp(1f, m_stretchCoe, fCircleScaleX);

        // The centre slides m_offsetCoe of the drag toward the finger, which is 30 px for a 300 px
        // drag.
        rectTransform.anchoredPosition = m_touchBeginPos + m_dir * (m_dragDist * m_offsetCoe - fDragDistOffset);
        rectTransform.localEulerAngles = new Vector3(0, 0, m_rot);
        rectTransform.localScale = new Vector3(fCircleScaleX, 1f, 1f);

        // Remaining drag in unstretched units: 300 × 0.9 / 1.15 ≈ 234.8. The 1.15 stretch turns
        // this back into 270 px, putting the tip on the finger at 30 + 270 = 300 px.
        float dragDist = m_dragDist * (1 - m_offsetCoe) / fCircleScaleX;
        float fromRadius = m_fromCircleRadius * m_curScale;
        float toRadius = m_toCircleRadius;

        // Within the circle, a full fan is drawn. With m_fromCircleDivide 10, that is 41 rim
        // vertices 9° apart, the last repeating the first, and 40 triangles around centre vertex
        // 0.
        if (dragDist < fromRadius)
        {
            vh.AddVert(new Vector2(0, 0), Color.white, new Vector2(0.5f, 0.5f));

            var fanStep1 = Mathf.PI / 2f / m_fromCircleDivide;
            for (var fanAngle1 = 0; fanAngle1 <= m_fromCircleDivide * 4; fanAngle1++)
            {
                var angle1 = fanStep1 * fanAngle1;
                vh.AddVert(new Vector2(Mathf.Cos(angle1) * fromRadius, Mathf.Sin(angle1) * fromRadius), Color.white, new Vector2(0, 0.5f));
            }

            for (var nFan1 = 0; nFan1 < m_fromCircleDivide * 4; nFan1++)
            {
                vh.AddTriangle(0, nFan1 + 1, nFan1 + 2);
            }

            canvasRenderer.SetMaterial(m_mat, null);
        }
        else
        {
            // The tip cap grows from zero as the finger passes the circle edge, up to
            // m_toCircleRadius.
            toRadius = dragDist - fromRadius;
            if (toRadius > m_toCircleRadius)
            {
                toRadius = m_toCircleRadius;
            }

            var v2Pos1 = new Vector2(dragDist, toRadius);
            var v2Pos2 = new Vector2((dragDist - fromRadius) * m_midPosCoe + fromRadius, toRadius);
            var v2Tem1 = v2Pos2.magnitude;

            // The polar angle of the control point plus acos(r/|P|) marks where a line from the
            // control point touches the circle, so the neck leaves the circle along its tangent.
            // |P| is at least r because the control point's x is at least the radius.
            var angle2 = Mathf.Acos(fromRadius / v2Tem1) + Mathf.Acos(v2Pos2.x / v2Tem1);

            var v2Pos3 = new Vector2(fromRadius * Mathf.Cos(angle2), fromRadius * Mathf.Sin(angle2));

            vh.AddVert(new Vector2(0, 0), Color.white, new Vector2(0.5f, 0.5f));

            var fanStep = Mathf.PI / m_fromCircleDivide;

            float x, y;

            // Builds the rim from 180° down toward the tangent angle, each upper vertex with its
            // mirror below the axis; from the second pair on, two triangles join each pair to the
            // previous one.
            for (var fanAngle = Mathf.PI; fanAngle > angle2; fanAngle -= fanStep)
            {
                x = Mathf.Cos(fanAngle) * (fromRadius);
                y = Mathf.Sin(fanAngle) * (fromRadius);

                vh.AddVert(new Vector2(x, y), Color.white, new Vector2(0f, 0.5f));
                vh.AddVert(new Vector2(x, -y), Color.white, new Vector2(0f, 0.5f));

                var vertCount = vh.currentVertCount;
                if (vertCount > 4)
                {
                    vh.AddTriangle(0, vertCount-4 , vertCount-2);
                    vh.AddTriangle(0, vertCount-1 , vertCount-3);
                }
            }

            var vertCnt = vh.currentVertCount;

            Vector2 p0 = Vector2.zero;
            for (int i = 0; i <= m_bezierDivide; i++)
            {
                p0 = Bezier2(v2Pos3, v2Pos2, v2Pos1, i * 1.0f / m_bezierDivide);

                // Each sample adds an axis vertex plus upper and lower curve points. The axis
                // vertex u falls from 0.5 at the centre to 0 at the tip, while rim vertices use 0.
                vh.AddVert(new Vector2(p0.x, 0f), Color.white, new Vector2(0.5f * (1 - p0.x/(dragDist + toRadius)), 0.5f));
                vh.AddVert(p0, Color.white, new Vector2(0f, 0.5f));
                vh.AddVert(new Vector2(p0.x, -p0.y), Color.white, new Vector2(0f, 0.5f));

                if (i > 0)
                {
                    vh.AddTriangle(vertCnt, vertCnt + 1, vertCnt + 4);
                    vh.AddTriangle(vertCnt, vertCnt + 4, vertCnt + 3);

                    vh.AddTriangle(vertCnt, vertCnt + 5, vertCnt + 2);
                    vh.AddTriangle(vertCnt, vertCnt + 3, vertCnt + 5);

                    vertCnt += 3;
                }
                else
                {
                    // The first sample is joined to the last rim pair through centre vertex 0,
                    // covering the gap up to the tangent point.
                    vh.AddTriangle(0, vertCnt - 2, vertCnt + 1);
                    vh.AddTriangle(0, vertCnt + 1, vertCnt);

                    vh.AddTriangle(0, vertCnt + 2, vertCnt - 1);
                    vh.AddTriangle(0, vertCnt, vertCnt + 2);
                }
            }

            vertCnt = vh.currentVertCount;
            var circleBaseIndex = vh.currentVertCount;
            vh.AddVert(new Vector2(dragDist, 0), Color.white, new Vector2(0.5f * (1 - dragDist / (dragDist + toRadius)), 0.5f));

            fanStep = Mathf.PI / 2f / m_toCircleDivide;
            // A quarter fan from 90° to 0°, mirrored, forms the half-circle tip; its first pair
            // lies at the curve's end point.
            for (var fanAngle = m_toCircleDivide; fanAngle >= 0; fanAngle--)
            {
                var angle = fanStep * fanAngle;
                x = Mathf.Cos(angle) * (toRadius) + dragDist;
                y = Mathf.Sin(angle) * (toRadius);

                vh.AddVert(new Vector2(x, y), Color.white, new Vector2(0f, 0.5f));
                vh.AddVert(new Vector2(x, -y), Color.white, new Vector2(0f, 0.5f));

                if (fanAngle < m_toCircleDivide)
                {
                    vh.AddTriangle(circleBaseIndex, vertCnt + 1, vertCnt + 3);
                    vh.AddTriangle(circleBaseIndex, vertCnt + 4, vertCnt + 2);

                    vertCnt += 2;
                }
            }

            canvasRenderer.SetMaterial(m_mat, null);
        }

    }
    #endregion

    // 0<=t<=1
    // B((1-t)*(1-t)*P0+2t(1-t)*P1+t*t*P2
    Vector2 Bezier2(Vector2 start, Vector2 control, Vector2 end, float t)
    {
        return (1 - t) * (1 - t) * start + 2 * t * (1 - t) * control + t * t * end;
    }
}
