/*
 * Pans and zooms a tilted camera from EasyTouch gestures: one-finger drags and two-finger swipes
 * pan it, a pinch slides it along its view axis, and a fast release leaves an inertial glide.
 * Gesture callbacks only record screen positions, ground anchors on the y = 0 plane and one-frame
 * event flags. LateUpdate turns these into a predicted camera position, writes zoom to the
 * camera's local z and a clamped horizontal offset to the pan root, then clears the flags.
 * SetUpCamera must run first, since every later step reads the transforms it assigns. Focus and UI
 * moves are eased forward in LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using UnityEngine.UI;

public class CameraCtrl : MonoBehaviour 
{
    /// <summary>
    /// Ground point on the y = 0 plane that a drag, two-finger swipe or pinch keeps under
    /// m_gesturePos; it is re-taken on every finger change and after clamped or pinch frames.
    /// </summary>
    Vector3 m_focusPos = Vector3.zero;
    Vector2 m_gesturePos = Vector2.zero;
    /// <summary>
    /// Per-finger ground anchors for fingers 0 and 1, used by the pinch solve; the m_gesturePosF
    /// fields hold each finger's latest screen position.
    /// </summary>
    Vector3 m_focusPosF0 = Vector3.zero;
    Vector3 m_focusPosF1 = Vector3.zero;
    Vector2 m_gesturePosF0 = Vector2.zero;
    Vector2 m_gesturePosF1 = Vector2.zero;

    enum TouchType 
    {
        Single0 = 0,
        Single1 = 1,
        Flag_None = 0,
        Flag_Single_0 = 1,
        Flag_Single_1 = 2,
        Flag_Double_01 = 3,
    }

    public Camera m_camera;
    public bool m_autoBuildCam = true;

    public Transform m_uiRoot;

    /// <summary>
    /// Overshoot allowed past m_minPinch and m_maxPinch while fingers are down; once all fingers
    /// lift, LateUpdate eases the zoom back inside the plain limits.
    /// </summary>
    public float m_pinchOffset = 10;
    /// <summary>
    /// Scales inertial speed, in screen pixels per second, into pan-root units per second.
    /// </summary>
    public float m_autoSwipeSpeedCoe = 0.02f;
    /// <summary>
    /// Minimum per-frame finger movement in pixels that each of the last two swipe samples must
    /// exceed for a release to start inertia; compared squared.
    /// </summary>
    public int m_swipeStableThreshold = 10;

    /// <summary>
    /// Lerp rates multiplied by Time.deltaTime: m_damping eases an out-of-range zoom back,
    /// m_panDamping decays inertial speed.
    /// </summary>
    public float m_damping = 0.2f;
    public float m_panDamping = 0.2f;

    /// <summary>
    /// Zoom distance along the camera's local forward axis, kept in the pinch root's local z.
    /// </summary>
    float m_curCamZ;
    float m_tarCamZ;

    /// <summary>
    /// One-frame flags set by gesture callbacks, read in LateUpdate and cleared at its end.
    /// </summary>
    bool  m_pinchEvent = false;

    bool m_singleSwipeEvent = false;
    bool m_doubleSwipeEvent = false;

    Transform m_panRoot;

    Transform m_pinchRoot;

    /// <summary>
    /// Centre-of-view ray taken once in SetUpCamera from the starting pose; its distance to a
    /// horizontal plane becomes the zoom z that puts the camera at that height. m_camEulerY is the
    /// yaw of the root above the pan root.
    /// </summary>
    Ray m_midViewRay;
    float m_camEulerY;

    /// <summary>
    /// Bit mask of fingers down: bit 0 for finger 0, bit 1 for finger 1, so both down gives 3.
    /// </summary>
    int m_fingerFlag = FLAG_NONE;
    const int FLAG_NONE = 0;
    const int FLAG_SINGLE_0 = 1;
    const int FLAG_SINGLE_1 = 2;
    const int FLAG_DOUBLE_01 = 3;

    /// <summary>
    /// Pan rectangle on the pan root's local x (left, right) and z (backward, forward), applied by
    /// FixCamPanRect.
    /// </summary>
    public float m_right;
    public float m_left;
    public float m_forward;
    public float m_backward;

    /// <summary>
    /// Zoom range the camera eases back into after all fingers lift.
    /// </summary>
    public float m_minPinch;
    public float m_maxPinch;

    /// <summary>
    /// Scratch plane shared by the intersection helpers and LateUpdate.
    /// </summary>
    Plane m_tempPlane = new Plane();

    bool m_pinchFlag = false;

    /// <summary>
    /// Cap on inertial speed in screen pixels per second.
    /// </summary>
    public float m_maxSwipeSpeed = 6000;
    float m_autoSwipeSpeed;
    Vector2 m_autoSwipeDir = Vector2.zero;
    bool m_autoSwipe = false;
    /// <summary>
    /// Seconds left in the after-pinch block on inertia; negative means no block. On_PinchEnd sets
    /// 0.2 and LateUpdate counts it down.
    /// </summary>
    float m_autoSwipeCD = -1;

    /// <summary>
    /// Last ten screen deltas per finger, cleared at swipe start; On_SwipeEnd reads the newest two.
    /// </summary>
    List<Vector2> m_touch0DeltaList = new List<Vector2>();
    List<Vector2> m_touch1DeltaList = new List<Vector2>();

    /// <summary>
    /// Set by a swipe start that is not over UI; On_Swipe and On_SwipeEnd do nothing while it is
    /// false.
    /// </summary>
    bool m_swipeFlag = false;

    #region FOCUS ON&OUt

    public float m_focusDamping = 5;

    /// <summary>
    /// When a focus-out is animated, m_moveBack makes it ease to the saved position; otherwise it
    /// eases to m_targetPos.
    /// </summary>
    bool m_moveBack;

    bool m_isFoucusAnimPlaying;
    bool m_isFocusOn;
    bool m_isFocusMove;

    /// <summary>
    /// Pan-root world position and zoom z saved by FocusOn (position also by FocusMove) for the
    /// OutFocus methods.
    /// </summary>
    float m_prePinch;
    Vector3 m_prePos;

    /// <summary>
    /// Pan-root world position and zoom z that the focus animation eases toward.
    /// </summary>
    float m_targetPinch;
    Vector3 m_targetPos;

    #endregion

    #region UI AUTO MOVE

    /// <summary>
    /// Eased pan-root move requested by AutoMoveForUI and advanced by MoveForUI.
    /// </summary>
    bool m_movingForUI = false;
    Vector3 m_moveTargetForUI;

    #endregion

    private void Awake()
    {

    }

    void Start () 
    {
        SetUpCamera();
    }

    /// <summary>
    /// With m_autoBuildCam, splits the camera pose into a yaw-only root at the camera's position, a
    /// pitch-only pan root and the camera at zero local offset, so pan-root local x/z moves over
    /// the ground in yaw-aligned axes and camera local z moves along the view axis. Otherwise the
    /// camera must already sit under a pan root that sits under a yawed root.
    /// </summary>
    void SetUpCamera() 
    {
        if (m_autoBuildCam) 
        {
            // Taken before reparenting, from the camera's current pose.
            m_midViewRay = m_camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            float angleX = m_camera.transform.localEulerAngles.x;
            m_camEulerY = m_camera.transform.localEulerAngles.y;

            GameObject camRoot = new GameObject("_CamRoot");
            GameObject panRoot = new GameObject("_PanRoot");
            panRoot.transform.SetParent(camRoot.transform, false);
            m_camera.transform.SetParent(panRoot.transform, false);

            camRoot.transform.localPosition = m_camera.transform.localPosition;
            // Yaw goes on the root and pitch on the pan root; roll is dropped.
            camRoot.transform.localEulerAngles = Vector3.up * m_camEulerY;
        
            panRoot.transform.localPosition = Vector3.zero;
            panRoot.transform.localEulerAngles = Vector3.right * angleX;

            m_camera.transform.localPosition = Vector3.zero;
            m_camera.transform.localRotation = Quaternion.identity;

            m_panRoot = panRoot.transform;
            m_pinchRoot = m_camera.transform;
        }
        else 
        {
            m_midViewRay = m_camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            m_pinchRoot = m_camera.transform;
            m_panRoot = m_camera.transform.parent;
            m_camEulerY = m_panRoot.parent.localEulerAngles.y;
        }
    }

    #region TOUCH SYSTEM REGION

    /// <summary>
    /// Subscribes each gesture handler; OnDisable and OnDestroy remove the same set.
    /// </summary>
    void OnEnable()
    {
        EasyTouch.On_Cancel += On_Cancel;

        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchUp += On_TouchUp;
        EasyTouch.On_SwipeStart += On_SwipeStart;
        EasyTouch.On_Swipe += On_Swipe;
        EasyTouch.On_SwipeEnd += On_SwipeEnd;
        EasyTouch.On_PinchIn += On_PinchIn;
        EasyTouch.On_PinchOut += On_PinchOut;
        EasyTouch.On_PinchEnd += On_PinchEnd;
        EasyTouch.On_Swipe2Fingers += On_Swipe2Fingers;


    }
    void OnDisable()
    {
        EasyTouch.On_Cancel -= On_Cancel;

        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_SwipeStart -= On_SwipeStart;
        EasyTouch.On_Swipe -= On_Swipe;
        EasyTouch.On_SwipeEnd -= On_SwipeEnd;
        EasyTouch.On_PinchIn -= On_PinchIn;
        EasyTouch.On_PinchOut -= On_PinchOut;
        EasyTouch.On_PinchEnd -= On_PinchEnd;
        EasyTouch.On_Swipe2Fingers -= On_Swipe2Fingers;
    }


    void OnDestroy()
    {
        EasyTouch.On_Cancel -= On_Cancel;

        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_SwipeStart -= On_SwipeStart;
        EasyTouch.On_Swipe -= On_Swipe;
        EasyTouch.On_SwipeEnd -= On_SwipeEnd;
        EasyTouch.On_PinchIn -= On_PinchIn;
        EasyTouch.On_PinchOut -= On_PinchOut;
        EasyTouch.On_PinchEnd -= On_PinchEnd;
        EasyTouch.On_Swipe2Fingers -= On_Swipe2Fingers;
    }

    /// <summary>
    /// Both project a screen point onto the ground plane y = 0; ResetFocusPos stores it as the drag
    /// anchor.
    /// </summary>
    void ResetFocusPos(Vector2 screenPos) 
    {
        Ray ray = m_camera.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
        m_focusPos = GetLinePlaneIntersectionPos(ray, Vector3.up, Vector3.zero);
    }

    Vector3 GetFocusPos(Vector2 screenPos) 
    {
        Ray ray = m_camera.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
        return GetLinePlaneIntersectionPos(ray, Vector3.up, Vector3.zero);
    }

    /// <summary>
    /// A swipe starting over UI returns before m_swipeFlag is set, so its moves and end are
    /// ignored. Any accepted start also clears the focus flags, which stops PlayFocusOnAnim
    /// mid-move.
    /// </summary>
    public void On_SwipeStart(Gesture gesture)
    {
        if(Utility.IsPointerOverUIObject()) return;

        if(gesture.fingerIndex == 0)
        {
            m_focusPosF0 = GetFocusPos(gesture.position);
            m_touch0DeltaList.Clear();
        }
        else if(gesture.fingerIndex == 1)
        {
            m_focusPosF1 = GetFocusPos(gesture.position);
            m_touch1DeltaList.Clear();
        }

        m_swipeFlag = true;

        m_isFoucusAnimPlaying = false;
        m_isFocusOn = false;
        m_isFocusMove = false;
    }

    /// <summary>
    /// Records each finger's position and delta history. A single-finger drag is flagged only when
    /// no two-finger swipe or pinch was flagged this frame and fewer than two touches are down.
    /// </summary>
    public void On_Swipe(Gesture gesture)
    {
        if(!m_swipeFlag) return;

        if(gesture.fingerIndex > 1) return;

        if(gesture.fingerIndex == 0 )
        {
            m_gesturePosF0 = gesture.position;

            m_touch0DeltaList.Add(gesture.deltaPosition);
            if(m_touch0DeltaList.Count > 10)
            {
                m_touch0DeltaList.RemoveAt(0);
            }
        }
        else if(gesture.fingerIndex == 1)
        {
            m_gesturePosF1 = gesture.position;

            m_touch1DeltaList.Add(gesture.deltaPosition);
            if(m_touch1DeltaList.Count > 10)
            {
                m_touch1DeltaList.RemoveAt(0);
            }
        }

        if(!m_doubleSwipeEvent && !m_pinchEvent)
        {
            if(EasyTouch.GetTouchCount() >= 2)  return;
                
            m_gesturePos = gesture.position;
            m_singleSwipeEvent = true;
        }
    }

    /// <summary>
    /// Starts inertia from the lifting finger's newest two deltas unless a pinch ended under 0.2 s
    /// ago. Example: deltas 30 and 25 px with threshold 10 both pass, and with deltaTime 0.016 the
    /// speed is 30 / 0.016 = 1875 px/s, under the 6000 cap, in the direction of the newest delta.
    /// </summary>
    public void On_SwipeEnd(Gesture gesture)
    {
        if(!m_swipeFlag) return;
        // Cleared before the UI check, so a release over UI still ends the swipe.
        m_swipeFlag = false;

        if(Utility.IsPointerOverUIObject()) return;

        if(gesture.fingerIndex > 1) return;

        if(m_autoSwipeCD < 0) 
        {
            if(gesture.fingerIndex == 0)
            {
                if(m_touch0DeltaList.Count >= 2)
                {
                    var delta1 = m_touch0DeltaList[m_touch0DeltaList.Count - 1];
                    var delta2 = m_touch0DeltaList[m_touch0DeltaList.Count - 2];

                    if(delta1.sqrMagnitude > m_swipeStableThreshold * m_swipeStableThreshold
                        && delta2.sqrMagnitude > m_swipeStableThreshold * m_swipeStableThreshold)
                    {
                        m_autoSwipeSpeed = delta1.magnitude / Time.deltaTime;
                        if(m_autoSwipeSpeed > m_maxSwipeSpeed) 
                        {
                            m_autoSwipeSpeed = m_maxSwipeSpeed;
                        }
                        m_autoSwipeDir = delta1.normalized;
                        m_autoSwipe = true;
                    }
                }
            }
            else if(gesture.fingerIndex == 1)
            {
                if(m_touch1DeltaList.Count >= 2)
                {
                    var delta1 = m_touch1DeltaList[m_touch1DeltaList.Count - 1];
                    var delta2 = m_touch1DeltaList[m_touch1DeltaList.Count - 2];

                    if(delta1.sqrMagnitude > m_swipeStableThreshold * m_swipeStableThreshold
                        && delta2.sqrMagnitude > m_swipeStableThreshold * m_swipeStableThreshold)
                    {
                        m_autoSwipeSpeed = delta1.magnitude / Time.deltaTime;
                        if(m_autoSwipeSpeed > m_maxSwipeSpeed) 
                        {
                            m_autoSwipeSpeed = m_maxSwipeSpeed;
                        }
                        m_autoSwipeDir = delta1.normalized;
                        m_autoSwipe = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Two-finger gestures count only while exactly fingers 0 and 1 are down; the gesture position
    /// becomes the anchor screen point.
    /// </summary>
    private void On_Swipe2Fingers(Gesture gesture)
    {
        if(m_fingerFlag != FLAG_DOUBLE_01) return;

        m_gesturePos = gesture.position;
        m_doubleSwipeEvent = true;
    }

    /// <summary>
    /// Pinch-in sets m_pinchFlag and pinch-out clears it; LateUpdate uses it to stop a pinch-in at
    /// the lower z overshoot limit and a pinch-out at the upper one.
    /// </summary>
    private void On_PinchIn(Gesture gesture)
    {
        if(m_fingerFlag != FLAG_DOUBLE_01) return;

        m_gesturePos = gesture.position;
        m_pinchEvent = true;
        m_pinchFlag = true;
    }

    private void On_PinchOut(Gesture gesture)
    {
        if(m_fingerFlag != FLAG_DOUBLE_01) return;

        m_gesturePos = gesture.position;
        m_pinchEvent = true;
        m_pinchFlag = false;
    }

    /// <summary>
    /// A swipe ending within 0.2 s after this starts no inertia.
    /// </summary>
    private void On_PinchEnd(Gesture gesture)
    {
        m_autoSwipeCD = 0.2f;
    }

    /// <summary>
    /// Finds s and t minimising the distance between linePoint1 + s·lineVec1 and linePoint2 +
    /// t·lineVec2; returns false with both outputs zero when d = 0 (parallel lines). Example: the x
    /// axis through the origin and the y axis through (0,0,1) give a = e = 1, b = 0, d = 1, r =
    /// (0,0,-1), c = f = 0, so s = t = 0 and the points are (0,0,0) and (0,0,1).
    /// </summary>
    public static bool ClosestPointsOnTwoLines(out Vector3 closestPointLine1, out Vector3 closestPointLine2, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
    {
             closestPointLine1 = Vector3.zero;
             closestPointLine2 = Vector3.zero;

             float a = Vector3.Dot(lineVec1, lineVec1);
             float b = Vector3.Dot(lineVec1, lineVec2);
             float e = Vector3.Dot(lineVec2, lineVec2);

             float d = a * e - b * b;

             //lines are not parallel
             if (d != 0.0f)
             {
                 Vector3 r = linePoint1 - linePoint2;
                 float c = Vector3.Dot(lineVec1, r);
                 float f = Vector3.Dot(lineVec2, r);

                 float s = (b*f - c*e) / d;
                 float t = (a*f - c*b) / d;

                 closestPointLine1 = linePoint1 + lineVec1 * s;
                 closestPointLine2 = linePoint2 + lineVec2 * t;

                 return true;
             }
                else
                {
                    return false;
                }
     }
    
     #endregion

    #region CAMERA OPERATION REGION

    public void On_Cancel(Gesture gesture)
    {
        m_fingerFlag = FLAG_NONE;
    }

    /// <summary>
    /// The first finger down replaces the mask and later fingers add their bit, e.g. finger 0 then
    /// finger 1 gives 1 then 3. A finger index of 2 or more sets a higher bit, so no case below
    /// matches. The anchor is re-taken under the lone finger or the two-finger midpoint, so the
    /// next drag or pinch measures from the current touch layout.
    /// </summary>
    public void On_TouchStart(Gesture gesture)
    {
        if(EasyTouch.GetTouchCount() == 1)
        {
            m_fingerFlag = 1 << gesture.fingerIndex;
        }
        else
        {
            m_fingerFlag |= 1 << gesture.fingerIndex;
        }

        if(gesture.fingerIndex == 0)
        {
            m_gesturePosF0 = gesture.position;
            m_focusPosF0 = GetFocusPos(m_gesturePosF0);
        }
        else if(gesture.fingerIndex == 1)
        {
            m_gesturePosF1 = gesture.position;
            m_focusPosF1 = GetFocusPos(m_gesturePosF1);
        }

        if(m_fingerFlag == FLAG_SINGLE_0)
        {
            ResetFocusPos(EasyTouch.GetFingerPosition(0));
        }
        else if(m_fingerFlag == FLAG_SINGLE_1)
        {
            ResetFocusPos(EasyTouch.GetFingerPosition(1));
            
        }
        else if(m_fingerFlag == FLAG_DOUBLE_01)
        {
            Vector2 p0 = EasyTouch.GetFingerPosition(0);
            Vector2 p1 = EasyTouch.GetFingerPosition(1);

            ResetFocusPos((p0 + p1) * 0.5f);
        }

    }

    /// <summary>
    /// When the last finger lifts the mask resets; otherwise only the lifted finger's bit is
    /// cleared and the anchor moves, e.g. mask 3 with finger 0 lifting becomes 2 and anchors under
    /// finger 1.
    /// </summary>
    public void On_TouchUp(Gesture gesture)
    {
        if(EasyTouch.GetTouchCount() == 1)
        {
            m_fingerFlag = FLAG_NONE;
        }
        else
        {
            m_fingerFlag &= ~(1 << gesture.fingerIndex);
        }

        if(m_fingerFlag == FLAG_SINGLE_0)
        {
            ResetFocusPos(EasyTouch.GetFingerPosition(0));
        }
        else if(m_fingerFlag == FLAG_SINGLE_1)
        {
            ResetFocusPos(EasyTouch.GetFingerPosition(1));
        }
        else if(m_fingerFlag == FLAG_DOUBLE_01)
        {
            Vector2 p0 = EasyTouch.GetFingerPosition(0);
            Vector2 p1 = EasyTouch.GetFingerPosition(1);

            ResetFocusPos((p0 + p1) * 0.5f);
        }
    }

    /// <summary>
    /// Only the parallel case (Raycast false with enter 0) returns Vector3.zero; a plane behind
    /// linePos gives a negative enter, which still yields a point.
    /// </summary>
    Vector3 GetLinePlaneIntersectionPos(Vector3 linePos, Vector3 lineDir, Vector3 planeNormal, Vector3 planePos) 
    {
        //快速计算射线
        m_tempPlane.SetNormalAndPosition(planeNormal, planePos);
        Ray tempRayForSinglePointLine = new Ray(linePos, lineDir);
        float enter=0.0f;
        bool isSuccess = m_tempPlane.Raycast(tempRayForSinglePointLine, out enter);
        //射线交点
        if(!isSuccess && enter == 0) return Vector3.zero;
        return tempRayForSinglePointLine.GetPoint(enter);
    }

    /// <summary>
    /// Same intersection, for a ready-made ray.
    /// </summary>
    Vector3 GetLinePlaneIntersectionPos(Ray ray, Vector3 planeNormal, Vector3 planePos)
    {
        m_tempPlane.SetNormalAndPosition(planeNormal, planePos);
        float enter=0.0f;
        bool isSuccess = m_tempPlane.Raycast(ray, out enter);
        if(!isSuccess && enter == 0) return Vector3.zero;
        return ray.GetPoint(enter);
    }

    /// <summary>
    /// Clamps x into [m_left, m_right] and z into [m_backward, m_forward] in place and reports
    /// whether any clamp happened, e.g. x = 12 with m_right = 10 becomes 10 and returns true. If
    /// m_left exceeds m_right, the right check runs last, so x ends at m_right.
    /// </summary>
    private bool FixCamPanRect(ref Vector3 predictPos)
    {
        bool hit = false;
        if(predictPos.x < m_left) 
        {
            predictPos.x = m_left;
            hit = true;
        }
        if(predictPos.x > m_right) 
        {
            predictPos.x = m_right;
            hit = true;
        }
        if(predictPos.z < m_backward) 
        {
            predictPos.z = m_backward;
            hit = true;
        }
        if(predictPos.z > m_forward) 
        {
            predictPos.z = m_forward;
            hit = true;
        }

        return hit;
    }

    /// <summary>
    /// predictCamPos is the world position the camera should reach this frame. It starts as the
    /// current position, so any branch that leaves it alone pans nothing. Only its horizontal
    /// difference goes to the pan root, while zoom is written straight to the pinch root.
    /// </summary>
    private void LateUpdate()
    {
        if(m_isFoucusAnimPlaying)
        {
            PlayFocusOnAnim();
        }

        if(m_movingForUI)
        {
            MoveForUI();
        }

        bool fixPosFlag = false;
        Vector3 predictCamPos = m_camera.transform.position;

        // A frame that also flagged a two-finger swipe is handled by the swipe branch instead.
        if(m_pinchEvent && !m_doubleSwipeEvent) 
        {
            // Stop when already past the overshoot limit in the pinch's direction, or when the
            // fingers are under 20 px apart and the two solve lines become close to parallel.
            if(m_pinchFlag && m_pinchRoot.localPosition.z <= m_minPinch - m_pinchOffset)
            {
                fixPosFlag = true;
            }
            else if(!m_pinchFlag && m_pinchRoot.localPosition.z >= m_maxPinch + m_pinchOffset)
            {
                fixPosFlag = true;
            }
            else if(Mathf.Sqrt(Vector2.SqrMagnitude(m_gesturePosF0 - m_gesturePosF1)) < 20) 
            {
                fixPosFlag = true;
            }
            else
            {
                // Each line runs from a finger's ground anchor back along that finger's current
                // view ray; a camera on both lines sees each anchor under its finger, so the
                // midpoint of their closest points is the prediction.
                Ray ray0 = m_camera.ScreenPointToRay(new Vector3(m_gesturePosF0.x, m_gesturePosF0.y, 0));
                Ray ray1 = m_camera.ScreenPointToRay(new Vector3(m_gesturePosF1.x, m_gesturePosF1.y, 0));

                Vector3 p0,p1;
                if(ClosestPointsOnTwoLines(out p0, out p1, m_focusPosF0, -ray0.direction, m_focusPosF1, -ray1.direction))
                {
                    float enter = 0.0f;
                    predictCamPos = (p0 + p1) * 0.5f;
                    // enter is the distance along m_midViewRay to the height of predictCamPos and
                    // becomes the zoom z; a plane behind the ray origin gives a negative enter,
                    // which is used as is.
                    m_tempPlane.SetNormalAndPosition(Vector3.up, predictCamPos);
                    bool isSuccess = m_tempPlane.Raycast(m_midViewRay, out enter);
                    if(!isSuccess && enter == 0) 
                    {
                        fixPosFlag = true;
                    }
                    else
                    {
                        m_tarCamZ = enter;

                        // Outside the overshoot range the zoom is clamped and the prediction
                        // becomes the camera's post-zoom position, so this frame pans nothing.
                        if(m_tarCamZ < (m_minPinch - m_pinchOffset)) 
                        {
                            m_tarCamZ = m_minPinch - m_pinchOffset;
                            fixPosFlag = true;
                        }
                        else if(m_tarCamZ > (m_maxPinch + m_pinchOffset))
                        {
                            m_tarCamZ = m_maxPinch + m_pinchOffset;
                            fixPosFlag = true;
                        }

                        {
                            m_curCamZ = m_tarCamZ;
                            m_pinchRoot.localPosition = Vector3.forward * m_curCamZ;

                            if(fixPosFlag) 
                            {
                                predictCamPos = m_camera.transform.position;
                            }
                        }
                    }
                }
                else
                {
                    fixPosFlag = true;
                }
            }
        }
        else if(m_singleSwipeEvent || m_doubleSwipeEvent)
        {
            // The line from m_focusPos back along the gesture ray meets the horizontal plane at
            // the camera's height where the anchor stays under the gesture point.
            Ray ray = m_camera.ScreenPointToRay(new Vector3(m_gesturePos.x, m_gesturePos.y, 0));
            predictCamPos = GetLinePlaneIntersectionPos(m_focusPos, -ray.direction, Vector3.up, predictCamPos);
        }

        if(m_autoSwipeCD >= 0)
        {
            m_autoSwipeCD -= Time.deltaTime;
        }
        // With no fingers down, a zoom outside [m_minPinch, m_maxPinch] eases back: z = 12, max
        // 10, damping 0.2 and deltaTime 0.02 give 12 + (10 − 12)·0.004 = 11.992. Resetting
        // predictCamPos to the new camera position leaves only the rectangle clamp.
        if(m_fingerFlag == FLAG_NONE)
        {
            //捏合出界复位
            m_curCamZ = m_pinchRoot.localPosition.z;
            if(m_curCamZ > m_maxPinch)
            {
                m_tarCamZ = m_maxPinch;
                m_curCamZ = Mathf.Lerp(m_curCamZ, m_tarCamZ, Time.deltaTime * m_damping);
                m_pinchRoot.localPosition = Vector3.forward * m_curCamZ;
                predictCamPos = m_camera.transform.position;
            }
            else if(m_curCamZ < m_minPinch)
            {
                m_tarCamZ = m_minPinch;
                m_curCamZ = Mathf.Lerp(m_curCamZ, m_tarCamZ, Time.deltaTime * m_damping);
                m_pinchRoot.localPosition = Vector3.forward * m_curCamZ;
                predictCamPos = m_camera.transform.position;
            }

            //惯性移动
            if(m_autoSwipe)
            {
                // Speed decays by the same kind of Lerp and stops under 0.01. The pan root moves
                // against the screen direction, screen x to local x and screen y to local z, e.g.
                // 1875 · 0.02 · 0.016 = 0.6 units this frame. Any finger down cancels inertia.
                m_autoSwipeSpeed = Mathf.Lerp(m_autoSwipeSpeed, 0, Time.deltaTime * m_panDamping);
                if(m_autoSwipeSpeed < 0.01f)
                {
                    m_autoSwipe = false;
                }
                else
                {
                    m_panRoot.localPosition -= new Vector3(m_autoSwipeDir.x, 0, m_autoSwipeDir.y) * m_autoSwipeSpeed * m_autoSwipeSpeedCoe * Time.deltaTime;
                    predictCamPos = m_camera.transform.position;
                }
            }
        }
        else 
        {
            m_autoSwipe = false;
        }

        //move
        Vector3 deltaOffset = Quaternion.Euler(0, -m_camEulerY, 0) * (predictCamPos - m_camera.transform.position);
        // The world move is rotated by the inverse yaw into the yaw root's axes, which are the pan
        // root's local axes, and flattened so this step keeps the pan root's height.
        deltaOffset.y = 0;

        // Clamping the whole local position also bounds focus, UI and inertia moves already
        // applied this frame.
        Vector3 predictOffset = m_panRoot.localPosition + deltaOffset;
        if(FixCamPanRect(ref predictOffset))
        {
            fixPosFlag = true;
        }

        m_panRoot.localPosition = predictOffset;

        // After a clamp or pinch the drag anchor is re-taken under m_gesturePos, so the next frame
        // measures from where the view actually stopped; after a clamp or two-finger swipe each
        // down finger's anchor is re-taken too.
        if(fixPosFlag || m_pinchEvent) 
        {
            ResetFocusPos(m_gesturePos);
        }
        if(fixPosFlag || m_doubleSwipeEvent)
        {
            if((m_fingerFlag & 1) != 0) 
            {
                m_focusPosF0 = GetFocusPos(m_gesturePosF0);
            }
            if((m_fingerFlag & (1 << 1)) != 0) 
            {
                m_focusPosF1 = GetFocusPos(m_gesturePosF1);
            }
        }

        // A callback must set these again for the next frame to move.
        m_pinchEvent = false;
        m_singleSwipeEvent = false;
        m_doubleSwipeEvent = false;
    }

    #endregion


    #region FOCUS ON&OUT REGION

    /// <summary>
    /// Casts the view axis onto the horizontal plane at the object's height and shifts the pan
    /// target by the hit-to-object vector less offset, so the view centre ends at the object's x/z
    /// minus offset. Example: hit (2,0,3), object (5,0,7), offset (1,1) give a shift of (2,0,3). If
    /// the cast misses, m_targetPos keeps its last value. The zoom target is maxPinch minus the
    /// object's height.
    /// </summary>
    public void FocusOn(GameObject obj, float maxPinch,Vector2 offset)
    {
        var p = obj.transform.position;
        Plane temPlane = new Plane(Vector3.up, Vector3.up * p.y);
        Ray ray = new Ray(m_pinchRoot.position, m_pinchRoot.forward);
        float enter=0.0f;

        if(temPlane.Raycast(ray, out enter))
        {
            var hit =  ray.GetPoint(enter);
            Vector3 from2Point = p-hit;
            from2Point.z-=offset.y;
            from2Point.x-=offset.x;

            m_targetPos = m_panRoot.position + from2Point;
        }
       
        m_prePinch = m_pinchRoot.localPosition.z;
        m_prePos = m_panRoot.position;

        m_targetPinch = maxPinch - obj.transform.position.y;

        m_isFoucusAnimPlaying = true;
        m_isFocusOn = true;
    }

    /// <summary>
    /// Same centring with no offset; only the pan moves, and only the position is saved.
    /// </summary>
    public void FocusMove(GameObject obj)
    {
        var p = obj.transform.position;
        Plane temPlane = new Plane(Vector3.up, Vector3.up * p.y);
        Ray ray = new Ray(m_pinchRoot.position, m_pinchRoot.forward);
        float enter=0.0f;

        if(temPlane.Raycast(ray, out enter))
        {
            var hit =  ray.GetPoint(enter);
            Vector3 from2Point = p-hit;

            m_targetPos = m_panRoot.position + from2Point;
        }

        m_prePos = m_panRoot.position;

        m_isFoucusAnimPlaying = true;
        m_isFocusMove = true;
    }

    /// <summary>
    /// Animated, PlayFocusOnAnim eases back to the saved position and zoom; otherwise both snap
    /// there. It uses whatever FocusOn or FocusMove last saved.
    /// </summary>
    public void OutFocus(bool playAnim = true)
    {
        if(playAnim)
        {
            m_moveBack = true;
            m_isFoucusAnimPlaying = playAnim;
            m_isFocusOn = false;
            m_isFocusMove = false;
        }
        else
        {
            m_panRoot.position = m_prePos;
            m_pinchRoot.localPosition = Vector3.forward * m_prePinch;
        }
    }
    /// <summary>
    /// 垂直复位
    /// </summary>
     public void OutFocusVertical(bool playAnim = true)
    {
        // Keeps the focused x/z in m_targetPos and restores only the saved zoom, eased or at once.
        if(playAnim)
        {
            m_moveBack = false;
            m_isFoucusAnimPlaying = playAnim;
            m_isFocusOn = false;
            m_isFocusMove = false;
        }
        else
        {
            m_panRoot.position = m_targetPos;
            m_pinchRoot.localPosition = Vector3.forward * m_prePinch;
        }
    }

    /// <summary>
    /// Each call closes deltaTime·m_focusDamping of the gap, e.g. 0.016·5 = 8% per frame.
    /// Focus-move mode pans only, its zoom target being the current zoom; focus-on mode targets
    /// m_targetPos and m_targetPinch; otherwise m_moveBack picks the target. Within 0.1 of both
    /// targets it snaps and stops.
    /// </summary>
    public void PlayFocusOnAnim()
    {
        Vector3 targetPos = m_targetPos;
        if(m_moveBack) targetPos = m_prePos;
        Vector3 targetPinch = Vector3.forward * m_prePinch;
        if(m_isFocusMove)
        {
            targetPos = m_targetPos;
            targetPinch = m_pinchRoot.localPosition;

            m_panRoot.position = Vector3.Lerp(m_panRoot.position,targetPos,Time.deltaTime * m_focusDamping);

        }
        else
        {
            if(m_isFocusOn)
            {
                targetPos = m_targetPos;
                targetPinch = Vector3.forward * m_targetPinch;
            }
            m_panRoot.position = Vector3.Lerp(m_panRoot.position,targetPos,Time.deltaTime * m_focusDamping);

            m_pinchRoot.localPosition = Vector3.Lerp(m_pinchRoot.localPosition,targetPinch,Time.deltaTime * m_focusDamping);
        }

        if(Vector3.Distance(m_panRoot.position,targetPos) < 0.1f && Vector3.Distance(m_pinchRoot.localPosition,targetPinch) < 0.1f)
        {
            m_panRoot.position = targetPos;
            m_pinchRoot.localPosition = targetPinch;

            m_isFoucusAnimPlaying = false;
        }
    }

    #endregion

    #region UI AUTO MOVE 
    
    /// <summary>
    /// MoveForUI eases toward the target in LateUpdate with the focus damping and stops within 0.1;
    /// touch input does not cancel it, and the rectangle clamp still applies.
    /// </summary>
    public void AutoMoveForUI(Vector3 delta) 
    {
        m_moveTargetForUI = m_panRoot.position + delta;
        m_movingForUI = true;
    }

    void MoveForUI() 
    {
        m_panRoot.position = Vector3.Lerp(m_panRoot.position,m_moveTargetForUI,Time.deltaTime * m_focusDamping);

        if(Vector3.Distance(m_panRoot.position,m_moveTargetForUI) <= 0.1f) 
        {
            m_movingForUI = false;
        }
    }

    #endregion

    #region UI PARAM REGION

    /// <summary>
    /// Each handler maps a 0–1 scrollbar value linearly onto a range and shows it on a label found
    /// by path under m_uiRoot, e.g. 0.5 gives 6000, the default.
    /// </summary>
    public void OnValueChange_MaxSpeed(Scrollbar sb)
    {
        m_maxSwipeSpeed = Mathf.Lerp(2000f,10000f,sb.value);
        m_uiRoot.Find("ParamRoot/Text_maxSpeed").GetComponent<Text>().text = "spd: " + m_maxSwipeSpeed.ToString("F1");
    }

    public void OnValueChange_PanCoe(Scrollbar sb)
    {
        m_autoSwipeSpeedCoe = Mathf.Lerp(0.01f,0.2f,sb.value);
        m_uiRoot.Find("ParamRoot/Text_panCoe").GetComponent<Text>().text = "coe: " + m_autoSwipeSpeedCoe.ToString("F");
    }

    public void OnValueChange_PanDamping(Scrollbar sb)
    {
        m_panDamping = Mathf.Lerp(1f,20f,sb.value);
        m_uiRoot.Find("ParamRoot/Text_panDamping").GetComponent<Text>().text = "damp: " + m_panDamping.ToString("F1");
    }

    public void OnValueChange_SwipeThreshold(Scrollbar sb)
    {
        // Truncated to int: 0.5 maps to 15.5, stored as 15.
        m_swipeStableThreshold = (int)Mathf.Lerp(1,30,sb.value);
        m_uiRoot.Find("ParamRoot/Text_threshold").GetComponent<Text>().text = "threshold: " + m_swipeStableThreshold.ToString("D");
    }

    #endregion
}
