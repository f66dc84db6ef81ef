/*
 * Looks up map reward records by id and applies them to the current exploration. GetRewardData
 * serves both public methods: it checks the in-memory dictionary first, then queries DataMgr and
 * keeps only non-null results. ClaimRewardInExplore changes intensity and adds map score, then
 * adds the type-specific amount to ExploreMgr. SimulatePickGPOInExplore adds only coin or bubble
 * to ExploreMgr and sends every other type to PlayerMgr as an item reward.
 */
using System.Collections.Generic;

namespace Farmland.Data
{
    public class RewardMgr
    {
        /// <summary>
        /// Lazily created on the first read of Instance.
        /// </summary>
        private static RewardMgr m_instance = null;
        public static RewardMgr Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new RewardMgr();
                return m_instance;
            }
        }

        /// <summary>
        /// Cache of reward records keyed by reward id; only ids that were found are stored.
        /// </summary>
        private Dictionary<int, MapRewardData> m_rewardDict = new Dictionary<int, MapRewardData>();

        public MapRewardData GetRewardData(int rid)
        {
            if (m_rewardDict.ContainsKey(rid))
                return m_rewardDict[rid];

            // The id is passed to the query as a string.
            var rewardCfgData = DataMgr.Instance.GenericSelect<MapRewardData>(DBQueryAction.select_reward, new object[] { rid.ToString() });
            // A missing id is not cached, so each later call for it queries the database again.
            if (rewardCfgData != null)
                m_rewardDict.Add(rid, rewardCfgData);
            return rewardCfgData;
        }

        public void ClaimRewardInExplore(int rid)
        {
            MapRewardData rewardData = GetRewardData(rid);
            if (rewardData == null)
            {
                Utility.LogWarning("no reward with id " + rid);
                return;
            }

            // Intensity and score are applied before the type switch, so every type gets them,
            // including those whose case adds nothing.
            GOISys.Instance.ChangeIntensity(rewardData.intensityIncrease);

            //add map score
            ExploreMgr.Instance.AddScore(rewardData.scorePerUnit);

            //add different rewards
            switch ((RewardType)rewardData.rewardType)
            {
                case RewardType.coin:
                    {
                        ExploreMgr.Instance.AddCoin(rewardData.rewardNum);
                    }
                    break;
                case RewardType.bubble:
                    {
                        ExploreMgr.Instance.AddBubble(rewardData.rewardNum);
                    }
                    break;
                case RewardType.stamina:
                    {
                        ExploreMgr.Instance.AddStamina(rewardData.rewardNum);
                    }
                    break;
                case RewardType.gathering:
                    {
                        ExploreMgr.Instance.GatherResource(rewardData.rewardID, rewardData.rewardNum);
                    }
                    break;
                case RewardType.egg:
                    {
                        ExploreMgr.Instance.GatherDinosaurEgg(rewardData.rewardID, rewardData.rewardNum);
                    }
                    break;
                // Diamond, meat and crystal rewards give only the intensity and score above; any
                // type with no case is ignored the same way.
                case RewardType.diamond:
                case RewardType.meat:
                    break;
                case RewardType.crystal:
                    break;
            }
        }

        public void SimulatePickGPOInExplore(int rid)
        {
            MapRewardData rewardData = GetRewardData(rid);
            if (rewardData == null)
            {
                Utility.LogWarning("no reward with id " + rid);
                return;
            }
            // Unlike the claim path, this changes no intensity and adds no score.
            if (rewardData.rewardType == (int)RewardType.coin)
            {
                ExploreMgr.Instance.AddCoin(rewardData.rewardNum);

            }
            else if (rewardData.rewardType == (int)RewardType.bubble)
            {
                ExploreMgr.Instance.AddBubble(rewardData.rewardNum);
            }
            else
            {
                // Every type other than coin and bubble goes here, including gathering and egg,
                // which the claim path sends to ExploreMgr instead.
                PlayerMgr.Instance.GainItemReward(rewardData.rewardID, rewardData.rewardNum, 0);
            }
        }
    }
}
