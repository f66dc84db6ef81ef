/*
 * Plays a tug-of-war battle on a bar whose logical position runs from 0 to 1. The position starts
 * at the enemy's initial position as a share of its total length. Each player click pushes it
 * right by the dinosaur's QteAdd share, and the enemy pushes it left every autoInterval seconds by
 * an amount that grows with each push. Crossing a division point plays a break effect, slows time
 * and plays the attack of the side that moved. Passing 1 wins and dropping below 0 loses, and both
 * outcomes call ExploreMgr.QuitQTEBattleMode. Start reads the animators stored by Init, so Init
 * must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class QteBattleUI : MonoBehaviour
{
    /// <summary>
    /// One division point, stored as a share of qteTotalLength; index is also the name of its node
    /// object, which ShowBreakEffect looks up.
    /// </summary>
    class BreakPoint
    {
        public int index;
        public float percent;
        public bool passed;
    }
     
    // Init data
    public float leftMostPos;
    /// <summary>
    /// The bar spans leftMostPos to rightMostPos in UI units; InitAllBreakPoint maps share 0 to the
    /// left end, while ShowIndicator puts share 0.5 at x 0.
    /// </summary>
    public float rightMostPos;
    public float leftMostScale;
    public float rightMostScale;

    // UI animators
    private Animator cameraAnimator;
    private Animator playerAnimator;
    private Animator enemyAnimator;
    private Animator barAnimator;
    private Animator clickAnimator;
    private Animator effectPlaneAnimator;
    private Animator uiBgAnimator;

    // UI element root
    private RectTransform indicator;
    private RectTransform leftBar;
    private RectTransform rightBar;
    private RectTransform lighting;
    private Transform clickArea;
    private Transform clickTip;
    private Transform clickInner;
    private Transform corners;
    private Transform effectBattleStart;
    private Transform effectMid;
    private Transform effectClick;
    private Transform mainCameraRoot;
    
    // Indicators and break points
    private List<BreakPoint> bpList;
    /// <summary>
    /// targetPos is the logical position changed by pushes, and currentPos eases toward it each
    /// frame to drive the display.
    /// </summary>
    private float currentPos;
    private float targetPos;
    private float enemyQteTimer;
    /// <summary>
    /// Counts enemy pushes so far; each push is larger than the previous one by enemyQteAdd.
    /// </summary>
    private int enemyQteCount;

    private float enemyQteInit;
    private float enemyQteAdd;
    public float autoInterval = 0.1f;
    private float playerQteAdd;

    // Game logic flags
    private bool isBattleStarted;
    private bool isBattleEnded;

    // Slowdown
    private float slowDownTimer;
    /// <summary>
    /// After a break point, Time.timeScale drops to this value for slowDownTime real seconds.
    /// </summary>
    public float slowDownScale = 0.05f;
    public float slowDownTime = 1.0f;

    // Click effect
    private float clickEffectTimer;

    // Camera percent
    [Range(0, 1)]
    public float camLeftMostPos = -0.7f;
    [Range(-1, 0)]
    public float camRightMostPos = 0.7f;
    [Range(0, 3)]
    public float camForwardMostPos = 0.5f;
    [Range(0, -3)]
    public float camBackwardMostPos = -0.5f;

    /// <summary>
    /// While true, clicks and enemy pushes are ignored until Update ends the slowdown.
    /// </summary>
    private bool isInBreakSlowDown;

    private void Init(Animator[] allAnimators)
    {
        cameraAnimator = allAnimators[0];
        playerAnimator = allAnimators[1];
        enemyAnimator = allAnimators[2];
    }

    void Start()
    {
        barAnimator = transform.Find("root").GetComponent<Animator>();
        clickAnimator = transform.Find("clickArea/outer").GetComponent<Animator>();
        // Climbs three parents up from the player's animator object to reach its sibling "mask",
        // so this depends on the battle scene hierarchy.
        effectPlaneAnimator = playerAnimator.transform.parent.parent.parent.Find("mask").GetComponent<Animator>();
        uiBgAnimator = transform.Find("root/bg").GetComponent<Animator>();

        indicator = transform.Find("root/mask/mid") as RectTransform;
        leftBar = transform.Find("root/mask/mid/left") as RectTransform;
        rightBar = transform.Find("root/mask/mid/right") as RectTransform;
        lighting = transform.Find("root/nodes/lighting") as RectTransform;

        clickArea = transform.Find("clickArea");
        EventTrigger clickTrigger = clickArea.GetComponent<EventTrigger>();
        EventTrigger.Entry clickEntry = new EventTrigger.Entry();
        clickEntry.eventID = EventTriggerType.PointerClick;
        // Clicks reach OnClick through an EventTrigger entry that is added at runtime.
        clickEntry.callback.AddListener(OnClick);
        clickTrigger.triggers.Add(clickEntry);
        clickTip = transform.Find("clickArea/outer/offset/text");
        clickInner = transform.Find("clickArea/outer/offset/inner");

        corners = transform.Find("root/corners");
        effectBattleStart = transform.Find("root/eff_start");
        effectMid = transform.Find("root/mask/mid/eff_ster");
        effectClick = transform.Find("clickArea/outer/eff_highlight/eff_highlight");
        mainCameraRoot = cameraAnimator.transform.Find("node");

        // -----------------------------------------------------------|
        // Hide all battle beginning & clicking effect at beginning
        // -----------------------------------------------------------|
        effectBattleStart.gameObject.SetActive(false);
        effectMid.gameObject.SetActive(false);
        effectClick.gameObject.SetActive(false);

        clickArea.gameObject.SetActive(false); // Gone before progress bar initialized
        clickInner.gameObject.SetActive(false); // Gone before click started

        StartCoroutine(ProgressBarEnter(0.5f));
    }

    private IEnumerator ProgressBarEnter(float duration)
    {
        MapEnemyData data = ExploreMgr.Instance.GetQteAnimalData();

        float totalLength = data.qteTotalLength;
        float initPos = data.qteInitPos;

        // Speeds are converted to shares of the bar: with totalLength 100, qteInitSpeed 2 and
        // qteSpeedAdd 0.5, enemy pushes move 0.02, then 0.025, then 0.03.
        enemyQteInit = data.qteInitSpeed / totalLength;
        enemyQteAdd = data.qteSpeedAdd / totalLength;
        playerQteAdd = ExploreMgr.Instance.DinoCtrller.QteAdd / totalLength;

        // -----------------------------------------------------------------
        // Indicator percent
        // -----------------------------------------------------------------
        targetPos = initPos / totalLength;
        currentPos = targetPos;
        enemyQteTimer = 0;
        enemyQteCount = 0;
        // -----------------------------------------------------------------
        ShowIndicator(targetPos);

        // This is read after ShowIndicator, so it holds the indicator's x at the starting
        // position.
        float ui_indicatorInitPos = indicator.anchoredPosition.x;

        float timer = duration;
        float leftInit = leftMostPos - ui_indicatorInitPos;
        float rightInit = rightMostPos - ui_indicatorInitPos;
        float progress = 0f;

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            // progress falls from 1 to 0 while both bars slide from the bar ends to the indicator
            // with ease 1 - progress²: halfway through the time they have covered 0.75 of the
            // distance.
            progress = Mathf.Clamp(timer / (duration), 0, 1);

            leftBar.anchoredPosition = new Vector2(Mathf.Lerp(leftInit, 0, 1 - progress * progress), 0);
            rightBar.anchoredPosition = new Vector2(Mathf.Lerp(rightInit, 0, 1 - progress * progress), 0);
            yield return null;
        }

        // The click area appears only after the bars close in, so the first click cannot happen
        // before this point.
        lighting.anchoredPosition = new Vector2(ui_indicatorInitPos, 0);
        lighting.gameObject.SetActive(true);
        clickArea.gameObject.SetActive(true);

        yield return null;
    }

    /// <summary>
    /// Runs once, on the first click. It builds the point list in data order and one node per
    /// point, placed at its share along the bar with a height lerped between leftMostScale and
    /// rightMostScale.
    /// </summary>
    private void InitAllBreakPoint()
    {
        MapEnemyData data = ExploreMgr.Instance.GetQteAnimalData();

        bpList = new List<BreakPoint>();
        BreakPoint bp = null;

        for(int i = 0; i < data.qteDivisionPoints.Count; i++)
        {
            bp = new BreakPoint()
            {
                index = i,
                percent = data.qteDivisionPoints[i] / data.qteTotalLength
            };

            bpList.Add(bp);
        }

        float totalLength = rightMostPos - leftMostPos;
        Transform root = transform.Find("root/nodes");
        GameObject prefab = root.Find("prefab").gameObject;
        GameObject go;
        
        float localScale = 1;
        for(int i = 0; i < bpList.Count; i++)
        {
            bp = bpList[i];
            go = GameObject.Instantiate(prefab) as GameObject;
            go.transform.SetParent(root);
            go.transform.localPosition = new Vector3(bp.percent * totalLength + leftMostPos, 0, 0);
            go.transform.localScale = Vector3.one;
            go.name = i.ToString();

            localScale = Mathf.Lerp(leftMostScale, rightMostScale, bp.percent);
            go.transform.Find("offset/shadow").localScale = new Vector3(1, localScale, 1);
            go.transform.Find("offset/bar").localScale = new Vector3(1, localScale, 1);

            go.SetActive(true);
        }
    }

    // -----------------------------------------------------------------
    // Begin battle when clicked at first time
    // -----------------------------------------------------------------
    private void ShowBattleBegin()
    {
        // The timer is reset so the enemy's first push comes a full autoInterval after the start.
        enemyQteTimer = 0;

        InitAllBreakPoint();
        
        // trun off progress bar light
        lighting.gameObject.SetActive(false);

        // trun off tip
        clickTip.gameObject.SetActive(false);

        // trun off corners
        corners.gameObject.SetActive(false);

        // turn on beginning effect
        effectBattleStart.gameObject.SetActive(true);
        effectMid.gameObject.SetActive(true);

        // play bungge animation
        clickInner.gameObject.SetActive(true);
        barAnimator.SetTrigger("broken");

        // tell we have began
        isBattleStarted = true;
    }

    // -----------------------------------------------------------------
    // PERCENT: [-0.5~0.5]  -> [0~1]
    // 0.5 normalized to (0,0)
    // -----------------------------------------------------------------
    private void ShowIndicator(float pos)
    {
        // Example with the bar from -300 to 300 and pos 0.25: the indicator sits at x -150, the
        // camera x is a quarter of the way from camRightMostPos to camLeftMostPos, and z is
        // halfway to camForwardMostPos because the camera moves forward as pos nears either end.
        float totalLength = rightMostPos - leftMostPos;
        indicator.anchoredPosition = new Vector2(totalLength * (pos - 0.5f), 0);

        float toX = Mathf.Lerp(camRightMostPos, camLeftMostPos, pos);
        float toZ = Mathf.Lerp(camBackwardMostPos, camForwardMostPos, Mathf.Abs(pos - 0.5f) / 0.5f);
        mainCameraRoot.localPosition = new Vector3(toX, 0, toZ);

        // Both blend values map pos 0..1 to -1..1.
        uiBgAnimator.SetFloat("bg_Blend", (pos - 0.5f) / 0.5f);
        effectPlaneAnimator.SetFloat("Blend", (pos - 0.5f) / 0.5f);
    }

    private void EnemyUpdateIndicator()
    {
        float oldPos = targetPos;

        targetPos -= (enemyQteInit + enemyQteCount * enemyQteAdd);  
        // The count rises after it is used, so the first push is only enemyQteInit.
        enemyQteCount++;
        CheckBreakPoint(oldPos, targetPos);
    }

    private void PlayerUpdateIndicator()
    {
        float oldPos = targetPos;

        targetPos += playerQteAdd;

        CheckBreakPoint(oldPos, targetPos);
    }

    /// <summary>
    /// Handles the points lying strictly between from and to, walking from the last list entry
    /// down. It stops at the first point already behind from, which relies on the points being in
    /// ascending order. Each crossed point is removed, so it fires once for whichever side crosses
    /// it first.
    /// </summary>
    private void CheckBreakPoint(float from, float to)
    {
        if (from < to)
        {
            bool hitFlag = false;

            for (int i = bpList.Count - 1; i >= 0; i--)
            {
                if (bpList[i].percent < to) // hit bp
                {
                    if (bpList[i].percent > from) // first time pass
                    {
                        hitFlag = true;
                        ShowBreakEffect(bpList[i].index);
                        bpList.RemoveAt(i);
                    }
                    else
                    {
                        break; // this bp have passed
                    }
                }
            }

            if (hitFlag)
            {
                ShowPlayerAttack();
            }

            // The win or loss check runs after the break effects, so a push past a point and past
            // the end plays both.
            if (to > 1f)
            {
                Win();
            }
        }
        else
        {
            bool hitFlag = false;

            for (int i = bpList.Count - 1; i >= 0; i--)
            {
                if (bpList[i].percent < from) // hit bp
                {
                    if (bpList[i].percent > to) // first time pass
                    {
                        hitFlag = true;
                        ShowBreakEffect(bpList[i].index);
                        bpList.RemoveAt(i);
                    }
                    else
                    {
                        break; // this bp have passed
                    }
                }
            }

            if (hitFlag)
            {
                ShowEnemyAttack();
            }

            if (to < 0f)
            {
                Lose();
            }
        }
    }

    private void ShowBreakEffect(int i)
    {
        barAnimator.SetTrigger("broken");

        // Update restores the normal time scale using unscaled time, because scaled time would
        // barely advance at this rate.
        Time.timeScale = slowDownScale;
        slowDownTimer = slowDownTime;

        Transform parent = transform.Find("root/nodes");
        Transform child = parent.Find(i.ToString());
        child.Find("offset").gameObject.SetActive(false);
        child.Find("eff").gameObject.SetActive(true);
        
        // Points 1 and 2 trigger the camera's level1 shake, and every other index triggers level2.
        if (i == 1 || i == 2)
        {
            cameraAnimator.SetTrigger("level1");
        }
        else
        {
            cameraAnimator.SetTrigger("level2");
        }
        isInBreakSlowDown = true;
    }

    private void ShowPlayerAttack()
    {
        playerAnimator.SetTrigger("attack");
        enemyAnimator.SetTrigger("hurt");
    }

    private void ShowEnemyAttack()
    {
        enemyAnimator.SetTrigger("attack");
        playerAnimator.SetTrigger("hurt");
    }

    private void Win()
    {
        isBattleEnded = true;
        transform.Find("root").gameObject.SetActive(false);
        transform.Find("clickArea").gameObject.SetActive(false);

        cameraAnimator.SetTrigger("level3");
        QuitQteBattle(true);
    }

    private void Lose()
    {
        isBattleEnded = true;
        transform.Find("root").gameObject.SetActive(false);
        transform.Find("clickArea").gameObject.SetActive(false);

        cameraAnimator.SetTrigger("level3");
        QuitQteBattle(false);
    }

    private void QuitQteBattle(bool win)
    {
        // The time scale is reset because a win or loss can come in the same push that started a
        // break slowdown.
        Time.timeScale = 1;

        ExploreMgr.Instance.QuitQTEBattleMode(win);
    }

    private void Update()
    {
        if(clickEffectTimer > 0)
        {
            clickEffectTimer -= Time.unscaledDeltaTime;
            if(clickEffectTimer <= 0 && effectClick.gameObject.activeSelf)
            {
                effectClick.gameObject.SetActive(false);
            }
        }

        // Handle slowdown timer
        if (slowDownTimer > 0)
        {
            slowDownTimer -= Time.unscaledDeltaTime;
            if (slowDownTimer <= 0)
            {
                isInBreakSlowDown = false;
                Time.timeScale = 1;
            }
        }

        // Synchronize indicator and its positions
        if (currentPos < targetPos)
        {
            // The indicator moves toward the player's side fast (rate 25) and back slowly (rate
            // 5): at 60 fps with rate 5, each frame covers about 8% of the remaining gap. Scaled
            // deltaTime also slows this motion during a slowdown.
            currentPos = Mathf.Lerp(currentPos, targetPos, Time.deltaTime * 25);
            ShowIndicator(currentPos);
        }
        else
        {
            currentPos = Mathf.Lerp(currentPos, targetPos, Time.deltaTime * 5);
            ShowIndicator(currentPos);
        }

        // Process logic
        if (isBattleEnded) // battle is finished
            return;

        if (!isBattleStarted) // battle has not started yet
            return;

        if (isInBreakSlowDown)
            return;

        // Subtracting the interval keeps the leftover time, so enemy pushes stay on a steady
        // rhythm, at most one per frame.
        enemyQteTimer += Time.deltaTime;
        if (enemyQteTimer > autoInterval) // play interval 
        {
            enemyQteTimer -= autoInterval;
            EnemyUpdateIndicator();
        }
    }

    private void OnClick(BaseEventData p)
    {
        if (isInBreakSlowDown)
            return;

        if (isBattleEnded)
            return;

        if (!isBattleStarted)
        {
            ShowBattleBegin();
            return;
        }
        
        if(!effectClick.gameObject.activeSelf)
        {
            // The highlight stays on for 0.1 real seconds, and Update's unscaled countdown hides
            // it.
            clickEffectTimer = 0.1f;
            effectClick.gameObject.SetActive(true);
        }

        clickAnimator.SetTrigger("click");

        PlayerUpdateIndicator();
    }
}
