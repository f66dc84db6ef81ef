/*
 * One slot in an animal picker. InitUI shows a dinosaur's icon and level, tints it when the animal
 * is not free and labels too-low levels or breeding. OnClick passes the slot back through the
 * callback only when it holds a free animal.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectAnimalItem : MonoBehaviour
{
    public delegate void OnClickAnimalItem(SelectAnimalItem rtData);

    public Image m_imgAnimal;
    public Text m_level;
    public Color m_clrDisable;
    public Text m_txtStatus;

    private bool m_enable = false;
    public DinosaurData animalData
    {
        get { return m_animal; }
    }
    private DinosaurData m_animal;
    private OnClickAnimalItem m_click;

    public void InitUI(DinosaurData animalData, int minLevel, OnClickAnimalItem callback)
    {
        m_animal = animalData;
        m_click = callback;

        // With no animal, the data and callback are stored but nothing visual changes, and OnClick
        // ignores clicks.
        if (m_animal == null) return;

        // Only a Free status enables the slot; any other status is tinted with m_clrDisable and
        // cannot be clicked.
        m_enable =  animalData.m_rtData.m_animalStatus == Farmland.Data.AnimalStatus.Free;
        m_imgAnimal.sprite = ResourceCacheMgr.Instance.LoadSprite(m_animal.Icon);
        m_imgAnimal.color = m_enable ? Color.white : m_clrDisable;
        m_imgAnimal.gameObject.SetActive(true);

        m_level.text = animalData.m_rtData.m_level.ToString();
        m_level.transform.parent.gameObject.SetActive(true);

        // A free animal under minLevel is labelled but stays enabled. Example: minLevel 5 and
        // level 3 shows "Wrong Level" and the slot can still be clicked.
        if (m_enable && m_animal.m_rtData.m_level < minLevel)
        {
            m_txtStatus.text = "Wrong Level";
            m_txtStatus.transform.parent.gameObject.SetActive(true);
        }
        else if(m_animal.m_rtData.m_animalStatus == Farmland.Data.AnimalStatus.Breeding)
        {
            m_txtStatus.text = "In Breeding";
            m_txtStatus.transform.parent.gameObject.SetActive(true);
        }
    }

    public void SetShow(bool show)
    {
        if (gameObject.activeSelf == show) return;

        gameObject.SetActive(show);
    }

    public void OnClick(UnityEngine.EventSystems.BaseEventData eventData)
    {
        if (m_animal == null) return;
        if (m_enable == false) return;
        if (m_click != null)
        {
            // The callback gets the slot itself; the animal is read back through animalData.
            m_click(this);
        }
    }
}
