/*
 * Places dinosaurs that belong to the huge habitat island at spawn points and tracks which ones
 * are on the ground. LoadHugeHabitatDinosaur is a coroutine: it waits until BuildingMgr has
 * loaded, resets both dictionaries, starts path finding, requests HugeHabitatMaxShowNum entrance
 * positions and finds the HomeCtrl among the habitat buildings. LoadDinos then chooses which
 * dinosaurs to spawn, preferring distinct species, and hands the rest to that HomeCtrl. Both
 * dictionaries are keyed by runtime dinosaur id, one holding the data and the other the spawned
 * GameObject. AddDinosaurToHugeHabitatGround, DinoEnterHugeHabitat and DinoLeaveHugeHabitat each
 * update the two together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;

public class HugeHabitatDinosaurMgr : Singleton<HugeHabitatDinosaurMgr> {

    /// <summary>
    /// Set while loading to a HomeCtrl found under a HugeHabitatBuilding; it receives the dinosaurs
    /// that were not spawned.
    /// </summary>
    public HomeCtrl home;
    /// <summary>
    /// Found by object name while loading; ViewDinoInHugehabitat uses it as the display point.
    /// </summary>
    public Transform dinoPosition;

    /// <summary>
    /// Flags that are only stored here and exposed through ShowDinosaur and CanInteract.
    /// </summary>
    private bool isShowDino;
    private bool canInteract;

    //已经在巨型栖息地的恐龙
    private Dictionary<int, DinosaurData> m_dicDinosInHugeHabitat = new Dictionary<int, DinosaurData>();
    /// <summary>
    /// Spawned objects, which must share keys with m_dicDinosInHugeHabitat.
    /// </summary>
    private Dictionary<int, GameObject> m_dicDinoGos = new Dictionary<int, GameObject>();

    public IEnumerator LoadHugeHabitatDinosaur() {
        yield return new WaitUntil(()=> BuildingMgr.Instance.isLoaded);

        m_dicDinosInHugeHabitat.Clear();
        m_dicDinoGos.Clear();

        //初始化寻路
        Singleton<HugeHabitatTopographicInfo>.Instance.InitPathFinder();

        //根据加载点位置加载
        List<Vector3> entrances = Singleton<HugeHabitatTopographicInfo>.Instance.GetEntrances(Singleton<UtilityDataMgr>.Instance.ConfigData.HugeHabitatMaxShowNum);
        dinoPosition = GameObject.Find("FixedDinoRootPosition").transform;
        
        List<Build> buildings = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.HugeHabitatBuilding);
        if (buildings != null && buildings.Count > 0)
        {
            foreach (var building in buildings)
            {
                IFacility facility = building.gameObject.GetComponentInChildren<IFacility>();
                // If several buildings carry a HomeCtrl, the last one found is kept.
                if (facility is HomeCtrl)
                {
                    this.home = facility as HomeCtrl;
                }
            }
        }
        LoadDinos(entrances,this.home);

    }

    private void LoadDinos(List<Vector3> spawns,HomeCtrl home)
    {
        // 所有在岛的恐龙
        List<DinosaurData> dinos = new List<DinosaurData>();
        dinos.AddRange(DinosaurDataMgr.Instance.GetAnimalsByIsland(IslandDataMgr.Instance.GetHugeHabitIsland().id));
        List<int> idList=new List<int>();
        // Case 1: every dinosaur fits, so dinosaur i goes to spawns[i] and none are left over.
        // This needs spawns to hold at least dinos.Count positions.
        if(dinos.Count <= UtilityDataMgr.Instance.ConfigData.HugeHabitatMaxShowNum)
        {
            for(int i=0;i<dinos.Count;i++)
            {
                AddDinosaurToHugeHabitatGround(dinos[i],spawns[i]);
            }
            dinos.Clear();
        }
        else
        {
            int totalIds = GetIdNum(dinos);
            // Case 2: there are at least as many species as slots. Each spawn gets a random
            // dinosaur of a species not shown yet, and repeats drawn along the way are parked in
            // skipped, which later rejoins the leftovers.
            if(totalIds>=UtilityDataMgr.Instance.ConfigData.HugeHabitatMaxShowNum)
            {
                List<DinosaurData> skipped = new List<DinosaurData>();
                for(int i=0;i<spawns.Count;i++)
                {
                    //Random.Range切分（0至完）
                    DinosaurData dino=dinos[UnityEngine.Random.Range(0,dinos.Count)];
                    while (idList.Contains(dino.m_cfgData.id))
                    {
                        skipped.Add(dino);
                        dinos.Remove(dino);
                        // If the pool empties while searching for a new species, the last dinosaur
                        // drawn is placed even though its species repeats. It is taken back out of
                        // skipped because it is about to be spawned.
                        if(dinos.Count==0)
                        {
                            skipped.Remove(dino);
                            break;
                        }
                        dino= dinos[UnityEngine.Random.Range(0, dinos.Count)];
                    }
                    idList.Add(dino.m_cfgData.id);
                    dinos.Remove(dino);
                    AddDinosaurToHugeHabitatGround(dino, spawns[i]);
                }
                dinos.AddRange(skipped);
            }
            else
            {
                // Case 3: there are fewer species than slots. SplitDino leaves one dinosaur per
                // species in dinos and moves the repeats to dinosleft. The unique ones fill the
                // first slots in order, and later slots draw from dinosleft.
                List<DinosaurData> dinosleft= SplitDino(dinos);
                List<DinosaurData> skipped = new List<DinosaurData>();

                for (int i = 0; i < spawns.Count; i++)
                {
                    if (dinos.Count > 0)
                    {
                        AddDinosaurToHugeHabitatGround(dinos[0],spawns[i]);
                        dinos.Remove(dinos[0]);
                    }
                    else
                    {
                        //Random.Range切分（0至完）
                        DinosaurData dino= dinosleft[UnityEngine.Random.Range(0, dinosleft.Count)];
                        // idList records only species drawn from dinosleft, so a draw may share a
                        // species with one placed from the unique list.
                        while (idList.Contains(dino.m_cfgData.id))
                        {
                            skipped.Add(dino);
                            dinosleft.Remove(dino);
                            if(dinosleft.Count==0)
                            {
                                skipped.Remove(dino);
                                break;
                            }
                            dino=dinosleft[UnityEngine.Random.Range(0, dinosleft.Count)];
                        }
                        idList.Add(dino.m_cfgData.id);
                        dinosleft.Remove(dino);
                        AddDinosaurToHugeHabitatGround(dino,spawns[i]);
                        
                        // dinos now refers to dinosleft, so later iterations take the first branch
                        // and place dinosleft entries in order. The remaining pool becomes the
                        // leftover list passed to home.
                        dinos=dinosleft;
                    }
                    
                }
                dinos.AddRange(skipped);
            }
        }
        //加载剩余的恐龙
        if (home!=null)
        {
            home.AddLeftDinos(dinos);   
        }
    }

    /// <summary>
    /// Returns the number of distinct species config ids in the list.
    /// </summary>
    private int GetIdNum(List<DinosaurData> dinos)
    {
        List<int> idList = new List<int>();
        for (int i = 0; i < dinos.Count; i++)
        {
            if (!idList.Contains(dinos[i].m_cfgData.id))
            {
                idList.Add(dinos[i].m_cfgData.id);
            }
        }
        return idList.Count;
    }

    private List<DinosaurData> SplitDino(List<DinosaurData> dinos)
    {
        List<DinosaurData> dinoRest = new List<DinosaurData>();
        List<int> finalIDs = new List<int>();
        // Walks backwards so RemoveAt does not shift unvisited items. The last dinosaur of each
        // species stays in dinos, and earlier repeats are returned in reverse order.
        for (int i = dinos.Count - 1; i >= 0; i--)
        {
            if (!finalIDs.Contains(dinos[i].m_cfgData.id))
            {
                finalIDs.Add(dinos[i].m_cfgData.id);
            }
            else
            {

                dinoRest.Add(dinos[i]);
                dinos.RemoveAt(i);
            }
        }
        return dinoRest;
    }

    private void AddDinosaurToHugeHabitatGround(DinosaurData dino,Vector3 pos)
    {
        // Spawns the avatar at pos at 1.6 scale and attaches a HugeHabitatDinosaur set to the
        // runtime id. Dictionary.Add throws if that id is already registered.
        GameObject go = DinoUtility.CreateDinosaur_HugeHabitat(DinosaurDataMgr.Instance.GetDinoAvatar(dino.m_upgradeData.avatar));
        go.transform.localScale = new Vector3(1.6f,1.6f,1.6f);
        go.transform.position = pos;
        HugeHabitatDinosaur hd = go.AddComponent<HugeHabitatDinosaur>();
        hd.Init(dino.m_rtData.m_id);

        m_dicDinoGos.Add(dino.m_rtData.m_id,go);
        m_dicDinosInHugeHabitat.Add(dino.m_rtData.m_id,dino);
    }


    #region 向外提供功能

    /// 获取巨型栖息地所有恐龙
    public Dictionary<int, DinosaurData> GetDinoInHugeHabitat() {
        return m_dicDinosInHugeHabitat;
    }


    /// 进入巨型栖息地
    public bool DinoEnterHugeHabitat(DinosaurData dino, GameObject dinoGo) {
        // Rejects ids already present so the two dictionaries stay in step.
        if(m_dicDinosInHugeHabitat.ContainsKey(dino.m_rtData.m_id))return false;

        m_dicDinosInHugeHabitat.Add(dino.m_rtData.m_id,dino);
        m_dicDinoGos.Add(dino.m_rtData.m_id,dinoGo);
        return true;
    }


    /// 离开巨型栖息地
    public void DinoLeaveHugeHabitat(int id) {
        // Removes the id from both dictionaries; unknown ids are ignored.
        if (m_dicDinosInHugeHabitat.ContainsKey(id)) {
            m_dicDinosInHugeHabitat.Remove(id);
        }
        if (m_dicDinoGos.ContainsKey(id)) {
            m_dicDinoGos.Remove(id);
        }
    }
    public bool ShowDinosaur{
        get { return isShowDino; }
        set { isShowDino = value; }
    }
    public bool CanInteract{
        get { return canInteract; }
        set { canInteract = value; }
    }
    #endregion

    /// <summary>
    /// 放恐龙在栖息地展示（换路线展示）
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void ViewDinoInHugehabitat(int id)
    {
        // Shows the white loading screen, spawns the dinosaur at dinoPosition if it is not on the
        // ground yet, then runs its ShowDinosaurInPos coroutine on Core and sets it idle.
        SingletonMonoBehaviour<GameLoader>.Instance.WhiteLoading();

        if (!m_dicDinoGos.ContainsKey(id))
        {
            DinosaurData dinoData = DinosaurDataMgr.Instance.GetDinoByID(id);
            AddDinosaurToHugeHabitatGround(dinoData, dinoPosition.position);
        }
        GameObject go = m_dicDinoGos[id];
        HugeHabitatDinosaur ctrlr = go.GetComponent<HugeHabitatDinosaur>();
        Core.Instance.StartCoroutine(ctrlr.ShowDinosaurInPos(dinoPosition.position));
        ctrlr.SetIdel();
    }

    public void RemoveDino(int dinoId)
    {
        // Delegates to the dinosaur's own RemoveDino; the dictionary entries here are left
        // unchanged.
        if(m_dicDinoGos.ContainsKey(dinoId))
        {
            GameObject go = m_dicDinoGos[dinoId];
            HugeHabitatDinosaur ctrlr = go.GetComponent<HugeHabitatDinosaur>();
            ctrlr.RemoveDino();
        }
    }
}
