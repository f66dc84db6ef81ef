/*
 * Snaps a horizontal ScrollRect to the nearest grid cell when a drag ends, moves the content there
 * with an iTween, and reports the index through callback. Num must hold the cell count, and with
 * fewer than two cells nothing snaps.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollCenterHelper : MonoBehaviour, IEndDragHandler
{

    public delegate void CenterCallback(int index);
    public CenterCallback callback;

    int num = 0;
    ScrollRect scroll;

    public GridLayoutGroup grid;

    void Awake()
    {
        scroll = GetComponent<ScrollRect>();
    }

    public int Num
    {
        get { return num; }
        set
        {
            if (value >= 0)
                num = value;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if(num > 1)
        {
            // Maps the normalized position onto cell indices 0..num-1. For example, num 5 at 0.6
            // gives round(2.4) = 2. Overscroll beyond 1 can round to num, which the next check
            // skips.
            float t = Mathf.Round(scroll.horizontalNormalizedPosition * (num - 1));
            if (t < num)
                Center(t);
        }
        
    }

    public void Center(float index)
    {
        float value =  index / num;

        // value * num equals index, so num0 is index cell widths, for example 2 * 200 = 400.
        float num0 = grid.cellSize.x * num * value;
        // The Vector4 has w = 0, so the matrix applies only rotation and scale and not
        // translation.
        Vector3 pos = scroll.content.transform.localToWorldMatrix * new Vector4(-num0 - 540 , 0 , 0);
        iTween.MoveTo(scroll.content.gameObject, iTween.Hash("x", pos.x, "time", 0.5f));

        callback((int)(index));
    }

    public void Reset(float index)
    {
        scroll.content.transform.localPosition = Vector3.zero;
    }


}
