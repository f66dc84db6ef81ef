/*
 * Popup for choosing what to request from the tribe, opened as a callback UI with the request type
 * as its single parameter. OnEnter loads either resources or blueprint pieces, drops those above
 * the player's level, sorts them by id and has InitUI build rows of icons. A click on an icon
 * arrives as an OnRequestChange message handled by SetItemId, which folds any previously open row
 * and unfolds the clicked row's Select panel, recording the choice in the static requestItemId.
 * The send button exits, calls the OK callback, logs an analytics event and clears the selection,
 * and OnExit detaches the message handler.
 */
using UnityEngine;
using Farmland.Data;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TribeRequestUI : CallbackUI
{
    public GameObject m_iconItemPre;

    /// <summary>
    /// Resource entries the player can request; this list is filled only for the resource type.
    /// </summary>
    List<ResourceConfigData> m_allRequestItems;
    /// <summary>
    /// Blueprint pieces the player can request; this list is filled only for the wallpaper type.
    /// </summary>
    List<BluePrintPieceData> m_allWallPapers;
    Dictionary<int, BluePrintPieceData> m_allWallPaperPieces;
    /// <summary>
    /// The row whose Select panel is currently unfolded; Fold collapses it when another item is
    /// picked.
    /// </summary>
    Transform m_preIconArray;

    /// <summary>
    /// Static, so the chosen type and item id can be read from other code through RequestItemId; an
    /// id of 0 means nothing is selected.
    /// </summary>
    public static int requestType;
    static int requestItemId;
    public static int RequestItemId
    {
        get
        {
            return requestItemId;
        }
    }

    public override void OnEnter(Action ok, Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        // Any count other than exactly one parameter closes the popup right away.
        if (param.Length == 1)
        {
            Singleton<MsgMgr>.Instance.Attach(MsgType.OnRequestChange, SetItemId);

            //绑定关闭      
            Button btnClose = transform.Find("btnClose").GetComponent<Button>();
            // Old listeners are removed first so that reopening the popup does not add a second
            // OnBtnExit.
            btnClose.onClick.RemoveAllListeners();
            btnClose.onClick.AddListener(OnBtnExit);

            // The type arrives as an object and is parsed from its string form, so either an int
            // or a numeric string works.
            requestType = int.Parse(param[0].ToString());
            switch (requestType)
            {
                case (int)RequestType.Resource:

                    m_allRequestItems = Singleton<DataMgr>.Instance.GenericSelectAll<ResourceConfigData>(DBQueryAction.select_sp_all_resource, 0);
                    //排除玩家等级不足的
                    for (int i = m_allRequestItems.Count - 1; i >= 0; i--)
                    {
                        // Walking from the end lets RemoveAt drop entries without skipping the
                        // entry that shifts into the freed index.
                        if (PlayerMgr.Instance.playerInfo.m_level < m_allRequestItems[i].unlockLevel)
                        {
                            m_allRequestItems.RemoveAt(i);
                        }
                    }
                    //按照id排序
                    m_allRequestItems.Sort((X, Y) =>
                   {
                       // Sorting by id gives a fixed display order whatever order the query
                       // returns.
                       return X.id.CompareTo(Y.id);
                   });

                    InitUI((RequestType)requestType, m_allRequestItems.Count);
                    break;
                case (int)RequestType.WallPaper:

                    m_allWallPapers = Singleton<DataMgr>.Instance.GenericSelectAll<BluePrintPieceData>(DBQueryAction.select_blue_print_piece_all);
                    //排除玩家等级不足的
                    for (int j = m_allWallPapers.Count - 1; j >= 0; j--)
                    {
                        if (PlayerMgr.Instance.playerInfo.m_level < m_allWallPapers[j].clanRequestUnlockLevel)
                        {
                            m_allWallPapers.RemoveAt(j);
                        }
                    }
                    //按照id排序
                    m_allWallPapers.Sort((X, Y) =>
                   {
                       return X.id.CompareTo(Y.id);
                   });

                    InitUI((RequestType)requestType, m_allWallPapers.Count);
                    break;
            }
        }
        else
        {
            Singleton<UIMgr>.Instance.Exit();
        }
    }

    /// <summary>
    /// 获取所有碎片的信息
    /// </summary>
    private void GetAllPiece()
    {
        // Fills m_allWallPaperPieces keyed by piece id; an id that is already present is
        // overwritten, so for duplicates the last piece read wins.
        List<BluePrintPieceData> pieces = Singleton<DataMgr>.Instance.
            GenericSelectAll<BluePrintPieceData>(DBQueryAction.select_blue_print_piece_all);

        for (int i = 0; i < pieces.Count; i++)
        {
            if (m_allWallPaperPieces.ContainsKey(pieces[i].id))
            {
                m_allWallPaperPieces[pieces[i].id] = pieces[i];
            }
            else
            {
                m_allWallPaperPieces.Add(pieces[i].id, pieces[i]);
            }
        }
    }

    public static TribeRequestIcon requestIcon = null;

    //id(资源id/碎片id) 图标数组 图标
    public void SetItemId(params object[] param)
    {
        // Expects the payload (item id, row transform, clicked icon transform) and ignores any
        // other parameter count.
        if (param.Length != 3) { return; }
        int id = int.Parse(param[0].ToString());
        Transform tran = param[1] as Transform;
        // There are three cases. With a different item already selected, the old row folds and
        // then the new row unfolds; with nothing selected (0), the new row unfolds directly;
        // clicking the selected id again changes nothing.
        Transform icon = param[2] as Transform;

        //如果不是第一次点击
        if (requestItemId != 0 &&
             requestItemId != id)
        {
            //折叠收回
            StartCoroutine(Fold(m_preIconArray, id, tran, icon));
        }
        else if (requestItemId != id)
        {
            //直接展开
            StartCoroutine(UnFold(id, tran, icon));
        }
    }
    //折叠收回
    IEnumerator Fold(Transform tran, int id, Transform iconArray, Transform icon)
    {
        // Shrinks over 10 frames: each frame takes 0.1 off the Select panel's y scale and a tenth
        // of its vertical offset off the row height, so an offset of 200 removes 20 per frame. The
        // parent layout is rebuilt every frame so the rows below move with it, and the new row
        // unfolds only after the fold finishes.
        RectTransform rec = tran.GetComponent<RectTransform>();
        Transform sel = tran.Find("Select");
        float val = Mathf.Abs(sel.localPosition.y);

        for (int i = 0; i < 10; i++)
        {
            sel.localScale -= 0.1f * Vector3.up;
            rec.sizeDelta -= val / 10 * Vector2.up;
            LayoutRebuilder.ForceRebuildLayoutImmediate(tran.parent.GetComponent<RectTransform>());
            yield return null;
        }

        StartCoroutine(UnFold(id, iconArray, icon));
    }
    //展开
    IEnumerator UnFold(int id, Transform tran, Transform icon)
    {
        // The row and id are recorded before the animation starts, so a click during the unfold
        // already knows which row to fold.
        m_preIconArray = tran;
        requestItemId = id;
        RectTransform rec = tran.GetComponent<RectTransform>();
        Transform sel = tran.Find("Select");

        //初始化选中图标
        InitSelect(sel, id);

        //箭头位置
        RectTransform arrRec = sel.Find("arrow").GetComponent<RectTransform>();
        RectTransform iconRec = icon.GetComponent<RectTransform>();
        // Centres the arrow under the clicked icon and keeps its y; with icon x 100, icon width 80
        // and arrow width 20, the arrow x is 100 + 40 - 10 = 130.
        arrRec.anchoredPosition = new Vector2(iconRec.anchoredPosition.x + iconRec.sizeDelta.x / 2 - arrRec.sizeDelta.x / 2, arrRec.anchoredPosition.y);

        float val = Mathf.Abs(sel.localPosition.y);

        // The reverse of Fold: ten steps of +0.1 y scale and +offset/10 row height, which restore
        // the height Fold removed.
        for (int i = 0; i < 10; i++)
        {
            sel.localScale += 0.1f * Vector3.up;
            rec.sizeDelta += val / 10 * Vector2.up;
            LayoutRebuilder.ForceRebuildLayoutImmediate(tran.parent.GetComponent<RectTransform>());
            yield return null;
        }
    }
    //初始化选中图标
    private void InitSelect(Transform select, int id)
    {
        // Fills the Select panel's icon, name and request amount for the chosen id. Resources read
        // straight from their config, while blueprint pieces go through their item config for the
        // icon and name.
        if (requestType == (int)RequestType.Resource)
        {
            ResourceConfigData res = GetResource(id);

            //设置选中图标
            select.Find("icon").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(res.icon);
            //设置名字
            select.Find("name").GetComponent<Text>().text = res.name;
            //设置数量
            select.Find("num/value").GetComponent<Text>().text = res.clanRequestNum.ToString();
        }

        if (requestType == (int)RequestType.WallPaper)
        {
            BluePrintPieceData piece = GetWallPaper(id);

            //设置选中图标
            ItemConfigData iItemCfgData = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.bluePrintPiece, piece.id);
            select.Find("icon").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(iItemCfgData.icon);
            //设置名字
            select.Find("name").GetComponent<Text>().text = iItemCfgData.name;
            //设置数量
            select.Find("num/value").GetComponent<Text>().text = piece.clanRequestNum.ToString();
        }
    }

    /// <summary>
    /// A linear search of the filtered list; an id that is not found yields a new default object
    /// rather than null.
    /// </summary>
    ResourceConfigData GetResource(int id)
    {
        for (int i = 0; i < m_allRequestItems.Count; i++)
        {
            if (m_allRequestItems[i].id == id)
            {
                return m_allRequestItems[i];
            }
        }
        return new ResourceConfigData();
    }
    BluePrintPieceData GetWallPaper(int id)
    {
        for (int i = 0; i < m_allWallPapers.Count; i++)
        {
            if (m_allWallPapers[i].id == id)
            {
                return m_allWallPapers[i];
            }
        }

        return new BluePrintPieceData();
    }

    public override void OnExit()
    {
        base.OnExit();
        // Detaches the handler attached in OnEnter so that OnRequestChange messages stop reaching
        // this popup once it closes.
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnRequestChange, SetItemId);
    }

    /// <summary>
    /// 初始化请求
    /// </summary>
    /// <param name="type"></param>
    void InitUI(RequestType type, int num)
    {
        // The content length is reset, then grown by each created row's height, and finally grown
        // by a fixed 180.
        ContentDynamicRegulationLength Cdl = transform.Find("BG/ViewPort/content").GetComponent<ContentDynamicRegulationLength>();
        //重置内容长度
        Cdl.ResetLength();
        //创建列表
        for (int i = 0; i < num; i += m_iconItemPre.transform.childCount - 1)
        {
            // Each row has childCount - 1 icon slots because the last child is not used as an
            // icon, so the loop advances by that count. With 4 children and 7 entries, rows start
            // at 0, 3 and 6, and in the third row the slots for indexes 7 and 8 are hidden by the
            // bounds check below.
            GameObject item = GameObject.Instantiate(m_iconItemPre, m_iconItemPre.transform.parent);
            //增加长度
            Cdl.AddLength(item.GetComponent<RectTransform>().rect.height);
            item.SetActive(true);
            for (int j = 0; j < item.transform.childCount - 1; j++)
            {
                //图标
                Transform icon = item.transform.GetChild(j);

                // Slots past the end of the active list are hidden rather than filled.
                if ((type == RequestType.Resource && i + j >= m_allRequestItems.Count)
                    || (type == RequestType.WallPaper && i + j >= m_allWallPapers.Count))
                {
                    icon.gameObject.SetActive(false);
                }
                else
                {
                    switch (type)
                    {
                        case RequestType.Resource:
                            icon.GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(m_allRequestItems[i + j].icon);
                            // Each icon shows how many of that item the player holds, and it is
                            // initialised with its id and with whether the player's level meets
                            // the unlock level.
                            icon.Find("num").GetComponent<Text>().text = StorageMgr.Instance.GetItemCountByTypeAndItemId(ItemType.Resource, m_allRequestItems[i + j].id).ToString();
                            TribeRequestIcon trI = icon.GetComponent<TribeRequestIcon>();
                            trI.Init(m_allRequestItems[i + j].id, PlayerMgr.Instance.playerInfo.m_level >= m_allRequestItems[i + j].unlockLevel);
                            break;
                        case RequestType.WallPaper:
                            // Blueprint pieces are mapped to their item config first, and the
                            // item's itemID, not the piece id, is used for the held count and as
                            // the icon's id.
                            ItemConfigData itemCfg = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.bluePrintPiece, m_allWallPapers[i + j].id);
                            icon.GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(itemCfg.icon);
                            icon.Find("num").GetComponent<Text>().text = StorageMgr.Instance.GetItemCountByTypeAndItemId(ItemType.bluePrintPiece, itemCfg.itemID).ToString();
                            TribeRequestIcon trIwp = icon.GetComponent<TribeRequestIcon>();
                            trIwp.Init(itemCfg.itemID, PlayerMgr.Instance.playerInfo.m_level >= m_allWallPapers[i + j].clanRequestUnlockLevel);
                            break;
                    }
                }
            }
            //绑定发放按钮
            Button btnSend = item.transform.Find("Select/btnSend").GetComponent<Button>();
            // Every row's send button is cleared of earlier listeners and bound to OnBtnSend.
            btnSend.onClick.RemoveAllListeners();
            btnSend.onClick.AddListener(OnBtnSend);
        }
        //长度不足的补充
        Cdl.AddLength(180);
    }
    //发放请求
    public void OnBtnSend()
    {
        // The popup exits and fires the OK callback before logging. requestItemId still holds the
        // choice at that point and is cleared only at the end, so the next opening starts with
        // nothing selected.
        Singleton<UIMgr>.Instance.Exit();
        OKCallback();

        // The config lookup uses the blueprint piece item type for wallpaper requests and the
        // resource type otherwise, and the logged amount is the entry's clanRequestNum.
        ItemConfigData cfg = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(requestType == (int)RequestType.WallPaper ? ItemType.bluePrintPiece : ItemType.Resource, RequestItemId);
        if (requestType == (int)RequestType.Resource)
        {
            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.tribe_resource_ask, AnalyticsMgr.GetParam("resourceId", cfg.id, "resourceNum", GetResource(RequestItemId).clanRequestNum));
        }
        if (requestType == (int)RequestType.WallPaper)
        {
            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.tribe_resource_ask, AnalyticsMgr.GetParam("resourceId", cfg.id, "resourceNum", GetWallPaper(RequestItemId).clanRequestNum));
        }

        requestItemId = 0;
    }
    //退出请求面板
    public void OnBtnExit()
    {
        // Clearing the selection on exit means the next opening starts in SetItemId's
        // unfold-directly case.
        requestItemId = 0;
        Singleton<UIMgr>.Instance.Exit();
    }
}
