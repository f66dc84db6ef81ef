using System.IO;
using System.Text;
using UnityEngine;

namespace Farmland
{
    /// <summary>
    /// The island map editor of editor mode (Core.m_editorMode, buttons on EditMainUI).
    /// Edit (CM_EditCell) or Lock (CM_LockCell) starts an edit: dragging over the island selects a rectangle of cells
    /// (shown by EditableCell); SetFree/SetBlock change their cell type, the Up/Down arrow keys raise or lower them (edit mode),
    /// SetCellLock gives them a lock-area index (lock mode); Apply writes the change into the chunks, Cancel drops it.
    /// Save writes the world files, Dump writes a readable grid of the island's cells beside them.
    /// </summary>
    public class WorldEditor : SingletonMonoBehaviour<WorldEditor>
    {
        public EditableCell m_editableCell;

        private bool m_selecting;
        private bool m_hasArea;
        private int m_fromX;
        private int m_fromZ;
        private int m_toX;
        private int m_toZ;
        private int m_height;

        public EditCtrlMode CurrentMode { get; private set; }

        /// <summary>Whether the selected cells were given a new type or lock (EditableCell then colours them by it).</summary>
        public bool ChangedValue { get; private set; }

        /// <summary>Off while a building is being moved.</summary>
        public bool OperateEnable { get; set; } = true;

        private void Awake()
        {
            if (m_editableCell == null)
            {
                GameObject go = new GameObject("EditableCell");
                go.transform.SetParent(transform, false);
                go.AddComponent<MeshFilter>();
                go.AddComponent<MeshRenderer>();
                go.AddComponent<MeshCollider>();
                m_editableCell = go.AddComponent<EditableCell>();
            }
            m_editableCell.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (!Core.Instance.m_editorMode || !OperateEnable || CurrentMode == EditCtrlMode.CM_Select)
                return;

            int x, z;
            if (Input.GetMouseButtonDown(0) && !Utility.IsPointerOverUIObject() && PickCell(out x, out z))
            {
                if (m_hasArea)
                    m_editableCell.OnCancel();
                m_hasArea = false;
                m_selecting = true;
                m_height = 0;
                ChangedValue = false;
                m_fromX = m_toX = x;
                m_fromZ = m_toZ = z;
                m_editableCell.gameObject.SetActive(true);
                m_editableCell.OnSelectedAreaChange(m_fromX, m_fromZ, m_toX, m_toZ);
            }
            else if (m_selecting && Input.GetMouseButtonUp(0))
            {
                m_selecting = false;
                m_hasArea = true;
                m_editableCell.DrawEditArea();
            }
            else if (m_selecting && PickCell(out x, out z) && (x != m_toX || z != m_toZ))
            {
                m_toX = x;
                m_toZ = z;
                m_editableCell.OnSelectedAreaChange(m_fromX, m_fromZ, m_toX, m_toZ);
            }

            if (CurrentMode == EditCtrlMode.CM_EditCell && m_hasArea)
            {
                if (Input.GetKeyDown(KeyCode.UpArrow))
                    ChangeHeight(1);
                else if (Input.GetKeyDown(KeyCode.DownArrow))
                    ChangeHeight(-1);
            }
        }

        // the cell under the pointer on the ground plane; cell x is centred on x * CellSize
        private bool PickCell(out int x, out int z)
        {
            x = 0;
            z = 0;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Plane ground = new Plane(Vector3.up, Vector3.zero);
            float enter;
            if (!ground.Raycast(ray, out enter))
                return false;

            Vector3 p = ray.GetPoint(enter);
            int maxX = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncX * World.Instance.ChunkWidth - 1;
            int maxZ = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncZ * World.Instance.ChunkWidth - 1;
            x = Mathf.Clamp(Mathf.RoundToInt(p.x / World.Instance.CellSize), 0, maxX);
            z = Mathf.Clamp(Mathf.RoundToInt(p.z / World.Instance.CellSize), 0, maxZ);
            return true;
        }

        private void ChangeHeight(int delta)
        {
            if (m_editableCell.OnHeightChange(m_height + delta))
            {
                m_height += delta;
                ChangedValue = true;
            }
        }

        private void BeginEdit(EditCtrlMode mode)
        {
            CurrentMode = mode;
            m_selecting = false;
            m_hasArea = false;
            m_height = 0;
            ChangedValue = false;
            // dragging selects cells instead of panning the camera
            Core.Instance.CurrentIsland.m_playModeCamera.enabled = false;
        }

        private void EndEdit()
        {
            CurrentMode = EditCtrlMode.CM_Select;
            m_selecting = false;
            m_hasArea = false;
            m_height = 0;
            ChangedValue = false;
            m_editableCell.gameObject.SetActive(false);
            Core.Instance.CurrentIsland.m_playModeCamera.enabled = true;
        }

        public void OnButton_Edit()
        {
            BeginEdit(EditCtrlMode.CM_EditCell);
        }

        public void OnButton_Lock()
        {
            BeginEdit(EditCtrlMode.CM_LockCell);
        }

        public void OnButton_SetFree()
        {
            SetCellType(CellType.free);
        }

        public void OnButton_SetBlock()
        {
            SetCellType(CellType.unavailable);
        }

        private void SetCellType(CellType ct)
        {
            if (!m_hasArea)
                return;
            ChangedValue = true;
            m_editableCell.OnSetCellType(ct);
        }

        public void SetCellLock(int index)
        {
            if (!m_hasArea)
                return;
            ChangedValue = true;
            m_editableCell.OnSetLock(index);
        }

        public void OnButton_Apply()
        {
            if (m_hasArea)
                m_editableCell.OnApply();
            EndEdit();
        }

        public void OnButton_Cancel()
        {
            if (m_hasArea)
                m_editableCell.OnCancel();
            EndEdit();
        }

        public void OnButton_Save()
        {
            ChunkMgr.Instance.SaveWorld();
            World.Instance.SaveWorldParam();
        }

        /// <summary>
        /// Writes &lt;world root&gt;/&lt;island id&gt;/dump.txt: one line per cell row z, each cell as "type:height:lock".
        /// </summary>
        public void OnButton_Dump()
        {
            int width = World.Instance.ChunkWidth;
            int sizeX = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncX * width;
            int sizeZ = Singleton<IslandDataMgr>.Instance.CurrentIsland.truncZ * width;

            StringBuilder sb = new StringBuilder();
            for (int z = 0; z < sizeZ; ++z)
            {
                for (int x = 0; x < sizeX; ++x)
                {
                    int cell = ChunkMgr.Instance.GetChunk(x / width, z / width).GetCellInfoSimple(x % width, z % width);
                    if (x > 0)
                        sb.Append(',');
                    sb.Append(cell & 0xff).Append(':').Append((cell >> 8) & 0xff).Append(':').Append((cell >> 16) & 0xff);
                }
                sb.Append('\n');
            }

            Directory.CreateDirectory(ChunkMgr.Instance.RootPath);
            File.WriteAllText(Path.Combine(ChunkMgr.Instance.RootPath, "dump.txt"), sb.ToString());
        }
    }
}
