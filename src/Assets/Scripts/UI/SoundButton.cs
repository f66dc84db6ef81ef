/*
 * Plays m_soundType each time the Button on the same GameObject is clicked. The listener is added
 * in Start and removed in OnDestroy; without a Button it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

//按钮添加该组件使得点击时，播放相关点击音效
public class SoundButton : MonoBehaviour
{
    Button m_btn;
    public SoundType m_soundType = SoundType.ClickCommonButton;
    void Start()
    {
        m_btn = GetComponent<Button>();
        if (m_btn != null)
        {
            m_btn.onClick.AddListener(PlayClickButtonSound);
        }
    }

    public void PlayClickButtonSound()
    {
        SoundMgr.instace.PlaySound(m_soundType);
    }

    void OnDestroy()
    {
        if (m_btn != null)
        {
            m_btn.onClick.RemoveListener(PlayClickButtonSound);
        }
    }
}
