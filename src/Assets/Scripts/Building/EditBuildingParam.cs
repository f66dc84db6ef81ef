/*
 * Copies the attached building's level into an inspector-visible field once, at Start; the field
 * is not updated afterwards.
 */
using UnityEngine;

public class EditBuildingParam : MonoBehaviour
{

    public int m_level;
    Farmland.Build m_build;
    // Use this for initialization
    void Start()
    {
        m_build = this.GetComponent<Farmland.Build>();
        if (m_build != null)
        {
            m_level = m_build.buildData.m_rtData.m_level;
        }
    }
}
