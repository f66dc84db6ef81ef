/*
 * Lazily builds per-level upgrade data from the level config supplied by PlayerMgr and caches it
 * by level. Data is cached only when a config exists; a level without config returns null and is
 * looked up again on the next call.
 */
using System.Collections.Generic;
using Farmland.Data;

public class PlayerLevelupMgr
{
    static PlayerLevelupMgr m_instance;
    public static PlayerLevelupMgr Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PlayerLevelupMgr();
            }

            return m_instance;
        }
    }

    private Dictionary<int, PlayerLevelupData> m_dicLevelData = new Dictionary<int, PlayerLevelupData>();

    public PlayerLevelupData GetPlayerLevelupData(int level)
    {
        PlayerLevelupData data = null;
        if (m_dicLevelData.TryGetValue(level,out data))
        {
            return data;
        }

        LevelConfig config = PlayerMgr.Instance.GetLevelConfig(level);
        if (config != null)
        {
            data = ConvertTo(config);
            m_dicLevelData.Add(level, data);
        }

        return data;
    }

    /// <summary>
    /// Copies config fields into a fresh PlayerLevelupData and turns each reward key/value pair
    /// into an ItemData.
    /// </summary>
    PlayerLevelupData ConvertTo(LevelConfig cfg)
    {
        PlayerLevelupData data = new PlayerLevelupData();
        data.m_level = cfg.level;
        data.m_exp = cfg.xpToUpgrade;
        // cfg.unlockMap may hold at most five entries, the fixed size of m_worldProgress; unused
        // slots stay 0.
        for (int i = 0; i < cfg.unlockMap.Count; i++)
        {
            data.m_worldProgress[i] = cfg.unlockMap[i];
        }
        data.m_dockEnergy = cfg.energy;

        // Replaces the field's default list, so rewards come only from this config.
        data.m_listResourceRewards = new List<ItemData>();

        foreach (var item in cfg.rewards)
        {
            ItemData reward = new ItemData(item.Key, item.Value);
            data.m_listResourceRewards.Add(reward);
        }

        return data;
    }

}

public class PlayerLevelupData
{
    public int m_level;
    public int m_exp;
    public int[] m_worldProgress = new int[5];
    public int m_dockEnergy;
    public List<ItemData> m_listResourceRewards = new List<ItemData>();
}
