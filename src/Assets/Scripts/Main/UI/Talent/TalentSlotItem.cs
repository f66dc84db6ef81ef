/*
 * Talent slot views. The base class shows a slot's tag icon and, when a stone is equipped, the
 * stone's icon. TalentSlotItem adds the add and lock markers, hides itself for a null slot, and on
 * click either broadcasts the slot selection or shows an unlock-level tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalentSlotBase : MonoBehaviour
{
    public Image             m_imgTag;
	public Image             m_imgIcon;
    protected TalentSlotData m_slot;

    public TalentSlotData slotData {
        get {
            return m_slot;
        }
    }

    /// <summary>
    /// Needs a non-null slot, because the tag sprite path is built from m_slot.m_tag.
    /// </summary>
    public virtual void Init (TalentSlotData slot) {
        m_slot = slot;
        m_imgTag.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + m_slot.m_tag);
        if (m_slot.stoneData != null) {
            m_imgIcon.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(m_slot.stoneData.m_cfgData.icon);
        }
        m_imgIcon.gameObject.SetActive(m_slot.stoneData != null);
    }

	public virtual void OnBtnClick() {
		
	}
}

public class TalentSlotItem : TalentSlotBase
{
	public GameObject        m_objAdd; 
    public GameObject        m_lock;

    public override void Init(TalentSlotData slot) {
        // A null slot skips base.Init, which would fail on it, and just hides the item.
        if (slot != null) {
            base.Init(slot); 
            m_objAdd.SetActive(m_slot.stoneData == null);
            m_lock.SetActive(!slot.m_bUnlock);
        }
        gameObject.SetActive(slot != null);
    }

	public override void OnBtnClick() {
        // An unlocked slot broadcasts SelectTalentSlot with its data. A locked one shows a tip
        // text with the slot's unlock level.
        if (m_slot.m_bUnlock)
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.SelectTalentSlot, m_slot);
        else
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0020"), m_slot.m_unlockLevel));
	}
}
