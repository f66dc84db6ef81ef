/*
 * Plays the "win" or "lose" animator trigger chosen by the bool in the first OnEnter argument.
 */
using UnityEngine;

public class QteResultUI : BaseUI
{
    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        bool win = (bool)objs[0];

        Animator animator = GetComponent<Animator>();
        animator.SetTrigger( win ? "win" : "lose");
    }
}
