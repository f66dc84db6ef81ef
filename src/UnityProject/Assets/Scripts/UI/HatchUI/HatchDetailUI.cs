/*
 * Works as a simple popup that shows a title and text when opened and hides itself on OK.
 */
using UnityEngine;
using UnityEngine.UI;

public class HatchDetailUI : MonoBehaviour
{
    public Text m_txtTitle;
    public Text m_txtContent;

    public void OpenUI(string strTitle, string strContent)
    {
        m_txtTitle.text = strTitle;
        m_txtContent.text = strContent;
        gameObject.SetActive(true);
    }

    public void OnBtnOK()
    {
        gameObject.SetActive(false);
    }
}
