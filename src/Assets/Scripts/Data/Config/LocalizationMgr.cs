/*
 * Returns the display string for a key, caching results in memory and querying the translation
 * table on a miss. Only non-empty results are cached, so a key with no translation is queried
 * again on every call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalizationMgr : Singleton<LocalizationMgr> {
    Dictionary<string, string> m_dicAll = new Dictionary<string, string>();
    public string GetString(string strKey)
    {
        if (string.IsNullOrEmpty(strKey))
        {
            return string.Empty;
        }
        string strTranslation = string.Empty;
        if (!m_dicAll.TryGetValue(strKey, out strTranslation))
        {
            // Single quotes in the key are doubled and the key is wrapped in quotes to form an SQL
            // string literal, e.g. it's becomes 'it''s'.
            var data = Singleton<DataMgr>.Instance.GenericSelect<TranslationData>(DBQueryAction.select_translation, new object[] { "'" + strKey.Replace("'", "''") + "'" });
            if (data != null)
            {
                strTranslation = data.en;
                if(!string.IsNullOrEmpty(strTranslation))
                {
                    m_dicAll.Add(strKey, strTranslation);
                }
            }
        }
        return strTranslation;
    }
}
