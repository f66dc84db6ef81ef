/*
 * Fills the Text on the same object once in Start with the string LocalizationMgr returns for
 * m_strKey, unless m_staticText is false.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizationText : MonoBehaviour
{
    public string m_strKey;

    private Text m_text;

    public bool m_staticText = true;
    private void Start()
    {
        m_text = GetComponent<Text>();
        if (m_staticText == true)
        {
            m_text.text = LocalizationMgr.Instance.GetString(m_strKey);
        }
    }

}
