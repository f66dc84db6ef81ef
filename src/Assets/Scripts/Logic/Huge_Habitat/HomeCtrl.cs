namespace Farmland
{
    using System.Collections.Generic;
    using UnityEngine;
    using Farmland.Data;

    /// <summary>
    /// The home of the huge habitat. The habitat shows only so many dinosaurs at once; the others stay home
    /// (AddLeftDinos). A dinosaur that walks in stays home, and the one that has waited longest comes out in its place,
    /// so that every dinosaur of the habitat is seen in turn. One dinosaur goes through the door at a time.
    /// </summary>
    public class HomeCtrl : MonoBehaviour, IFacility
    {
        readonly List<DinosaurData> m_leftDinos = new List<DinosaurData>();
        GameObject m_occupant;  // the dinosaur that holds the door

        public void AddLeftDinos(List<DinosaurData> dinos)
        {
            m_leftDinos.Clear();
            m_leftDinos.AddRange(dinos);
        }

        public Vector3 GetEntryPos()
        {
            return GetShowPos().position;
        }

        public Vector3 GetEntryDir()
        {
            return GetShowPos().forward;
        }

        public bool IsAvailable()
        {
            return m_occupant == null;
        }

        public bool IsAvailable(int id)
        {
            return IsAvailable();
        }

        public GameObject GetMode()
        {
            return gameObject;
        }

        public Transform GetShowPos()
        {
            return transform.Find("entry");
        }

        public Transform GetCameraPos()
        {
            return transform.Find("camera");
        }

        public bool Receive_Occupy(GameObject obj)
        {
            if (m_occupant != null)
                return false;
            m_occupant = obj;
            return true;
        }

        public void Receive_RequestEnter(GameObject obj)
        {
            if (obj == m_occupant)
                Send_BeginEnter(obj);
        }

        public void Receive_RequestLeave(GameObject obj)
        {
            Send_BeginLeave(obj);
        }

        // In: it stays home, and the next one comes out.
        public void Receive_EnterFinish(GameObject obj)
        {
            if (obj == m_occupant)
                m_occupant = null;
            HugeHabitatDinosaur dino = obj.GetComponent<HugeHabitatDinosaur>();
            if (dino != null)
            {
                DinosaurData data = DinosaurDataMgr.Instance.GetDinoByID(dino.DinoId);
                if (data != null)
                    m_leftDinos.Add(data);
                Singleton<HugeHabitatDinosaurMgr>.Instance.DinoLeaveHugeHabitat(dino.DinoId);
            }
            Destroy(obj);
            SendOutNext();
        }

        public void Receive_LeaveFinish(GameObject obj, int id)
        {
            if (obj == m_occupant)
                m_occupant = null;
        }

        public void Receive_AddLeaveQueue(GameObject obj)
        {
            Send_CanLeave(obj);
        }

        public void Receive_ShowDinosaur(GameObject obj)
        {
            Singleton<HugeHabitatDinosaurMgr>.Instance.ShowDinosaur = true;
            if (obj == m_occupant)
                m_occupant = null;
            obj.transform.SetParent(GetShowPos());
            obj.transform.localPosition = Vector3.zero;
            obj.transform.forward = GetShowPos().forward;
        }

        public void Receive_Release(GameObject obj)
        {
            if (obj == m_occupant)
                m_occupant = null;
        }

        public void Send_BeginEnter(GameObject obj)
        {
            obj.SendMessage("BeginEnter", "inHome");
        }

        public void Send_BeginLeave(GameObject obj)
        {
            obj.SendMessage("BeginLeave", "out");
        }

        public void Send_CanLeave(GameObject obj)
        {
            obj.SendMessage("CanLeave");
        }

        // Out comes the first one still living here: not already walking the habitat (shown from the list), not sold,
        // not sent back to the village.
        void SendOutNext()
        {
            int habitatIsland = IslandDataMgr.Instance.GetHugeHabitIsland().id;
            Dictionary<int, DinosaurData> shown = Singleton<HugeHabitatDinosaurMgr>.Instance.GetDinoInHugeHabitat();
            while (m_leftDinos.Count > 0)
            {
                DinosaurData data = m_leftDinos[0];
                m_leftDinos.RemoveAt(0);
                int id = data.m_rtData.m_id;
                if (shown.ContainsKey(id) || DinosaurDataMgr.Instance.GetDinoByID(id) == null || data.m_rtData.m_islandId != habitatIsland)
                    continue;

                GameObject go = DinoUtility.CreateDinosaur_HugeHabitat(DinosaurDataMgr.Instance.GetDinoAvatar(data.m_upgradeData.avatar));
                go.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);    // the habitat's dinosaur size (HugeHabitatDinosaurMgr)
                go.transform.position = GetEntryPos();
                go.transform.forward = GetEntryDir();
                HugeHabitatDinosaur dino = go.AddComponent<HugeHabitatDinosaur>();
                dino.Init(id);
                Singleton<HugeHabitatDinosaurMgr>.Instance.DinoEnterHugeHabitat(data, go);
                return;
            }
        }
    }
}
