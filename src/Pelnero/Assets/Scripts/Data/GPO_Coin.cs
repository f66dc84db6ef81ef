/*
 * Coin pickup that collects itself on the first Update after its spawn hop ends, without any
 * player contact.
 */
using UnityEngine;

public class GPO_Coin : GPO_DefaultBorn
{
    public override void Update()
    {
        base.Update();
        

        if (!m_isSpawning)
        {
            PreHoldEffectMgr.instance.ShowPickCoinEffect(transform.position);


            SoundMgr.instace.PlaySound(SoundType.CollectCoins);
            UnSpawn(transform.position);
        }
    }
}
