/*
 * A chat entry for a tribe resource request, built on TribeChatItem. Init stores the item in
 * TribeRequestMgr's requests (chat) or myRequests (own list) under its request id. Reward entries
 * skip this and become a claim button instead. UpdataUI, ShowWithMember and UpdataHaveCount redraw
 * the progress and the help button. RequestHelp gives one item and pays coins, and ClaimReward
 * grants the reward and removes the entry. Entries that are added or removed change the parent's
 * ContentDynamicRegulationLength by their own height, so the scroll content keeps the right size.
 */
using Farmland.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TribeRequestItem : TribeChatItem
{// UI 的显示
    private TribeMemberRequest m_request;

    public override void Init(ChatData data, bool enforce = false, bool isInChat = true)
    {
        // isInChat is not passed to the base class, so it uses its default there.
        base.Init(data, enforce);
        m_request = data.m_request;
        if (data.m_chatType == ChatItemType.AskForReward)
        {
            InitAskForRewardData(data);
            return;
        }
        if (isInChat)
        {
            // RemoveDuplicateGo runs first, and then the id is overwritten or added, because
            // Dictionary.Add throws on a key that already exists.
            TribeRequestMgr.Instance.RemoveDuplicateGo(m_request, true);
            if (TribeRequestMgr.Instance.requests.ContainsKey(m_request.request.requestId))
            {
                TribeRequestMgr.Instance.requests[m_request.request.requestId] = this;
            }
            else
            {
                TribeRequestMgr.Instance.requests.Add(m_request.request.requestId, this);
            }
        }
        else
        {// 自己的请求列表
            TribeRequestMgr.Instance.RemoveDuplicateGo(m_request, false);
            if (TribeRequestMgr.Instance.myRequests.ContainsKey(m_request.request.requestId))
            {
                TribeRequestMgr.Instance.myRequests[m_request.request.requestId] = this;
            }
            else
            {
                TribeRequestMgr.Instance.myRequests.Add(m_request.request.requestId, this);
            }
        }
    }

    private void InitAskForRewardData(ChatData data)
    {
        ItemConfigData splistConfig = DataMgr.Instance.GenericSelect<ItemConfigData>(DBQueryAction.select_item, data.m_request.request.itemId.ToString());
        icon.sprite = ResourceCacheMgr.Instance.LoadSprite(splistConfig.icon);
        userName.text = data.m_request.request.memberName;
        relateValue.text = data.m_request.request.relateValue.ToString();
        help.onClick.RemoveAllListeners();
        help.onClick.AddListener(ClaimReward);
        // Grows the content by this entry's height, and ClaimReward later takes the same amount
        // back off.
        transform.parent.gameObject.GetComponent<ContentDynamicRegulationLength>().AddLength(gameObject.GetComponent<RectTransform>().rect.height);
    }

    private void ClaimReward()
    {//领取帮助之后的奖励
        // When storage is full, nothing is granted and the entry stays.
        if (StorageMgr.Instance.IsFull)
        {
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { LocalizationMgr.Instance.GetString("UI_Text_0024"),
                LocalizationMgr.Instance.GetString("UI_Text_0025"), false });
            return;
        }
        PlayerMgr.Instance.GainItemReward(m_request.request.itemId, 1);
        transform.parent.gameObject.GetComponent<ContentDynamicRegulationLength>().AddLength(-gameObject.GetComponent<RectTransform>().rect.height);
        // Unity destroys the object at the end of the frame, so the m_request fields used on the
        // next lines can still be read.
        Destroy(gameObject);
        TribeRequestMgr.Instance.ClaimReward(m_request.request.requestId, m_request.request.memberId);
        TribeRequestMgr.Instance.SendGainRequestReward(m_request.request.requestId, m_request.request.memberId);

    }

    public void UpdataUI(TribeMemberRequest request, bool isWithMember)
    {// 更新请求的进度显示
        m_request = request;
        // A filled request is removed from the chat list, but not when it is shown with a member
        // (isWithMember).
        if (m_request.request.supporters.Count == m_request.request.itemCount && !isWithMember)
        {// 请求已满足
            Destroy(gameObject);
            transform.parent.gameObject.GetComponent<ContentDynamicRegulationLength>().AddLength(-gameObject.GetComponent<RectTransform>().rect.height);
            TribeRequestMgr.Instance.RemoveCompleteRequest(this);
        }
        else
        {
            if (relateValue != null)
            {
                relateValue.text = m_request.request.relateValue.ToString();
            }

            if (haveNum != null)
            {
                haveNum.text = "You have : " + StorageMgr.Instance.GetItemCount(m_request.request.itemId).ToString();
            }

            receiveNum.text = m_request.request.supporters.Count + "/" + m_request.request.itemCount;
            // Fraction of items received. Example: 2 supporters of 5 shows "2/5" and a bar at 0.4.
            receiveBar.value = (float)m_request.request.supporters.Count / (float)m_request.request.itemCount;
            if (m_request.request.supporters.Count == 0)
            {
                // The fill graphic is hidden when no one has helped yet.
                receiveBar.transform.Find("Fill Area").gameObject.SetActive(false);
            }
            else
            {
                receiveBar.transform.Find("Fill Area").gameObject.SetActive(true);
            }

            if (help != null)
            {
                // Every refresh that keeps the entry disables and grays the help button.
                help.interactable = false;
                Utility.SetGray(help.GetComponent<Image>(), true);
            }
        }
    }

    public void ShowWithMember(TribeMemberRequest request)
    {
        m_request = request;
        ItemConfigData allItem = DataMgr.Instance.GenericSelect<ItemConfigData>(DBQueryAction.select_item, m_request.request.itemId.ToString());
        receiveNum.text = m_request.request.supporters.Count + "/" + m_request.request.itemCount;
        receiveBar.value = (float)m_request.request.supporters.Count / (float)m_request.request.itemCount;
        if (m_request.request.supporters.Count == 0)
        {
            receiveBar.transform.Find("Fill Area").gameObject.SetActive(false);
        }
        else
        {
            receiveBar.transform.Find("Fill Area").gameObject.SetActive(true);
        }
        icon.sprite = ResourceCacheMgr.Instance.LoadSprite(allItem.icon);
        haveNum.text = "You have : " + StorageMgr.Instance.GetItemCount(allItem.id);
        // Help is disabled only if the local player is already a supporter.
        if (m_request.request.supporters.Contains(PlayerMgr.Instance.playerInfo.m_id))
        {
            help.interactable = false;
            Utility.SetGray(help.GetComponent<Image>(), true);
        }
    }

    public void UpdataHaveCount()
    {
        if (haveNum == null)
        {
            return;
        }
        haveNum.text = "You have : " + StorageMgr.Instance.GetItemCount(m_request.request.itemId);

        // Help stays disabled if the player already gave or holds none of the item, and is enabled
        // otherwise.
        if (m_request.request.supporters.Contains(PlayerMgr.Instance.playerInfo.m_id)
                   || StorageMgr.Instance.GetItemCount(m_request.request.itemId) == 0)
        {
            help.interactable = false;
            Utility.SetGray(help.GetComponent<Image>(), true);
            return;
        }
        help.interactable = true;
    }


    public void OnHelpWithMemberClick()
    {
        RequestHelp(true);
    }

    public void OnHelpClick()
    {
        RequestHelp(false);
    }

    private void RequestHelp(bool withMember)
    {// 点击帮助按钮。。
        // With none of the item, a warning is shown, the button is disabled, and nothing is sent.
        if (StorageMgr.Instance.GetItemCount(m_request.request.itemId) <= 0)
        {// 自己没有资源
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, null, null, new object[] { LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0144"), false });
            help.interactable = false;
            Utility.SetGray(help.GetComponent<Image>(), true);
            return;
        }

        if (withMember)
        {
            TribeRequestMgr.Instance.SendSupportRequestWithMember(m_request.request.requestId,gameObject);
        }
        else
        {
            TribeRequestMgr.Instance.SendSupportRequest(m_request.request.requestId);
        }

        // The item is consumed locally right after the request is sent, without waiting for a
        // reply.
        StorageMgr.Instance.ConsumeItem(m_request.request.itemId, 1);
        ItemConfigData config = StorageMgr.Instance.GetItemConfigData(m_request.request.itemId);
        List<ResourceConfigData> list = DataMgr.Instance.GenericSelectAll<ResourceConfigData>(DBQueryAction.select_sp_all_resource, 0);

        for (int i = 0; i < list.Count; i++)
        {
            // Each resource config row whose id matches the item pays its clanRequestReward in
            // coins and plays one effect.
            if (list[i].id == config.itemID)
            {
                PlayerMgr.Instance.AddCurrency(Currency.Coin, list[i].clanRequestReward.Value);
                Vector2 outPos;
                outPos = new Vector2();
                Canvas canvas = GameObject.Find("UIRoot/Canvas_Overlay").GetComponent<Canvas>();
                // Converts the help button's world position into local canvas coordinates, so the
                // harvest effect starts at the button.
                outPos = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, help.transform.position);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, outPos, canvas.worldCamera, out outPos);
                UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center + outPos, list[i].clanRequestReward.Key, list[i].clanRequestReward.Value, help.transform.position, false);
            }
        }
    }
}
