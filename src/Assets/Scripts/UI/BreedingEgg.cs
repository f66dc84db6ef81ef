/*
 * Drives the 3D egg of a hatch screen and must be given its HatchEggUI through Init first. Init
 * pairs each shell data entry, by index, with a child under the shell root and one under the
 * effect root. A click on an unopened shell asks the UI to hatch it. BreakEggShell smashes one
 * shell, refreshes it and flies a sign toward the UI's sign row, calling BreakEggShellFinish when
 * the flight lands. BreakAllEggShells opens every remaining shell with random values on a timed
 * coroutine, plays the birth effect, hides its children and then calls BornNewAnimal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BreedingEgg : MonoBehaviour
{
    /// <summary>
    /// Returns the internal list itself, not a copy.
    /// </summary>
    public List<Transform> listEggShell
    {
        get
        {
            return m_listEggShells;
        }
    }


    public GameObject m_flySignEffect;
    public GameObject m_eggSmash;
    public GameObject[] m_signEffect;
    public GameObject[] m_birdEffect;
    public GameObject m_bornNewDinoEffect;
    public Transform m_shellRoot;
    public Transform m_effRoot;
    List<Transform> m_listEggShells = new List<Transform>();
    List<Transform> m_listEffect = new List<Transform>();

    HatchEggUI m_incubateEggUI;

    public void Init(HatchEggUI eggUI)
    {
        m_incubateEggUI = eggUI;

        for (int i = 0; i < m_incubateEggUI.EggShellDatas.Count; i++)
        {
            // Children must be named "0", "1" and so on. Entries are appended, not replaced, so
            // index i matches shell data i only after a single Init.
            m_listEggShells.Add(m_shellRoot.Find(i.ToString()));
            m_listEffect.Add(m_effRoot.Find(i.ToString()));
        }
    }

    public void InitEggShells()
    {
        for (int i = 0; i < m_incubateEggUI.EggShellDatas.Count; i++)
        {
            InitEggShell(i);
        }
    }

    /// <summary>
    /// Order matters: the mesh visibility is set first, then the sign effect for the shell's
    /// current state is added.
    /// </summary>
    public void InitEggShell(int idx)
    {
        UpdateEggShellShow(idx);
        CreateSignEffect(idx);
    }

    public void FinishIncubate()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        // Input is ignored once hatching is finished, and also when the pointer is over UI, so a
        // tap on a button does not also hit the egg.
        if (Input.GetMouseButtonDown(0) && !m_incubateEggUI.finishHatch)
        {
            if (Utility.IsPointerOverUIObject())
            {
                return;
            }

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                for (int i = 0; i < m_listEggShells.Count; i++)
                {
                    // Only a hit on one of the shell colliders counts, and an already opened shell
                    // does nothing.
                    if (m_listEggShells[i].gameObject == hitInfo.collider.gameObject)
                    {
                        EggShellData eggShellData = m_incubateEggUI.EggShellDatas[i];

                        if (!eggShellData.Opend)
                        {
                            m_incubateEggUI.SendEggHatch(i);
                        }

                        break;
                    }
                }
            }
        }
    }

    void UpdateEggShellShow(int idx)
    {
        EggShellData eggShellData = m_incubateEggUI.EggShellDatas[idx];
        MeshRenderer meshr = m_listEggShells[idx].GetComponent<MeshRenderer>();
        meshr.enabled = !eggShellData.Opend ? true : false;
    }

    void CreateSmashEffect(int idx)
    {
        //清理特效
        for (int i = 0; i < m_listEffect[idx].childCount; i++)
        {
            Destroy(m_listEffect[idx].GetChild(i).gameObject);
        }

        EggShellData eggShellData = m_incubateEggUI.EggShellDatas[idx];
        if (eggShellData.Opend)
        {
            GameObject go = Instantiate(m_eggSmash);
            go.transform.SetParent(m_listEffect[idx].transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;
        }
    }

    void CreateSignEffect(int idx)
    {
        EggShellData eggShellData = m_incubateEggUI.EggShellDatas[idx];
        // A negative Value means no sign. Opened shells take m_signEffect and unopened ones
        // m_birdEffect, both indexed by Value, so Value must be below both array lengths.
        if (eggShellData.Value >= 0)
        {
            GameObject signGo = eggShellData.Opend ? m_signEffect[eggShellData.Value] : m_birdEffect[eggShellData.Value];
            GameObject go = Instantiate(signGo);
            go.transform.SetParent(m_listEffect[idx].transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;
        }
    }

    void CreateFlySignEffect(int idx)
    {
        EggShellData eggShellData = m_incubateEggUI.EggShellDatas[idx];
        if (eggShellData.Opend)
        {
            GameObject sign3DGo = m_flySignEffect;
            GameObject go = Instantiate(sign3DGo);
            go.transform.SetParent(m_listEffect[idx].transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;

            // The target is the last shown sign in row Value. GetSignCount must be at least 1
            // here, or the index becomes -1.
            BreedSignItem signItem = m_incubateEggUI.m_listSigns[eggShellData.Value];
            int signCount = m_incubateEggUI.GetSignCount(eggShellData.Value);
            // Maps the sign's anchored position from a 1080x1920 layout to the real screen. For
            // example, (540, 960) on a 720x1280 screen becomes (360, 640). The viewport depth is
            // then set to half the z distance between the camera and the egg.
            float scaleX = Screen.width / 1080f;
            float scaleY = Screen.height / 1920f;
            RectTransform signSpr = signItem.m_listSigns[signCount - 1].GetComponent<RectTransform>();
            Vector3 pos = new Vector3(signSpr.anchoredPosition.x * scaleX, signSpr.anchoredPosition.y * scaleY, 0);
            Vector3 viewPos = Camera.main.ScreenToViewportPoint(pos);
            viewPos.z = (transform.position.z - Camera.main.transform.position.z) * 0.5f;
            Vector3 wolrdPos = Camera.main.ViewportToWorldPoint(viewPos);

            Hashtable table = new Hashtable();
            table.Add("easeType", iTween.EaseType.easeInCubic);//移动方式
            Vector3[] path = new Vector3[3];
            path[0] = go.transform.position;
            path[2] = wolrdPos;
            // The middle path point lies a random 30 to 70 percent of the way to the target and is
            // pushed up to 1 unit sideways on x, which bends the flight. For example, a start at 0
            // and an end at x=10 with a fraction of 0.5 gives x between 4 and 6.
            Vector3 dir = (wolrdPos - path[0]).normalized;
            Vector3 p = path[0] + dir * Vector3.Distance(path[0], wolrdPos) * UnityEngine.Random.Range(0.3f, 0.7f);
            p.x += UnityEngine.Random.Range(-1f, 1f);
            path[1] = p;
            table.Add("path", path);
            table.Add("time", 0.8f);
            // After the 0.8 second flight, iTween calls FlyEnd by name on this object.
            table.Add("oncompletetarget", gameObject);
            table.Add("oncomplete", "FlyEnd");

            iTween.MoveTo(go, table);
        }
    }

    void FlyEnd()
    {
        m_incubateEggUI.BreakEggShellFinish();
    }

    void CreateBornNewDinoEffect()
    {
        // There is no parent, so the effect spawns at the world origin.
        GameObject go = Instantiate(m_bornNewDinoEffect);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// 开蛋
    /// </summary>
    /// <param name="idx">Index.</param>
    public void BreakEggShell(int idx)
    {
        // The smash first clears the slot's effects, then InitEggShell hides the mesh and adds the
        // opened sign, and last the sign flies off. The camera is found by the name
        // "BreedHouseCamera" and given trigger "1".
        CreateSmashEffect(idx);
        InitEggShell(idx);
        CreateFlySignEffect(idx);
        GameObject.Find("BreedHouseCamera").GetComponent<Animator>().SetTrigger("1");
    }

    /// <summary>
    /// 快速开所有蛋
    /// </summary>
    public void BreakAllEggShells()
    {
        // Started by its string name, so it can only be stopped by that same name.
        StartCoroutine("_BreakAllEggShells");
    }

    IEnumerator _BreakAllEggShells()
    {
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < m_listEggShells.Count; i++)
        {
            EggShellData eggData = m_incubateEggUI.EggShellDatas[i];
            if (!eggData.Opend)
            {
                // Random.Range with ints returns 0 to 2, so both sign arrays need at least 3
                // entries. These shells get no flying sign, so BreakEggShellFinish is not called
                // for them. With 3 unopened shells, the birth effect starts after 1 + 3 × 0.2 =
                // 1.6 seconds.
                m_incubateEggUI.EggShellDatas[i].Value = UnityEngine.Random.Range(0, 3);
                m_incubateEggUI.EggShellDatas[i].Opend = true;

                CreateSmashEffect(i);
                InitEggShell(i);

                yield return new WaitForSeconds(0.2f);
            }
        }

        CreateBornNewDinoEffect();
        yield return new WaitForSeconds(0.3f);

        // Hides every child, shells and effects alike, and 1.2 seconds later hands over to
        // BornNewAnimal.
        for (int i = 0; i < transform.childCount;i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        
        yield return new WaitForSeconds(1.2f);
        m_incubateEggUI.BornNewAnimal();
    }
}
