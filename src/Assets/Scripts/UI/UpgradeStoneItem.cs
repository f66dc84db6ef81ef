/*
 * One stone entry in the upgrade screen. Init stores the stone and the UpgradeStoneUI that owns
 * it, shows its icon, tag icon and level, and hides the selection mark. A click does not change
 * selection here; it passes the item to UpgradeStoneUI.OnClickStoneItem.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
using UnityEngine.EventSystems;
public class UpgradeStoneItem : MonoBehaviour, IPointerClickHandler
{
    public Image m_imgIcon;
    public Image m_imgTag;
    public Text m_txtLevel;
    public GameObject m_objSelected;

    private TalentStoneData m_stoneData;
    private bool m_selected;

    private UpgradeStoneUI m_upgradeStoneUI;

    public TalentStoneData stoneData { get { return m_stoneData; } }
    
    /// <summary>
    /// The setter keeps the mark object's visibility in step with the flag, unlike Init, which sets
    /// both directly.
    /// </summary>
    public bool IsSelected
    {
        get { return m_selected; }
        set
        {
            m_selected = value;
            m_objSelected.SetActive(m_selected);
        }
    }

    public void Init(TalentStoneData stoneData,UpgradeStoneUI upgradeUI)
    {
        m_stoneData = stoneData;
        m_upgradeStoneUI = upgradeUI;
        m_imgIcon.sprite = ResourceCacheMgr.Instance.LoadSprite(stoneData.m_cfgData.icon);
        DinoTag tag = (DinoTag)stoneData.m_cfgData.tag;
        m_imgTag.sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + tag);
        m_txtLevel.text = stoneData.m_cfgData.level.ToString();
        m_selected = false;
        m_objSelected.SetActive(m_selected);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        m_upgradeStoneUI.OnClickStoneItem(this);
    }
}
