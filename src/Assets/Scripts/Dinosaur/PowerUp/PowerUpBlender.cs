namespace DinosaurControl
{
    /// <summary>
    /// The power-up the explore dinosaur carries. One runs at a time: a new pick-up ends the running one first, so
    /// the buffs and the HUD of the old one are taken off before the new one starts. It lasts the mapPowerUp duration
    /// lengthened by the dinosaur's PowerUp_DurationUp talent; its begin (id, talent percent) and end (id) are broadcast
    /// as OnPowerUpBegin / OnPowerUpFinish for DinosaurCtrl (buffs, effect) and ExploreMainUI (HUD).
    /// </summary>
    public class PowerUpBlender
    {
        private int m_powerUpId;    // 0: none running
        private float m_timer;

        public void ReceivePowerUp(int id)
        {
            MapPowerUpData data = Singleton<PowerUpMgr>.Instance.GetPowerUp(id);
            if (data == null)
                return;
            Finish();
            float percent = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_talentEffectData.GetOverlayEffectParam(Farmland.Data.TalentEffectType.PowerUp_DurationUp);
            m_powerUpId = id;
            m_timer = data.duration * (1 + percent);
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnPowerUpBegin, id, percent);
        }

        public void Update(float dt)
        {
            if (m_powerUpId == 0)
                return;
            m_timer -= dt;
            if (m_timer <= 0)
                Finish();
        }

        private void Finish()
        {
            if (m_powerUpId == 0)
                return;
            int id = m_powerUpId;
            m_powerUpId = 0;
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnPowerUpFinish, id);
        }
    }
}
