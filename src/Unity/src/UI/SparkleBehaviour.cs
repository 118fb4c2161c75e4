/*
 * When the animator leaves its state, this forwards completion to a Sparkle on the animator's
 * GameObject, if there is one.
 */
using UnityEngine;

public class SparkleBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (null != animator.GetComponent<Sparkle>())
        {
            animator.GetComponent<Sparkle>().HandleAnimationComplete();
        }
    }
}
