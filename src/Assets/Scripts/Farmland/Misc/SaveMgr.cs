/*
 * Writes the serialized form of ISaveData to PlayerPrefs under a given key and calls
 * PlayerPrefs.Save after each write. The class is a singleton created on first use of Instance.
 * Begin empties four typed dictionaries that the Put methods add to.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Tang
{
    /// <summary> 数据存取工具 </summary>
    public class SaveMgr
    {
        private static SaveMgr m_instance;
        private SaveMgr() { }

        public static SaveMgr Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SaveMgr();
                }
                return m_instance;
            }
        }

        /// <summary> 开始一次保存事件，调用一次 </summary>
        public void Begin()
        {
            intDic.Clear();
            floatDic.Clear();
            doubleDic.Clear();
            strDic.Clear();
        }

        /// <summary> 结束一次保存事件，调用一次 </summary>
        public void End()
        {

        }

        Dictionary<string, int> intDic = new Dictionary<string, int>();
        Dictionary<string, float> floatDic = new Dictionary<string, float>();
        Dictionary<string, double> doubleDic = new Dictionary<string, double>();
        Dictionary<string, string> strDic = new Dictionary<string, string>();

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each key can be put once per dictionary
        /// between Begin calls; the other Put methods work the same way.
        /// </summary>
        public void PutInt(string key, int value)
        {
            intDic.Add(key, value);
        }

        public void PutFloat(string key, float value)
        {
            floatDic.Add(key, value);
        }

        public void PutDouble(string key, double value)
        {
            doubleDic.Add(key, value);
        }

        public void PutString(string key, string value)
        {
            strDic.Add(key, value);
        }

        /// <summary>
        /// Replaces any value stored earlier under key.
        /// </summary>
        public void Save(string key, ISaveData data)
        {
            PlayerPrefs.SetString(key, data.Serialize());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Each item's Serialize output is wrapped in braces and followed by a comma, all inside
        /// square brackets. For example, two items serializing to a and b store "[{a},{b},]", and
        /// an empty list stores "[]".
        /// </summary>
        public void SaveList(string key, List<ISaveData> data)
        {
            StringBuilder ssb = new StringBuilder();
            ssb.Append("[");
            for (int i = 0; i < data.Count; i++)
            {
                ssb.Append("{");
                ssb.Append(data[i].Serialize());
                ssb.Append("},");
            }
            ssb.Append("]");
            PlayerPrefs.SetString(key, ssb.ToString());
            PlayerPrefs.Save();
        }
    }

}
