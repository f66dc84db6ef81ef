// Stand-in for HedgehogTeam.EasyTouch (the EasyTouch gesture plugin): written from the game's calls.
// Gestures come from the engine stand-in's Input device (one pointer, finger 0), read at the start of each frame
// (Engine.BeforeFrame, after Input has taken the frame's presses): a press raises On_TouchStart, moving beyond
// SwipeTolerance pixels starts a swipe (On_SwipeStart, then On_Swipe every frame with the frame's delta,
// On_SwipeEnd on release), a release raises On_TouchUp. A press that starts on a collider of the building layers
// ("Build", "MovingBuild") raises no swipe, so the camera does not pan under a dragged building.
// With one pointer there are no pinches or two-finger swipes, and nothing cancels a touch: those events are
// never raised. EasyTouch.instance.enable = false stops all gestures.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public int fingerIndex;
        public Vector2 position;
        public Vector2 deltaPosition;
        public GameObject pickedObject;
    }

    public class EasyTouch
    {
        /// <summary>Pointer travel, in pixels, after which a press becomes a swipe.</summary>
        public const float SwipeTolerance = 10f;

        public static EasyTouch instance { get; } = new EasyTouch();
        public bool enable = true;

        public static event Action<Gesture> On_Cancel;
        public static event Action<Gesture> On_TouchStart;
        public static event Action<Gesture> On_TouchUp;
        public static event Action<Gesture> On_SwipeStart;
        public static event Action<Gesture> On_Swipe;
        public static event Action<Gesture> On_SwipeEnd;
        public static event Action<Gesture> On_PinchIn;
        public static event Action<Gesture> On_PinchOut;
        public static event Action<Gesture> On_PinchEnd;
        public static event Action<Gesture> On_Swipe2Fingers;

        static bool s_down, s_swiping, s_noSwipe;
        static Vector2 s_start, s_last;
        static GameObject s_picked;

        static EasyTouch()
        {
            // Input registers its own frame hook first, so the presses of this frame are already there.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Input).TypeHandle);
            Engine.BeforeFrame += Detect;
            Engine.ResetHooks += () => { s_down = s_swiping = false; s_picked = null; instance.enable = true; };
        }

        public static int GetTouchCount() { return Input.touchCount; }

        public static Vector2 GetFingerPosition(int fingerIndex)
        {
            return fingerIndex == 0 && Input.touchCount > 0 ? (Vector2)Input.mousePosition : Vector2.zero;
        }

        static void Detect()
        {
            if (!instance.enable) { s_down = s_swiping = false; return; }
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                s_down = true; s_swiping = false;
                s_start = s_last = pos;
                s_picked = Pick(pos);
                int build = LayerMask.NameToLayer("Build"), moving = LayerMask.NameToLayer("MovingBuild");
                s_noSwipe = s_picked != null && (s_picked.layer == build || s_picked.layer == moving);
                Raise(On_TouchStart, pos, Vector2.zero);
            }
            if (!s_down) return;
            Vector2 delta = pos - s_last;
            s_last = pos;
            if (Input.GetMouseButtonUp(0))
            {
                s_down = false;
                if (s_swiping) Raise(On_SwipeEnd, pos, delta);
                s_swiping = false;
                Raise(On_TouchUp, pos, delta);
                s_picked = null;
                return;
            }
            if (!s_swiping && !s_noSwipe && (pos - s_start).magnitude > SwipeTolerance)
            {
                s_swiping = true;
                Raise(On_SwipeStart, pos, delta);
            }
            if (s_swiping) Raise(On_Swipe, pos, delta);
        }

        static GameObject Pick(Vector2 screen)
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            int mask = ~(1 << LayerMask.NameToLayer("Ignore Raycast"));
            return Physics.Raycast(cam.ScreenPointToRay(screen), out RaycastHit hit, float.PositiveInfinity, mask) ? hit.collider.gameObject : null;
        }

        static void Raise(Action<Gesture> handlers, Vector2 pos, Vector2 delta)
        {
            if (handlers == null) return;
            var g = new Gesture { fingerIndex = 0, position = pos, deltaPosition = delta, pickedObject = s_picked };
            try { handlers(g); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }
}
