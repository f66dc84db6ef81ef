/*
 * Tracks the dino encyclopedia as Pedia entries keyed by dino template ID, where HasGot false
 * marks an entry as new. OnLoginSuccess rebuilds the entries from the login JSON and asks the main
 * UI to refresh. AddNewDinoToPedia registers unseen dinos and triggers analytics and an
 * achievement recheck. SendGainSinglePediaReward posts a reward request and marks the entry
 * locally. The query methods scan the stored entries by Tid.
 */
using System.Collections.Generic;
using Farmland.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Script.Farmland.Data
{
    /// <summary>
    /// One encyclopedia entry; a false HasGot is what PediaHasNew and IsNewDino report as new.
    /// </summary>
    public class Pedia
    {
        public Pedia()
        {
        }

        public int Tid { get; set; }
        public bool HasGot { get; set; }
    }

    public class PokedexMgr : Singleton<PokedexMgr>
    {
        private Dictionary<int, Pedia> m_dicSinglePedias = new Dictionary<int, Pedia>();

        public Dictionary<int, Pedia> SingleDinoPedias
        {
            get { return m_dicSinglePedias; }
        }

        void _Clear()
        {
            m_dicSinglePedias.Clear();
        }

        public void OnLoginSuccess(JObject obj)
        {
            // Clearing first lets a repeated login rebuild the dictionary, since Dictionary.Add
            // throws on a key that is already present.
            _Clear();
            JToken jtemp = obj["dinosaurPediaInfo"];
            // Without this section the dictionary stays empty and no UI refresh is broadcast.
            if (jtemp == null)
                return;

            JArray singlePedias = jtemp["singlePedias"] as JArray;
            if (singlePedias != null)
            {
                for (int i = 0; i < singlePedias.Count; i++)
                {
                    Pedia pedia = new Pedia();
                    pedia.Tid = int.Parse(singlePedias[i]["tid"].ToString());
                    pedia.HasGot = bool.Parse(singlePedias[i]["hasGot"].ToString());
                    // A tid repeated in the payload makes Add throw ArgumentException.
                    m_dicSinglePedias.Add(pedia.Tid, pedia);
                }
            }
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI);
        }

        /// <summary>
        /// An ID that is not in the dictionary is ignored; no entry is created.
        /// </summary>
        public void SetDinoNew(int dinoID, bool hasGot)
        {
            Pedia pedia = null;
            if (m_dicSinglePedias.TryGetValue(dinoID, out pedia))
            {
                pedia.HasGot = hasGot;
            }
        }

        public void SendGainSinglePediaReward(int dinoID)
        {
            Pedia pedia = null;
            if (m_dicSinglePedias.TryGetValue(dinoID, out pedia))
            {
                Dictionary<string, string> dataDic = new Dictionary<string, string>();
                dataDic.Add("uid", PlayerMgr.Instance.Uid);
                dataDic.Add("dinosaurTID", dinoID.ToString());
                NetworkingService.Instance.SendData(RemotePostRoute.gain_single_pedia_reward, dataDic);
                // The entry is marked right after sending, without waiting for the server's reply.
                pedia.HasGot = true;
            }
        }

        /// <summary>
        /// Returns the building of the first dino of this type whose current house has the STABLE
        /// function, or null when there is no such dino or stable.
        /// </summary>
        public static BuildingData FindStable(int dinoType)
        {
            List<DinosaurData> listDinos = Singleton<DinosaurDataMgr>.Instance.GetDinosByType(dinoType);
            if (listDinos == null)
                return null;

            foreach (var item in listDinos)
            {
                BuildingData buildingData = Singleton<BuildingDataMgr>.Instance.GetBuildingData(item.m_rtData.m_curHouse);
                if (buildingData != null && buildingData.m_cfgData.function == (int)BuildingFunction.STABLE)
                {
                    return buildingData;
                }
            }

            return null;
        }

        public void AddNewDinoToPedia(int tId)
        {
            // Keys equal Tid, so this scan gives the same answer as a key lookup.
            foreach (Pedia pedia in m_dicSinglePedias.Values)
            {
                if (pedia.Tid == tId)
                {
                    return;
                }
            }

            Pedia newPedia = new Pedia();
            newPedia.Tid = tId;
            newPedia.HasGot = false;
            m_dicSinglePedias.Add(tId, newPedia);
            // Analytics and the achievement recheck run only for a dino that was not yet in the
            // dictionary.
            AnalyticsMgr.OnFirstTimeReceiveDinosaurEvent(tId);
            Singleton<AchievementMgr>.Instance.AnalysisAchievement();
        }

        public bool PediaContains(int tId)
        {
            foreach (Pedia dinoPedia in m_dicSinglePedias.Values)
            {
                if (dinoPedia.Tid == tId)
                {
                    return true;
                }
            }

            return false;
        }

        public bool PediaHasNew()
        {
            foreach (Pedia pedia in m_dicSinglePedias.Values)
            {
                if (!pedia.HasGot)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An unknown ID returns false, so it is not reported as new.
        /// </summary>
        public bool IsNewDino(int id)
        {
            foreach (Pedia pedia in m_dicSinglePedias.Values)
            {
                if (pedia.Tid == id)
                {
                    return !pedia.HasGot;
                }
            }

            return false;
        }

        /// <summary>
        /// The inverse of PediaContains: true only when no entry has this ID.
        /// </summary>
        public bool IsFirstObtain(int id)
        {
            foreach (Pedia pedia in m_dicSinglePedias.Values)
            {
                if (pedia.Tid == id)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Counts entries whose chosen config field equals val, for example entries of rarity 3
        /// when the type is Achiev_Rarity and val is 3. For Achiev_Tag the number of tags is
        /// compared, not a tag value. Any other type leaves clientVal at -1, which matches only
        /// when val is -1.
        /// </summary>
        public int GetDinoPediaCntByAchivmentType(AchievementType achivType, int val)
        {
            int cnt = 0;
            foreach (Pedia pedia in m_dicSinglePedias.Values)
            {
                DinosaurBaseConfigData baseCfg = Singleton<DinosaurDataMgr>.Instance.GetDinoBaseCfgData(pedia.Tid);
                int clientVal = -1;
                switch (achivType)
                {
                    case AchievementType.Achiev_Tag:
                        {
                            clientVal = baseCfg.tag.Count;
                        }
                        break;
                    case AchievementType.Achiev_Rarity:
                        {
                            clientVal = baseCfg.rarity;
                        }
                        break;
                    case AchievementType.Achiev_Genus:
                        {
                            clientVal = baseCfg.genus;
                        }
                        break;
                    default:
                        break;
                }
                if (clientVal == val)
                {
                    cnt++;
                }
            }

            return cnt;
        }
    }
}
