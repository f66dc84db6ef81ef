/*
 * Shows the first count sign images and enables the Animator only when every sign is shown. Images
 * past count keep their current state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BreedSignItem : MonoBehaviour
{
    public List<Image> m_listSigns;

    public void SetSignCount(int count)
    {
        for (int i = 0; i < m_listSigns.Count; i++)
        {
            if (i < count)
            {
                m_listSigns[i].gameObject.SetActive(true);
            }
        }

        Animator anim = GetComponent<Animator>();
        anim.enabled = count == m_listSigns.Count;
    }
}
