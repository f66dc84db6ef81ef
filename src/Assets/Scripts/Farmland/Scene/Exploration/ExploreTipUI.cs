/*
 * Exploration progress tip. ShowTip lays out one node per map of the current level group along a
 * path bar, then places the current dinosaur's portrait and the start tip at the node for
 * ExploreProgress. Enter and Pause play the same enter animation and bring the tip to the front,
 * with Pause also swapping in the pause tip; Quit plays the exit animation.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class ExploreTipUI : MonoBehaviour
{
    Animator m_animator;

    void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    void ShowTip()
    {
        var mapGroup = ExploreMgr.Instance.CurLevelGroup;
        int maxStep = mapGroup.maps.Count;
        // The path holds node children named 0 to 4, and nodes from maxStep upward are hidden.
        int maxMapCount = 5;
        RectTransform pathRt = transform.Find("bg/path").GetComponent<RectTransform>();
        float xDist = 0;
        if (maxStep > 1)
        {
            // Spreads the nodes evenly across the path width: a 400-wide path with 5 maps gives a
            // spacing of 100, with nodes at 0 to 400. With a single map the path is hidden and the
            // spacing stays 0.
            xDist = pathRt.sizeDelta.x / (maxStep - 1);
        }
        else
        {
            transform.Find("bg/path").gameObject.SetActive(false);
        }
        for (int i = 0; i < maxStep; i++)
        {
            RectTransform rt = pathRt.Find("node/" + i).GetComponent<RectTransform>();
            rt.gameObject.SetActive(true);
            rt.anchoredPosition = new Vector2(xDist * i, 0);
            if (i == ExploreMgr.Instance.ExploreProgress)
            {
                ShowStartTip(xDist * i);
            }
        }
        // For example, with 3 maps, nodes 4 and 3 are hidden.
        for (int i = maxMapCount - 1; i >= maxStep; i--)
        {
            pathRt.Find("node/" + i).gameObject.SetActive(false);
        }
    }

    void ShowStartTip(float x)
    {
        var mapData = ExploreMgr.Instance.CurLevel;
        RectTransform rt = transform.Find("bg/path/portrait").GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(x, 0);
        string icon = ExploreMgr.Instance.CurrentDinosaurData.Icon;
        rt.GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(icon);
        transform.Find("bg/tip").GetComponent<Text>().text = mapData.startTip;
    }

    void ShowPauseTip()
    {
        var mapData = ExploreMgr.Instance.CurLevel;
        transform.Find("bg/tip").GetComponent<Text>().text = mapData.pauseTip;
    }

    void Enter()
    {
        m_animator.CrossFade("EnterEx", 0.1f);
        GetComponent<RectTransform>().SetAsLastSibling();
    }

    void Pause()
    {
        m_animator.CrossFade("EnterEx", 0.1f);
        GetComponent<RectTransform>().SetAsLastSibling();

        ShowPauseTip();
    }

    void Quit()
    {
        m_animator.CrossFade("QuitEx", 0.1f);
    }
}
