/*
 * Tracks the breeding session of each building and looks up breeding and egg config rows, caching
 * them as it goes. At login, OnLoginSuc reads each building's breedInfo from the server JSON. It
 * builds a BreedingData record from it: male and female ids are split by config gender, and the
 * end time comes from the remaining seconds. It marks those dinosaurs as Breeding and stores the
 * record keyed by the building entry's id. BreedingData works out its total duration from the
 * pair's config row plus talent modifiers, and its seconds left from the stored end time.
 * GetBreedCfgData and GetNewBreed share one StringBuilder to build "male_female" keys, and each
 * result is copied out with ToString before the builder is reused.
 */
using System.Collections.Generic;
using Script.Farmland.Data;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text;
namespace Farmland.Data
{
    /// <summary>
    /// One breeding session, holding the two runtime dinosaur ids and a local end time.
    /// </summary>
    public class BreedingData
    {
        /// <summary>
        /// Id of the building entry from the login JSON; it is also the key in BreedingMgr's
        /// session dictionary.
        /// </summary>
        public int m_id;
        /// <summary>
        /// Runtime ids (m_rtData.m_id), not config ids; they stay 0 when no dinosaur of that gender
        /// was listed.
        /// </summary>
        public int m_maleID;
        public int m_femaleID;
        /// <summary>
        /// Local clock time when breeding ends; it stays default(DateTime) when the login JSON has
        /// no breedRemainTime.
        /// </summary>
        public System.DateTime m_endTime;

        /// <summary>
        /// Returns 0 when either dinosaur is unknown or the species pair has no breeding config
        /// row.
        /// </summary>
        public int m_totalTime {
            get {
                DinosaurData male = DinosaurDataMgr.Instance.GetDinoByID(m_maleID);
                DinosaurData female = DinosaurDataMgr.Instance.GetDinoByID(m_femaleID);
                if (male == null || female == null) {
                    return 0;
                }
                // The config lookup is keyed by species (m_cfgData.id) in male-then-female order,
                // not by runtime id.
                BreedingConfigData bcdata = BreedingMgr.Instance.GetBreedCfgData(male.m_cfgData.id,female.m_cfgData.id);
                if(bcdata == null){
                    return 0;
                }
                float maleEffect = male.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.Breeding_TimeDown);
                float femaleEffect = female.m_rtData.m_talentEffectData.GetOverlayEffectParam(TalentEffectType.Breeding_TimeDown);
                // Each parent's Breeding_TimeDown factor is applied to the base duration and
                // rounded up on its own before the terms are added. For example, duration 90 with
                // male -0.15 and female 0 gives 90 + CeilToInt(-13.5) + 0 = 90 - 13 = 77.
                int time = bcdata.duration + Mathf.CeilToInt(bcdata.duration * maleEffect) + Mathf.CeilToInt(bcdata.duration * femaleEffect);
                return time;
            }
        }

        /// <summary>
        /// Seconds until m_endTime by the local clock, truncated toward zero; the value goes
        /// negative once the end time has passed.
        /// </summary>
        public int m_leftTime {
            get{
                System.TimeSpan tm = m_endTime - System.DateTime.Now;
                int leftTime = (int)tm.TotalSeconds;
                return leftTime;
            }
        }
    }
}
public class BreedingMgr : Singleton<BreedingMgr> {

    /// <summary>
    /// Breeding config cache keyed by "maleCfgId_femaleCfgId". Only non-null results are stored, so
    /// a pair with no row is queried again on every call.
    /// </summary>
    Dictionary<string,BreedingConfigData> m_dicBreedCfgDatas = new Dictionary<string, BreedingConfigData>();
    /// <summary>
    /// Egg config cache keyed by egg id. It stores whatever the query returns, null included, so
    /// each id is queried at most once.
    /// </summary>
    Dictionary<int,EggConfigData> m_eggDatas = new Dictionary<int, EggConfigData>();

    /// <summary>
    /// Breeding sessions keyed by building entry id.
    /// </summary>
    private Dictionary<int, Farmland.Data.BreedingData> m_dicBreedingDatas = new Dictionary<int, Farmland.Data.BreedingData>();

    /// <summary>
    /// Shared key builder. GetNewBreed calls GetBreedCfgData, which rewrites it, so GetNewBreed
    /// rebuilds its own key afterwards.
    /// </summary>
    private StringBuilder m_strBld = new StringBuilder();

