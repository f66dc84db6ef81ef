using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;

/// <summary>
/// A dinosaur living in the huge habitat. It idles, walks to random walkable cells along HugeHabitatTopographicInfo
/// paths, and now and then visits a facility of the habitat (ferris wheel, home) through the IFacility handshake:
/// occupy, walk to the entry, request to enter, BeginEnter (sent by the facility), stay, ask to leave, CanLeave,
/// BeginLeave, leave finished. The player can have it shown (ShowDinosaurInPos, with the interact screen) and send
/// it back to its life (GoBackHugeHabitat).
/// </summary>
public class HugeHabitatDinosaur : MonoBehaviour
{
    enum State { Idle, Walk, GoFacility, WaitEnter, InFacility, WaitLeave, Show }

    public float m_idleTimeMin = 2f;
    public float m_idleTimeMax = 6f;
    public float m_facilityChance = 0.3f;   // chance, each time it stops idling, to head for a facility
    public float m_stayTimeMin = 10f;       // time spent in a facility
    public float m_stayTimeMax = 25f;
    public float m_enterTime = 1.5f;        // length of the enter / leave animations
    public float m_leaveTime = 1.5f;
    public float m_waitEnterTime = 30f;     // gives up a facility that has not let it in by then

    int m_id;
    DinosaurData m_data;
    RigidMovementCtrl m_move;
    AnimCtrl m_anim;
    State m_state;
    float m_timer;
    readonly List<Vector3> m_path = new List<Vector3>();
    IFacility m_facility;
    bool m_inside;                          // inside m_facility (entered and not yet left)

    public int DinoId
    {
        get { return m_id; }
    }

    public void Init(int id)
    {
        m_id = id;
        m_data = DinosaurDataMgr.Instance.GetDinoByID(id);
        Setup(m_data != null ? m_data.m_upgradeData : null);
    }

    public void Init(int type, int level)
    {
        m_id = 0;
        m_data = null;
        Setup(DinosaurDataMgr.Instance.GetDinoUpgradeData(type, level));
    }

    void Setup(DinosaurUpgradeData upgrade)
    {
        m_move = GetComponent<RigidMovementCtrl>();
        if (m_move == null)
            m_move = gameObject.AddComponent<RigidMovementCtrl>();
        if (upgrade != null)
        {
            m_move.m_movementSpeed = upgrade.speed;
            m_move.m_rotBlendSpeed = upgrade.rotatingBlend;
        }
        m_anim = GetComponent<AnimCtrl>();
        EnterIdle();
    }

    void Update()
    {
        if (m_move == null)
            return;
        switch (m_state)
        {
            case State.Idle:
                m_timer -= Time.deltaTime;
                if (m_timer <= 0)
                    ChooseNext();
                break;
            case State.Walk:
            case State.GoFacility:
                if (!m_move.HasReachTarget())
                    break;
                if (m_path.Count > 0)
                {
                    m_move.SetTargetPos(m_path[0]);
                    m_path.RemoveAt(0);
                }
                else if (m_state == State.Walk)
                {
                    EnterIdle();
                }
                else
                {
                    ArriveAtFacility();
                }
                break;
            case State.WaitEnter:
                m_timer -= Time.deltaTime;
                if (m_timer <= 0)
                {
                    m_facility.Receive_Release(gameObject);
                    m_facility = null;
                    EnterIdle();
                }
                break;
            case State.InFacility:
                m_timer -= Time.deltaTime;
                if (m_timer <= 0)
                {
                    m_state = State.WaitLeave;
                    m_facility.Receive_AddLeaveQueue(gameObject);
                }
                break;
        }
    }

    void EnterIdle()
    {
        m_state = State.Idle;
        m_timer = Random.Range(m_idleTimeMin, m_idleTimeMax);
        m_path.Clear();
        m_move.StopMoving();
        SetRun(false);
    }

    void ChooseNext()
    {
        if (Random.Range(0f, 1f) < m_facilityChance)
        {
            IFacility facility = PickFacility();
            if (facility != null && TryUseFacility(facility))
                return;
        }
        m_state = State.Walk;
        WalkTo(HugeHabitatTopographicInfo.Instance.GetEntrances(1)[0]);
    }

