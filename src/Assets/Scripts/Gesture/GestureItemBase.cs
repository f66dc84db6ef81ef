/*
 * Base component for objects that react to gestures. While enabled, it registers its five handlers
 * with GestureMgr for its own GameObject, and it unregisters them on disable and on destroy.
 * Subclasses override the handlers; the base versions only log the gesture name.
 */
using UnityEngine;

public class GestureItemBase : MonoBehaviour {

    /// <summary>
    /// A subclass that overrides OnEnable or OnDisable must call the base method, or its handlers
    /// are never attached or are never detached.
    /// </summary>
    protected virtual void OnEnable()
    {
        SingletonMonoBehaviour<GestureMgr>.Instance.AttachGesture(GestureType.On_SimpleTap, this.gameObject, On_SimpleTap);
        SingletonMonoBehaviour<GestureMgr>.Instance.AttachGesture(GestureType.On_LongTap, this.gameObject, On_LongTap);

        SingletonMonoBehaviour<GestureMgr>.Instance.AttachGesture(GestureType.On_DragStart, this.gameObject, On_DragStart);
        SingletonMonoBehaviour<GestureMgr>.Instance.AttachGesture(GestureType.On_Drag, this.gameObject, On_Drag);
        SingletonMonoBehaviour<GestureMgr>.Instance.AttachGesture(GestureType.On_DragEnd, this.gameObject, On_DragEnd);
    }

    /// <summary>
    /// Detaching passes new delegates built from the same method groups; this matches the attached
    /// ones because delegates compare equal by target and method.
    /// </summary>
    protected virtual void OnDisable()
    {
        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_SimpleTap, this.gameObject, On_SimpleTap);
        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_LongTap, this.gameObject, On_LongTap);

        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_DragStart, this.gameObject, On_DragStart);
        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_Drag, this.gameObject, On_Drag);
        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_DragEnd, this.gameObject, On_DragEnd);
    }

    /// <summary>
    /// Detaches again on destroy; a component destroyed while enabled receives OnDisable first, so
    /// both detach paths run.
    /// </summary>
    protected virtual void OnDestroy()
    {
        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_SimpleTap, this.gameObject, On_SimpleTap);
        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_LongTap, this.gameObject, On_LongTap);

        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_DragStart, this.gameObject, On_DragStart);
        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_Drag, this.gameObject, On_Drag);
        SingletonMonoBehaviour<GestureMgr>.Instance.DetachGesture(GestureType.On_DragEnd, this.gameObject, On_DragEnd);
    }

    public virtual void On_SimpleTap()
    {
        Utility.Log(this.name + "  On_SimpleTap");
    }

    protected virtual void On_LongTap()
    {
        Utility.Log(this.name + "  On_LongTap");
    }

    public virtual void On_DragStart()
    {
        Utility.Log(this.name + "  On_DragStart");
    }
    public virtual void On_Drag()
    {
        Utility.Log(this.name + "  On_Drag");
    }
    public virtual void On_DragEnd()
    {
        Utility.Log(this.name + "  On_DragEnd");

    }
}