    /// <summary>
    /// Scratch lists of species config ids, rebuilt on every GetNewBreed call; a species appears
    /// once per matching dinosaur.
    /// </summary>
    List<int> m_males = new List<int>();
    List<int> m_females = new List<int>();

    void _Clear()
    {
        m_dicBreedCfgDatas.Clear ();
        m_eggDatas.Clear ();

        m_dicBreedingDatas.Clear();
        m_males.Clear();
        m_females.Clear();
    }
    /// <summary>
    /// Buildings without breedInfo, or whose breedInfo renders as an empty string, are skipped.
    /// Records already held for the same id are replaced rather than cleared first.
    /// </summary>
    public void OnLoginSuc(JObject data)
    {
        JToken userInfo = data["islandInfo"];
        JArray buildings = userInfo["buildings"] as JArray;
        if(buildings == null)
        {
            return;
        }
        foreach(JToken tk in buildings)
        {
            JToken breedInfo = tk["breedInfo"];
            if(breedInfo == null || string.IsNullOrEmpty(breedInfo.ToString()))
            {
                continue;
            }
            Farmland.Data.BreedingData bd = new Farmland.Data.BreedingData();
            bd.m_id = int.Parse(tk["id"].ToString());
            JToken endTimeToken = breedInfo["breedRemainTime"];
            if(endTimeToken != null)
            {
                // Turns server-relative seconds into an absolute local time, so m_leftTime counts
                // down with no further server data. For example, 300 at login gives Now plus five
                // minutes.
                bd.m_endTime = System.DateTime.Now.AddSeconds(int.Parse(endTimeToken.ToString()));
            }

            JArray dinoInfo = breedInfo["breedDinosaurs"] as JArray;
            if(dinoInfo != null)
            {
                foreach(JToken dinoItem in dinoInfo)
                {
                    int dinoId = int.Parse(dinoItem.ToString());
                    DinosaurData dinoData = DinosaurDataMgr.Instance.GetDinoByID(dinoId);
                    // Ids unknown to DinosaurDataMgr are skipped and don't receive Breeding
                    // status.
                    if(dinoData == null)continue;

                    // Gender 1 is stored as male and any other value as female. If two dinosaurs
                    // of one gender are listed, the later one overwrites the earlier.
                    if(dinoData.m_cfgData.gender==1)
                    {
                        bd.m_maleID = dinoData.m_rtData.m_id;
                    }
                    else
                    {
                        bd.m_femaleID = dinoData.m_rtData.m_id;
                    }
                    dinoData.SetAnimalStatus(Farmland.Data.AnimalStatus.Breeding);
                }
            }
            AddBreedingData(bd);
        }
    }

    public void AddBreedingData(Farmland.Data.BreedingData breedingData)
    {
        if(m_dicBreedingDatas.ContainsKey(breedingData.m_id))
        {
            m_dicBreedingDatas[breedingData.m_id] = breedingData;
        }
        else
        {
            m_dicBreedingDatas.Add(breedingData.m_id, breedingData); 
        }

    }

    public void RemoveBreedingData(int id)
    {
        m_dicBreedingDatas.Remove(id);
    }

    /// <summary>
    /// Returns null when no session is recorded for the id.
    /// </summary>
    public Farmland.Data.BreedingData GetBreedingData(int id)
    {
        Farmland.Data.BreedingData data = null;
        m_dicBreedingDatas.TryGetValue(id, out data);
        return data;
    }


    /// <summary>
    /// Builds the key from both ids, so male 1001 with female 2002 gives "1001_2002"; the reversed
    /// pair is a separate entry. On a cache miss it runs select_breeding with both ids as strings.
    /// </summary>
    public BreedingConfigData GetBreedCfgData(int male, int female){
        m_strBld.Remove(0, m_strBld.Length);
        m_strBld.Append(male.ToString());
        m_strBld.Append("_");
        m_strBld.Append(female.ToString());

        BreedingConfigData data = null;
        if (!m_dicBreedCfgDatas.TryGetValue (m_strBld.ToString(), out data)) {
            data = DataMgr.Instance.GenericSelect<BreedingConfigData> (DBQueryAction.select_breeding,new object[]{male.ToString(),female.ToString()});
            if(data != null)
                m_dicBreedCfgDatas.Add (m_strBld.ToString(), data);
        }

        return data;
    }

