/*
 * Loads game configuration rows from a SQLite database into plain data classes and reads and
 * writes dinosaur avatar records. Init opens the database once, and every query method after it
 * goes through the SQLiteHelper it stores. For the generic selects, a query action picks a SQL
 * template, which is built by reflection from the target class's table attribute and public fields
 * and then cached per action. Placeholders in the template are filled with string.Format.
 * GenericParse then copies each row's columns into a new instance in field order, splitting
 * delimited text columns into lists and pairs. The data classes below declare the table name, the
 * column fields and the key fields that these builders read.
 */
using System.Data;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Mono.Data.Sqlite;
using System.Linq;
using Farmland.Data;

/// <summary>
/// Holds one open database handle and a per-action cache of SQL text, so Init must run before any
/// query method uses m_db.
/// </summary>
public class DataMgr : Singleton<DataMgr> {
    private SQLiteHelper m_db;
    private bool m_initialized = false;
    /// <summary>
    /// Starts as the bare database file name; Init replaces it with the result of
    /// Platform.GetDBPath, so after Init it holds the path that was opened.
    /// </summary>
    private string m_dbPath = "data.sqlite";

    /// <summary>
    /// Caches built SQL by action only, not by the type argument, so the first T used with an
    /// action fixes the SQL returned for that action afterwards.
    /// </summary>
    private Dictionary<DBQueryAction, string> m_queryActionDict = new Dictionary<DBQueryAction, string>();

    public DataMgr()
    {
    }

    /// <summary>
    /// Does nothing after the first successful call, so calling it repeatedly is harmless. The
    /// platform steps run before the path lookup and the database open, and m_initialized is set
    /// last, so a throw part way through leaves it false and a later call retries.
    /// </summary>
    public void Init()
    {
        if (m_initialized) return;
        Farmland.Platform.CheckVersion();
        Farmland.Platform.InitDataBasePath(m_dbPath);
        Farmland.Platform.InitSaveDataPath();
        m_dbPath = Farmland.Platform.GetDBPath(m_dbPath);
        m_db = new SQLiteHelper();
        m_db.OpenDB(m_dbPath);
        m_initialized = true;
    }