    IFacility PickFacility()
    {
        List<Build> builds = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.HugeHabitatBuilding);
        if (builds == null || builds.Count == 0)
            return null;
        return builds[Random.Range(0, builds.Count)].gameObject.GetComponentInChildren<IFacility>();
    }

    bool TryUseFacility(IFacility facility)
    {
        if (!facility.IsAvailable(m_id) || !facility.Receive_Occupy(gameObject))
            return false;
        m_facility = facility;
        m_state = State.GoFacility;
        WalkTo(facility.GetEntryPos());
        return true;
    }

    // Follows the habitat's path cells to dest; where no path is found it heads straight there.
    void WalkTo(Vector3 dest)
    {
        List<KeyValuePair<int, int>> cells = new List<KeyValuePair<int, int>>();
        m_path.Clear();
        if (HugeHabitatTopographicInfo.Instance.FindPath(transform.position, dest, cells))
        {
            for (int i = 0; i < cells.Count; i++)
                m_path.Add(HugeHabitatTopographicInfo.Instance.GetWorldPosition(cells[i].Key, cells[i].Value));
        }
        m_path.Add(dest);
        m_move.SetTargetPos(m_path[0]);
        m_path.RemoveAt(0);
        SetRun(true);
    }

    void ArriveAtFacility()
    {
        m_move.StopMoving();
        m_move.SetTargetDir(m_facility.GetEntryDir());
        SetRun(false);
        m_state = State.WaitEnter;
        m_timer = m_waitEnterTime;
        m_facility.Receive_RequestEnter(gameObject);
    }

    #region Facility messages (SendMessage)

    public void FindAvailableFacility(GameObject facility)
    {
        if (facility == null || m_facility != null || m_state == State.Show)
            return;
        IFacility f = facility.GetComponentInChildren<IFacility>();
        if (f != null)
            TryUseFacility(f);
    }

    public void BeginEnter(string anim)
    {
        if (m_facility == null)
            return;
        m_inside = true;
        m_state = State.InFacility;
        m_timer = float.MaxValue;
        m_move.StopMoving();
        m_move.enabled = false;
        Trigger(anim);
        StartCoroutine(FinishEnter());
    }

    public void CanLeave()
    {
        if (m_facility != null)
            m_facility.Receive_RequestLeave(gameObject);
    }

    public void BeginLeave(string anim)
    {
        if (m_facility == null)
            return;
        Trigger(anim);
        StartCoroutine(FinishLeave());
    }

    #endregion

    IEnumerator FinishEnter()
    {
        yield return new WaitForSeconds(m_enterTime);
        if (m_facility == null)
            yield break;
        m_timer = Random.Range(m_stayTimeMin, m_stayTimeMax);
        m_facility.Receive_EnterFinish(gameObject);
        // A facility that seats its passengers parents them to the seat's link: sit on it.
        if (transform.parent != null)
            transform.localPosition = Vector3.zero;
    }

    IEnumerator FinishLeave()
    {
        yield return new WaitForSeconds(m_leaveTime);
        if (m_facility == null)
            yield break;
        IFacility facility = m_facility;
        m_facility = null;
        m_inside = false;
        facility.Receive_LeaveFinish(gameObject, m_id);
        transform.SetParent(null);
        transform.position = facility.GetEntryPos();
        m_move.enabled = true;
        m_move.SetTargetDir(facility.GetEntryDir());
        EnterIdle();
    }

    /// <summary>
    /// Shows this dinosaur to the player (dinosaur list of the habitat screen): once the white fade has covered the
    /// screen it is put at pos, or on its facility's show point when it is inside one, the camera looks at it and the
    /// interact screen opens in place of the list and the habitat screen.
    /// </summary>
    public IEnumerator ShowDinosaurInPos(Vector3 pos)
    {
        m_state = State.Show;
        m_path.Clear();
        m_move.StopMoving();
        // The list (opened over the habitat screen) and the habitat screen; the interact screen's back button reopens the latter.
        Singleton<UIMgr>.Instance.Exit();
        Singleton<UIMgr>.Instance.Exit();

        yield return new WaitUntil(() => SingletonMonoBehaviour<GameLoader>.Instance.IsLoading());

        StopAllCoroutines();
        Transform cameraPos = null;
        if (m_facility != null)
        {
            if (m_inside)
            {
                m_facility.Receive_ShowDinosaur(gameObject);
                cameraPos = m_facility.GetCameraPos();
            }
            else
            {
                m_facility.Receive_Release(gameObject);
            }
            m_facility = null;
        }
        if (!m_inside)
        {
            transform.SetParent(null);
            transform.position = pos;
        }
        m_inside = false;
        SetRun(false);
        Singleton<HugeHabitatDinosaurMgr>.Instance.ShowDinosaur = true;
        HugeHabitatCameraCtrl.Instance.ShowTarget(transform, cameraPos);

        yield return null;
        SingletonMonoBehaviour<GameLoader>.Instance.FinishLoading();
        HugeHabitatInteractUI ui = Singleton<UIMgr>.Instance.OpenUI(UIResource.HugeHabitatInteractUI) as HugeHabitatInteractUI;
        if (ui != null && m_data != null)
            ui.InitUI(m_data, this);
    }

    public void SetIdel()
    {
        m_path.Clear();
        m_move.StopMoving();
        SetRun(false);
    }

    // Back from being shown: off the show point, and on with its habitat life.
    public void GoBackHugeHabitat()
    {
        Singleton<HugeHabitatDinosaurMgr>.Instance.ShowDinosaur = false;
        transform.SetParent(null);
        m_move.enabled = true;
        EnterIdle();
    }

    // The dinosaur left the habitat (sold): free its facility place and take it off the habitat.
    public void RemoveDino()
    {
        if (m_facility != null)
        {
            if (m_inside)
                m_facility.Receive_ShowDinosaur(gameObject);
            else
                m_facility.Receive_Release(gameObject);
            m_facility = null;
        }
        Singleton<HugeHabitatDinosaurMgr>.Instance.DinoLeaveHugeHabitat(m_id);
        Destroy(gameObject);
    }

    void SetRun(bool run)
    {
        if (m_anim != null)
            m_anim.SetAnimatorParam("run?", run);
    }

    void Trigger(string anim)
    {
        if (m_anim != null && !string.IsNullOrEmpty(anim))
            m_anim.SetAnimatorTrigger(anim);
    }
}
