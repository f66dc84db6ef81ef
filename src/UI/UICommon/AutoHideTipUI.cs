/*
 * Shows a tip text that pops in, stays for m_showTime seconds, then shrinks and fades out. SetShow
 * sets the starting scale and marks an animation. Update eases the scale and the background alpha
 * toward their targets, copies that alpha to the text, and deactivates the object when a hide
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoHideTipUI : MonoBehaviour {
    public Text m_txtContent;

    public float m_showTime = 3.0f;
    public float m_animSpeed;
    bool m_isAnimPlaying = false;
    bool m_show = false;

    RectTransform m_rtTrans;
    Image m_imgBg;

    public bool IsShow
    {
        get
        {
            return m_show;
        }
    }

    public RectTransform rtTrans
    {
        get
        {
            if ( m_rtTrans == null )
            {
                m_rtTrans = GetComponent<RectTransform>();
            }
            return m_rtTrans;
        }
    }

    public Image imgBg
    {
        get
        {
            if ( m_imgBg == null )
            {
                m_imgBg = GetComponent<Image>();
            }
            return m_imgBg;
        }
    }
	
    public void Open( string strContent )
    {
        m_txtContent.text = strContent;
        SetShow( true );
        // Cancelling first makes a repeated Open restart the timer instead of leaving an earlier
        // hide pending. Invoke finds the method by this name string, so renaming AutoHide means
        // changing the string too.
        CancelInvoke("AutoHide");
        Invoke( "AutoHide", m_showTime );
    }

    void AutoHide()
    {
        m_show = true;
        SetShow( false );
    }

    public void SetShow( bool show )
    {
        m_show = show;
        m_isAnimPlaying = true;
        if ( m_show )
        {
            rtTrans.localScale = Vector3.zero;
        }
        else
        {
            rtTrans.localScale = Vector3.one;
        }

        if ( m_show )
        {
            this.gameObject.SetActive( true );
        }
    }

    void Update()
    {
        if ( m_isAnimPlaying )
        {
            Vector3 targetScale = Vector3.zero;
            float targetAlpha = 0.0f;
            if ( m_show )
            {
                targetScale = Vector3.one;
                targetAlpha = 1.0f;
            }

            Color bgColor = imgBg.color;
            Color textColor = m_txtContent.color;

            rtTrans.localScale = Vector3.Lerp( rtTrans.localScale, targetScale, Time.deltaTime * m_animSpeed );
            float alpha = bgColor.a;
            alpha = Mathf.Lerp( alpha, targetAlpha, Time.deltaTime * m_animSpeed );
            bgColor.a = alpha;
            textColor.a = alpha;
            imgBg.color = bgColor;
            m_txtContent.color = textColor;
            // The animation ends once the x scale is within 0.01 of its target; alpha is then
            // snapped to its target as well, whatever its current value.
            if ( Mathf.Abs( targetScale.x - rtTrans.localScale.x ) < 0.01f )
            {
                rtTrans.localScale = targetScale;
                bgColor.a = targetAlpha;
                textColor.a = targetAlpha;
                imgBg.color = bgColor;
                m_txtContent.color = textColor;
                m_isAnimPlaying = false;
                if ( m_show == false )
                {
                    this.gameObject.SetActive( false );
                }
            }
        }
    }
}
