/*
 * Editor toolbar for a world editing scene. On start it tints the lock icons from World's colour
 * list and shows an icon for each locked area of the current island. Button presses are then
 * forwarded to WorldEditor. The five main buttons and two sub-panels act as a mode switch: Edit or
 * Unlock hides the main buttons and opens one panel, and Cancel or Apply restores the buttons and
 * closes both panels before telling WorldEditor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Farmland
{
    public class EditMainUI : BaseUI
    {
        public Button m_btnSave;
        public Button m_btnExport;
        public Button m_btnBuildingList;
        public Button m_btnEdit;
        public Button m_btnUnlock;

        public GameObject m_eidtRoot;
        public GameObject m_unlockRoot;

        /// <summary>
        /// Lock icons indexed by area: entry i takes colour World.m_listClrLock[i] and stands for
        /// area index i+1.
        /// </summary>
        public List<Image> m_listBtnLock;

        private void Start()
        {
            // 设置锁的颜色
            for(int i = 0; i < m_listBtnLock.Count; ++i)
            {
                // World.m_listClrLock needs at least as many entries as this list, or the indexer
                // throws.
                m_listBtnLock[i].color = World.Instance.m_listClrLock[i];
            }

            // 设置锁的状态
            List<AreaConfigData> listList = Singleton<DataMgr>.Instance.GenericSelectAll<AreaConfigData>(
                DBQueryAction.select_sp_lock_areas_by_isalndId,
                Singleton<IslandDataMgr>.Instance.CurrentIsland.id);
            if (listList != null && listList.Count > 0)
            {
                for (int i = 0; i < listList.Count; ++i)
                {
                    // areaIndex is 1-based, so area 1 shows m_listBtnLock[0] and area 3 shows
                    // m_listBtnLock[2]; icons are only switched on here.
                    m_listBtnLock[listList[i].areaIndex - 1].gameObject.SetActive(true);
                }
            }
        }

        public void OnBtnSave()
        {
            WorldEditor.Instance.OnButton_Save();
            // Building data is saved separately from the world save done just above.
            Singleton<Farmland.Data.BuildingDataMgr>.Instance.SaveBuildFile();
        }

        public void OnBtnExport()
        {
            WorldEditor.Instance.OnButton_Dump();
        }

        public void OnBtnBuildingList()
        {
            BuildingListUI.Open();
        }

        public void OnBtnEdit()
        {
            m_btnSave.gameObject.SetActive(false);
            m_btnExport.gameObject.SetActive(false);
            m_btnBuildingList.gameObject.SetActive(false);
            m_btnEdit.gameObject.SetActive(false);
            m_btnUnlock.gameObject.SetActive(false);

            // In edit mode only the edit panel stays visible until Cancel or Apply.
            m_eidtRoot.SetActive(true);
            m_unlockRoot.SetActive(false);

            WorldEditor.Instance.OnButton_Edit();
        }

        public void OnBtnUnlock()
        {
            m_btnSave.gameObject.SetActive(false);
            m_btnExport.gameObject.SetActive(false);
            m_btnBuildingList.gameObject.SetActive(false);
            m_btnEdit.gameObject.SetActive(false);
            m_btnUnlock.gameObject.SetActive(false);

            m_eidtRoot.SetActive(false);
            m_unlockRoot.SetActive(true);

            WorldEditor.Instance.OnButton_Lock();
        }

        public void OnBtnFree()
        {
            WorldEditor.Instance.OnButton_SetFree();
        }

        public void OnBtnBlock()
        {
            WorldEditor.Instance.OnButton_SetBlock();
        }

        public void OnBtnCancel()
        {
            m_btnSave.gameObject.SetActive(true);
            m_btnExport.gameObject.SetActive(true);
            m_btnBuildingList.gameObject.SetActive(true);
            m_btnEdit.gameObject.SetActive(true);
            m_btnUnlock.gameObject.SetActive(true);

            m_eidtRoot.SetActive(false);
            m_unlockRoot.SetActive(false);

            WorldEditor.Instance.OnButton_Cancel();
        }

        public void OnBtnApply()
        {
            m_btnSave.gameObject.SetActive(true);
            m_btnExport.gameObject.SetActive(true);
            m_btnBuildingList.gameObject.SetActive(true);
            m_btnEdit.gameObject.SetActive(true);
            m_btnUnlock.gameObject.SetActive(true);

            m_eidtRoot.SetActive(false);
            m_unlockRoot.SetActive(false);

            WorldEditor.Instance.OnButton_Apply();
        }

        /// <summary>
        /// The clicked object's name must be an integer string, e.g. a child named "5" locks cell
        /// 5; int.Parse throws on any other name.
        /// </summary>
        public void OnBtnLockItems(UnityEngine.GameObject obj)
        {
            int index = int.Parse(obj.name);
            WorldEditor.Instance.SetCellLock(index);
        }
    }
}
