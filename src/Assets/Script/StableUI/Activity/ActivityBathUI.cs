/*
 * Runs the bath activity. The player drags a UI brush, and each pointer position is projected onto
 * a plane in front of the dino to move a 3D Groom brush over it. Progress is the fraction of the
 * first CheckProgress reading that has been removed. It is sampled at most every 0.1 s during a
 * drag and shown on a slider. At 95% the slider snaps to full, the finish animation plays and the
 * star flies, after which the 3D brush is finished and destroyed. InitUI must run before any drag,
 * since it builds the brush, the baseline and the projection plane.
 */
using Farmland.Data;
using Script.Farmland.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActivityBathUI : ActivityBaseUI
{
    public FeedItem m_dragBrush;
    public Slider m_sliderFeed;
    public Text m_txtBathProgress;
    public Transform m_dragRoot;
    public RectTransform m_rtDragBrush;
    public Groom m_brushPrefab;
    public GameObject m_bubble;
    public GameObject m_effectStar;
    private Groom m_brush;
    private Camera m_mainCamera;
    private Vector2 m_dragStartPos;
    private bool m_isDraging;
    private Plane m_plane;
    private float m_startTime;
    /// <summary>
    /// Baseline CheckProgress reading taken a few frames after grooming starts; UpdateBathUI
    /// divides the current reading by it.
    /// </summary>
    private float m_startVal;
    /// <summary>
    /// Set when progress first reaches 95% so that BathEndAnim is started only once.
    /// </summary>
    private bool m_finish = false;


    public override void InitUI(Stable stable, StableUI stableUI)
    {
        base.InitUI(stable, stableUI);
        m_dragBrush.InitDrag(OnBeginDrag, OnDrag, OnEndDrag);
        m_dragStartPos = m_rtDragBrush.anchoredPosition;
        InitBrush();
        InitPlane();
    }

    void InitBrush()
    {
        // The brush is created only when none exists, five units below the dino along its up axis;
        // FlyStarAnimEnd clears it, so the next InitUI builds a fresh one.
        if (m_brush == null)
        {
            m_brush = Instantiate(m_brushPrefab);
            m_brush.transform.position = m_stable.dinoAnimCtrl.transform.position - m_stable.dinoAnimCtrl.transform.up * 5;
            m_brush.transform.localScale = Vector3.one;
            m_brush.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        m_brush.Init();

        m_brush.m_target = m_stable.dinoAnimCtrl.transform;
        SkinnedMeshRenderer skinnedRenderer = null;
        SkinnedMeshRenderer[] renderers = m_stable.dinoAnimCtrl.animator.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            //判断是稻草人还是3D模型，稻草人材质只有一个
            if (renderers[i].name.EndsWith("male"))
            {
                skinnedRenderer = renderers[i];
                break;
            }
        }

        // If no renderer matches, grooming, the bubble reset and the baseline read are all
        // skipped. A match must have at least two materials, because the texture comes from the
        // second one.
        if (skinnedRenderer != null)
        {
            Texture2D tex = skinnedRenderer.materials[1].GetTexture("_MainTex") as Texture2D;
            m_brush.StartGroom(tex);
            m_bubble.SetActive(false);
            StartCoroutine("InitBrushProgress");
        }
    }

    IEnumerator InitBrushProgress()
    {
        yield return null;//等几帧 等初始化成功
        yield return null;
        yield return null;
        // Whatever the brush reports at this point counts as 0% washed.
        m_startVal = m_brush.CheckProgress();
    }

    void InitPlane()
    {
        GameObject go = m_stableUI.StableCamera;
        m_mainCamera = go.GetComponent<Camera>();
        Vector3 dinoPos = m_stable.dinoAnimCtrl.transform.position;
        Ray ray = m_mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        // The plane faces the camera and passes two units in front of the dino, toward the camera
        // along the ray through the screen centre.
        m_plane = new Plane((ray.direction * -1), dinoPos - ray.direction * 2); //在恐龙前平面的中心
    }

    void UpdateBrushPosition(PointerEventData eventData)
    {
        Vector3 mainCameraPointPos = m_mainCamera.ScreenToViewportPoint(eventData.position);
        Ray r = m_mainCamera.ViewportPointToRay(mainCameraPointPos);
        float distance;
        // The 3D brush moves only when the pointer ray hits the plane, and then it faces along the
        // ray; the UI brush follows the pointer in every case.
        if (m_plane.Raycast(r, out distance))
        {
            Vector3 rayWorldPoint = r.GetPoint(distance);
            m_brush.transform.position = rayWorldPoint;
            m_brush.transform.forward = r.direction;
        }
        m_rtDragBrush.anchoredPosition = Utility.ScreenToUIPoint(eventData.position);
    }

    private void OnBeginDrag(PointerEventData eventData)
    {
        if (m_stable.activityData == null)
        {
            return;
        }
        // A full slider means the bath is done, so new drags are ignored.
        if (m_sliderFeed.value == m_sliderFeed.maxValue)
        {
            return;
        }
        m_isDraging = true;
        m_rtDragBrush.SetParent(m_dragRoot);
        UpdateBrushPosition(eventData);
        m_startTime = Time.time;

        SoundMgr.instace.PlaySound(SoundType.Bath, true);
        // Bubbles appear half a second after the drag begins; OnEndDrag hides them again.
        Invoke("ShowBubble", 0.5f);
    }

    void ShowBubble()
    {
        m_bubble.SetActive(true);
    }

    private void OnDrag(PointerEventData eventData)
    {
        if (m_stable.activityData == null)
        {
            return;
        }
        if (!m_isDraging)
        {
            return;
        }
        if (m_sliderFeed.value == m_sliderFeed.maxValue)
        {
            return;
        }
        // Progress is recomputed at most once every 0.1 s of drag, and the timer restarts at each
        // sample.
        if (Time.time - m_startTime > 0.1f)
        {
            m_startTime = Time.time;
            UpdateBathUI();
        }
        m_stable.dinoAnimCtrl.SetAnimatorTrigger("bath");
        UpdateBrushPosition(eventData);
    }

    private void OnEndDrag(PointerEventData eventData)
    {
        if (m_stable.activityData == null)
        {
            return;
        }
        if (!m_isDraging)
        {
            return;
        }
        m_isDraging = false;

        SoundMgr.instace.StopLoopSound();
        UpdateBrushPosition(eventData);
        // The UI brush goes back under the panel, at the anchored position captured in InitUI.
        m_rtDragBrush.SetParent(transform);
        m_rtDragBrush.anchoredPosition = m_dragStartPos;

        m_bubble.SetActive(false);
    }

    void UpdateBathUI()
    {
        // Example: a baseline of 200 and a current reading of 50 give 1 - 50/200 = 0.75, shown as
        // 75%.
        m_sliderFeed.value = (1 - m_brush.CheckProgress() / m_startVal);
        int percent = (int)(m_sliderFeed.value * 100);
        m_txtBathProgress.text = percent + "%";
        // With a slider maximum of 1, any value of 0.95 or more counts as finished and is shown as
        // 100%.
        if (m_sliderFeed.value >= m_sliderFeed.maxValue * 0.95f && !m_finish)
        {
            m_sliderFeed.value = m_sliderFeed.maxValue;
            m_txtBathProgress.text = "100%";
            m_rtDragBrush.GetComponent<Animator>().enabled = false;
            m_finish = true;

            SoundMgr.instace.StopLoopSound();
            StartCoroutine("BathEndAnim");
        }
    }

    IEnumerator BathEndAnim()
    {
        yield return null;
        if (m_finish)
        {
            m_effectStar.SetActive(true);
            m_bubble.SetActive(false);
            m_stable.dinoAnimCtrl.SetAnimatorParam("bathFull?", true);
            bool isHappy = m_stable.curAnimalData.m_rtData.m_mood == DinoMood.Happy;
            m_stable.dinoAnimCtrl.SetAnimatorParam("isHappy?", isHappy);
            m_dragBrush.gameObject.SetActive(false);
            for (int i = 0; i < m_stable.dinoAnimCtrl.transform.childCount; i++)
            {
                Transform trans = m_stable.dinoAnimCtrl.transform.GetChild(i);
                Renderer render = trans.GetComponent<SkinnedMeshRenderer>();
                if (render != null)
                {
                    // The first direct child that has a skinned renderer keeps only its first
                    // material, so any further material slots are dropped.
                    render.materials = new Material[] { render.material };
                    break;
                }
            }
            // The panel's Animator is enabled one second after the finish effects, and then the
            // star flies.
            yield return new WaitForSeconds(1f);
            this.GetComponent<Animator>().enabled = true;
            FlyStartAnim();
        }
        else
        {
            m_stable.dinoAnimCtrl.SetAnimatorParam("bathFull?", false);
        }
    }

    protected override void FlyStarAnimEnd()
    {
        base.FlyStarAnimEnd();
        // The base handler has already finished the activity and hidden the panel. The 3D brush is
        // then finished and destroyed here.
        if (m_brush != null)
        {
            m_brush.FinishGroom();
            GameObject.Destroy(m_brush.gameObject);
            m_brush = null;
        }
    }
}
