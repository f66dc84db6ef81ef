using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;

namespace Farmland
{
    /// <summary>
    /// Where the game keeps its files on the device.
    /// The config database ships as SQL text (StreamingAssets/data.sql) and is built into persistentDataPath/data.sqlite;
    /// the island world files (cfg and the chunk files per island) live under StreamingAssets/World.
    /// </summary>
    public static class Platform
    {
        private const string VersionFile = "version";
        private const string WorldFolder = "World";

        /// <summary>
        /// When the client version differs from the one that built the local files, the databases it built are dropped,
        /// so InitDataBasePath builds them again from this version's SQL.
        /// </summary>
        public static void CheckVersion()
        {
            string root = Application.persistentDataPath;
            string version = Core.Instance.MainVersionCode + "." + Core.Instance.BuildVersionCode;
            string versionPath = Path.Combine(root, VersionFile);

            Directory.CreateDirectory(root);
            if (File.Exists(versionPath) && File.ReadAllText(versionPath) == version)
                return;

            foreach (string db in Directory.GetFiles(root, "*.sqlite"))
            {
                File.Delete(db);
            }
            File.WriteAllText(versionPath, version);
        }

        /// <summary>
        /// Puts the database <paramref name="name"/> in place: builds it from the SQL text of the same name in StreamingAssets
        /// (data.sqlite from data.sql) when it is missing or older than the SQL.
        /// </summary>
        public static void InitDataBasePath(string name)
        {
            string sqlPath = Path.Combine(Application.streamingAssetsPath, Path.ChangeExtension(name, ".sql"));
            string dbPath = Path.Combine(Application.persistentDataPath, name);

            if (File.Exists(dbPath) && File.GetLastWriteTimeUtc(dbPath) >= File.GetLastWriteTimeUtc(sqlPath))
                return;

            // build beside the target and move it in, so an interrupted build never leaves a half-filled database
            string tmpPath = dbPath + ".tmp";
            if (File.Exists(tmpPath))
                File.Delete(tmpPath);

            SqliteConnection connection = new SqliteConnection("Data Source=" + tmpPath + ";Pooling=False");
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = "PRAGMA journal_mode=OFF; PRAGMA synchronous=OFF;\n" + File.ReadAllText(sqlPath);
            command.ExecuteNonQuery();
            connection.Close();

            if (File.Exists(dbPath))
                File.Delete(dbPath);
            File.Move(tmpPath, dbPath);
        }

        /// <summary>
        /// Makes sure the folder the world files are saved to exists (World.SaveWorldParam and ChunkMgr.SaveWorld write there in editor mode).
        /// </summary>
        public static void InitSaveDataPath()
        {
            Directory.CreateDirectory(GetWorldStorageRoot());
        }

        /// <summary>
        /// The connection string DataMgr opens for the database <paramref name="name"/>.
        /// </summary>
        public static string GetDBPath(string name)
        {
            return "Data Source=" + Path.Combine(Application.persistentDataPath, name);
        }

        /// <summary>
        /// Root of the world files: "cfg" (World) and "&lt;island id&gt;/chunk_&lt;x&gt;_&lt;z&gt;" (ChunkMgr).
        /// </summary>
        public static string GetWorldStorageRoot()
        {
            return Path.Combine(Application.streamingAssetsPath, WorldFolder);
        }
    }
}
