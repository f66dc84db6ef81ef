/*
 * Holds the world's grid settings as inspector fields and reads or writes them as a small binary
 * file named "cfg" under Platform.GetWorldStorageRoot(). Init calls LoadWorldParam, and Awake
 * together with the Instance getter gives other code one World to reach. The file holds five
 * values in a fixed order, and SaveWorldParam writes them in the same order LoadWorldParam reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Random = System.Random;
using UnityEngine;
namespace Farmland
{

    public class World : MonoBehaviour
    {
        [SerializeField]
        private int m_islandID = 1;			// 立ち入り禁止エリア判定用。
        [SerializeField]
        private int m_chunkWidth = 16;      // チャンクの幅。
        [SerializeField]
        private float m_cellSize = 1.0f;    // セルの１辺の長さ。
        [SerializeField]
        private float m_cellHeightStep = 0.1f;  // セルの高さのステップ。
        [SerializeField]
        private float m_overlapAmout = 0.1f;    // セルの重なる部分の手前側にできるオフセット。

        public Color m_cellFree;
        public Color m_cellUnavailable;
        public Color m_cellOccupied;


        public Color m_cellSelect;

        public Color m_cellEditFree;
        public Color m_cellEditUnavailable;

        public List<Color> m_listClrLock;

        /// <summary>
        /// Searches the loaded scene when Awake has not yet stored an instance, and returns null if
        /// no World exists.
        /// </summary>
        public static World Instance {
            get {
                if (_instance == null)
                    _instance = FindObjectOfType<World>();
                return _instance;
            }
        }

        public void Init()
        {
            LoadWorldParam();
        }


        private static World _instance;

        private void Awake()
        {
            // Only the first World to wake is kept. A later one neither replaces it nor is
            // destroyed.
            if (_instance == null) {
                _instance = this;
            }
        }

        public int IslandID {
            get { return m_islandID; }
            set { m_islandID = value; }
        }

        public int ChunkWidth {
            get { return m_chunkWidth; }
            set { m_chunkWidth = value; }
        }

        public float CellSize {
            get { return m_cellSize; }
            set { m_cellSize = value; }
        }

        public float CellHeightStep {
            get { return m_cellHeightStep; }
            set { m_cellHeightStep = value; }
        }

        public float OverlapAmount {
            get { return m_overlapAmout; }
            set { m_overlapAmout = value; }
        }

        public bool LoadWorldParam()
        {
            string filename = Path.Combine(Platform.GetWorldStorageRoot(), "cfg");

            // A missing file is only logged: the serialized defaults stay and false is returned.
            if (!File.Exists(filename)) {
                Utility.Log("world cfg not found " + filename);
                return false;
            }

            BinaryReader reader = null;
            try {
                // The layout is 20 bytes: int chunk width, float cell size, float height step,
                // float overlap, int island ID. Each value is 4 bytes and little-endian, as
                // BinaryReader reads them.
                reader = new BinaryReader(File.OpenRead(filename));
                // Each property is set as soon as its value is read, so if reading fails partway,
                // the fields read before the failure keep their new values.
                ChunkWidth = reader.ReadInt32();
                CellSize = reader.ReadSingle();
                CellHeightStep = reader.ReadSingle();
                OverlapAmount = reader.ReadSingle();
                IslandID = reader.ReadInt32();
            }
            catch (Exception e) {
                Utility.Log(e.Message);
                return false;
            }
            finally {
                // Closing the reader also closes the file stream it wraps, on success and on
                // failure.
                if (reader != null)
                    reader.Close();
            }
            return true;
        }

        public bool SaveWorldParam()
        {
            string filename = Path.Combine(Platform.GetWorldStorageRoot(), "cfg");

            BinaryWriter writer = null;
            try {
                // FileMode.Create replaces any existing file. The order of writes below must match
                // the order of reads in LoadWorldParam.
                writer = new BinaryWriter(File.Open(filename, FileMode.Create));
                writer.Write(ChunkWidth);
                writer.Write(CellSize);
                writer.Write(CellHeightStep);
                writer.Write(OverlapAmount);
                writer.Write(IslandID);
                writer.Flush();
            }
            catch (Exception e) {
                Utility.Log(e.Message);
                return false;
            }
            finally {
                if (writer != null)
                    writer.Close();
            }
            return true;
        }
    }
}
