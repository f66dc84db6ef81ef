/*
 * Bubble pickup: once spawning ends, a collider tagged Player inside its trigger collects it,
 * showing the bubble effect, playing the bubble sound and unspawning it.
 */
using UnityEngine;

public class GPO_Bubble : GPO_DefaultBorn
{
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

        PreHoldEffectMgr.instance.ShowPickBubbleEffect(transform.position);

        SoundMgr.instace.PlaySound(SoundType.CollectBubbles);

        UnSpawn(transform.position);
    }
}