    public EggConfigData GetBreedingEggData(int id)
    {
        EggConfigData data = null;
        if (!m_eggDatas.TryGetValue(id,out data)) {
            data = DataMgr.Instance.GenericSelect<EggConfigData> (DBQueryAction.select_dino_egg,new object[]{id.ToString()});
            m_eggDatas.Add(id,data);
        }

        return data;
    }

    /// <summary>
    /// Returns the first "maleCfgId_femaleCfgId" pair whose egg can hatch a species for which
    /// IsFirstObtain is true, or an empty string if there is none.
    /// </summary>
    public string GetNewBreed(){
        m_males.Clear ();
        m_females.Clear ();

        Dictionary<int,DinosaurData> dicData = DinosaurDataMgr.Instance.GetAllDinos ();

        foreach (DinosaurData data in dicData.Values) {
            // A candidate must be BreedVisibal and IsActive, and must be housed in a building
            // whose config function is 3. Gender 1 counts as male, 0 as female, and other values
            // are ignored.
            if(!data.BreedVisibal)continue;
            if(!data.IsActive)continue;
            Farmland.Data.BuildingData bd = Farmland.Data.BuildingDataMgr.Instance.GetBuildingData (data.m_rtData.m_curHouse);
            if(bd == null)continue;
            if(bd.m_cfgData.function != 3)continue;
            if (data.m_cfgData.gender == 1) {
                m_males.Add (data.m_cfgData.id);
            } else if (data.m_cfgData.gender == 0) {
                m_females.Add (data.m_cfgData.id);
            }
        }
        if (m_males.Count == 0 || m_females.Count == 0) {
            return string.Empty;
        }
        // When the first HatchCave building's level reaches
        // HatchCaveResourceQualityBuildingUnlockLevel_1, every child listed on the egg counts as
        // possible. Otherwise HatchEggMgr picks the set using HatchParaInit.
        bool isHatchCaveLevelMax = false;
        List<Farmland.Data.BuildingData> hatchCave = Farmland.Data.BuildingDataMgr.Instance.GetBuildingDatasByBldFun(Farmland.Data.BuildingFunction.HatchCave);
        if (hatchCave != null && hatchCave[0].m_rtData.m_level >= UtilityDataMgr.Instance.ConfigData.HatchCaveResourceQualityBuildingUnlockLevel_1)
        {
            isHatchCaveLevelMax = true;
        }

        // Males form the outer loop and females the inner one, so the earliest pair in the
        // GetAllDinos enumeration order wins.
        for ( int i=0; i<m_males.Count; i++) {
            for (int j = 0; j < m_females.Count; j++) {
                BreedingConfigData data = GetBreedCfgData (m_males [i], m_females [j]);
                if (data != null) {
                    // The pair's eggId leads to an item config, and that item's itemID leads to
                    // the egg config. Pairs whose item is missing are skipped.
                    ItemConfigData itemdata = StorageMgr.Instance.GetItemConfigData (data.eggId);
                    if(itemdata == null)continue;
                    EggConfigData edata = DinoEggMgr.Instance.GetEggConfigData(itemdata.itemID);
                    List<DinosaurBaseConfigData> possibleDino = new List<DinosaurBaseConfigData>();
                    
                    if(isHatchCaveLevelMax)
                    {
                        for (int k = 0; k < edata.allChildren.Count; k++)
                        {
                            possibleDino.Add(DinosaurDataMgr.Instance.GetDinoBaseCfgData(edata.allChildren[k]));
                        }
                    }else
                    {
                        possibleDino = HatchEggMgr.Instance.GetPossibleDino(edata, UtilityDataMgr.Instance.ConfigData.HatchParaInit);
                    }

                    for (int k = 0; k < possibleDino.Count; k++)
                    {
                        if (Script.Farmland.Data.PokedexMgr.Instance.IsFirstObtain(possibleDino[k].id))
                        {
                            // The key is rebuilt here because the GetBreedCfgData calls above
                            // overwrite m_strBld.
                            m_strBld.Remove(0, m_strBld.Length);
                            m_strBld.Append(m_males[i].ToString());
                            m_strBld.Append("_");
                            m_strBld.Append(m_females[j].ToString());
                            return m_strBld.ToString();
                        }
                    }
                }
            }
        }
        return string.Empty;
    }

}
