/*
 * Counts feed actions on the dino in the stable up to m_totalCnt, and plays feeding animations
 * while feeding goes on and a happy animation once the total is reached.
 */
using UnityEngine;

public class FeedDinoCtrller : MonoBehaviour
{
    private int m_curFeedCnt;
    private int m_cacheCnt;
    private AnimCtrl m_dinoAnimCtrl;
    private bool m_isFeeding;
    public int m_totalCnt;

    void Start()
    {
        m_dinoAnimCtrl = GetComponent<AnimCtrl>();

        m_dinoAnimCtrl.SetAnimatorTrigger("feed_idle");
        // The whole dino hierarchy is moved to the Dino_Home layer, which is what the click check
        // in Update looks for.
        Utility.ChangeChildrenLayers(m_dinoAnimCtrl.gameObject, LayerMask.NameToLayer("Dino_Home"));
    }

    /// <summary>
    /// While m_isFeeding is set, FeedDino does not fire the feed trigger again.
    /// </summary>
    public void FeedAnimStart()
    {
        m_cacheCnt = 0;
        m_isFeeding = true;
        m_dinoAnimCtrl.SetAnimatorParam("feedCombo?", false);
    }

    public void FeedAnimEnd()
    {
        m_isFeeding = false;
        if (m_curFeedCnt >= m_totalCnt)
        {
            m_dinoAnimCtrl.SetAnimatorTrigger("happy");
        }
    }

    /// <summary>
    /// With m_totalCnt 3, the first three calls raise the count to 3 and set the combo flag. A
    /// fourth call triggers "happy" instead.
    /// </summary>
    public void FeedDino()
    {
        if (!m_isFeeding)
        {
            m_dinoAnimCtrl.SetAnimatorTrigger("feed");
        }
        if (m_curFeedCnt < m_totalCnt)
        {
            m_cacheCnt++;
            m_curFeedCnt++;
            bool canDrops = (m_cacheCnt > 0);
            m_dinoAnimCtrl.SetAnimatorParam("feedCombo?", canDrops);
        }
        else
        {
            m_dinoAnimCtrl.SetAnimatorTrigger("happy");
        }
    }

    /// <summary>
    /// A left click or tap whose ray hits any collider on the Dino_Home layer plays the touch
    /// reaction.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit rch;
            if (Physics.Raycast(ray, out rch))
            {
                if (rch.collider.gameObject.layer == LayerMask.NameToLayer("Dino_Home"))
                {
                    m_dinoAnimCtrl.SetAnimatorTrigger("feed_touch");
                }
            }
        }
    }
}
