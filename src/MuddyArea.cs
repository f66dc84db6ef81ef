/*
 * While a solid collider stays inside the area, it passes m_multiply to the collider's movement
 * controller each physics step, or sends the message to the root object when the collider has no
 * such controller.
 */
using UnityEngine;

public class MuddyArea : MonoBehaviour
{
	public float m_multiply = 0.5f;

	void OnTriggerStay(Collider col)
	{
		if (col.isTrigger)
		{
			return;
		}
		RigidMovementCtrl rigid = col.GetComponent<RigidMovementCtrl>();
		if (rigid != null)
		{
			rigid.OnMuddyAreaDetected(m_multiply);
		}
		else
		{
			col.transform.root.SendMessage("OnMuddyAreaDetected", m_multiply, SendMessageOptions.DontRequireReceiver);
        }
    }
}
