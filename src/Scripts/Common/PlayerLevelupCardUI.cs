/*
 * One card view for the player level-up sequence. Open fills its texts, colours and three sprites
 * from PlayerLevelupCardData and shows the card, and ResetPos moves it to x 1080 and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevelupCardUI : MonoBehaviour
{
    public Text m_txtTitle;
    public Text m_txtName;
    public Text m_txtDesc;
    public Image m_imgIcon;
    public Image m_imgTip;
    public Image m_imgBg;
    private RectTransform m_rtTrans;

    public void Open(PlayerLevelupCardData lvupData)
    {
        m_txtTitle.text = lvupData.title;
        // Colours are stored as 0-255 components, so 255,128,0 becomes 1, about 0.5 and 0, with
        // alpha 1.
        m_txtTitle.color = new Color(lvupData.titleColor[0] / 255f, lvupData.titleColor[1] / 255f, lvupData.titleColor[2] / 255f);
        Color contentColor = new Color(lvupData.contentColor[0] / 255f, lvupData.contentColor[1] / 255f, lvupData.contentColor[2] / 255f);
        m_txtName.text = lvupData.name;
        m_txtName.color = contentColor;
        m_txtDesc.text = lvupData.desc;
        m_txtDesc.color = contentColor;
        m_imgIcon.sprite = ResourceCacheMgr.Instance.LoadSprite(lvupData.icon);
        m_imgTip.sprite = ResourceCacheMgr.Instance.LoadSprite(lvupData.tipIcon);
        m_imgBg.sprite = ResourceCacheMgr.Instance.LoadSprite(lvupData.background);
        // Sizes the background to its sprite's pixel size.
        m_imgBg.SetNativeSize();
        this.gameObject.SetActive(true);
    }

    public void ResetPos()
    {
        // The RectTransform is fetched on the first reset and cached.
        if (null == m_rtTrans)
        {
            m_rtTrans = GetComponent<RectTransform>();
        }
        Vector2 tmpPos = m_rtTrans.anchoredPosition;
        // Only x moves; y keeps its value.
        tmpPos.x = 1080;
        m_rtTrans.anchoredPosition = tmpPos;
        this.gameObject.SetActive(false);
    }
}
