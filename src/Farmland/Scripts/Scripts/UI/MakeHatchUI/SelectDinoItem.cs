/*
 * A selectable dinosaur slot. InitUI binds a DinosaurData, clears the selection, loads the icon
 * and sets every child Image to half alpha when inactive or full alpha when active. SetSelect
 * swaps the frame sprite and is ignored until data is bound.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectDinoItem : MonoBehaviour
{
    public Sprite m_spSelected;
    public Sprite m_spUnSelected;
    public Image m_imgFrame;
    public Image m_imgDinoIcon;

    protected DinosaurData m_dinoData;

    private bool m_isSelect;
    protected bool m_active;

    public DinosaurData DinoData
    {
        get { return m_dinoData; }
    }

    public bool Selected
    {
        get { return m_isSelect; }
    }

    public bool Active
    {
        get { return m_active; }
    }

    public virtual void InitUI(DinosaurData dinoData, bool active)
    {
        m_dinoData = dinoData;
        // Called after m_dinoData is assigned, so the null guard in SetSelect passes for any
        // non-null data.
        SetSelect(false);
        
        m_active = active;
        m_imgDinoIcon.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(dinoData.Icon);
        m_imgDinoIcon.gameObject.SetActive(true);

        // Passing true includes inactive children, and the search also covers an Image on this
        // object itself.
        Image[] images = GetComponentsInChildren<Image>(true);
        for(int i=0;i<images.Length;i++)
        {
            Color c = images[i].color;
            c.a = active ? 1 : 0.5f;
            images[i].color = c;
        }
    }

    public void SetSelect(bool isSelect)
    {
        // When no data is bound, the selection flag and frame are left unchanged.
        if (m_dinoData == null)
            return;
        m_isSelect = isSelect;
        m_imgFrame.sprite = m_isSelect ? m_spSelected : m_spUnSelected;
    }
}
