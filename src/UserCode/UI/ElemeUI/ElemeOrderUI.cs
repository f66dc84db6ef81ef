/*
 * Fills one reward card: a row for each item reward, sorted by item ID, plus an optional dinosaur
 * bonus panel showing the dinosaur's icon and its extra item and amount. ElemeRewardCardData is a
 * plain holder pairing a reward type and an item-amount pair with a dinosaur ID that defaults to
 * -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

public class ElemeRewardCard : MonoBehaviour
{
    public List<Image> m_imgRewards;
    public List<Text> m_txtRewards;
    public Image m_imgDino;
    public Image m_imgResource;
    public Text m_txtSpecialCnt;

    public void InitUI(Dictionary<int, int> reward, int dino, KeyValuePair<int, int> dinoReward)
    {
        // Sorting the keys makes the row order independent of dictionary order. Rewards beyond the
        // number of rows are dropped, and rows beyond the number of rewards have their image
        // hidden; for example, 3 rows and 2 rewards hide row 2.
        List<int> modIds = new List<int>(reward.Keys);
        modIds.Sort();
        int min = Mathf.Min(m_imgRewards.Count, modIds.Count);
        for (int i = 0; i < min; i++)
        {
            var item = StorageMgr.Instance.GetItemConfigData(modIds[i]);
            m_imgRewards[i].sprite = ResourceCacheMgr.Instance.LoadSprite(item.icon);
            m_txtRewards[i].text = "+" + reward[modIds[i]].ToString();
        }

        if(min < m_imgRewards.Count)
        {
            for (int i = min; i < m_imgRewards.Count; i++)
            {
                m_imgRewards[i].gameObject.SetActive(false);
            }
        }

        // A dino ID of 0 means no bonus. The extra background is only hidden in that branch and is
        // not re-shown here, so a reused card keeps it hidden.
        if (dino != 0)
        {
            m_imgDino.transform.parent.gameObject.SetActive(true);
            m_imgResource.gameObject.SetActive(true);
            m_txtSpecialCnt.gameObject.SetActive(true);
            var dinoData = DinosaurDataMgr.Instance.GetDinoByID(dino);
            m_imgDino.sprite = ResourceCacheMgr.Instance.LoadSprite(dinoData.Icon);
            var itemRData = StorageMgr.Instance.GetItemConfigData(dinoReward.Key);
            m_imgResource.sprite = ResourceCacheMgr.Instance.LoadSprite(itemRData.icon);
            m_txtSpecialCnt.text = "X" + dinoReward.Value.ToString();
        }
        else
        {
            m_imgDino.transform.parent.gameObject.SetActive(false);
            m_imgResource.gameObject.SetActive(false);
            m_txtSpecialCnt.gameObject.SetActive(false);
            transform.Find("DinoBack/extraBg").gameObject.SetActive(false);
        }
    }

    public void SetShow(bool show)
    {
        if(show == gameObject.activeSelf)
        {
            return;
        }

        gameObject.SetActive(show);
    }
}

public class ElemeRewardCardData
{
    public RewardType m_type;
    public KeyValuePair<int, int> m_reward;
    public int m_dinoID = -1;
}
