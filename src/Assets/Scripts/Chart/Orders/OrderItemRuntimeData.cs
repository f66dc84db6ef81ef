/*
 * Holds per-item order state that OrderItemData fills from the server and then updates.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderItemRuntimeData
{
    public int m_id;
    public bool m_finished;
    public int m_count;
    public int m_dinoLevel; // only for animal
    public bool m_bEnough;
    // Reward
    // key:id; value:count
    public Dictionary<int, int> m_reward;
    public int m_gotoType;
    public int m_worldID;
    public int m_islandID;
}