    /// <summary>
    /// Columns are read by position, so the reader's column order must follow
    /// typeof(T).GetFields(); the select builders list columns in that same order. The counter i
    /// advances only when a field of a handled type is read, and fields of any other type are left
    /// unset. List and pair fields take their separators from a SplitAttribute when one is present,
    /// and fall back to the defaults shown in each branch otherwise.
    /// </summary>
    private void GenericParse<T>(T obj, SqliteDataReader reader)
    {
        FieldInfo[] fields = typeof(T).GetFields();
        object[] tempObj = null;
        DBExtension.SplitAttribute ss = null;

        int i = 0;
        for (int fi = 0; fi < fields.Length; fi++)
        {
            if (fields[fi].FieldType == typeof(int))
            {
                fields[fi].SetValue(obj, reader.GetInt32(i++));
            }
            else if (fields[fi].FieldType == typeof(string))
            {
                fields[fi].SetValue(obj, reader.GetString(i++));
            }
            else if (fields[fi].FieldType == typeof(float))
            {
                fields[fi].SetValue(obj, reader.GetFloat(i++));
            }
            else if (fields[fi].FieldType == typeof(bool))
            {
                fields[fi].SetValue(obj, reader.GetBoolean(i++));

            }
            else if (fields[fi].FieldType == typeof(List<int>))
            {
                // List<int> columns split on '_' by default, so "1_2_3" becomes [1, 2, 3]; an
                // empty or null column gives an empty list.
                tempObj = fields[fi].GetCustomAttributes(typeof(DBExtension.SplitAttribute), false);
                if (tempObj.Length > 0)
                {
                    ss = (DBExtension.SplitAttribute)tempObj[0];
                    fields[fi].SetValue(obj, StringToList<int>(reader.GetString(i++), ss.S1));
                }
                else
                {
                    fields[fi].SetValue(obj, StringToList<int>(reader.GetString(i++), '_'));
                }
            }
            else if (fields[fi].FieldType == typeof(List<string>))
            {
                tempObj = fields[fi].GetCustomAttributes(typeof(DBExtension.SplitAttribute), false);
                if (tempObj.Length > 0)
                {
                    ss = (DBExtension.SplitAttribute)tempObj[0];
                    fields[fi].SetValue(obj, StringToList<string>(reader.GetString(i++), ss.S1));
                }
                else
                {
                    fields[fi].SetValue(obj, StringToList<string>(reader.GetString(i++), '_'));
                }
            }
            else if (fields[fi].FieldType == typeof(KeyValuePair<int, int>))
            {
                // With no SplitAttribute, StringToPair uses its own default '#', so "101#5"
                // becomes the pair (101, 5).
                tempObj = fields[fi].GetCustomAttributes(typeof(DBExtension.SplitAttribute), false);
                if (tempObj.Length > 0)
                {
                    ss = (DBExtension.SplitAttribute)tempObj[0];
                    fields[fi].SetValue(obj, StringToPair<int, int>(reader.GetString(i++), ss.S1));
                }
                else
                {
                    fields[fi].SetValue(obj, StringToPair<int, int>(reader.GetString(i++)));
                }
            }
            else if (fields[fi].FieldType == typeof(List<KeyValuePair<int, int>>))
            {
                // Defaults are '_' between pairs and '#' inside a pair, so "101#5_102#3" becomes
                // [(101,5), (102,3)].
                tempObj = fields[fi].GetCustomAttributes(typeof(DBExtension.SplitAttribute), false);
                if (tempObj.Length > 0)
                {
                    ss = (DBExtension.SplitAttribute)tempObj[0];
                    fields[fi].SetValue(obj, StringToPairList<int, int>(reader.GetString(i++), ss.S1, ss.S2));
                }
                else
                {
                    fields[fi].SetValue(obj, StringToPairList<int, int>(reader.GetString(i++)));
                }
            }
            else if (fields[fi].FieldType == typeof(List<float>))
            {
                tempObj = fields[fi].GetCustomAttributes(typeof(DBExtension.SplitAttribute), false);
                if (tempObj.Length > 0)
                {
                    ss = (DBExtension.SplitAttribute)tempObj[0];
                    fields[fi].SetValue(obj, StringToList<float>(reader.GetString(i++), ss.S1));
                }
                else
                {
                    fields[fi].SetValue(obj, StringToList<float>(reader.GetString(i++), '_'));
                }
            }
            else if (fields[fi].FieldType == typeof(List<List<int>>))
            {
                // Defaults are '|' between inner lists and '_' inside them, so "1_2|3_4" becomes
                // [[1,2],[3,4]].
                tempObj = fields[fi].GetCustomAttributes(typeof(DBExtension.SplitAttribute), false);
                if (tempObj.Length > 0)
                {
                    ss = (DBExtension.SplitAttribute)tempObj[0];
                    fields[fi].SetValue(obj, StringToNestedList<int>(reader.GetString(i++), ss.S1, ss.S2));
                }
                else
                {
                    fields[fi].SetValue(obj, StringToNestedList<int>(reader.GetString(i++)));
                }
            }
            else if (fields[fi].FieldType == typeof(List<List<float>>))
            {
                tempObj = fields[fi].GetCustomAttributes(typeof(DBExtension.SplitAttribute), false);
                if (tempObj.Length > 0)
                {
                    ss = (DBExtension.SplitAttribute)tempObj[0];
                    fields[fi].SetValue(obj, StringToNestedList<float>(reader.GetString(i++), ss.S1, ss.S2));
                }
                else
                {
                    fields[fi].SetValue(obj, StringToNestedList<float>(reader.GetString(i++)));
                }
            }
            else if (fields[fi].FieldType == typeof(List<List<List<float>>>))
            {
                tempObj = fields[fi].GetCustomAttributes(typeof(DBExtension.SplitAttribute), false);
                if (tempObj.Length > 0)
                {
                    ss = (DBExtension.SplitAttribute)tempObj[0];
                    fields[fi].SetValue(obj, StringToTriNestedList<float>(reader.GetString(i++), ss.S1, ss.S2, ss.S3));
                }
                else
                {
                    fields[fi].SetValue(obj, StringToTriNestedList<float>(reader.GetString(i++)));
                }
            }
        }
    }

    /// <summary>
    /// Unwraps a Nullable&lt;X&gt; target to X before converting, because Convert.ChangeType cannot
    /// convert directly to a nullable type. Text that does not parse as the target type throws, and
    /// the callers' catch blocks log it.
    /// </summary>
    private object _StringToCommon<T>(string _str, Type _t)
    {
        Type u = Nullable.GetUnderlyingType(_t);
        Type t = u == null ? _t : u;
        return Convert.ChangeType(_str, t);
    }

