/*
 * Sets up one row of the tribe management list, other than the leader's own row and the mini
 * island, for one OperateType. Init must run first: it looks up the row's buttons and relation bar
 * by child path, then a private setup method turns each part on or off. Types starting with L show
 * the Leader and Kick buttons with View at x 260. The other types hide them and move View to x
 * 688. Propose types show the propose button, Relate types show the relation bar, and partner
 * types show the island button.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 部落管理item除去lead和迷你小岛
/// </summary>
public class TribeOperateMember : MonoBehaviour
{
    private GameObject m_btnPropose;
    private GameObject m_btnIsland;
    private GameObject m_btnView;
    private GameObject m_btnLeader;
    private GameObject m_btnKick;

    private GameObject m_relate;
    private Slider m_relateSlider;
    private Text m_relateValue;

    /// <summary>
    /// Child paths are searched on every call, so a renamed child makes Find return null and the
    /// gameObject or GetComponent access throws. An OperateType not handled by the switch leaves
    /// every part as the prefab set it. The relate argument is only read by the two Relate cases.
    /// </summary>
    public void Init(OperateType type, int relate = 0)
    {
        m_btnPropose = transform.Find("BtnPropose").gameObject;
        m_btnIsland = transform.Find("BtnIsland").gameObject;
        m_btnView = transform.Find("BtnView").gameObject;
        m_btnLeader = transform.Find("BtnLeader").gameObject;
        m_btnKick = transform.Find("BtnKick").gameObject;
        m_relate = transform.Find("relate").gameObject;
        m_relateSlider = transform.Find("relate/Slider").GetComponent<Slider>();
        m_relateValue = transform.Find("relate/value").GetComponent<Text>();

        switch (type)
        {
            case OperateType.L_Propose:
                InitLPropose();
                break;
            case OperateType.L_Relate:
                InitLRelate(relate);
                break;
            case OperateType.M_Propose:
                InitMPropose();
                break;
            case OperateType.M_Relate:
                InitMRelate(relate);
                break;
            case OperateType.S_Partner:
                InitSPartner();
                break;
            case OperateType.L_S_Partner:
                InitLSPartner();
                break;
        }
    }

    private void InitLPropose()
    {
        m_btnPropose.SetActive(true);
        m_btnIsland.SetActive(false);
        m_btnView.SetActive(true);
        // Leader rows keep View at x 260, to the left of the Leader and Kick buttons that are also
        // shown.
        m_btnView.GetComponent<RectTransform>().anchoredPosition = new Vector2(260, 0);
        m_btnLeader.SetActive(true);
        m_btnKick.SetActive(true);
        m_relate.SetActive(false);
    }

    private void InitLRelate(int relate)
    {
        m_btnPropose.SetActive(false);
        m_btnIsland.SetActive(false);
        m_btnView.SetActive(true);
        m_btnView.GetComponent<RectTransform>().anchoredPosition = new Vector2(260, 0);
        m_btnLeader.SetActive(true);
        m_btnKick.SetActive(true);
        m_relate.SetActive(true);
        // The cast makes this float division, so relate 30 with a ProposeValue of 100 gives 0.3
        // rather than integer 0. The label below reads "30/100".
        m_relateSlider.value = (float)relate / Singleton<TribeMgr>.Instance.ProposeValue;
        m_relateValue.text = relate + "/" + Singleton<TribeMgr>.Instance.ProposeValue;
    }

    private void InitMPropose()
    {
        m_btnPropose.SetActive(true);
        m_btnIsland.SetActive(false);
        m_btnView.SetActive(true);
        // With Leader and Kick hidden, View moves to x 688 to fill their place.
        m_btnView.GetComponent<RectTransform>().anchoredPosition = new Vector2(688, 0);
        m_btnLeader.SetActive(false);
        m_btnKick.SetActive(false);
        m_relate.SetActive(false);
    }

    private void InitMRelate(int relate)
    {
        m_btnPropose.SetActive(false);
        m_btnIsland.SetActive(false);
        m_btnView.SetActive(true);
        m_btnView.GetComponent<RectTransform>().anchoredPosition = new Vector2(688, 0);
        m_btnLeader.SetActive(false);
        m_btnKick.SetActive(false);
        m_relate.SetActive(true);
        m_relateSlider.value = (float)relate / Singleton<TribeMgr>.Instance.ProposeValue;
        m_relateValue.text = relate + "/" + Singleton<TribeMgr>.Instance.ProposeValue;
    }

    private void InitSPartner()
    {
        m_btnPropose.SetActive(false);
        // Only the two partner types show the island button.
        m_btnIsland.SetActive(true);
        m_btnView.SetActive(true);
        m_btnView.GetComponent<RectTransform>().anchoredPosition = new Vector2(688, 0);
        m_btnLeader.SetActive(false);
        m_btnKick.SetActive(false);
        m_relate.SetActive(false);
    }

    private void InitLSPartner()
    {
        m_btnPropose.SetActive(false);
        m_btnIsland.SetActive(true);
        m_btnView.SetActive(true);
        m_btnView.GetComponent<RectTransform>().anchoredPosition = new Vector2(260, 0);
        m_btnLeader.SetActive(true);
        m_btnKick.SetActive(true);
        m_relate.SetActive(false);
    }
}
