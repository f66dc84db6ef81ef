/*
 * Two screens for the daily login reward. DailyRewardAllUI lists every day's reward from
 * DailyRewardMgr and marks each one claimed, claimable or locked from the day count and the
 * claimed days. It shows the last day's reward as a draggable 3D dinosaur when that reward is a
 * dino item, and it sends one claim request per day. DailyRewardCurrentUI shows today's day
 * number, requests the daily reward on tap, shows the returned item with open animations and logs
 * an analytics event. Closing it opens DailyRewardAllUI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System;


public class DailyRewardAllUI : BaseUI, UnityEngine.EventSystems.IDragHandler
{
    Transform dinoRoot;
    void Awake()
    {
        // Children are found by fixed paths, so renaming them in the prefab breaks these lookups.
        Button btn = transform.Find("close").GetComponent<Button>();
        btn.onClick.AddListener(_BtnClose);
        dinoRoot = transform.Find("panel/wall/final/offset/root");
    }

    public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {

        // A horizontal drag spins the model around y, one degree per pixel of drag; a 30 pixel
        // drag to the right turns it 30 degrees the other way.
        Vector3 v = dinoRoot.localEulerAngles;
        v.y -= eventData.delta.x;
        dinoRoot.localEulerAngles = v;
    }

    #region override

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        Show();
    }

    #endregion
    #region private

    void Show()
    {
        Transform grid = transform.Find("panel/wall/all");
        //清除grid里面的所有item
        for (int i = grid.childCount - 1; i >= 0; i--)
        {
            //跳过未激活的模板
            if (!grid.GetChild(i).gameObject.activeSelf) continue;
            //销毁找到的Object
            UnityEngine.Object.DestroyImmediate(grid.GetChild(i).gameObject);
        }

        List<DailyRewardMgr._SingleRewardInfo> dataList = DailyRewardMgr.Instance.RewardList;

        DailyRewardMgr._DayInfo info = DailyRewardMgr.Instance.DayInfo;
        transform.Find("panel/wall/total/num/text").GetComponent<Text>().text = info.days.ToString();

        // The clearing loop skips inactive children, so this inactive template survives; clones
        // are renamed to their day so _BtnClaimReward can find them by path.
        Transform item = grid.Find("item");
        for (int i = 0; i < dataList.Count; i++)
        {
            Transform go = GameObject.Instantiate<Transform>(item).transform;
            go.SetParent(grid);
            go.localPosition = Vector3.zero;
            go.localScale = Vector3.one;
            go.name = dataList[i].day.ToString();

            go.gameObject.SetActive(true);

            // Only the first entry of each day's item dictionary is shown, and its string key is
            // parsed as the item id.
            KeyValuePair<string, int> itemData = dataList[i].itemDict.First();
            ItemConfigData data = StorageMgr.Instance.GetItemConfigData(int.Parse(itemData.Key));
            //set icon and num
            go.Find("detail/icon").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(data.icon);
            go.Find("detail/num").GetComponent<Text>().text = itemData.Value.ToString();
            go.Find("detail/day").GetComponent<Text>().text = dataList[i].day.ToString();

            var claimed = go.Find("claimed");
            var available = go.Find("available");
            var unavailable = go.Find("unavailable");

            // Being listed in gots means claimed; otherwise a day at or below info.days is
            // claimable and later days are locked. With days 3 and gots {1}, day 1 is claimed,
            // days 2 and 3 are claimable, and day 4 is locked.
            if (_FindInArray(info.gots, dataList[i].day))
            {
                claimed.gameObject.SetActive(true);
                available.gameObject.SetActive(false);
                unavailable.gameObject.SetActive(false);
            }
            else
            {
                if (info.days >= dataList[i].day)
                {
                    claimed.gameObject.SetActive(false);
                    available.gameObject.SetActive(true);
                    unavailable.gameObject.SetActive(false);

                    Button b = go.Find("detail/icon").GetComponent<Button>();
                    // Copying to a local captures this iteration's day; capturing i would read its
                    // value at click time instead.
                    int day = dataList[i].day;
                    b.onClick.AddListener(() => _BtnClaimReward(day));
                    b.interactable = true;
                }
                else
                {
                    claimed.gameObject.SetActive(false);
                    available.gameObject.SetActive(false);
                    unavailable.gameObject.SetActive(true);
                }
            }
        }

        // The final panel always shows the last entry of the list.
        transform.Find("panel/wall/final/day/text").GetComponent<Text>().text = "Day" + dataList.Last().day.ToString();
        Transform root = transform.Find("panel/wall/final/offset/root");
        // The model is created only while root is empty, so reopening the screen reuses the
        // dinosaur spawned earlier.
        if(root.childCount < 1)
        {
            int itemid = int.Parse(dataList.Last().itemDict.First().Key);
            ItemConfigData icd =  StorageMgr.Instance.GetItemConfigData(itemid);
            if(icd.typeId == (int)Farmland.Data.ItemType.Dino)
            {
                // The upgrade data fetched for this dino with the argument 10 supplies the avatar
                // that is spawned.
                var openedotherdata = Singleton<DinosaurDataMgr>.Instance.GetDinoUpgradeData(icd.itemID, 10);
                var otherDino = DinoUtility.CreateDinosaur_Home(Singleton<DinosaurDataMgr>.Instance.GetDinoAvatar(openedotherdata.avatar));
                otherDino.transform.SetParent(root);
                otherDino.transform.localPosition = Vector3.zero;
                otherDino.transform.localScale = Vector3.one;
                otherDino.transform.localEulerAngles = Vector3.zero;

                // Only objects that carry a Renderer are moved to the UI layer; their parents
                // without one keep their layer.
                var _current_layer = LayerMask.NameToLayer("UI");
                var ds = otherDino.GetComponentsInChildren<Renderer>();
                foreach (var renderer in ds)
                {
                    renderer.gameObject.layer = _current_layer;
                }
            }

        }
    }

    /// <summary>
    /// A linear scan that returns true at the first match.
    /// </summary>
    bool _FindInArray(int[] array, int val)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == val)
                return true;
        }
        return false;
    }

    void _BtnClaimReward(int day)
    {
        // The callback runs when the request completes. It looks for the row named by the day; if
        // no such row exists the claim is treated as the final reward and the final panel's button
        // is disabled.
        DailyRewardMgr.Instance.RequestCumulativeReward(day, () =>
        {
            //更改按钮状态   
            Transform finded = transform.Find("panel/wall/all/" + day.ToString());
            if (finded != null)
            {
                finded.Find("claimed").gameObject.SetActive(true);
                finded.Find("available").gameObject.SetActive(false);
                finded.Find("unavailable").gameObject.SetActive(false);
                finded.Find("detail/icon").GetComponent<Button>().interactable = false;
            }
            else
            {
                Button b = transform.Find("panel/wall/final").GetComponent<Button>();
                b.interactable = false;
            }
        });
    }

    #endregion

    #region event
    void _BtnClose()
    {
        UIMgr.Instance.Exit();
    }
    #endregion

}

/// <summary>
/// Today's reward popup: the tap button claims the reward and the close button moves on to the full
/// list.
/// </summary>
public class DailyRewardCurrentUI : BaseUI
{
    #region override method

    void Awake()
    {
        Button closeBtn = transform.Find("item/close").GetComponent<Button>();
        closeBtn.onClick.AddListener(_BtnClose);

        closeBtn = transform.Find("tap").GetComponent<Button>();
        closeBtn.onClick.AddListener(_ClaimReward);
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        Text day = transform.Find("title/day").GetComponent<Text>();
        // DrawCounter plus one is shown as the day, e.g. a counter of 4 shows Day 5.
        day.text = "Day " + (DailyRewardMgr.Instance.DrawCounter + 1).ToString();
    }
    #endregion
    #region private method

    void _ClaimReward()
    {
        DailyRewardMgr.Instance.RequestDailyReward(_Callback);
    }

    void _Callback(string s)
    {
        // Once a response arrives the tap button is disabled, so later taps send no further
        // request.
        transform.Find("tap").GetComponent<Button>().interactable = false;
        JObject jObject = JsonConvert.DeserializeObject(s) as JObject;
        JToken temp;
        // Only the first entry of gains is shown; a response without gains leaves the popup
        // unchanged apart from the disabled button.
        if ((temp = jObject["gains"]) != null)
        {
            var dict = temp.ToObject<Dictionary<string, int>>();
            var e = dict.GetEnumerator();
            e.MoveNext();
            ItemConfigData data = StorageMgr.Instance.GetItemConfigData(int.Parse(e.Current.Key));
            transform.Find("item/icon/image").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(data.icon);
            transform.Find("item/icon/image/num").GetComponent<Text>().text = "x" + e.Current.Value.ToString();

            transform.Find("item").GetComponent<Animator>().SetTrigger("open");
            transform.Find("tap/shell/offset").GetComponentInChildren<Animator>().SetTrigger("open");

            //emit event here
            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.daily_login_reward, AnalyticsMgr.GetParam("days", DailyRewardMgr.Instance.DayInfo.days, "lvl", Farmland.Data.PlayerMgr.Instance.playerInfo.m_level, "isRMB", (Farmland.Data.PlayerMgr.Instance.playerInfo.m_purchaseCount > 0) ? 1 : 0));
        }
    }

    #endregion
    #region event

    void _BtnClose()
    {
        // Exit closes this popup before the full reward list opens in its place.
        UIMgr.Instance.Exit();
        UIMgr.Instance.OpenUI(UIResource.DailyRewardAllUI);
    }
    #endregion
}
