/*
 * Shows and dismisses tutorial pages that are children named "page_N", pausing the game while one
 * is open. Every child's "bg" button closes the current page, restores the time scale and sets the
 * index to -1.
 */
using Farmland;
using UnityEngine;
using UnityEngine.UI;

public class ExploreGuide : MonoBehaviour {

    int m_curPageIdx = 0;

    void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            Button btn = child.Find("bg").GetComponent<Button>();
            btn.onClick.AddListener(() =>
            {
                OnSkipCurrentGuide();
            });
        }
    }

    void OnShowPage(int idx)
    {
        m_curPageIdx = idx;
        Transform pageTrans = transform.Find("page_" + m_curPageIdx.ToString());
        if(pageTrans != null)
        {
            pageTrans.gameObject.SetActive(true);
            // A time scale of zero makes Time.deltaTime zero, freezing time-driven updates until
            // the page is skipped.
            Time.timeScale = 0;
        }
    }

    void OnSkipCurrentGuide()
    {
        Transform pageTrans = transform.Find("page_" + m_curPageIdx.ToString());
        if (pageTrans != null)
        {
            pageTrans.gameObject.SetActive(false);
            Time.timeScale = 1;
        }
        m_curPageIdx = -1;
    }
}
