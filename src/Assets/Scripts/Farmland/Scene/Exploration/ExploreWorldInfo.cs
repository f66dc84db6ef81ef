/*
 * Inspector-set data component that holds a world's id and whether it is unlocked.
 */
using UnityEngine;

public class ExploreWorldInfo : MonoBehaviour
{
    public bool m_isUnlocked;
    public int m_id;
}
