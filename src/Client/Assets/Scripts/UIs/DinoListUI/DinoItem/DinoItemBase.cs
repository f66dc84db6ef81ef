/*
 * Shows one dinosaur as a selectable list cell. Awake caches the child widgets, then InitUI fills
 * them from a DinosaurData, builds the talent slots and runs the overridable SetItemActiveValue.
 * The cell is dimmed to half alpha when that rule sets it inactive. Clicking an active, unselected
 * cell makes it DinoListDataMgr's current item, selects it and broadcasts DinoListClickDinoItem.
 * Talent slot clicks select the cell first and only report a stone once the cell is selected.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Farmland.Data;


public class DinoItemBase : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Assigned only in InitUI, so the active rule and InitTalent must not run before it.
    /// </summary>
    protected DinosaurData m_dinoData;
    protected bool m_selected;
    /// <summary>
    /// Stays false until InitUI finishes, and OnPointerClick ignores clicks while it is false.
    /// </summary>
    protected bool m_active = false;

    protected GameObject m_imgSelect;
    protected GameObject m_imgUnSelect;

    protected Image m_imgRarity;
    protected Image m_imgDino;

    protected Text m_txtName;
    protected Text m_txtLevel;

    protected Image m_imgGender;
    protected Text m_txtBag;

    protected Transform m_talent;
    protected Animator m_animator;

    public DinosaurData DinoData { get { return m_dinoData; } }

    public bool Selected { get { return m_selected; } }
    public bool active { get { return m_active; } }

    protected virtual void Awake()
    {
        Init();
    }


    /// <summary>
    /// Every path except the Animator must exist under root in the prefab, or Find returns null and
    /// the next member access throws. The Animator is optional, and SetSelect checks it for null.
    /// </summary>
    protected virtual void Init()
    {
        m_imgSelect = transform.Find("root/imgSelect").gameObject;
        m_imgUnSelect = transform.Find("root/imgUnSelect").gameObject;

        m_imgRarity = transform.Find("root/imgRarity").gameObject.GetComponent<Image>();
        m_imgDino = transform.Find("root/imgDino").GetComponent<Image>();

        m_txtName = transform.Find("root/txtName").GetComponent<Text>();
        m_txtLevel = transform.Find("root/txtLevel").GetComponent<Text>();
        m_imgGender = transform.Find("root/imgGender").GetComponent<Image>();

        m_txtBag = transform.Find("root/bag/txtBag").GetComponent<Text>();

        m_talent = transform.Find("root/talent");
        m_animator = this.GetComponent<Animator>();
    }


    /// <summary>
    /// Needs Init to have run first. The rarity and gender enum names are appended to the texture
    /// paths, so the sprite names must match the enum member names.
    /// </summary>
    public virtual void InitUI(DinosaurData dinoData)
    {
        m_dinoData = dinoData;

        AnimalRarity rarity = (AnimalRarity)m_dinoData.m_cfgData.rarity;
        m_imgRarity.sprite = ResourceCacheMgr.Instance.LoadSprite("UI/Texture/DinoList/" + rarity);

        m_imgDino.sprite = ResourceCacheMgr.Instance.LoadSprite(m_dinoData.Icon);

        m_txtLevel.text = m_dinoData.m_rtData.m_level.ToString();
        m_txtName.text = m_dinoData.m_cfgData.name;
        Gender gender = (Gender)m_dinoData.m_cfgData.gender;
        m_imgGender.sprite = ResourceCacheMgr.Instance.LoadSprite("UI/Texture/" + gender);

        m_txtBag.text = m_dinoData.load.ToString();

        InitTalent();

        // Runs last so the active rule sees the new data and the dimming covers the widgets just
        // filled.
        UpdateActive();
    }


    private void UpdateActive()
    {
        SetItemActiveValue();
        UpdateItemActiveUI();
    }


    protected virtual void SetItemActiveValue()
    {
        // Default rule: every dinosaur can be picked.
        m_active = true;
    }


    protected virtual void UpdateItemActiveUI()
    {
        // Full opacity when active and 0.5 otherwise, applied to the children.
        float alpha = 1.0f;
        if(!m_active)
        {
            alpha = 0.5f;
        }
        Utility.SetChildrenColorAlpha(this.gameObject, alpha);
    }


    /// <summary>
    /// Shows one talent child per config tag and hides the rest. With 3 children and 2 tags,
    /// children 0 and 1 show and child 2 hides. Each shown slot gets the first runtime slot with a
    /// matching tag, or null when none matches or the runtime list is null or empty.
    /// </summary>
    protected virtual void InitTalent()
    {
        m_talent.gameObject.SetActive(true);
        for (int i = 0; i < m_talent.childCount; i++)
        {
            Transform item = m_talent.GetChild(i);
            item.gameObject.SetActive(i < m_dinoData.m_cfgData.tag.Count);
            if (i < m_dinoData.m_cfgData.tag.Count)
            {
                var slot = item.GetComponent<DinoTalentSlotItem>();

                TalentSlotData slotData = null;
                if (m_dinoData.m_rtData.m_talentSlot != null && m_dinoData.m_rtData.m_talentSlot.Count > 0)
                {
                    for (int j = 0; j < m_dinoData.m_rtData.m_talentSlot.Count; j++)
                    {
                        if (m_dinoData.m_cfgData.tag[i] == (int)m_dinoData.m_rtData.m_talentSlot[j].m_tag)
                        {
                            slotData = m_dinoData.m_rtData.m_talentSlot[j];
                            break;
                        }
                    }
                }

                slot.InitUI((DinoTag)m_dinoData.m_cfgData.tag[i], slotData, OnClickTalentStoneItem);
            }
        }
    }


    /// <summary>
    /// On an unselected cell, a slot click only selects the cell. Once the cell is selected, a slot
    /// holding a stone broadcasts its transform and stone, and an empty slot does nothing.
    /// </summary>
    protected virtual void OnClickTalentStoneItem(DinoTalentSlotItem slotItem)
    {
        if (!m_selected)
        {
            OnPointerClick(null);
        }
        else
        {
            if (slotItem.stoneData != null)
            {
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.DinoListClickStone, new object[] { slotItem.transform, slotItem.stoneData });
            }
        }
    }


    /// <summary>
    /// A null argument selects the cell from code without a pointer event. Nothing here clears a
    /// selection.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData pointData)
    {
        if (m_active)
        {
            if (!m_selected)
            {
                Singleton<DinoListDataMgr>.Instance.CurrentDinoItem = this;
                SetSelect(true);
                Singleton<MsgMgr>.Instance.BroadCast(MsgType.DinoListClickDinoItem, new object[] { m_dinoData });
            }
        }
    }


    /// <summary>
    /// Returns early when the value is unchanged, so the widgets and the animator bool change only
    /// on a real switch.
    /// </summary>
    public void SetSelect(bool sel)
    {
        if (m_selected == sel)
        {
            return;
        }
        m_selected = sel;
        m_imgSelect.SetActive(m_selected);
        m_imgUnSelect.SetActive(!m_selected);
        if (m_animator != null)
        {
            m_animator.SetBool("select?", m_selected);
        }
    }
}
