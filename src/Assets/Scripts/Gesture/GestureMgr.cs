using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns pointer presses on 3D objects into the gestures GestureItemBase objects attach to.
/// A press picks the attached object under the pointer (Physics.Raycast from Camera.main, walking up to the attached parent);
/// released without moving more than clickOffset it is a simple tap; held in place for longTapTime it is a long tap;
/// moved beyond clickOffset it drags the picked object (DragStart, Drag every frame, DragEnd on release).
/// clickDown, currentSelect, clickTime and startClickPos describe the press in progress (Build shows its lift arrow from them).
/// </summary>
public class GestureMgr : SingletonMonoBehaviour<GestureMgr>
{
    /// <summary>Allowed pointer travel of a tap, in pixels on a 1080-wide screen.</summary>
    public float clickOffset = 60f;

    /// <summary>Seconds a press must be held in place to be a long tap.</summary>
    public float longTapTime = 1f;

    public bool clickDown;
    public GameObject currentSelect;
    public float clickTime;
    public Vector3 startClickPos;

    private bool m_dragging;
    private bool m_longTapped;

    private readonly Dictionary<GestureType, Dictionary<GameObject, Action>> m_handlers = new Dictionary<GestureType, Dictionary<GameObject, Action>>();

    /// <summary>
    /// Starts from no press in progress (after login, before the island's buildings take input).
    /// </summary>
    public void Init()
    {
        clickDown = false;
        currentSelect = null;
        clickTime = 0f;
        m_dragging = false;
        m_longTapped = false;
    }

    public void AttachGesture(GestureType type, GameObject go, Action handler)
    {
        Dictionary<GameObject, Action> handlers;
        if (!m_handlers.TryGetValue(type, out handlers))
        {
            handlers = new Dictionary<GameObject, Action>();
            m_handlers.Add(type, handlers);
        }

        Action current;
        handlers.TryGetValue(go, out current);
        handlers[go] = current + handler;
    }

    public void DetachGesture(GestureType type, GameObject go, Action handler)
    {
        Dictionary<GameObject, Action> handlers;
        Action current;
        if (!m_handlers.TryGetValue(type, out handlers) || !handlers.TryGetValue(go, out current))
            return;

        current -= handler;
        if (current == null)
            handlers.Remove(go);
        else
            handlers[go] = current;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            clickDown = true;
            clickTime = 0f;
            startClickPos = Input.mousePosition;
            currentSelect = Pick(startClickPos);
            m_dragging = false;
            m_longTapped = false;
        }

        if (!clickDown)
            return;

        if (Input.GetMouseButtonUp(0))
        {
            clickDown = false;
            if (m_dragging)
                Dispatch(GestureType.On_DragEnd);
            else if (!m_longTapped && !HasMoved())
                Dispatch(GestureType.On_SimpleTap);
            m_dragging = false;
            currentSelect = null;
            return;
        }

        clickTime += Time.deltaTime;

        if (m_dragging)
        {
            Dispatch(GestureType.On_Drag);
        }
        else if (HasMoved())
        {
            m_dragging = true;
            Dispatch(GestureType.On_DragStart);
            Dispatch(GestureType.On_Drag);
        }
        else if (!m_longTapped && clickTime >= longTapTime)
        {
            m_longTapped = true;
            Dispatch(GestureType.On_LongTap);
        }
    }

    private bool HasMoved()
    {
        return Vector3.Distance(Input.mousePosition, startClickPos) > clickOffset * Screen.width / 1080f;
    }

    private GameObject Pick(Vector3 screenPos)
    {
        Camera cam = Camera.main;
        if (cam == null)
            return null;

        RaycastHit hit;
        if (!Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit))
            return null;

        for (Transform t = hit.collider.transform; t != null; t = t.parent)
        {
            if (IsAttached(t.gameObject))
                return t.gameObject;
        }
        return null;
    }

    private bool IsAttached(GameObject go)
    {
        foreach (var handlers in m_handlers.Values)
        {
            if (handlers.ContainsKey(go))
                return true;
        }
        return false;
    }

    private void Dispatch(GestureType type)
    {
        if (currentSelect == null)
            return;

        Dictionary<GameObject, Action> handlers;
        Action handler;
        if (m_handlers.TryGetValue(type, out handlers) && handlers.TryGetValue(currentSelect, out handler))
            handler();
    }
}
