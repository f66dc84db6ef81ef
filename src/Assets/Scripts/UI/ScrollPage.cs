/*
 * Turns a horizontal ScrollRect into page snapping. Each active child of the content is one page
 * at an even normalized position, e.g. 3 pages sit at 0, 0.5 and 1. While the user drags, the
 * ScrollRect moves freely. On release the page index moves by one if the drag went far enough, and
 * Update eases the scroll position toward that page. The page list is rebuilt whenever the number
 * of active children changes, and the rebuild re-runs the release logic to clamp the index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollPage : MonoBehaviour,IBeginDragHandler,IEndDragHandler{

	//滑动组件
	private ScrollRect rect;
	//滑动速度
	public float smooting = 4;
    /// <summary>
    /// Zero-based index of the current page; the change callback reports it 1-based.
    /// </summary>
    private int m_currentPageIndex;

    public int curPageIdx
    {
        get{ return m_currentPageIndex; }
    }

	//每页的位置
	private float targethorizontal = 0;
	//是否拖拽结束
	private bool isDrag = false;

	//0,0.5,1的数组
	private List<float> pages = new List<float>();

    public delegate void OnPageChange(int curPage, int totalPage);
    /// <summary>
    /// Called with (1-based current page, page count) when a release moves to another page.
    /// </summary>
    public OnPageChange m_pageChangeCallback;


    //拖拽多少呼出翻页
    [Range(0.1f, 0.5f)]
	public float dragPercent = 0.25f;

    private float startime;
    float delay = 0.1f;
    /// <summary>
    /// Requires a ScrollRect on the same GameObject.
    /// </summary>
    void Start () {
		rect = transform.GetComponent<ScrollRect> ();
        startime = Time.time;
    }
		
	void Update () {
        // Nothing runs for the first 0.1 seconds after Start.
        if (Time.time < startime + delay)
            return;
        
        UpdatePages ();
		//非拖拽状态时执行
		if (!isDrag && pages.Count>0) {
			rect.horizontalNormalizedPosition = Mathf.Lerp(rect.horizontalNormalizedPosition,targethorizontal,Time.deltaTime*smooting);
		}
	}

	//拖拽开始
	public void OnBeginDrag (PointerEventData eventData) {
		//使拖拽开关为 true
		isDrag = true;
	}

	//拖拽结束
	public void OnEndDrag (PointerEventData eventData) {
		//使拖拽开关为 false
		isDrag = false;

		//记录拖拽结束滑动组件的位置
		float target = rect.horizontalNormalizedPosition;
        // idx is the candidate page; m_currentPageIndex only changes if idx stays in range.
        int idx = curPageIdx;

        // Computed before any rebuild; with no pages it is infinity and the method returns before
        // using it.
        float pageWidth = 1f / pages.Count;

        // The index may point past a list that shrank, so a rebuild is tried first and the index
        // is clamped to the last page.
        if (curPageIdx >= pages.Count)
        {
            UpdatePages();
        }
        if (curPageIdx >= pages.Count)
        {
            if (pages.Count == 0)
            {
                return;
            }
            m_currentPageIndex = pages.Count - 1;
            idx = curPageIdx;
        }


        //如果页面滑动大于页宽的 dragPercent 则跳转到相邻页面
        if (Mathf.Abs(target - pages[curPageIdx]) > pageWidth * dragPercent) {
            if (target > pages[curPageIdx]) {
                idx ++;
            } else {
                idx --;
            }
            // Dragging past the first or last page keeps the current index.
            if (idx < pages.Count && idx >= 0) {
                m_currentPageIndex = idx;
                if (m_pageChangeCallback != null)
                {
                    m_pageChangeCallback(curPageIdx + 1, pages.Count);
                }
            }
        }
        
        //将targethorizontal设置为和结束拖拽最近的页面的位置
        targethorizontal = pages[curPageIdx];
	}

    /// <summary>
    /// Counts active content children and rebuilds the page positions only when that count changed.
    /// A single page sits at 0, which avoids dividing by zero.
    /// </summary>
    void UpdatePages()
    {
        int num = rect.content.childCount;      //滑动组件下的子物体的个数/页数
        int cnt = 0;
        for (int i = 0; i < num; ++i)
        {
            if(rect.content.GetChild(i).gameObject.activeSelf)
            {
                cnt++;
            }
        }
        num = cnt;
        if (pages.Count != num)
        {
            pages.Clear();

            for (int i = 0; i < num; i++)
            {
                float pagefloat = 0;
                if (num != 1)
                {
                    pagefloat = (float)i / (float)(num - 1);  //每个子物体的相对位置
                }
                pages.Add(pagefloat);           //添加到一个数组里
            }

            // Clamps the index and resets the snap target for the new layout. It also clears
            // isDrag, so a layout change ends a drag in progress. This doesn't recurse, because
            // the count now matches.
            OnEndDrag(null);
        }
    }

    /// <summary>
    /// Jumps straight to the first page with no easing; the position is left alone until Start has
    /// cached the ScrollRect.
    /// </summary>
    public void ResetStartPage()
    {
        m_currentPageIndex = 0;
        if (rect != null)
        {
            rect.horizontalNormalizedPosition = 0;
            targethorizontal = 0;
        }
    }

    public void SetShow(bool bShow)
    {
        isDrag = false;
        gameObject.SetActive(bShow);
    }
}
