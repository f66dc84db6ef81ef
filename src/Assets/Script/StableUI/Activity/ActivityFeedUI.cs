/*
 * Runs the feeding activity. The item total is split into at most four feeds, and each drag of the
 * food icon to the dino consumes one feed's worth from storage. Once the icon is dragged more than
 * 0.5 units from the progress bar, a 3D food model takes over. It follows the pointer at a fixed
 * depth while the dino's head looks at it. On release FeedDino consumes the items, advances the
 * feed index, triggers the eat reaction and sends up to five food copies along an arc to the head.
 * When every item is fed, EatEndAnim hides the panel and flies the star, and FlyStarAnimEnd
 * removes the feeding controller.
 */
using Farmland.Data;
using Script.Farmland.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActivityFeedUI : ActivityBaseUI
{
    public const int MaxFeedCnt = 4;    //最大喂食次数
    public Image m_imgFood;
    public Image m_imgProgress;
    public Text m_txtFeedProgress;
    public Text m_txtDragCnt;
    public GameObject m_root;
    public RectTransform m_dragRoot;
    private List<int> m_listFeedCnt = new List<int>();   //每次喂食多少
    /// <summary>
    /// Items consumed so far; once it reaches realItemCnt, drags are ignored and the activity ends.
    /// </summary>
    private int m_feededCnt;
    public int m_feedTimes;
    /// <summary>
    /// Index into m_listFeedCnt for the next feed; it stops at the last entry.
    /// </summary>
    private int m_dragIndex;
    private int m_totalFeedCnt;
    private BoneLookAtTarget m_dinoCtrl;
    private GameObject m_dragFood3D;
    private FeedDinoCtrller m_feedCtrller;
    private RectTransform m_rtProgress;
    private RectTransform m_rtFood;
    private bool m_switchTo3dFood;


    public override void InitUI(Stable stable, StableUI stableUI)
    {
        base.InitUI(stable, stableUI);
        m_root.SetActive(true);
        m_rtProgress = m_imgProgress.GetComponent<RectTransform>();
        m_rtFood = m_imgFood.GetComponent<RectTransform>();
        m_listFeedCnt.Clear();
        // With at least four items the split comes from Utility.GetAverageList into four feeds;
        // for example, three items give three feeds of one each.
        if (m_stable.activityData.realItemCnt >= MaxFeedCnt)
        {
            m_listFeedCnt = Utility.GetAverageList(m_stable.activityData.realItemCnt, MaxFeedCnt);
            m_totalFeedCnt = MaxFeedCnt;
        }
        else
        {
            for (int i = 0; i < m_stable.activityData.realItemCnt; i++)
            {
                m_listFeedCnt.Add(1);
            }
            m_totalFeedCnt = m_stable.activityData.realItemCnt;
        }
        m_imgFood.GetComponent<FeedItem>().InitDrag(OnBeginDrag, OnDrag, OnEndDrag);
        m_feededCnt = 0;
        m_feedTimes = 0;
        m_dinoCtrl = m_stable.dinoAnimCtrl.gameObject.GetComponent<BoneLookAtTarget>();
        // The head-look and feed controllers are added only if missing, and their settings are
        // applied only when added, so an existing FeedDinoCtrller keeps its earlier total.
        if (m_dinoCtrl == null)
        {
            m_dinoCtrl = m_stable.dinoAnimCtrl.gameObject.AddComponent<BoneLookAtTarget>();
            m_dinoCtrl.boneName = "Bip001 Head";
            m_dinoCtrl.z_limit = 90;
        }
        m_feedCtrller = m_stable.dinoAnimCtrl.gameObject.GetComponent<FeedDinoCtrller>();
        if (m_feedCtrller == null)
        {
            m_feedCtrller = m_stable.dinoAnimCtrl.gameObject.AddComponent<FeedDinoCtrller>();
            m_feedCtrller.m_totalCnt = m_totalFeedCnt;
        }
        UpdateFeedUI();
    }

    private void OnBeginDrag(PointerEventData eventData)
    {
        if (m_stable.activityData == null)
        {
            return;
        }
        // Once every item has been fed, further drags are ignored.
        if (m_feededCnt >= m_stable.activityData.realItemCnt)
        {
            return;
        }
        m_rtFood.SetParent(m_dragRoot);
        m_rtFood.anchoredPosition = Utility.ScreenToUIPoint(eventData.position);
    }

    private void OnDrag(PointerEventData eventData)
    {
        if (m_stable.activityData == null)
        {
            return;
        }
        if (m_feededCnt >= m_stable.activityData.realItemCnt)
        {
            return;
        }
        if (!m_switchTo3dFood)
        {
            // The switch happens once per drag, when the icon's world position is more than 0.5
            // units from the progress bar. The icon then snaps back into the bar and the 3D model
            // follows the pointer instead.
            if (Vector3.Distance(m_rtFood.position, m_rtProgress.position) > 0.5f)
            {
                m_switchTo3dFood = true;
                // The 3D model is built once from the item's resource prefab and then reactivated
                // on later drags.
                if (m_dragFood3D == null)
                {
                    ItemConfigData itemData = StorageMgr.Instance.GetItemConfigData(m_stable.activityData.realItemId);
                    ResourceConfigData resourceData = ResourceMgr.Instance.GetResourceConfigData(itemData.itemID);
                    m_dragFood3D = Utility.CreateGameObject(resourceData.prefab, null);
                    m_dragFood3D.transform.localScale = Vector3.one;
                }
                else
                {
                    m_dragFood3D.transform.localScale = Vector3.one;
                    m_dragFood3D.SetActive(true);
                }
                m_rtFood.SetParent(m_rtProgress);
                m_rtFood.anchoredPosition = Vector2.zero;
            }
            else
            {
                m_rtFood.anchoredPosition = Utility.ScreenToUIPoint(eventData.position);
            }
        }
        else
        {
            if (m_dragFood3D != null)
            {
                Vector3 screenPos = Camera.main.ScreenToViewportPoint(eventData.position);
                // Viewport z is the distance from the camera: the z gap between camera and dino,
                // less 6. Example: a camera at z -20 and a dino at z 0 give a depth of 14.
                screenPos.z = Mathf.Abs(Camera.main.transform.position.z - m_dinoCtrl.transform.position.z) - 6;
                m_dragFood3D.transform.position = Camera.main.ViewportToWorldPoint(screenPos);
                // The head aims at a point three units past the food along its forward axis.
                m_dinoCtrl.SetLookAtPos(m_dragFood3D.transform.position + m_dragFood3D.transform.forward * 3);
            }
        }
    }

    private void OnEndDrag(PointerEventData eventData)
    {
        FeedDino(eventData);
    }

    void FeedDino(PointerEventData eventData)
    {
        // The icon returns to the bar before the checks, so it resets even when this feed is
        // refused.
        m_rtFood.SetParent(m_rtProgress);
        m_rtFood.anchoredPosition = Vector2.zero;

        if (m_stable.activityData == null)
        {
            return;
        }
        if (m_feededCnt >= m_stable.activityData.realItemCnt)
        {
            return;
        }
        // Example: with feeds {3,3,2,2} and index 1, three items are consumed and the index moves
        // to 2.
        int feedCnt = m_listFeedCnt[m_dragIndex];
        StorageMgr.Instance.ConsumeItem(m_stable.activityData.realItemId, feedCnt);
        m_feededCnt += feedCnt;
        m_feedTimes++;
        if (m_dragIndex < m_listFeedCnt.Count - 1)
        {
            m_dragIndex++;
        }
        UpdateFeedUI();

        // Restarting EatEndAnim means only the check after the latest feed runs.
        StopCoroutine("EatEndAnim");
        m_feedCtrller.FeedDino();
        StartCoroutine("EatEndAnim");

        SoundMgr.instace.PlaySound(SoundType.FeedDino, false);

        m_dinoCtrl.StopLookAt();

        // The release position is passed on so that the flying copies start where the pointer let
        // go.
        StartCoroutine("FoodFlyToMouth", eventData);

        m_switchTo3dFood = false;
    }

    IEnumerator FoodFlyToMouth(PointerEventData eventData)
    {
        if (m_dragFood3D != null)
        {
            m_dragFood3D.SetActive(false);
        }
        Vector3 screenPos = Camera.main.ScreenToViewportPoint(eventData.position);
        screenPos.z = Mathf.Abs(Camera.main.transform.position.z - m_dinoCtrl.transform.position.z) - 6;
        Vector3 pos = Camera.main.ViewportToWorldPoint(screenPos);

        // Uses the size of the feed just made, capped at five copies. The gap between copies
        // shrinks by 0.02 s each time: 0.1, 0.08, 0.06, 0.04, 0.02.
        int cnt = m_listFeedCnt[m_feedTimes - 1] < 5 ? m_listFeedCnt[m_feedTimes - 1] : 5;
        float time = 0.1f;
        for (int i = 0; i < cnt; i++)
        {
            _FoodFlyToMouth(pos);
            yield return new WaitForSeconds(time);
            time -= 0.02f;
        }
    }

    void _FoodFlyToMouth(Vector3 pos)
    {
        ItemConfigData itemData = StorageMgr.Instance.GetItemConfigData(m_stable.activityData.realItemId);
        ResourceConfigData resourceData = ResourceMgr.Instance.GetResourceConfigData(itemData.itemID);
        GameObject go = Utility.CreateGameObject(resourceData.prefab, null);
        go.transform.localScale = Vector3.one;
        go.transform.position = pos;
        Transform head = Utility.FindChildByName(m_stable.dinoAnimCtrl.transform, "Object_head");
        if (head != null)
        {
            Vector3[] targets = new Vector3[3];
            targets[0] = go.transform.position;
            targets[2] = head.position;
            float dis = Vector3.Distance(targets[0], targets[2]);
            // The middle path point lies halfway from the start to the head, raised 1.5 units, so
            // the food arcs over 0.25 s.
            Vector3 dir1 = (targets[2] - targets[0]).normalized * dis * 0.5f;
            dir1 += Vector3.up * 1.5f;
            targets[1] = targets[0] + dir1;
            Hashtable table = new Hashtable();
            table.Add("easeType", iTween.EaseType.easeInQuad);
            table.Add("time", 0.25f);
            table.Add("path", targets);
            table.Add("oncomplete", "FoodFlyToMouthEnd");
            // The flying copy is passed to FoodFlyToMouthEnd, which spawns the jaw effect and
            // destroys it on arrival.
            table.Add("oncompleteparams", go);
            table.Add("oncompletetarget", gameObject);
            iTween.MoveTo(go, table);
        }
    }

    void FoodFlyToMouthEnd(GameObject obj)
    {
        Transform root = Utility.FindChildByName(m_feedCtrller.transform, "PT_ControlRootJaw");
        GameObject effect = GameObject.Instantiate(PreHoldEffectMgr.instance.m_effFeedDino, root) as GameObject;
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        effect.transform.localEulerAngles = Vector3.zero;
        // The jaw effect is parented to the jaw bone and handed to AutoDestroy with a lifetime of
        // 2.
        effect.AddComponent<AutoDestroy>().m_lifeTime = 2;

        Destroy(obj);
    }

    void UpdateFeedUI()
    {
        ItemConfigData itemData = StorageMgr.Instance.GetItemConfigData(m_stable.activityData.realItemId);
        m_imgFood.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(itemData.icon);
        m_txtFeedProgress.text = m_feededCnt + "/" + m_stable.activityData.realItemCnt;
        // Example: 6 of 10 items fed gives the text 6/10 and a fill of 0.6.
        m_imgProgress.fillAmount = (float)m_feededCnt / m_stable.activityData.realItemCnt;
        m_txtDragCnt.text = m_listFeedCnt[m_dragIndex].ToString();
        if (m_feededCnt >= m_stable.activityData.realItemCnt)
        {
            m_imgFood.GetComponent<Animator>().enabled = false;
        }
    }

    IEnumerator EatEndAnim()
    {
        yield return null;
        // The check runs one frame after the feed.
        if (m_feededCnt >= m_stable.activityData.realItemCnt)
        {
            //play celebrate anim
            bool isHappy = m_stable.curAnimalData.m_rtData.m_mood == DinoMood.Happy;
            m_stable.dinoAnimCtrl.SetAnimatorParam("isHappy?", isHappy);
        }
        if (m_feededCnt >= m_stable.activityData.realItemCnt)
        {
            m_root.SetActive(false);
            yield return new WaitForSeconds(1);
            FlyStartAnim();
        }
    }

    protected override void FlyStarAnimEnd()
    {
        base.FlyStarAnimEnd();
        // Only the feed controller is removed; the BoneLookAtTarget added in InitUI stays on the
        // dino.
        Destroy(m_feedCtrller);
    }
}
