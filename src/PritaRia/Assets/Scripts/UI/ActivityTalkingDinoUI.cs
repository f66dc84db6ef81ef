/*
 * Runs the talking-dino activity. It picks a dialogue entry, shows its line in a bubble together
 * with up to three answer buttons, and plays a reaction once an answer is chosen. A dialogue is
 * either fixed by the activity's item id or picked by weight from the entries that match the dino,
 * the player level and the dino's mood. m_answerAble is set when answers are shown and cleared on
 * the first pick, so only one answer per dialogue takes effect. After the reaction the talk panel
 * hides and the base class's FlyStartAnim runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class ActivityTalkingDinoUI : ActivityBaseUI {


    public GameObject m_talkingDinoRoot;
    public GameObject[] m_btnAnswers;
    public GameObject m_talkingBubble;
    public GameObject m_answersRoot;

    private RectTransform m_rtDragFood;
    private Vector2 m_dragFoodStartPos;
    private GameObject m_stableCamera;

    private int m_playerLevel;

    private TalkingDinoConfigData m_talkingDinoData;

    private bool m_answerAble;

    public ActivityTalkingDinoUI()
    {

    }

    public override void InitUI(Stable stable, StableUI stableUI)
    {
        base.InitUI(stable, stableUI);
        m_talkingDinoRoot.SetActive(true);
        // The player level is stored here and later used to filter dialogue entries.
        m_playerLevel = PlayerMgr.Instance.playerInfo.m_level;
        UpDateTalkingDinoUI();
        
    }

    public void OnBtnActivity()
    {
        m_talkingDinoRoot.SetActive(true);
        UpDateTalkingDinoUI();

    }

    /// <summary>
    /// The reaction text is set while the bubble is hidden. PlayReactAnim shows the bubble again at
    /// its start. OnBtn2 and OnBtn3 do the same with their own reaction and button.
    /// </summary>
    public void OnBtn1()
    {
        if (m_answerAble)
        {
            m_answerAble = false;
            m_talkingBubble.GetComponentInChildren<Text>().text = m_talkingDinoData.react1;
            m_talkingBubble.SetActive(false);
            m_btnAnswers[0].GetComponent<TalkingDinoAnswer>().SetSelected(true);
            StartCoroutine("PlayReactAnim");
        }
    }
    public void OnBtn2()
    {
        if (m_answerAble)
        {
            m_answerAble = false;
            m_talkingBubble.GetComponentInChildren<Text>().text = m_talkingDinoData.react2;
            m_talkingBubble.SetActive(false);
            m_btnAnswers[1].GetComponent<TalkingDinoAnswer>().SetSelected(true);
            StartCoroutine("PlayReactAnim");
        }
    }
    public void OnBtn3()
    {
        if (m_answerAble)
        {
            m_answerAble = false;
            m_talkingBubble.GetComponentInChildren<Text>().text = m_talkingDinoData.react3;
            m_talkingBubble.SetActive(false);

            m_btnAnswers[2].GetComponent<TalkingDinoAnswer>().SetSelected(true);
            StartCoroutine("PlayReactAnim");
        }
    }

    /// <summary>
    /// The talk trigger and the talkFull? flag are set one frame apart. The coroutine then waits
    /// 2.5 seconds before hiding the panel and starting the fly animation.
    /// </summary>
    IEnumerator PlayReactAnim()
    {
        m_talkingBubble.SetActive(true);
        SoundMgr.instace.PlaySound(SoundType.ClickTalkItem, false);
        m_stable.dinoAnimCtrl.SetAnimatorTrigger("talk");
        yield return null;
        m_stable.dinoAnimCtrl.SetAnimatorParam("talkFull?", true);
        yield return new WaitForSeconds(2.5f);
        m_talkingDinoRoot.SetActive(false);
        FlyStartAnim();
    }

    /// <summary>
    /// If there is no activity or no matching dialogue, the method returns early and the panel
    /// keeps its previous contents.
    /// </summary>
    private void UpDateTalkingDinoUI()
    {
        if (m_stable == null || m_stable.activityData == null)
        {
            return;
        }
        GetTalkingData();
        if (m_talkingDinoData == null)
        {
            return;
        }

        string bubbleText = m_talkingDinoData.text;
        // Every double-quote character is removed from the line before it is displayed.
        while (bubbleText.IndexOf("\"") != -1)
        {
            bubbleText = bubbleText.Remove(bubbleText.IndexOf("\""), 1);
        }
        m_talkingBubble.GetComponentInChildren<Text>().text = bubbleText;
        m_talkingBubble.SetActive(true);
        m_answersRoot.SetActive(false);
        DinoTalk();

    }
    /// <summary>
    /// A positive item id selects one specific entry. Otherwise entries qualify if their dinoID is
    /// -1 or equals this dino's config id, both levels fall inside the inclusive min/max ranges,
    /// and the mood matches exactly.
    /// </summary>
    private void GetTalkingData()
    {
        if (m_stable.activityData.m_itemId > 0)
        {
            m_talkingDinoData = Singleton<DataMgr>.Instance.GenericSelect<TalkingDinoConfigData>(DBQueryAction.select_dino_talking, m_stable.activityData.m_itemId.ToString());
        }
        else
        {
            List<TalkingDinoConfigData> talkDatas = Singleton<DataMgr>.Instance.GenericSelectAll<TalkingDinoConfigData>(DBQueryAction.select_dino_talking_all);
            List<TalkingDinoConfigData> availableTalkDatas = new List<TalkingDinoConfigData>();//装载本次可用的对话
            foreach (TalkingDinoConfigData talkConfig in talkDatas)//筛选满足条件的话
            {
                if (talkConfig.dinoID == -1 || talkConfig.dinoID == m_stable.curAnimalData.m_cfgData.id)
                {
                    if (talkConfig.dinoLevelMin <= m_stable.curAnimalData.m_rtData.m_level && talkConfig.dinoLevelMax >= m_stable.curAnimalData.m_rtData.m_level
                        && talkConfig.playerLevelMin <= m_playerLevel && talkConfig.playerLevelMax >= m_playerLevel
                        && talkConfig.mood == (int)m_stable.curAnimalData.m_rtData.m_mood)
                        availableTalkDatas.Add(talkConfig);
                }
            }
      
            // weight random
            int num = availableTalkDatas.Count;//记录list中元素个数便于遍历
            // With no qualifying entry, m_talkingDinoData is set to null so the caller stops.
            if (num == 0)
            {
                m_talkingDinoData = null;
                return;
            }
            int[] weights = new int[num];
            for (int i = 0; i < num; i++)//取出所有权重系数
            {
                weights[i] = availableTalkDatas[i].weight;
            }
            // The index is chosen by RandomTool using each entry's weight.
            int index = RandomTool.RandomByWeights(weights);//取得随机数
            m_talkingDinoData = availableTalkDatas[index];
        }
    }

    /// <summary>
    /// Starts the talk animation in its short form, then enables answering and shows the answers.
    /// </summary>
    private void DinoTalk()
    {
        m_stable.dinoAnimCtrl.SetAnimatorTrigger("talk");
        m_stable.dinoAnimCtrl.SetAnimatorParam("talkFull?", false);

        m_answerAble = true;
        AnswerShow();
    }

    private void AnswerShow()
    {
        m_btnAnswers[0].GetComponentInChildren<Text>().text = m_talkingDinoData.answer1;
        m_btnAnswers[1].GetComponentInChildren<Text>().text = m_talkingDinoData.answer2;
        m_btnAnswers[2].GetComponentInChildren<Text>().text = m_talkingDinoData.answer3;
        // A button whose answer text is empty is hidden, so a dialogue can offer fewer than three
        // answers.
        for (int i = 0; i < 3; i++)
        {
            m_btnAnswers[i].GetComponent<TalkingDinoAnswer>().SetSelected(false);
            if (m_btnAnswers[i].GetComponentInChildren<Text>().text != string.Empty)
            {
                m_btnAnswers[i].SetActive(true);
            }
            else
            {
                m_btnAnswers[i].SetActive(false);
            }
        }
        m_answersRoot.SetActive(true);
    }
}
