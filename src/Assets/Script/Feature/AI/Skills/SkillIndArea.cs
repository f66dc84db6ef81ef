/*
 * Scales an indicator to a width by length rectangle and tests points against it on its local x
 * and z axes, ignoring height and excluding the exact edge.
 */
using UnityEngine;

public class SkillIndArea : MonoBehaviour
{
    float length;
    float width;

    public void InitArea(float l, float w)
    {
        length = l;
        width = w;
        transform.localScale = new Vector3(w, 1, l);
    }

    public bool CheckPosInArea(Vector3 pos)
    {
        Vector3 localPos = transform.InverseTransformDirection(pos - transform.position);
        if (Mathf.Abs(localPos.x) < width * 0.5f && Mathf.Abs(localPos.z) < length * 0.5f)
            return true;
        return false;
    }
}
