/*
 * Fills the reward screen shown after an exploration succeeds. It picks a title by chart type and
 * shows experience, bubble and coin totals. It lists collected items, led by the dock dinosaur's
 * icon, and defeated enemies. The close button returns to the homeland.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class RewardUI : BaseUI
{
    GameObject finish;          // explore finished.
    GameObject complete;        // complete one chart.
    GameObject commonComplete;  // team complete.
    Text finishNum;
    Text expNum;
    Text bubbleNum;
    Text coinNum;

    float[] progressRate = { 0.185f, 0.22f, 0.50f, 0.54f, 0.80f, 0.83f, 1.00f };
    Farmland.ListView collected;
    Farmland.ListView enemy;

    private void Awake()
    {
        finish = transform.Find("title/finish").gameObject;
        complete = transform.Find("title/complete").gameObject;
        commonComplete = transform.Find("title/team").gameObject;

        finishNum = finish.transform.Find("Text").GetComponent<Text>();
        Transform progress = transform.Find("0/Star");
        expNum = transform.Find("2/exp/num").GetComponent<Text>();
        bubbleNum = transform.Find("2/bubble/num").GetComponent<Text>();
        coinNum = transform.Find("2/coin/num").GetComponent<Text>();
        Transform tran = transform.Find("2/Collected/Scroll View/Viewport/Content");
        Transform itemTrans = tran.Find("Item");
        collected = new Farmland.ListView(tran, itemTrans);
        tran = transform.Find("3/Scroll View/Viewport/Content");
        itemTrans = tran.Find("Item");
        enemy = new Farmland.ListView(tran, itemTrans);
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        ShowData();
    }

    void ShowData()
    {       
        // For a chart that is neither Common nor Survival, the titles keep their previous active
        // state.
        if (ExploreMgr.Instance.CurChart == Chart.Common)
        {
            finish.SetActive(false);
            complete.SetActive(false);
            commonComplete.SetActive(true);
        }
        else if (ExploreMgr.Instance.CurChart == Chart.Survival)
        {
            if (ExploreMgr.Instance.IsLastLevel())
            {
                finish.SetActive(false);
                complete.SetActive(true);
                commonComplete.SetActive(false);
            }
            else
            {
                finish.SetActive(true);
                finishNum.text = "SuccessfullyPassed " + ExploreMgr.Instance.ExploreProgress + " Maps!";
                complete.SetActive(false);
                commonComplete.SetActive(false);
            }
        }
        //如果通关数为第一次，就为0，会报错，这里就是为了避免报错。
        if (ExploreMgr.Instance.ExploreProgress - 1 >= 0)
        {
            expNum.text = ExploreMgr.Instance.CurLevelGroup.rewardXP[ExploreMgr.Instance.ExploreProgress - 1].Value.ToString();
        }
        else
        {
            expNum.text = "0";
        }

        bubbleNum.text = ExploreMgr.Instance.RewardBubble.ToString();
        coinNum.text = ExploreMgr.Instance.TotalCoin.ToString();

        List<Farmland.BaseViewItem> baseList = new List<Farmland.BaseViewItem>();
        // The dinosaur assigned to the dock building leads the collected list with a count of 1,
        // when one exists.
        BuildingData build = BuildingDataMgr.Instance.GetBuildingDataByType(BuildingType.DOCK);
        DinosaurData dinosaur = Singleton<DinosaurDataMgr>.Instance.GetDinoByBuildingID(build.m_rtData.m_id);
        if (dinosaur != null)
        {
            baseList.Add(new ViewItem(dinosaur.Icon, 1));
        }
        // Gathering record keys are item ids and values are counts; each becomes a row with the
        // item's icon.
        Dictionary<int, int>.Enumerator enumerator = ExploreMgr.Instance.GetGatheringRecord().GetEnumerator();
        while (enumerator.MoveNext())
        {
            ItemConfigData data = StorageMgr.Instance.GetItemConfigData(enumerator.Current.Key);
            baseList.Add(new ViewItem(data.icon, enumerator.Current.Value));
        }
        collected.Display(baseList);

        enumerator = ExploreMgr.Instance.GetDefeatRecord().GetEnumerator();
        string icon = string.Empty;
        // The same list is cleared and refilled with enemy rows, keyed by enemy group with defeat
        // counts.
        baseList.Clear();
        while (enumerator.MoveNext())
        {
            icon = ExploreMgr.Instance.GetEnemyGroup(enumerator.Current.Key).icon;
            baseList.Add(new ViewItem(icon, enumerator.Current.Value));
        }
        enemy.Display(baseList);

        Button btn = transform.Find("BtnClose").GetComponent<Button>();
        // The listener is added on every OnEnter, and listeners added earlier stay attached.
        btn.onClick.AddListener(OnCloseClick);
    }

    void OnCloseClick()
    {
        UIMgr.Instance.Exit();
        ExploreMgr.Instance.BackToHomeland();
    }

    /// <summary>
    /// Holds an icon name and a count, and writes them into a row's Icon image and Num text.
    /// </summary>
    class ViewItem : Farmland.BaseViewItem
    {
        string icon;
        int num;

        public ViewItem(string icon, int num)
        {
            this.icon = icon; this.num = num;
        }

        public override void SetContent(Transform tran)
        {
            Image img = tran.Find("Icon").GetComponent<Image>();
            Text t = tran.Find("Num").GetComponent<Text>();

            img.sprite = ResourceCacheMgr.Instance.LoadSprite(icon);
            t.text = num.ToString();
        }
    }
}