    /// <summary>
    /// A null or empty input returns an empty list rather than a list holding one empty element
    /// that would fail to convert. Empty pieces between two separators are still converted and
    /// throw for numeric T.
    /// </summary>
    private List<T> StringToList<T>(string input, char splitter = '#')
    {
        List<T> result = new List<T>();
        if (string.IsNullOrEmpty(input)) return result;
        string[] splited = input.Split(splitter);
        for (var i = 0; i < splited.Length; i++)
        {
            result.Add((T)_StringToCommon<T>(splited[i], typeof(T)));
        }
        return result;
    }

    /// <summary>
    /// Unlike the list helpers, this has no empty check: input without the splitter gives a
    /// single-element array, so reading splited[1] throws. Any text after a second splitter is
    /// ignored.
    /// </summary>
    private KeyValuePair<M,N> StringToPair<M, N>(string input, char splitter = '#')
    {
        string[] splited = input.Split(splitter);
        return new KeyValuePair<M,N>((M)this._StringToCommon<M>(splited[0], typeof(M)), (N)this._StringToCommon<N>(splited[1], typeof(N)));
    }

    /// <summary>
    /// Each piece between s1 separators must contain s2; otherwise splited2[1] is out of range and
    /// the call throws.
    /// </summary>
    private List<KeyValuePair<M, N>> StringToPairList<M, N>(string input, char s1 = '_', char s2 = '#')
    {
        List<KeyValuePair<M, N>> result = new List<KeyValuePair<M, N>>();
        if (string.IsNullOrEmpty(input)) return result;
        string[] splited = input.Split(s1);
        string[] splited2 = null;
        for (int i = 0; i < splited.Length; i++)
        {
            splited2 = splited[i].Split(s2);
            result.Add(new KeyValuePair<M, N>((M)this._StringToCommon<M>(splited2[0], typeof(M)), (N)this._StringToCommon<N>(splited2[1], typeof(N))));
        }
        return result;
    }

    /// <summary>
    /// Splits the outer level on s1 and hands each piece to StringToList with s2. An empty piece,
    /// as in "1_2||3", therefore becomes an empty inner list.
    /// </summary>
    private List<List<T>> StringToNestedList<T>(string input, char s1 = '|', char s2 = '_')
    {
        List<List<T>> result = new List<List<T>>();
        if (string.IsNullOrEmpty(input)) return result;
        string[] splited = input.Split(s1);
        for (var i = 0; i < splited.Length; i++)
        {
            result.Add(StringToList<T>(splited[i], s2));
        }
        return result;
    }

    /// <summary>
    /// Splits on s1 and passes each piece to StringToNestedList with s2 and s3, so the separators
    /// shift down one level each time.
    /// </summary>
    private List<List<List<T>>> StringToTriNestedList<T>(string input, char s1 = '|', char s2 = '_', char s3 = '&')
    {
        List<List<List<T>>> result = new List<List<List<T>>>();
        if (string.IsNullOrEmpty(input)) return result;
        string[] splited = input.Split(s1);
        for (var i = 0; i < splited.Length; i++)
        {
            result.Add(StringToNestedList<T>(splited[i], s2, s3));
        }
        return result;
    }

    /// <summary>
    /// Builds the SQL on the first request for an action and returns the cached string after that.
    /// </summary>
    private string GetQueryDetailByAction<T>(DBQueryAction act)
    {
        if (m_queryActionDict.ContainsKey(act))
        {
            return m_queryActionDict[act];
        }
        string detail = BuildQuery<T>(act);
        m_queryActionDict.Add(act, detail);
        return detail;
    }

