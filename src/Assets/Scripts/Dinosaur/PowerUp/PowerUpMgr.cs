using System.Collections.Generic;

namespace DinosaurControl
{
    /// <summary>
    /// Config of the explore power-ups (table mapPowerUp) and of the buffs they give (table mapBuff), read once and
    /// kept by id. The explore dinosaur's standing buffs that no table holds (stamina drain, boost regeneration) are
    /// registered here as fake buffs for the time of a level.
    /// </summary>
    public class PowerUpMgr : Singleton<PowerUpMgr>
    {
        private readonly Dictionary<int, MapPowerUpData> m_powerUps = new Dictionary<int, MapPowerUpData>();
        private readonly Dictionary<int, MapBuffData> m_buffs = new Dictionary<int, MapBuffData>();

        public MapPowerUpData GetPowerUp(int id)
        {
            MapPowerUpData data;
            if (!m_powerUps.TryGetValue(id, out data))
            {
                data = Singleton<DataMgr>.Instance.GenericSelect<MapPowerUpData>(DBQueryAction.select_power_up, id);
                if (data != null)
                    m_powerUps.Add(id, data);
            }
            return data;
        }

        public MapBuffData GetBuff(int id)
        {
            MapBuffData data;
            if (!m_buffs.TryGetValue(id, out data))
            {
                data = Singleton<DataMgr>.Instance.GenericSelect<MapBuffData>(DBQueryAction.select_buff, id);
                if (data != null)
                    m_buffs.Add(id, data);
            }
            return data;
        }

        public void _AddFakeBuff(MapBuffData buff)
        {
            m_buffs[buff.id] = buff;
        }

        public void _RemoveFakeBuff(int id)
        {
            m_buffs.Remove(id);
        }
    }
}
