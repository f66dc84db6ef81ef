/*
 * A gift button that switches between the enabled and disabled sprites, with its Animator running
 * only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland;

public class btnGift : MonoBehaviour
{
    public Sprite m_giftDisable;
    public Sprite m_giftEnable;
    // Use this for initialization
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Needs an Image and an Animator on the same object, and looks both up on each call.
    /// </summary>
    public void SetState(bool state)
    {
        if (state)
        {
            GetComponent<Image>().sprite = m_giftEnable;
            GetComponent<Animator>().enabled =true;
        }
        else
        {
            GetComponent<Image>().sprite = m_giftDisable;
            GetComponent<Animator>().enabled = false;
        }
    }
}
