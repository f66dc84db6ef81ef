/*
 * Shows an outline renderer while a Player collider is inside this object's trigger. The outline
 * is green if the dinosaur's Strength is at least m_strength, and red otherwise.
 */
using UnityEngine;

public class InteractiveObj : MonoBehaviour
{
    public Renderer m_outline;
    public int m_strength;

    private Color m_green = new Color32(81, 246, 48, 255);
    private Color m_red = new Color32(255, 39, 39, 255);
    
    void Start()
    {
        
    }

    void SetOutlineColor()
    {
        if(m_strength <= ExploreMgr.Instance.DinoCtrller.Strength)
        {
            m_outline.material.color = m_green;
        }
        else
        {
            m_outline.material.color = m_red;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if(!col.CompareTag("Player"))
        {
            return;
        }

        if(!m_outline.gameObject.activeSelf)
        {
            m_outline.gameObject.SetActive(true);

            // The colour is chosen only when the outline is shown, so a change in Strength while
            // the player is inside is not reflected.
            SetOutlineColor();
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (!col.CompareTag("Player"))
        {
            return;
        }

        if (m_outline.gameObject.activeSelf)
        {
            m_outline.gameObject.SetActive(false);

        }
    }
}
