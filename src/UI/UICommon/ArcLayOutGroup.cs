/*
 * Lays out this object's children on an arc and lets the player pick one by dragging or clicking.
 * The pick is kept in m_selectIndex and reported through m_arcValueChange. InitUI caches the
 * children, places them on a circle of m_radius and records the m_center z rotation that belongs
 * to each. After that, Update eases m_center toward the selected rotation unless a drag is
 * running, and scales and fades children by their index distance from the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ArcLayOutGroup : MonoBehaviour,IBeginDragHandler,IDragHandler,IEndDragHandler {

    public delegate void OnArcValueChange( int index );
    public OnArcValueChange m_arcValueChange;
    public RectTransform m_center;

    public float m_minAngle;
    public float m_maxAngle;
    public float m_radius;
    public float m_scaleParam;
    public float m_alphaParam;
    public float m_scaleDamping;
    public float m_damping;

    public int m_selectIndex = 0;
    bool m_isDraging = false;
    bool m_initFlag = false;
    Vector2 m_startPos;
    float m_startRotation;
    /// <summary>
    /// Target z rotation of m_center for each child, filled by InitUI; index 0 holds the largest
    /// value and the last index the smallest.
    /// </summary>
    public List<float> m_listRotation = new List<float>();
    List<Transform> m_childrens = new List<Transform>();

    public int SelectIndex
    {
        get
        {
            return m_selectIndex;
        }
        set
        {
            // Only a changed index below childCount is stored, and only then does the callback
            // fire.
            if( value != m_selectIndex && value < this.transform.childCount )
            {
                m_selectIndex = value;
                if ( m_arcValueChange != null )
                {
                    m_arcValueChange( m_selectIndex );
                }
            }
        }
    }

    public bool initFlag
    {
        get
        {
            return m_initFlag;
        }
    }

    public void InitUI()
    {
        m_initFlag = false;
        m_childrens.Clear();
        m_listRotation.Clear();
        int count = this.transform.childCount;
        if ( count == 0 )
        {
            return;
        }
        // With 5 children and m_minAngle 20, center is 2 and the rotations are 40, 20, 0, -20,
        // -40. Child 2 sits at -90 degrees, straight below the origin at (0, -radius), and child 0
        // sits at -130 degrees.
        int center = count / 2;
        for ( int i = 0; i < count; ++i )
        {
            m_childrens.Add( this.transform.GetChild( i ) );
            m_listRotation.Add( m_minAngle * (center - i) );
        }
        for ( int i = 0; i < count; ++i )
        {
            float angle = m_minAngle * (i - center) - 90.0f;
            angle *= Mathf.Deg2Rad;
            Vector3 pos = Vector3.zero;
            pos.x = m_radius * Mathf.Cos( angle );
            pos.y = m_radius * Mathf.Sin( angle );
            m_childrens[i].localPosition = pos;
        }
        m_initFlag = true;
    }

    void _updateScale()
    {
        for ( int i = 0; i < m_childrens.Count; ++ i )
        {
            // Scale drops by m_scaleParam for each index step from the selection, and the change
            // is eased by Lerp; a negative result becomes a tiny positive value rather than zero.
            int dis = Mathf.Abs(m_selectIndex - i);
            float tempval = 1.0f - dis * m_scaleParam;
            if ( tempval < 0 )
            {
                tempval = 0.00001f;
            }
            Vector3 scale = Vector3.one * tempval;
            m_childrens[i].localScale = Vector3.Lerp(m_childrens[i].localScale, scale, Time.deltaTime * m_scaleDamping);
        }
    }

    void _updateAlpha()
    {
        for ( int i = 0; i < m_childrens.Count; ++ i )
        {
            int dis = Mathf.Abs(m_selectIndex - i);
            float tempval = 1.0f - dis * m_alphaParam;
            if ( tempval < 0 )
            {
                tempval = 0.001f;
            }
            // Alpha is set at once, without easing, on every Graphic under the child, the child's
            // own included.
            var imgs = m_childrens[i].GetComponentsInChildren<Graphic>();
            if ( imgs != null )
            {
                for ( int j = 0; j < imgs.Length; ++j )
                {
                    var tempColor = imgs[j].color;
                    tempColor.a = tempval;
                    imgs[j].color = tempColor;
                }
            }
        }
    }

    void _updatePos()
    {
        Vector3 rot = m_center.localEulerAngles;
        // localEulerAngles reports 0 to 360, so values above 180 are shifted into -180..180 to
        // match the signed entries in m_listRotation before easing.
        if ( rot.z > 180.0f )
        {
            rot.z -= 360.0f;
        }
        rot.z = Mathf.Lerp( rot.z, m_listRotation[m_selectIndex], Time.deltaTime * m_damping );
        m_center.localEulerAngles = rot;

        // Each child's world rotation is reset to zero after m_center turns, so the items stay
        // upright.
        for ( int i = 0; i < m_childrens.Count; ++ i )
        {
            m_childrens[i].eulerAngles = Vector3.zero;
        }
    }
	
	// Update is called once per frame
	void Update () {
		if ( m_initFlag == false )
        {
            return;
        }

        // While a drag is running, OnDrag sets m_center's rotation itself, so easing is skipped;
        // scale and alpha still update.
        if ( m_isDraging == false )
        {
            _updatePos();
        }

        _updateScale();
        _updateAlpha();
    }

    void _updateSelectIndex()
    {
        // Nearest-rotation search; on a tie the lower index wins, because only a strictly smaller
        // distance replaces the best one.
        float minAngle = float.MaxValue;
        int minIndex = 0;
        for ( int i = 0; i < m_listRotation.Count; ++ i )
        {
            float angle = m_center.localEulerAngles.z;
            if ( angle > 180.0f )
            {
                angle -= 360.0f;
            }
            float dis = Mathf.Abs(angle - m_listRotation[i]);
            if ( dis < minAngle )
            {
                minAngle = dis;
                minIndex = i;
            }
        }
        if ( minIndex != m_selectIndex )
        {
            m_selectIndex = minIndex;
            if ( m_arcValueChange != null )
            {
                m_arcValueChange( m_selectIndex );
            }
        }
    }

    public void OnBeginDrag( PointerEventData eventData )
    {
        m_isDraging = true;
        m_startPos = eventData.position - m_center.anchoredPosition;
        m_startRotation = m_center.localEulerAngles.z;
    }

    public void OnDrag( PointerEventData eventData )
    {
        if ( m_isDraging == false )
        {
            return;
        }
        Vector2 currentPos = eventData.position - m_center.anchoredPosition;
        // Vector3.Angle is unsigned (0 to 180), so the sign comes from whether the pointer moved
        // right or left of where the drag began.
        float angle = Vector3.Angle(m_startPos, currentPos);
        float symbol = 1.0f;
        if ( Vector2.Dot(currentPos - m_startPos, Vector2.right) < 0 )
        {
            symbol = -1.0f;
        }

        Vector3 center = m_center.localEulerAngles;
        center.z = m_startRotation + angle * symbol;
        if ( center.z > 180.0f )
        {
            center.z -= 360.0f;
        }
        // The rotation is clamped to half a step beyond the first and last child; with rotations
        // 40..-40 and a step of 20, that range is -50..50.
        if ( center.z < m_listRotation[m_listRotation.Count - 1] - m_minAngle * 0.5f )
        {
            center.z = m_listRotation[m_listRotation.Count - 1] - m_minAngle * 0.5f;
        }
        if ( center.z > m_listRotation[0] + m_minAngle * 0.5f )
        {
            center.z = m_listRotation[0] + m_minAngle * 0.5f;
        }
        m_center.localEulerAngles = center;
        for ( int i = 0; i < m_childrens.Count; ++ i )
        {
            m_childrens[i].eulerAngles = Vector3.zero;
        }
        _updateSelectIndex();
    }

    public void OnEndDrag( PointerEventData eventData )
    {
        m_isDraging = false;
    }

    public void OnClickItem( GameObject itemObj )
    {
        if ( itemObj == null )
        {
            return;
        }
        // The item must be one of the children cached by InitUI, and its position in that list
        // becomes the new selection.
        int index = m_childrens.IndexOf( itemObj.transform );
        SelectIndex = index;
    }
}