    /// <summary>
    /// Chooses a template from the action's integer value: 1 to 24 select every field, 27 to 64
    /// filter on the first key field, and 67 to 70 filter on the first two key fields. All other
    /// values, including 25, 26, 65 and 66, go to the switch. A value the switch does not list
    /// returns an empty string. The class T must carry a TableAttribute, or indexing [0] throws,
    /// even for cases that name a fixed table.
    /// </summary>
    public string BuildQuery<T>(DBQueryAction act)
    {

        string result = string.Empty;
        var baseType = typeof(T);
        DBExtension.TableAttribute tableAtt = (DBExtension.TableAttribute)baseType.GetCustomAttributes(typeof(DBExtension.TableAttribute), false)[0];
        if ((int)act > 0 && (int)act < 25)
        {
            result = BuildSelectQuery_Default<T>(tableAtt.Table);
        }
        else if ((int)act > 26 && (int)act < 65)
        {
            result = BuildSelectQuery_WhereKey<T>(tableAtt.Table);
        }
        else if ((int)act > 66 && (int)act < 71)
        {
            result = BuildSelectQuery_WhereKeyAKeyB<T>(tableAtt.Table);
        }
        else
        {
            switch (act)
            {
                case DBQueryAction.select_sp_all_worlds:
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " order by `id`";
                    break;
                case DBQueryAction.select_sp_all_map_group_in_world:
                    // {0}, {1} and {2} in these templates are filled later by string.Format from
                    // the caller's params, in that order.
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `world` = {0} and `firstEnter` = 0 order by `worldIndex`";
                    break;
                case DBQueryAction.select_sp_get_map_by_scene:
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `scene` = {0}";
                    break;
                case DBQueryAction.select_sp_get_first_time_map:
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `world` = {0} and `worldIndex` = {1} and `firstEnter` = 1";
                    break;
                case DBQueryAction.select_sp_lootlist_with_tag_level_limit:
                    // Matches a row when any bit of the {1} mask is also set in `tag`, and the
                    // level {2} lies within the row's inclusive levelMin to levelMax range.
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `lootID` = {0} and (`tag` & {1}) != 0 and {2} between `levelMin` and `levelMax`";
                    break;
                case DBQueryAction.select_sp_goitype_totalweight:
                    // Reads from mapSpawner directly rather than from T's table, and returns a
                    // single total column that QueryIntValue can read as column 0.
                    result = "select sum(`goiWeight`) total from mapSpawner where `goiType` = {0}";
                    break;

                case DBQueryAction.select_sp_random_spawner:
                    // Performs a weighted pick. The self-join sums goiWeight over every row with
                    // the same or a lower id, giving a running total per row, and the row returned
                    // is the first whose running total reaches {2}. For example, with weights 3, 5
                    // and 2 at ids 1, 2 and 3, the totals are 3, 8 and 10, so a threshold of 6
                    // returns id 2. A threshold above the grand total returns no row.
                    result = @"select t3.* from
						(select  t1.*, sum(t2.goiWeight) as sum
						from mapSpawner  t1
						inner join mapSpawner t2 on t1.id >= t2.id
						where t1.goiType = {0} and t2.goiType = {1}
						group by t1.id
						order by t1.id) t3
						where t3.sum >= {2}
						order by sum
						limit 1";
                    break;


                case DBQueryAction.select_sp_item_by_typeId_and_itemId:
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `typeId` = {0} and `itemID` = {1}";
                    break;

                case DBQueryAction.select_sp_resource_by_buildingId:
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `buildingType` = {0}";
                    break;

                case DBQueryAction.select_sp_lock_area_by_islandId_and_index:
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `island` = {0} and `areaIndex` = {1}";
                    break;

                case DBQueryAction.select_sp_lock_areas_by_isalndId:
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `island` = {0}";
                    break;

                case DBQueryAction.select_sp_resource_by_player_level:
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `unlockLevel`  <= {0}";
                    break;
               case DBQueryAction.select_sp_all_resource:
                    result = BuildSelectQuery_Default<T>(tableAtt.Table) + " where `clanRequestNum`  > {0}";
                    break;
                default:
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Lists every public field as a backquoted column name, so column names must match field
    /// names. The last field is handled outside the loop to close the list without a trailing
    /// comma. A type with no public fields makes fields.Length - 1 equal -1 and throws.
    /// AchievementConfigData gives "select `id`, `name`, `type`, ... `reward` from achievement".
    /// </summary>
    private string BuildSelectQuery_Default<T>(string table)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("select ");
        Type baseType = typeof(T);
        FieldInfo[] fields = baseType.GetFields();
        for (int i = 0; i < fields.Length - 1; i++)
        {
            sb.Append("`");
            sb.Append(fields[i].Name);
            sb.Append("`, ");
        }

        sb.Append("`");
        sb.Append(fields[fields.Length - 1].Name);
        sb.Append("` from ");
        sb.Append(table);
        return sb.ToString();
    }

    /// <summary>
    /// The filter column is the first field marked with KeyAttribute, in field order. With no key
    /// field, firstKey stays empty and the query ends in "where `` = {0}". AreaConfigData gives
    /// "select `id`, ... `aheadCost` from lockZone where `id` = {0}".
    /// </summary>
    private string BuildSelectQuery_WhereKey<T>(string table)
    {
        Type baseType = typeof(T);
        FieldInfo[] fields = baseType.GetFields();
        string firstKey = string.Empty;
        bool keyGot = false;
        StringBuilder sb = new StringBuilder();
        sb.Append("select ");
        for (int i = 0; i < fields.Length; i++)
        {
            if (!keyGot && fields[i].GetCustomAttributes(typeof(DBExtension.KeyAttribute), false).Length > 0)
            {
                firstKey = fields[i].Name;
                keyGot = true;
            }

            sb.Append("`");
            sb.Append(fields[i].Name);
            if (i == fields.Length - 1)
            {
                sb.Append("` from ");
            }
            else
            {
                sb.Append("`, ");
            }
        }
        sb.Append(table);
        sb.Append(" where `");
        sb.Append(firstKey);
        sb.Append("` = {0}");
        return sb.ToString();
    }

    /// <summary>
    /// Takes the first two key fields in field order; later key fields are ignored.
    /// BreedingConfigData gives "... from dinosaurBreeding where `maleId` = {0} and `femaleId` =
    /// {1}". With fewer than two key fields, the missing names stay empty.
    /// </summary>
    private string BuildSelectQuery_WhereKeyAKeyB<T>(string table)
    {
        Type baseType = typeof(T);
        FieldInfo[] fields = baseType.GetFields();
        string firstKey = string.Empty;
        string secondKey = string.Empty;
        int keyGotCounter = 0;
        StringBuilder sb = new StringBuilder();
        sb.Append("select ");
        for (int i = 0; i < fields.Length; i++)
        {
            if (keyGotCounter < 2 && fields[i].GetCustomAttributes(typeof(DBExtension.KeyAttribute), false).Length > 0)
            {
                if (keyGotCounter == 0)
                {
                    firstKey = fields[i].Name;
                }
                else
                {
                    secondKey = fields[i].Name;
                }
                ++keyGotCounter;
            }

            sb.Append("`");
            sb.Append(fields[i].Name);
            if (i == fields.Length - 1)
            {
                sb.Append("` from ");
            }
            else
            {
                sb.Append("`, ");
            }
        }
        sb.Append(table);
        sb.Append(" where `");
        sb.Append(firstKey);
        sb.Append("` = {0} and `");
        sb.Append(secondKey);
        sb.Append("` = {1}");
        return sb.ToString();
    }


    /// <summary>
    /// Returns column 0 of the first row as an int. It returns -1 when there is no row or when
    /// building, running or reading the query throws, so a stored -1 cannot be told apart from a
    /// failure.
    /// </summary>
    public int QueryIntValue<T>(DBQueryAction act, params object[] param)
    {
        SqliteDataReader reader = null;
        int result = -1;
        try
        {
            string sql = GetQueryDetailByAction<T>(act);
            sql = string.Format(sql, param);
            reader = m_db.ExecuteQuery(sql);
            if (reader.Read())
                result = reader.GetInt32(0);
        }
        catch (Exception ex)
        {
            Utility.LogError(ex.Message);
        }
        finally
        {
            // Closing the reader in finally runs on success, on a caught exception, and when the
            // try returns early.
            if (reader != null)
                reader.Close();
        }
        return result;
    }

    /// <summary>
    /// Builds one new T per row through its parameterless constructor, so T needs one. Any
    /// exception part way through clears the list, so the caller gets either every row or none.
    /// </summary>
    public List<T> GenericSelectAll<T>(DBQueryAction act, params object[] param)
    {

        SqliteDataReader reader = null;
        List<T> result = new List<T>();
        try
        {
            string sql = GetQueryDetailByAction<T>(act);
            sql = string.Format(sql, param);
            reader = m_db.ExecuteQuery(sql);
            while (reader.Read())
            {
                T temp = (T)Activator.CreateInstance(typeof(T));
                GenericParse(temp, reader);
                result.Add(temp);
            }
        }
        catch (Exception ex)
        {
            Utility.LogError(ex.Message);
            result.Clear();
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
        return result;
    }

    /// <summary>
    /// Only the first row is parsed and any further rows are ignored. No row or an error returns
    /// default(T), which is null for these class types.
    /// </summary>
    public T GenericSelect<T>(DBQueryAction act, params object[] param)
    {
        SqliteDataReader reader = null;
        try
        {
            string sql = GetQueryDetailByAction<T>(act);
            sql = string.Format(sql, param);
            reader = m_db.ExecuteQuery(sql);
            if (reader.Read())
            {
                T temp = (T)Activator.CreateInstance(typeof(T));
                GenericParse(temp, reader);
                return temp;
            }
        }
        catch (Exception ex)
        {
            Utility.LogError(ex.Message);
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
        return default(T);
    }

    /// <summary>
    /// Returns every id in dinosaurAvatar, or an empty list if reading fails part way through.
    /// </summary>
    public List<int> GetDinoAvatarList()
    {
        SqliteDataReader reader = null;
        List<int> result = new List<int>();
        try
        {
            string sql = "select `id` from dinosaurAvatar";
            reader = m_db.ExecuteQuery(sql);
            int temp = 0;
            while (reader.Read())
            {
                temp = reader.GetInt32(0);
                result.Add(temp);
            }
        }
        catch (Exception ex)
        {
            result.Clear();
            Utility.LogError(ex.Message);
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
        return result;
    }

    /// <summary>
    /// Uses select *, so values are read by the table's own column order: id, four prefab columns,
    /// the colour and decal columns, the effect columns, then sixteen accessory columns. The first
    /// twelve columns are read without a null check. The rest map a database NULL to "" or 0f.
    /// Returns null when no row matches or a read fails.
    /// </summary>
    public DinoAvatar LoadDinoAvatar(int id)
    {
        SqliteDataReader reader = null;
        DinoAvatar data = null;
        int index = 0;
        try
        {
            string sql = "select * from dinosaurAvatar where id = " + id;
            reader = m_db.ExecuteQuery(sql);
            if (reader.Read())
            {
                data = new DinoAvatar();
                data.id = reader.GetInt32(index++);
                data.prefab_home = reader.GetString(index++);
                data.prefab_out = reader.GetString(index++);
                data.prefab_hugeHabitat = reader.GetString(index++);
                data.prefab_qteBattle = reader.GetString(index++);

                data.col_main = reader.GetString(index++);
                data.col_a = reader.GetString(index++);
                data.col_b = reader.GetString(index++);
                data.col_hl = reader.GetString(index++);
                data.col_decal_a = reader.GetString(index++);
                data.tex_decal_a = reader.GetString(index++);
                data.col_decal_b = reader.GetString(index++);
                // index++ inside IsDBNull moves past the column before GetString runs, so index -
                // 1 reads the same column that was just tested.
                data.tex_decal_b = reader.IsDBNull(index++) ? "" : reader.GetString(index - 1);
                data.eff_col = reader.IsDBNull(index++) ? "" : reader.GetString(index - 1);
                data.eff_tex = reader.IsDBNull(index++) ? "" : reader.GetString(index - 1);
                data.eff_mask = reader.IsDBNull(index++) ? "" : reader.GetString(index - 1);
                data.eff_wave_coe = reader.IsDBNull(index++) ? 0f : reader.GetFloat(index - 1);
                data.eff_wave_spd = reader.IsDBNull(index++) ? 0f : reader.GetFloat(index - 1);
                data.eff_tiling = reader.IsDBNull(index++) ? "" : reader.GetString(index - 1);
                data.eff_flow = reader.IsDBNull(index++) ? "" : reader.GetString(index - 1);

                for (int i = 0; i < 16; i++)
                {
                    // Fills sixteen slots of dino_accessory, so the array must already exist with
                    // at least that length; a shorter or null array throws and the whole record is
                    // discarded.
                    data.dino_accessory[i] = reader.IsDBNull(index++) ? "" : reader.GetString(index - 1);
                }
            }

        }
        catch (Exception ex)
        {
            data = null;
            // index has already moved past the column being read, so the logged index helps locate
            // the failing column.
            Utility.LogError(ex.Message + " idx " + index + " id " + id);
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
        return data;
    }

    /// <summary>
    /// Doubles every single quote so that a value stays inside its quoted SQL literal; for example,
    /// it's becomes it''s. A null value becomes an empty string.
    /// </summary>
    private static string EscapeSql(object value)
    {
        return value == null ? string.Empty : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Rewrites the colour, texture, effect and accessory columns of the row whose id equals
    /// data.id; the id and the four prefab columns are left unchanged. Each appended piece closes
    /// the previous quoted value and opens the next, so the final "' where" closes the last
    /// accessory value. A missing id matches no row.
    /// </summary>
    public void UpdateDinoAvatar(DinoAvatar data)
    {
        SqliteDataReader reader = null;
        try
        {
            string sql = "update dinosaurAvatar set";
            sql += " `colMain`='" + EscapeSql(data.col_main);
            sql += "', `colA`='" + EscapeSql(data.col_a);
            sql += "', `colB`='" + EscapeSql(data.col_b);
            sql += "', `colHl`='" + EscapeSql(data.col_hl);
            sql += "', `colDecalA`='" + EscapeSql(data.col_decal_a);
            sql += "', `texDecalA`='" + EscapeSql(data.tex_decal_a);
            sql += "', `colDecalB`='" + EscapeSql(data.col_decal_b);
            sql += "', `texDecalB`='" + EscapeSql(data.tex_decal_b);
            sql += "', `effCol`='" + EscapeSql(data.eff_col);
            sql += "', `effTex`='" + EscapeSql(data.eff_tex);
            sql += "', `effMask`='" + EscapeSql(data.eff_mask);
            // Floats are written with two decimals inside quotes, so 0.5 is stored as '0.50'.
            sql += "', `effWaveCoe`='" + data.eff_wave_coe.ToString("F2");
            sql += "', `effWaveSpd`='" + data.eff_wave_spd.ToString("F2");
            sql += "', `effTiling`='" + EscapeSql(data.eff_tiling);
            sql += "', `effFlow`='" + EscapeSql(data.eff_flow);

            for (int i = 0; i < 16; i++)
            {
                sql += "', `acc" + i.ToString() + "`='" + EscapeSql(data.dino_accessory[i]);
            }
            sql += "' where `id`=" + data.id;
            m_db.ExecuteQuery(sql);
        }
        catch (Exception ex)
        {
            Utility.LogError(ex.Message);
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
    }

    /// <summary>
    /// Picks the new id as one more than the current maximum, but never below 1001. A maximum of
    /// 999 gives 1001 and a maximum of 1005 gives 1006. The id chosen is not returned and data.id
    /// is not changed.
    /// </summary>
    public void SaveDinoAvatar(DinoAvatar data)
    {
        SqliteDataReader reader = null;
        try
        {
            int available_id = 0;
            string sql = "select max(`id`) from dinosaurAvatar";
            reader = m_db.ExecuteQuery(sql);
            if (reader.Read())
            {
                available_id = reader.GetInt32(0);
            }
            if (available_id < 1000) available_id = 1001;
            else available_id++;

            // The insert has no column list, so the values must follow the table's column order
            // exactly: id, four prefabs, eleven strings, two floats, two strings, then sixteen
            // accessories, matching the read order in LoadDinoAvatar.
            sql = "insert into dinosaurAvatar values (";
            sql += available_id.ToString();
            sql += ", '" + EscapeSql(data.prefab_home);
            sql += "', '" + EscapeSql(data.prefab_out);
            sql += "', '" + EscapeSql(data.prefab_hugeHabitat);
            sql += "', '" + EscapeSql(data.prefab_qteBattle);

            sql += "', '" + EscapeSql(data.col_main);
            sql += "', '" + EscapeSql(data.col_a);
            sql += "', '" + EscapeSql(data.col_b);
            sql += "', '" + EscapeSql(data.col_hl);
            sql += "', '" + EscapeSql(data.col_decal_a);
            sql += "', '" + EscapeSql(data.tex_decal_a);
            sql += "', '" + EscapeSql(data.col_decal_b);
            sql += "', '" + EscapeSql(data.tex_decal_b);
            sql += "', '" + EscapeSql(data.eff_col);
            sql += "', '" + EscapeSql(data.eff_tex);
            sql += "', '" + EscapeSql(data.eff_mask);
            sql += "', '" + data.eff_wave_coe.ToString("F2");
            sql += "', '" + data.eff_wave_spd.ToString("F2");
            sql += "', '" + EscapeSql(data.eff_tiling);
            sql += "', '" + EscapeSql(data.eff_flow);

            for (int i = 0; i < 16; i++)
            {
                sql += "', '" + EscapeSql(data.dino_accessory[i]);
            }
            sql += "')";
            Utility.Log("full sql " + sql);
            m_db.ExecuteQuery(sql);
        }
        catch (Exception ex)
        {
            Utility.LogError(ex.Message);
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
    }
}

/// <summary>
/// The reflection builders map each public field to a column of the same name, in declaration
/// order, so adding, renaming or reordering a field changes the SQL and the parse together. There
/// is no Key field, so only the actions that select every field can produce a usable query for this
/// class.
/// </summary>
[DBExtension.Table(Table = "achievement")]
public class AchievementConfigData
{
    public int id;
    public string name;
    public int type;
    public List<int> para;
    public List<int> num;
    public string icon;
    /// <summary>
    /// Parsed with the default separators, '_' between pairs and '#' inside each pair.
    /// </summary>
    public List<KeyValuePair<int, int>> reward;
}

[DBExtension.Table(Table = "lockZone")]
public class AreaConfigData
{
    [DBExtension.Key]
    public int id;
    public int island;
    public int areaIndex;
    public int unlockLevel;
    /// <summary>
    /// Parsed from "key#value" text; m_currency and m_price below read its Key and Value.
    /// </summary>
    public KeyValuePair<int, int> cost;
    public KeyValuePair<int, int> aheadCost;

    /// <summary>
    /// Properties are not returned by GetFields, so these two computed members add no column to the
    /// queries. The currency comes from the itemID of the item config looked up by cost.Key and
    /// cast to Currency, so that lookup must find a config for the key.
    /// </summary>
    public Currency m_currency
    {
        get
        {
            ItemConfigData itemConfigData = Singleton<StorageMgr>.Instance.GetItemConfigData(cost.Key);
            return (Currency)itemConfigData.itemID;
        }
    }

    public int m_price { get { return cost.Value; } }
}

[DBExtension.Table(Table = "blueprint")]
public class BluePrintConfigData
{
    [DBExtension.Key]
    public int id;
    public int sort;
    public int type;
    public string typeName;
    public int fitType;
    public string prefab;
    public string animation;
    public int minLevel;
    public KeyValuePair<int, int> installCost;
    public string sourceDescription;
    public int sourceType;
    public string scene;
    public int pieceID;
    public int pieceNeeded;
}

[DBExtension.Table(Table = "blueprintPiece")]
public class BluePrintPieceData
{
    [DBExtension.Key]
    public int id;
    public int clanRequestUnlockLevel;
    public int clanRequestNum;
    public KeyValuePair<int, int> clanRequestReward;
}

/// <summary>
/// Both ids carry KeyAttribute, so the two-key builder filters on maleId and then femaleId, in that
/// order.
/// </summary>
[DBExtension.Table(Table = "dinosaurBreeding")]
public class BreedingConfigData
{
    [DBExtension.Key]
    public int maleId;
    [DBExtension.Key]
    public int femaleId;
    public int duration;
    public KeyValuePair<int, int> cost;
    public int eggId;
    public KeyValuePair<int, int> reward;
}

[DBExtension.Table(Table = "building")]
public class BuildingBaseConfigData
{
    [DBExtension.Key]
    public int id;
    public string name;
    public int gridSizeX;
    public int gridSizeZ;
    public bool isFixed;
    public int function;
    public int maxLevel;
    public int island;
    public bool storable;
    public string description;
    public string texture;
    public bool init;
    public string prefabUnbuilt;
    public string shadow;
}

[DBExtension.Table(Table = "buildingPic")]
public class BuildingPictureConfigData
{
    [DBExtension.Key]
    public int id;
    public string path;
}

/// <summary>
/// Only buildingID is marked as a key, so the single-key builder filters on it, and any rows with
/// the same buildingID but different buildingIndex or level all match.
/// </summary>
[DBExtension.Table(Table = "buildingEntityUpgrade")]
public class BuildingUpgradeData
{
    [DBExtension.Key]
    public int buildingID;
    public int buildingIndex;
    public int level;
    public int unlockLevel;
    public KeyValuePair<int, int> upgradeCost;
    public KeyValuePair<int, int> upgradeReward;
    public List<int> mainParams;
    public float upgradeDuration;
    public float upgradeEndDuration;
    public string animation1;
    public string animation2;
    public string upgradeDesc;
    public string text1;
    public string text2;
    public string prefab;
    public string icon;
    public KeyValuePair<int, int> upgradeAheadCost;
    public string unlockDesc;
    /// <summary>
    /// The string and integer lists below split on '_' by default, so a list of story lines must
    /// not contain '_' unless a SplitAttribute gives another separator.
    /// </summary>
    public List<string> unlockStory;
    public List<int> emotionIndex;
    public List<int> fogNear;
    public List<string> fogColor;
    public List<int> picId;
    public List<string> roleName;
    public List<string> unlockStoryBefore;
    public List<int> emotionIndexBefore;
    public List<int> fogNearBefore;
    public List<string> fogColorBefore;
    public List<int> picIdBefore;
    public List<string> roleNameBefore;
    public int unlockStoryBeforeTriggerType;
}

/// <summary>
/// The cost column uses StringToPair's default '#' separator, as in "101#5".
/// </summary>
[DBExtension.Table(Table = "buyEnergy")]
public class BuyEnergyData
{
    [DBExtension.Key]
    public int id;
    public KeyValuePair<int, int> cost;
}
