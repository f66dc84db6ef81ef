/*
 * Wraps one SQLite connection plus the command and reader of its latest query; OpenDB must run
 * before ExecuteQuery, and CloseDB releases all three and can be called again safely because each
 * field is null-checked.
 */
using UnityEngine;
using System;
using Mono.Data.Sqlite;

public class SQLiteHelper
{
    private SqliteConnection dbConnection;
    private SqliteCommand dbCommand;
    private SqliteDataReader dataReader;

    public SQLiteHelper()
    {

    }

    // 打开数据库
    public void OpenDB(string connectionString)
    {
        // Failures are caught and only their message is logged, so the method returns normally
        // whether or not the connection opened.
        try
        {
            dbConnection = new SqliteConnection(connectionString);
            dbConnection.Open();
        }
        catch (Exception e)
        {
            string temp1 = e.Message;
            Utility.Log(temp1);
        }
    }

    // 关闭数据库连接
    public void CloseDB()
    {
        if (dbCommand != null)
            dbCommand.Cancel();
        dbCommand = null;
        if (dataReader != null)
            dataReader.Close();
        dataReader = null;
        if (dbConnection != null)
            dbConnection.Close();
        dbConnection = null;
    }

    // 通过sql命令查询，返回SqliteDataReader
    public SqliteDataReader ExecuteQuery(string queryString)
    {
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = queryString;
        // The reader is also kept in a field so CloseDB can close it; a later query replaces it,
        // leaving only the newest reader for CloseDB.
        dataReader = dbCommand.ExecuteReader();
        return dataReader;
    }
}
