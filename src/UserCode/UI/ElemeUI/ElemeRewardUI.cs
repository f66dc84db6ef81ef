/*
 * Shows the reward card for a finished Eleme sending and credits the reward when the card is
 * closed. OnEnter passes its first argument to InitUI. InitUI hides the dinos, totals the item
 * amounts by id and picks one dino reward, then hands these to m_card. m_reward keeps the data for
 * the close button. OnBtnClose starts GainReward only while ElemeMgr allows clicks. GainReward
 * credits every item, waits for clicks to be allowed again, then refreshes, shows the dinos and
 * exits this UI.
 */
using Farmland.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElemeRewardUI : BaseUI
{
    public ElemeRewardCard m_card;
    private ElemeSendingRewardData m_reward;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // A first argument of any other type becomes null here, so InitUI still hides the dinos
        // but shows no card.
        InitUI(objs[0] as ElemeSendingRewardData);
    }

    private void InitUI(ElemeSendingRewardData elemeRewardData)
    {
        ElemeUI.Instance.HideDinos();
        m_reward = elemeRewardData;
        // Amounts from m_common and m_extra are summed per item id. For example, common {101:2}
        // and extra {101:3, 205:1} give {101:5, 205:1}.
        Dictionary<int, int> mods = new Dictionary<int, int>();
        KeyValuePair<int, int> rd = new KeyValuePair<int, int>();
        // These stay 0 and (0,0) when m_trigger is null or empty.
        int dino = 0;
        if (elemeRewardData != null && elemeRewardData.m_common != null)
        {
            foreach (var pair in elemeRewardData.m_common)
            {
                if (mods.ContainsKey(pair.Key))
                {
                    mods[pair.Key] += pair.Value;
                }
                else
                {
                    mods.Add(pair.Key, pair.Value);
                }
            }

            if (elemeRewardData.m_extra != null)
            {
                foreach (var pair in elemeRewardData.m_extra)
                {
                    if (mods.ContainsKey(pair.Key))
                    {
                        mods[pair.Key] += pair.Value;
                    }
                    else
                    {
                        mods.Add(pair.Key, pair.Value);
                    }
                }
            }

            if (elemeRewardData.m_trigger != null)
            {
                // Each outer pair overwrites dino and each inner pair overwrites rd, so with
                // several entries only the last ones reach the card.
                foreach (var pair in elemeRewardData.m_trigger)
                {
                    dino = pair.Key;
                    foreach (var p in pair.Value)
                    {
                        rd = new KeyValuePair<int, int>(p.Key, p.Value);
                    }
                }
            }
            // This call is reached only when m_common is non-null, so m_extra or m_trigger alone
            // never shows a card.
            ShowCard(mods, dino, rd);
        }
    }

    private void ShowCard(Dictionary<int, int> reward, int dino, KeyValuePair<int, int> dinoReward)
    {
        m_card.InitUI(reward, dino, dinoReward);
    }

    public void OnBtnClose()
    {
        if(ElemeMgr.Instance.CanClick)
        {
            StartCoroutine(GainReward(m_reward));
        }
    }

    private IEnumerator GainReward(ElemeSendingRewardData reward)
    {
        Dictionary<int, int> rewards = reward.GetAllReward();

        foreach (var r in rewards)
        {
            ItemConfigData config = StorageMgr.Instance.GetItemConfigData(r.Key);
            // Items of type 4 are added as player experience. Items of type 1 are granted with the
            // harvest effect at screen centre. Any other type is granted with no effect.
            if (config.typeId == 4)
            {
                PlayerMgr.Instance.AddExp(r.Value);
                UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, r.Key, r.Value);
                MsgMgr.Instance.BroadCast(MsgType.UpdatePlayerInfo);
            }
            else if (config.typeId == 1)
            {
                PlayerMgr.Instance.GainItemReward(r.Key, r.Value);
                UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, r.Key, r.Value);
            }
            else
            {
                PlayerMgr.Instance.GainItemReward(r.Key, r.Value);
            }
        }

        // Holds the list query and the UI exit until ElemeMgr allows clicks again.
        yield return new WaitUntil(() => { return ElemeMgr.Instance.CanClick; });

        ElemeMgr.Instance.SendQueryConvoyList();
        MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
        ElemeUI.Instance.ShowDinos();
        UIMgr.Instance.Exit();
    }
}
