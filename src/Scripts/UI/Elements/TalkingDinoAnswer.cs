/*
 * Switches an answer button between its selected and unselected looks; SetSelected sets the button
 * sprite, the text colour and the check image's visibility together.
 */
using UnityEngine;
using UnityEngine.UI;
public class TalkingDinoAnswer : MonoBehaviour {

    public Sprite m_btnSelected;
    public Sprite m_btnUnSelected;
    public Image m_imgSelected;
    public Text m_txt;
    public Color m_txtColorSelected;
    public Color m_txtColorUnSelected;

    bool m_selected = false;
	/// <summary>
	/// Needs an Image on this same GameObject for the sprite swap.
	/// </summary>
	public void SetSelected(bool selected)
    {
        m_selected = selected;
        if (m_selected)
        {
            GetComponent<Image>().sprite = m_btnSelected;
            m_txt.color = m_txtColorSelected;
            m_imgSelected.gameObject.SetActive(true);
        } else
        {
            GetComponent<Image>().sprite = m_btnUnSelected;
            m_txt.color = m_txtColorUnSelected;
            m_imgSelected.gameObject.SetActive(false);
        }
    }
}
