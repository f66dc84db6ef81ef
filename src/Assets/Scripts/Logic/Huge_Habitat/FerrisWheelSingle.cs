/*
 * Tilts a seat so it stays mostly upright while the wheel turns, swinging a little with its
 * motion. Each frame it measures the seat's displacement in the axis's local space and derives a
 * second vector from it with cross products. Both vectors are smoothed and used to bend world up,
 * and the seat is then aligned with the axis's forward direction.
 */
using UnityEngine;

/// <summary>
/// 让坐上摩天轮的恐龙的坐垫面始终与转动平面平行，向心力方向均指向所在座位转盘的坐标原点
/// </summary>
public class FerrisWheelSingle : MonoBehaviour {

    Transform axis; // 坐椅靠摩天轮摆动
    Vector3 lastFramePos;

    public float damping = 5.0f; // 阻尼系数
    public float centripetalMul = 0.5f; // 向心力的系数
    public float inertiaMul = 0.1f; // 惯性的系数

    Vector3 curCentripetal; // 当前坐椅受到的向心力
    Vector3 curInertia; // 当前坐椅受到的惯性
    int initRot;

    void Start()
    {
        // The axis is the great-grandparent, which matches a seat placed under an arm's link
        // child.
        axis = transform.parent.parent.parent;
        lastFramePos = axis.InverseTransformPoint(transform.position);
        initRot = (int)transform.parent.localEulerAngles.z;
    }

    void Update()
    {
        Vector3 curPos = axis.InverseTransformPoint(transform.position);
        Vector3 curInertia = curPos - lastFramePos;
        // These locals shadow the fields; the fields keep the smoothed values between frames.
        Vector3 curCentripetal = Vector3.Cross(curInertia, Vector3.Cross(curPos, lastFramePos));
        this.curCentripetal = Vector3.Lerp(this.curCentripetal, curCentripetal, Time.deltaTime * damping);
        this.curInertia = Vector3.Lerp(this.curInertia, curInertia, Time.deltaTime * damping);

        Vector3 upDir = Vector3.Lerp(transform.up, Vector3.up + this.curCentripetal * centripetalMul + this.curInertia * inertiaMul, Time.deltaTime * damping);
        transform.rotation = Quaternion.LookRotation(axis.forward, upDir);
        lastFramePos = curPos;
    }
}
