/*
 * Hosts the order screen as a singleton view that mostly forwards calls from the manager and other
 * order widgets to its ElemeOrderListUI. On enter it subscribes to the hide-finish-prompt message,
 * wires the background click to close every finish prompt, and asks ElemeMgr to refresh the convoy
 * data. On exit, which OnDestroy also runs, it unsubscribes. Resuming after another screen
 * rebuilds the list and shows the close button again.
 */
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElemeUI : BaseUI
{
    public Button m_btnClose;
    public Text m_txtTitle;
    public ElemeOrderListUI m_mapListUI;

    static ElemeUI instance;
    public static ElemeUI Instance
    {
        get
        {
            if (instance == null)
            {
                // The instance is found lazily by the clone's name under the overlay canvas, so it
                // can only be found while the screen exists. A destroyed component compares equal
                // to null in Unity, so a later access looks it up again.
                instance = GameObject.Find("Canvas_Overlay").transform.Find("ElemeUI(Clone)").GetComponent<ElemeUI>();
            }
            return instance;
        }
    }
    
    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        MsgMgr.Instance.Attach(MsgType.OnHideFinishSendTipUI, HideFinishTipUI);

        Button btnBg = transform.Find("btnClick").GetComponent<Button>();
        btnBg.onClick.RemoveAllListeners();
        btnBg.onClick.AddListener(HideAllFinishTipUI);
        // This only asks for the refresh; the list itself is built through InitListUI.
        InitUI();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
        BackToMainUI();
    }

    public override void OnExit()
    {
        base.OnExit();
        MsgMgr.Instance.Detach(MsgType.OnHideFinishSendTipUI, HideFinishTipUI);
    }

    void OnDestroy()
    {
        OnExit();
    }

    public void InitUI()
    {
        ElemeMgr.Instance.RefreshConvoyDatas();
    }

    public void InitListUI()
    {
        m_mapListUI.Init();
    }

    private void HideFinishTipUI(params object[] param)
    {
        // The first message parameter is parsed from its string form, so either a bool or the text
        // "True" or "False" works; any other value makes bool.Parse throw.
        bool showDino = bool.Parse(param[0].ToString());
        m_mapListUI.HideFinishTipUI(showDino);
    }

    private void HideAllFinishTipUI()
    {
        m_mapListUI.HideFinishTipUI(true);
    }

    #region 事件处理
    public void OnBtnClose()
    {
        // Dinosaurs that are assigned but not yet sent are freed before the screen closes, and
        // then the main screen is told to refresh.
        m_mapListUI.SetDinosFree();
        UIMgr.Instance.Exit();
        MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);
    }

    void BackToMainUI()
    {
        m_mapListUI.UpdateUI();
        m_btnClose.gameObject.SetActive(true);
    }

    public void SwitchToClose(int index)
    {
        m_mapListUI.SwitchToClose(index);
    }

    public void AddDinoToConvoy(int index, int idMod, int id)
    {
        m_mapListUI.AddDinoToConvoy(index, idMod, id);
    }

    public List<int> GetPreSendingDinos()
    {
        // The index comes from the static ElemeMgr.curPreSendingIndex, which the tip prompt's
        // message-box cancel handler also writes.
        return m_mapListUI.GetPreSendingDinos(ElemeMgr.curPreSendingIndex);
    }

    public ElemeOrderItem GetItemDataByIndex(int index)
    {
       return m_mapListUI.GetItemDataByIndex(index);
    }
    #endregion

    public void SwitchToReward(int index)
    {
        m_mapListUI.SwitchToReward(index);
    }

    public void HideDinos()
    {
        m_mapListUI.HideDinos();
    }

    public void ShowDinos()
    {
        m_mapListUI.ShowDinos();
    }

    public void FreeDinos(int index)
    {
        m_mapListUI.SetDinosFree(index);
    }

    public void GainReward(int index, ElemeSendingRewardData reward)
    {
        m_mapListUI.GainReward(index, reward);
    }

    public void SetSkipTime(int index, int time)
    {
        m_mapListUI.SetSkipTime(index, time);
    }

    /// <summary>
    /// 再没有发送恐龙之前点击了其他选项，需要返回
    /// </summary>
    /// <param name="index"></param>
    public void GoBack(int index)
    {
        m_mapListUI.GoBack(index);
    }

    public void CalculateCrops()
    {
        m_mapListUI.CaculateCrops();
    }
}
