/*
 * One unidentified-stone entry. InitUI stores the stone, shows its icon, resets to the unselected
 * background and shows how many the storage holds. The count comes from mapping the stone's config
 * id to an item config of type TalentStoneUnidentified and asking StorageMgr for that item id's
 * count. A click selects the entry and broadcasts SelectStoneItem with this item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Farmland.Data;
using Farmland;
using UnityEngine.EventSystems;
public class UnidentifiedStoneItem : MonoBehaviour, IPointerClickHandler
{
    public Image m_imgIcon;
    public Image m_imgBg;
    public Sprite m_commonBg;
    public Sprite m_selectBg;
    public Text m_txtCnt;
    private bool m_selected;
    private UnidentifiedStoneData m_stoneData;

    public bool Selected { get { return m_selected; } }
    public UnidentifiedStoneData stoneData { get { return m_stoneData; } }

    public void InitUI(UnidentifiedStoneData stoneData)
    {
        m_stoneData = stoneData;

        m_selected = false;
        m_imgIcon.sprite = ResourceCacheMgr.Instance.LoadSprite(m_stoneData.m_cfgData.icon);
        m_imgBg.sprite = Selected ? m_selectBg : m_commonBg;

        // 显示数量
        ItemConfigData itemdata = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.TalentStoneUnidentified, m_stoneData.m_cfgData.id);
        m_txtCnt.text = StorageMgr.Instance.GetItemCount(itemdata.id).ToString();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SetSelect(true);
    }
    
    public void SetSelect(bool sel)
    {
        m_selected = sel;
        m_imgBg.sprite = Selected ? m_selectBg : m_commonBg;
        // The broadcast goes out on every SetSelect call, including deselect.
        MsgMgr.Instance.BroadCast(MsgType.SelectStoneItem, this);
    }
}
