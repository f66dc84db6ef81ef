/*
 * Marks a food requirement. The object hides itself while its kind is 0 or once the requirement is
 * marked satisfied.
 */
using UnityEngine;

public class FoodRequire : MonoBehaviour {
    public int m_foodKind;
    private bool m_satisfied;
    
    void Start () {
    }
    
    void Update () {
        if (m_foodKind == 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void SetFoodRequireKind(int kind)
    {
        m_foodKind = kind;
    }

    /// <summary>
    /// Satisfied hides the object and unsatisfied shows it again.
    /// </summary>
    public void SetSatisfied(bool flag)
    {
        m_satisfied = flag;
        gameObject.SetActive(!flag);
    }
    public bool GetSatisfied()
    {
        return m_satisfied;
    }
    public void SetWrong(bool flag)
    {
    }

}
