/*
 * Caches mood config rows per DinoMood. On the first request for a mood it queries DataMgr with
 * the enum's integer value as text.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Farmland.Data
{
    /// <summary>
    /// 心情数据管理类
    /// </summary>
    public class DinoMoodMgr : Singleton<DinoMoodMgr>
    {
        private Dictionary<DinoMood, DinoMoodConfigData> m_dicDinoMoodDatas = new Dictionary<DinoMood, DinoMoodConfigData>();

        public DinoMoodConfigData GetDinoMoodConfigData(DinoMood mood)
        {
            DinoMoodConfigData data = null;
            // A null result is not cached, so a mood with no row is queried again on every call.
            if (!m_dicDinoMoodDatas.TryGetValue(mood, out data))
            {
                int moodInt = (int)mood;
                data = Singleton<DataMgr>.Instance.GenericSelect<DinoMoodConfigData>(
                    DBQueryAction.select_dino_mood, moodInt.ToString());
                if (data != null)
                {
                    m_dicDinoMoodDatas.Add(mood, data);
                }
            }
            return data;
        }
    }

}
