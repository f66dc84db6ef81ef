using UnityEngine;

public class SMB_OnExitSetRootPos : StateMachineBehaviour
{
    public Vector3 pos;
    public float rot;

    // call back message after exit state
    public string callback;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Bip001 must be a direct child of the animator's object.
        var root = animator.transform.Find("Bip001");

        // scale pos based on offset because the root node's scale will influence the bip node.
        var scaled_pos = pos * animator.transform.localScale.x;

        // Snaps the object to the animated root plus the offset. For example, pos (0,0,1) at scale
        // 2 adds 2 units.
        animator.transform.position = root.position + scaled_pos;
        animator.transform.forward = Quaternion.Euler(0, rot, 0) * animator.transform.forward;

        // Missing receivers are ignored.
        animator.transform.gameObject.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
    }
}
