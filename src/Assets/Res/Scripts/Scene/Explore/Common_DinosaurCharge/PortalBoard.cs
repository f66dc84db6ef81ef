using System.Collections;
using UnityEngine;

/// <summary>
/// Exit portal of an explore map (the object tagged "PortalBoard", with a trigger collider; GOISys takes the map's
/// exit cell and the compass its arrow from it). When the player's dinosaur (tag "Player", its body collider) stands in
/// it and can act, it stops, takes the teleporting_exit state (the "finish" jump), gathers the map's portal reward (if any), and
/// after the jump the level is left: ExploreMgr.OnPortalActive loads the next map or finishes the exploration.
/// </summary>
public class PortalBoard : MonoBehaviour
{
    public float m_exitTime = 1.5f;     // length of the dinosaur's "finish" jump

    bool m_activated;

    void OnTriggerStay(Collider col)
    {
        if (m_activated || col.isTrigger || !col.CompareTag("Player"))
            return;
        if (SingletonMonoBehaviour<Core>.Instance.IsLoading)
            return;

        DinosaurControl.DinosaurCtrl dino = ExploreMgr.Instance.DinoCtrller;
        if (dino == null || dino.IsUnavailable())
            return;
        if (!dino.RequestStateChange(DinosaurControl.DinosaurCtrl.State.teleporting_exit, true, false))
            return;

        m_activated = true;
        dino.StopMoving();
        StartCoroutine(Exit());
        if (ExploreMgr.Instance.CurLevel.portalReward > 0)
            ExploreMgr.Instance.PassLevel();
    }

    IEnumerator Exit()
    {
        yield return new WaitForSeconds(m_exitTime);
        ExploreMgr.Instance.OnPortalActive();
    }
}
