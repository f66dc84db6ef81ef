/*
 * One row of DropDownEx. It shows an option's label and sprite, and colours the label with clrSel
 * or clrCom according to isSelected.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropDownItemEx : MonoBehaviour
{
    protected DropDownEx.OptionDataEx m_optData;

    public Color clrSel;
    public Color clrCom;
    public Text m_txtOpt;
    public Image m_imgOpt;

    bool m_isSelected;
    public bool isSelected
    {
        get { return m_isSelected; }
        // Setting the value always recolours the label, even when it is set to the same value
        // again.
        set
        {
            m_isSelected = value;
            if (m_isSelected)
            {
                m_txtOpt.color = clrSel;
            }
            else
            {
                m_txtOpt.color = clrCom;
            }
        }
    }

    public virtual void Init(string strOpt)
    {
        m_txtOpt.text = strOpt;
    }

    public virtual void Init(Sprite spOpt)
    {
        m_imgOpt.sprite = spOpt;
    }

    /// <summary>
    /// This is the overload DropDownEx uses when it builds items. Both m_txtOpt and m_imgOpt must
    /// be assigned.
    /// </summary>
    public virtual void Init(DropDownEx.OptionDataEx optData)
    {
        m_txtOpt.text = optData.m_strOption;
        m_imgOpt.sprite = optData.m_spOption;
    }
}
