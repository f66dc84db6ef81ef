/*
 * Power-up pickup the player collects after spawning, with the coin effect and item sound. It is
 * collected only while the controller can receive a power-up; otherwise it stays and is retried on
 * each trigger stay.
 */
using UnityEngine;

public class GPO_PowerUp : GPO_DefaultBorn {

    void OnTriggerStay(Collider col)
    {
        if (!m_isSpawning)
        {
            CollectLoot(col);
        }
    }

    void CollectLoot(Collider col)
    {
        if (!col.tag.Equals("Player"))
            return;

        if (!ExploreMgr.Instance.DinoCtrller.CanReceivePowerUp())
            return;
        
        PreHoldEffectMgr.instance.ShowPickCoinEffect(transform.position);

        SoundMgr.instace.PlaySound(SoundType.CollectItem);

        UnSpawn(transform.position);
    }
}
