/*
 * Moves the play-mode camera onto an animated camera rig and can put it back afterwards.
 */
using UnityEngine;

public class StableCameraAnimCtrl : MonoBehaviour
{
    Transform m_preCameraRoot;
    Vector3 m_prePos;
    Vector3 m_preRotation;

    public Animator m_animator;
    public Transform m_cameraRoot;

    // Use this for initialization
    void Start()
    {
        // The camera's parent and local pose are saved before reparenting, so Exit can restore
        // them. The animator then drives the camera through m_cameraRoot.
        CameraCtrl camCtrl = Core.Instance.CurrentIsland.m_playModeCamera;
        m_preCameraRoot = camCtrl.m_camera.transform.parent;
        m_prePos = camCtrl.m_camera.transform.localPosition;
        m_preRotation = camCtrl.m_camera.transform.localEulerAngles;

        camCtrl.m_camera.transform.SetParent(m_cameraRoot);
        m_animator.enabled = true;
    }

    /// <summary>
    /// Puts the camera back under its saved parent with the saved local position and rotation.
    /// </summary>
    public void Exit()
    {
        CameraCtrl camCtrl = Core.Instance.CurrentIsland.m_playModeCamera;
       
        camCtrl.m_camera.transform.SetParent(m_preCameraRoot);
        camCtrl.m_camera.transform.localPosition = m_prePos;
        camCtrl.m_camera.transform.localEulerAngles = m_preRotation;
    }
}
