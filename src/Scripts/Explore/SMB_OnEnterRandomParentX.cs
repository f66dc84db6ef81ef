/*
 * On state entry, moves the animator's parent to a random local x between m_minX and m_maxX,
 * keeping its y and z.
 */
using UnityEngine;

public class SMB_OnEnterRandomParentX : StateMachineBehaviour {

    public float m_minX;
    public float m_maxX;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var v = animator.transform.parent.localPosition;
        animator.transform.parent.localPosition = new Vector3(
            Random.Range(m_minX, m_maxX),
            v.y,
            v.z            
        );
    }
}
