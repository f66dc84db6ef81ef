/*
 * Shows the result of an exploration run: the best and current score, a progress bar that fills up
 * to the star tier reached, and three star reward slots. Awake finds the widgets, and OnEnter
 * fills them from ExploreMgr and the saved record. It then starts a coroutine that plays the star
 * animation and flies the reward of each newly earned star from its icon. Next closes the screen,
 * opens the reward screen, and reports an analytics event whose detail is a JSON summary of the
 * run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using Farmland.Data;
using SimpleJSON;

public class EndBattleUI : BaseUI
{
    List<StarViewItem> scoreStarList;
    Image progress;
    Text bestScore;
    Text score;

    int maxScore;
    int curScore;
    int interval = 0;
    float progressLength;
    /// <summary>
    /// Fill stops read at index 2 × stars: 0 stars stop at 0.13, 1 at 0.43, 2 at 0.75 and 3 at 1;
    /// the odd entries are not read here.
    /// </summary>
    readonly float[] progressRate = { 0.13f, 0.15f, 0.43f, 0.45f, 0.75f, 0.77f, 1f };

    void Awake()
    {
        Transform starParent = transform.Find("Star");
        scoreStarList = new List<StarViewItem>
        {
            new StarViewItem(starParent.Find("Item0")),
            new StarViewItem(starParent.Find("Item1")),
            new StarViewItem(starParent.Find("Item2"))
        };
        progress = transform.Find("Progress").GetComponent<Image>();
        bestScore = transform.Find("BestScore").GetComponent<Text>();
        score = transform.Find("Score").GetComponent<Text>();

        var se = transform.Find("BtnNext").GetComponent<Button>();
        se.onClick.AddListener(OnNextClick);
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        ShowData();
        StartCoroutine(playerAnim());
    }

    void LateUpdate()
    {
        // Each frame curScore grows by 3, and the fill becomes curScore / maxScore capped at
        // progressLength, until curScore passes the run's score. For example, with maxScore 300
        // and a cap of 0.43, the fill rises 0.01 per frame until it reaches 0.43 or the score.
        if (progress.fillAmount <= progressLength && curScore<= ExploreMgr.Instance.Score)
        {
            progress.fillAmount = Mathf.Min((float)curScore / maxScore, progressLength);
            curScore += 3;
        }
    }

    IEnumerator playerAnim()
    {
        // The top player info bar opens first, and the stars start after a 1.5 s wait.
        UIMgr.Instance.OpenUI(UIResource.PlayerInfoTopUI);
        yield return new WaitForSeconds(1.5f);
        var ani = transform.GetComponent<Animator>();
        ani.SetTrigger("EndBattleUI_Star");

        int world = ExploreMgr.Instance.CurrentWorld;
        int island = ExploreMgr.Instance.CurrentIsland;
        int star = 0;
        // In worlds of type 1, stars earned before this run (PreStarNum) do not fly again;
        // elsewhere star stays 0, so every earned star flies. For example, with type 1, PreStarNum
        // 1 and Star 3, slot 0 is skipped and slots 1 and 2 fly.
        if (ChapterMgr.Instance.GetWorldById(ExploreMgr.Instance.CurrentWorld).type == 1)
        {
            star = ExploreMgr.Instance.PreStarNum;
        }
        for (int i = 0; i < scoreStarList.Count; i++)
        {
            if(i < ExploreMgr.Instance.Star && i + 1> star)
            {
                ItemConfigData item = StorageMgr.Instance.GetItemConfigData(scoreStarList[i].type);
                Vector2 pos = new Vector2();
                // The icon's world position is turned into a screen point through the overlay
                // canvas camera, then into a local point in the canvas rect, and offset by
                // Utility.Screen_Center for the effect screen.
                Canvas canvas = GameObject.Find("UIRoot/Canvas_Overlay").GetComponent<Canvas>();
                pos = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, scoreStarList[i].icon.transform.position);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, pos, canvas.worldCamera, out pos);
                UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center + pos, item.id, scoreStarList[i].num, scoreStarList[i].icon.transform.position, false);
                scoreStarList[i].Hide();
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                // Slots without a flight still wait 0.5 s, so every slot takes the same time.
                yield return new WaitForSeconds(0.5f);
            }
        }


    }

    private void ShowData()
    {
        int world = ExploreMgr.Instance.CurrentWorld;
        int island = ExploreMgr.Instance.CurrentIsland;
        ExploreRecord record = PlayerMgr.Instance.playerInfo.m_exploreRecord;
        ScoreRecord scoreRecord = record.FindScoreRecord(world,island);
        if(scoreRecord != null)
        {
            bestScore.text = string.Format("BestScore : {0}", scoreRecord.m_score);
        }
        else
        {
            bestScore.text = string.Format("BestScore : 0");
        }

        var group = ChapterMgr.Instance.GetLevelGroup(world, island);
        // The level group's last score threshold is treated as a full bar.
        maxScore = group.scores[group.scores.Count - 1];
        score.text = ExploreMgr.Instance.Score.ToString();

        int curStar = ExploreMgr.Instance.Star;
        // Earned slots get true as the third argument. In type-1 worlds, slots below PreStarNum
        // also get a fourth true, whether or not they were earned again.
        for (int i = 0; i < scoreStarList.Count; i++)
        {
            if(i < curStar)
            {
                if (i < ExploreMgr.Instance.PreStarNum)
                {
                    if(ChapterMgr.Instance.GetWorldById(ExploreMgr.Instance.CurrentWorld).type == 1)
                    {
                        scoreStarList[i].SetData(group.starRewards[i].Key, group.starRewards[i].Value, true, true);
                    }
                    else
                    {
                        scoreStarList[i].SetData(group.starRewards[i].Key, group.starRewards[i].Value, true);
                    }
                }
                else
                {
                    scoreStarList[i].SetData(group.starRewards[i].Key, group.starRewards[i].Value, true);
                }

            }
            else
            {
                if (ChapterMgr.Instance.GetWorldById(ExploreMgr.Instance.CurrentWorld).type == 1 && i < ExploreMgr.Instance.PreStarNum)
                {
                    scoreStarList[i].SetData(group.starRewards[i].Key, group.starRewards[i].Value,false, true);
                }
                else
                {
                    scoreStarList[i].SetData(group.starRewards[i].Key, group.starRewards[i].Value);
                }
            }
        }
        // With seven entries, the index curStar * 2 only works for 0 to 3 stars.
        progressLength = progressRate[curStar * 2];
    }

    void OnNextClick()
    {
        UIMgr.Instance.Exit();

        UIMgr.Instance.OpenUI(UIResource.RewardUI);
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.explore_finished, AnalyticsMgr.GetParam("detail", _GetExploreDetail()));
    }

    private string _GetExploreDetail()
    {
        // Every value is written as a string; map is "world_island", res and enemy are arrays of
        // id/num pairs from the gathering and defeat records, and playtime keeps one decimal.
        JSONNode body = new JSONClass();
        body["id"] = ExploreMgr.Instance.CurrentDinosaurData.m_cfgData.id.ToString();
        body["level"] = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_level.ToString();
        body["map"] = ExploreMgr.Instance.CurrentWorld.ToString() + "_" + ExploreMgr.Instance.CurrentIsland.ToString();
        body["score"] = ExploreMgr.Instance.Score.ToString();
        body["star"] = ExploreMgr.Instance.Star.ToString();
        body["coin"] = ExploreMgr.Instance.TotalCoin.ToString();
        body["bubble"] = ExploreMgr.Instance.TotalBubble.ToString();

        var resDict = ExploreMgr.Instance.GetGatheringRecord();
        JSONNode resArray = new JSONArray();
        foreach(var pair in resDict)
        {
            JSONNode item = new JSONClass();
            item["id"] = pair.Key.ToString();
            item["num"] = pair.Value.ToString();
            resArray.Add(item);
        }
        body["res"] = resArray;

        var enemyDict = ExploreMgr.Instance.GetDefeatRecord();
        JSONNode enemyArray = new JSONArray();
        foreach (var pair in enemyDict)
        {
            JSONNode item = new JSONClass();
            item["id"] = pair.Key.ToString();
            item["num"] = pair.Value.ToString();
            enemyArray.Add(item);
        }
        body["enemy"] = enemyArray;
        body["playtime"] = ExploreMgr.Instance.ExploreTime.ToString("F1");
        body["buyback"] = ExploreMgr.Instance.BuyBackCount.ToString();
        return body.ToString();
    }
}
