/*
 * Animates one convoy that is out delivering. The carried dinosaurs run in place on slots, crates
 * are laid out for the crop count, a lorry slides toward an end marker, and the countdown follows
 * the convoy data's remaining time. Init must run before Update, which reads m_convoyData every
 * frame and hands over to ElemeUI.SwitchToReward when the time reaches zero. The skip button opens
 * the shared ElemeTipUI in finish-early mode, hiding the dinosaurs while it is open and passing
 * ShowDinos as its close callback. CheckBorder lets a scrolling parent hide the models when the
 * convoy leaves view.
 */
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElemeOrderSending : MonoBehaviour
{
    public List<GameObject> m_dinos;
    public List<GameObject> m_boxs;
    public Text m_txtTime;
    public GameObject m_lorry;
    public GameObject m_end;
    public MoveableBackGround m_bg;
    public ElemeTipUI m_buyTimeUI;

    private ElemeData m_convoyData;
    private float m_tempTime;
    private float m_speed = 0;
    
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="convoyData"></param>
    public void Init(ElemeData convoyData)
    {
        m_convoyData = convoyData;
        m_tempTime = m_convoyData.m_leftTime;
        m_txtTime.text = Utility.GetTimeBySeconds(m_convoyData.m_leftTime, true);

        //根据恐龙图片行走
        for (int i = 0; i < m_convoyData.m_listDinos.Count; i++)
        {
            // Dinosaur i goes into slot i, so m_dinos needs at least as many slots as the convoy
            // has dinosaurs; an ID with no data leaves its slot untouched.
            var dino = DinosaurDataMgr.Instance.GetDinoByID(m_convoyData.m_listDinos[i]);
            if(dino != null)
            {
                dino.SetAnimalStatus(AnimalStatus.Sending);
                GameObject obj = DinoUtility.CreateDinosaur_Out(DinosaurDataMgr.Instance.GetDinoAvatar(dino.m_upgradeData.avatar));
                obj.transform.parent = m_dinos[i].transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ElemeMgr.SetLayer(obj.transform, LayerMask.NameToLayer("UI"));
                // The run animation stays on while Update pins the model to its slot, so it runs
                // in place.
                obj.GetComponent<AnimCtrl>().SetAnimatorParam("run?", true);
                m_dinos[i].SetActive(true);
            }
        }

        // Crates are positioned for counts 1 to 4, and every crate from index count onward is
        // hidden. For 3 crops, crates 0 and 1 sit side by side at y 25, crate 2 is centered above
        // at (36, 75), and crate 3 is hidden. For 0 or more than 4, the scene positions are kept.
        SortBox(m_convoyData.m_crops.Count);
        HideBox(m_convoyData.m_crops.Count);

        // Marking the convoy as sending is what makes Update start the countdown and the lorry;
        // the background scroll starts at the same time.
        m_convoyData.m_isSending = true;
        m_bg.SetMove(true);

        // Listeners are cleared first so repeated Init calls do not stack handlers on the skip
        // button.
        Button m_btnSkip = transform.Find("Group/__select__").GetComponent<Button>();
        m_btnSkip.onClick.RemoveAllListeners();
        m_btnSkip.onClick.AddListener(ShowQuickFinish);
    }

    /// <summary>
    /// 排序
    /// </summary>
    /// <param name="num"></param>
    void SortBox(int num)
    {
        switch(num)
        {
            case 1:
                SortOne();
                break;
            case 2:
                SortTwo();
                break;
            case 3:
                SortThree();
                break;
            case 4:
                SortFour();
                break;
            default:
                break;
        }
    }

    void HideBox(int index)
    {
        // If index is at or beyond the crate count, the loop does nothing.
        for (int i = index; i < m_boxs.Count; ++i)
        {
            m_boxs[i].SetActive(false);
        }
    }

    void SortOne()
    {
        m_boxs[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(36, 25);
    }

    void SortTwo()
    {
        m_boxs[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 25);
        m_boxs[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(67, 25);
    }

    void SortThree()
    {
        m_boxs[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 25);
        m_boxs[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(67, 25);
        m_boxs[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(36, 75);
    }

    void SortFour()
    {
        m_boxs[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 25);
        m_boxs[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(67, 25);
        m_boxs[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 75);
        m_boxs[3].GetComponent<RectTransform>().anchoredPosition = new Vector2(67, 75);
    }

    /// <summary>
    /// 刷新
    /// </summary>
    void Update()
    {
        // The time is re-read each frame from the shared convoy data rather than counted down
        // here, so whatever lowers m_leftTime drives both the text and the switch to the reward
        // view.
        m_tempTime = m_convoyData.m_leftTime;
        if (m_convoyData.m_isSending)
        {
            UpdateUI();

            // 恐龙静止
            foreach (var go in m_dinos)
            {
                if (go.transform.childCount > 0)
                {
                    go.transform.GetChild(0).localPosition = Vector3.zero;
                }
            }

            // This runs on every frame in which m_isSending is still true and no time is left.
            if (m_tempTime <= 0)
            {
                ElemeUI.Instance.SwitchToReward(m_convoyData.m_index);
            }
        }
        else
        {
            m_txtTime.text = Utility.GetTimeBySeconds(0, true);
        }
    }

    void UpdateUI()
    {
        m_txtTime.text = Utility.GetTimeBySeconds((int)m_tempTime, true);
        // The lorry moves by speed times frame time along world x.
        m_lorry.transform.position = new Vector3(Time.deltaTime * GetSpeed(), 0, 0) + m_lorry.transform.position;
    }

    float GetSpeed()
    {
        // Speed is computed once, on first use: the distance from the active dinosaur slot
        // FirstDino picks to the end marker, divided by the total time. On that call the lorry
        // also jumps ahead by the time already elapsed; for example, a distance of 300, a total of
        // 600 s and 150 s left give a speed of 0.5 and a jump of 225. Zero marks "not computed",
        // so a zero distance recomputes every frame.
        if (m_speed == 0)
        {
            m_speed = (m_end.transform.position.x - m_dinos[FirstDino()].transform.position.x) / m_convoyData.m_totalTime;
            m_lorry.transform.position += new Vector3(m_speed * (m_convoyData.m_totalTime - m_convoyData.m_leftTime), 0, 0);
        }
        return m_speed;
    }

    /// <summary>
    /// 获取第一个active物体
    /// </summary>
    /// <returns></returns>
    int FirstDino()
    {
        // The scan runs from the end of the list, so the highest-index active slot is returned; 0
        // is returned when none is active.
        for (int i = m_dinos.Count - 1; i >= 0; i--)
        {
            if(m_dinos[i].activeInHierarchy)
            {
                return i;
            }
        }

        return 0;
    }

    public void HideDinos()
    {
        for (int i = 0; i < m_dinos.Count; i++)
        {
            m_dinos[i].SetActive(false);
        }
    }

    public void ShowDinos()
    {
        for (int i = 0; i < m_dinos.Count; i++)
        {
            m_dinos[i].SetActive(true);
            if (m_dinos[i].transform.childCount > 0)
            {
                m_dinos[i].transform.GetChild(0).GetComponent<AnimCtrl>().SetAnimatorParam("run?", true);
            }
        }
    }

    public void CheckBorder(float up, float down)
    {
        // The first crate's world y stands for the convoy's position; outside the range from down
        // to up, the models are hidden. ShowDinos activates every slot, including slots Init left
        // empty.
        if(m_boxs[0].transform.position.y > up || m_boxs[0].transform.position.y < down)
        {
            HideDinos();
        }
        else
        {
            ShowDinos();
        }
    }

    void ShowQuickFinish()
    {
        // Passing ShowDinos as the callback brings the models back when the prompt is cancelled or
        // the order is finished.
        m_buyTimeUI.InitFinishSendUI(m_convoyData, m_convoyData.m_index, ShowDinos);
        m_buyTimeUI.gameObject.SetActive(true);
        HideDinos();
    }

    public void HideFinishTipUI(bool showDino)
    {
        // Nothing happens unless the prompt is open. The prompt's callback is not invoked here, so
        // showDino alone decides whether the models return.
        if(m_buyTimeUI.gameObject.activeInHierarchy)
        {
            m_buyTimeUI.gameObject.SetActive(false);
            if(showDino)
            {
                ShowDinos();
            }
        }
    }

    public void SetShow(bool show)
    {
        if(gameObject.activeSelf == show)
        {
            return;
        }

        gameObject.SetActive(show);
    }
}
