/*
 * Locks the dino controller's boost while a non-trigger collider tagged Player is inside this
 * trigger, and unlocks it when that collider leaves.
 */
using UnityEngine;

public class BoostLockArea : MonoBehaviour
{
    void OnTriggerEnter(Collider col) 
    {
        if (col.isTrigger)
            return;

        if (!col.CompareTag("Player")) 
            return;

        ExploreMgr.Instance.DinoCtrller.LockBoost();
    }

    void OnTriggerExit(Collider col) 
    {
        if (col.isTrigger)
            return;

        if (!col.CompareTag("Player")) 
            return;

        ExploreMgr.Instance.DinoCtrller.UnlockBoost();
    }
}
