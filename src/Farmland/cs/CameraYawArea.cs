/*
 * Broadcasts enter and leave messages through MsgMgr when a non-trigger collider tagged Player
 * crosses this trigger. The message passes this component, so receivers can read its yaw and its
 * distance and height limits.
 */
using UnityEngine;

public class CameraYawArea : MonoBehaviour
{
    public float m_cameraYaw;
    public float m_distanceMin = 5;
    public float m_distanceMax = 10;
    public float m_heightMin = 2;
    public float m_heightMax = 5;
    void OnTriggerEnter(Collider col) 
    {
        if (col.isTrigger)
            return;

        if (!col.CompareTag("Player"))
            return;

		Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnEnterCamYawArea, this);
    }

    void OnTriggerExit(Collider col) 
    {
        if (col.isTrigger)
            return;

        if (!col.CompareTag("Player"))
            return;

		Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnLeaveCamYawArea, this);
    }
}
