/*
 * Stamina pickup: when the player touches it after spawning, only the pick animation plays.
 * PickUpStamina plays the sound, resets the idle animation and unspawns it.
 */
using UnityEngine;

public class GPO_Stamina : GPO_DefaultBorn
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

        GetComponentInChildren<Animator>().Play("Anim_Eff_Sce_Stamina_Pick");
    }

    void PickUpStamina()
    {
        SoundMgr.instace.PlaySound(SoundType.CollectStamina);
        GetComponentInChildren<Animator>().Play("Anim_Eff_Sce_Stamina_Idle");

        UnSpawn(transform.position);
    }
}
