/*
 * While a solid collider stays inside the area, it tells the collider's movement controller each
 * physics step that it is on ice, or sends the message to the root object when the collider has no
 * such controller.
 */
using UnityEngine;

public class IcyArea : MonoBehaviour
{
	void OnTriggerStay(Collider col)
	{
		if (col.isTrigger)
        {
            return;
        }
		RigidMovementCtrl rigid = col.GetComponent<RigidMovementCtrl>();        
		if (rigid != null)
		{
			rigid.OnIcyAreaDetected();
		}
        else
        {
            col.transform.root.SendMessage("OnIcyAreaDetected", SendMessageOptions.DontRequireReceiver);
        }
	}
}
