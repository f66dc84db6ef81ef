/*
 * Relays EventSystem drag callbacks to static events that other code subscribes to. On a click in
 * the HugeStable island with no active dragRoot object, it runs a loading transition that turns
 * off a camera root object. SwitchIsland drops every drag subscriber at once.
 */
using System.Collections;
using Farmland;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIEventForCamera : MonoBehaviour , IDragHandler ,IBeginDragHandler ,IEndDragHandler ,IPointerClickHandler
{
    public GameObject point;
    public Text text;

    public static Vector3 PointPosition;

    public delegate void LogicInputHandler(PointerEventData data);
    public static event LogicInputHandler OnInput_BeginDrag;
    public static event LogicInputHandler OnInput_Drag;
    public static event LogicInputHandler OnInput_EndDrag;

    public void OnPointerClick(PointerEventData eventdata)
    {
        if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
            return;

        if (Singleton<IslandDataMgr>.Instance.CurrentIsland.islandType !=(int)Farmland.Data.IslandType.HugeStable)
            return;

        // GameObject.Find returns only active objects, so the transition runs whenever no active
        // object named dragRoot is present.
        GameObject dragRoot = GameObject.Find("dragRoot");
        if (dragRoot == null || dragRoot.activeInHierarchy == false)
        {
            StartCoroutine(HideTimeLineCamera());
        }        
    }

    /// <summary>
    /// Starts the white loading screen and waits until GameLoader reports loading. It then hides
    /// the camera root behind that screen and keeps the screen up one more second before finishing.
    /// </summary>
    IEnumerator HideTimeLineCamera()
    {
        SingletonMonoBehaviour<GameLoader>.Instance.WhiteLoading();

        yield return new WaitUntil(() =>
        {
            return SingletonMonoBehaviour<GameLoader>.Instance.IsLoading();
        });

        GameObject cameraRoot = GameObject.Find("HugeHabitatCineCameraRoot_Tween");
        if (cameraRoot != null)
            cameraRoot.SetActive(false);
        yield return new WaitForSeconds(1);

        SingletonMonoBehaviour<GameLoader>.Instance.FinishLoading();
    }
 
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (OnInput_BeginDrag != null)
        {
            OnInput_BeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (OnInput_Drag != null)
        {
            OnInput_Drag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnInput_EndDrag != null)
        {
            OnInput_EndDrag(eventData);
        }
    }

    void LateUpdate()
    {
    }

    public static void SwitchIsland()
    {
        // Assigning null inside the declaring class removes all handlers, so subscribers must add
        // themselves again afterwards.
        OnInput_BeginDrag = null;
        OnInput_Drag = null;
        OnInput_EndDrag = null;
    }
}
