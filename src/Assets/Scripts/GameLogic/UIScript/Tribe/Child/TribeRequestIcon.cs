/*
 * Drives one selectable icon in the request form. Init dims a locked icon to 35% alpha and gives a
 * click handler only to an unlocked one. On a click, the icon clears the highlight of the current
 * TribeRequestUI.requestIcon, makes itself current, broadcasts OnRequestChange with its id and
 * layout, and shows its "Image" child as its highlight.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class TribeRequestIcon : MonoBehaviour
{// 三个图标 资源图标 点击切换不同图标
    private GameObject m_select;
    private int m_id;

    public int Id
    {
        get
        {
            return m_id;
        }
        set
        {
            m_id = value;
        }
    }

    public void Init(int id, bool unlock)
    {
        Id = id;
        m_select = transform.Find("Image").gameObject;
        Image image = transform.GetComponent<Image>();
        Button btn = transform.GetComponent<Button>();
        // Listeners are cleared first, so calling Init again does not stack click handlers or
        // leave a locked icon clickable.
        btn.onClick.RemoveAllListeners();
        if (unlock)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1f);
            btn.onClick.AddListener(OnIconClick);
        }
        else
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0.35f);
        }
    }

    private void OnIconClick()
    {
        if (TribeRequestUI.RequestItemId == m_id)
        {
            return;
        }
        // The previous icon is cleared only when some item is already selected, that is when
        // RequestItemId is not zero.
        if (TribeRequestUI.RequestItemId != 0)
        {
            TribeRequestUI.requestIcon.SetSelect(false);
        }
        TribeRequestUI.requestIcon = this;
        MsgMgr.Instance.BroadCast(MsgType.OnRequestChange, m_id, transform.parent, transform.GetComponent<RectTransform>());
        SetSelect(true);
    }

    public void SetSelect(bool select)
    {// 点击选择需要的资源图标，
        // Finds the highlight child when needed, so this works even if Init has not run.
        if (m_select == null)
        {
            m_select = transform.Find("Image").gameObject;
        }
        m_select.SetActive(select);
    }
}
