/*
 * One stone entry in the stone list. InitUI stores the stone, shows its icon and resets to the
 * unselected background. A click marks the entry selected and broadcasts SelectStoneItem with this
 * item, so listeners get the item and can read StoneData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Farmland.Data;
using Farmland;
using UnityEngine.EventSystems;

// 仓库中一个天赋石的物体
public class TalentStoneItem : MonoBehaviour, IPointerClickHandler
{
    public Image m_imgIcon;
    public Image m_imgBg;
    public Sprite m_commonBg;
    public Sprite m_selectBg;

    private bool m_selected;
    private TalentStoneData m_stoneData;

    public bool Selected { get { return m_selected; } }
    public TalentStoneData StoneData { get { return m_stoneData; } }
    public void InitUI(TalentStoneData stoneData)
    {
        m_stoneData = stoneData;

        m_selected = false;
        m_imgIcon.sprite = ResourceCacheMgr.Instance.LoadSprite(m_stoneData.m_cfgData.icon);
        m_imgBg.sprite = Selected ? m_selectBg : m_commonBg;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SetSelected(true);
    }

    public void SetSelected(bool sel)
    {
        m_selected = sel;
        m_imgBg.sprite = Selected ? m_selectBg : m_commonBg;
        // The broadcast goes out on deselect too, since SetSelected(false) sends it as well.
        MsgMgr.Instance.BroadCast(MsgType.SelectStoneItem, this);
    }
}
